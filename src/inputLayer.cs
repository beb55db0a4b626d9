/*
 * The input layer of the network editor: it has only an output sensor, takes its schema and row
 * count from the NeuralNet window that creates it, and starts the walk that collects layer sizes.
 * inputCheck accepts data only when the spinner matches the schema's column count. processData
 * just stores the table, and getLayerSchema appends that table's column count and hands the
 * growing array to the next connected block.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using Prediktor1.Forms;

namespace Prediktor1
{
    [Serializable()]
    public class inputLayer : block, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Layer dialog; numericUpDown1 must equal the schema's column count for inputCheck to
        /// pass.
        /// </summary>
        public layerForm form;
        public inputLayer() { }
        /// <summary>
        /// One sensor only, an output on the right edge; schema and packet are copied from the
        /// parent network at creation.
        /// </summary>
        public inputLayer(int[] io, Size size, Point loc, int blockNo, NeuralNet _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[2];
            image[0] = Prediktor1.Properties.Resources.inputLayer;
            image[1] = Prediktor1.Properties.Resources.inputLayer1;
            setImage();

            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.output, new ArrayList(), new ArrayList(), 1));
            DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Input Layer " + blockNo;
            schema = ((NeuralNet)parrent).schema;
            packet = ((NeuralNet)parrent).data;
            form = new layerForm(this);
        }

        // serialize
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(inputLayer));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
        }
        /// <summary>
        /// Loading constructor: unlike the pipeline blocks it does not add itself to a canvas or
        /// block list, and it casts the stream's context (else Form.ActiveForm) to Form1 rather than NeuralNet.
        /// </summary>
        public inputLayer(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext ctxt)
        {
            Location = (Point)info.GetValue("Location1", typeof(Point));
            Size = (Size)info.GetValue("Size1", typeof(Size));
            sensors = (ArrayList)info.GetValue("Sensors1", typeof(ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name1", typeof(string));
            parrent = (Form1)(ctxt.Context ?? Form.ActiveForm);
            this.BackColor = Color.White;
            this.Visible = true;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.BringToFront();
            this.MouseDown += new MouseEventHandler(pb_MouseDown);
            this.MouseUp += new MouseEventHandler(pb_MouseUp);
            this.MouseMove += new MouseEventHandler(pb_MouseMove);
            this.Paint += new PaintEventHandler(pb_Paint);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(block_PreviewKeyDown);

            selectionMark = new SelectionMark(new Rectangle(new Point(this.Width - 5, this.Height - 5), new Size(5, 5)), Color.Black);
            image = new Bitmap[2];
            image[0] = Prediktor1.Properties.Resources.inputLayer;
            image[1] = Prediktor1.Properties.Resources.inputLayer1;
            setImage();
            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new layerForm(this);
        }

        public override void openForm()
        {
            form.Show();
        }

        private void blockDoubleClick(object sender, EventArgs e)
        {
            if (parrent.drawLine)
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            form.Open();
        }
        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
            // A schema with 4 columns passes only with the spinner at 4.
            if (form.numericUpDown1.Value == schema.Columns.Count)
            {
                this.schema = schema;

                packet = data;
                return propageteToOutputForCheck();
            }
            else
                return false;
        }
        /// <summary>
        /// Stores the table without pushing it on; getLayerSchema later reads its column count, so
        /// this must run first.
        /// </summary>
        public override bool processData(DataTable data)
        {
            objDataTable = data;
            return true;
        }

        public override int[] getLayerSchema(int[] schema)
        {
            Array.Resize(ref schema, schema.Length + 1);
            schema[schema.Length - 1] = objDataTable.Columns.Count;
            // Returns on the first sensor, the output, following its first connection: a 5-column
            // table turns an empty array into [5] before the next layer appends its size. With no
            // sensors an empty array comes back.
            foreach (Sensor s1 in sensors)
            {
                return ((block)s1.ConnectedWith[0]).getLayerSchema(schema);
            }
            return new int[0];
        }
    }
}
