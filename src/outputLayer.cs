/*
 * The output layer of the network editor, with two input sensors on its left edge and none on the
 * right. inputCheck ends the check pass: it logs an error when an input sensor has no connection.
 * Otherwise it marks the block ready when the row and column counts are positive. getLayerSchema
 * ends the layer-size walk by handing the array to a connected expectedData block, if there is
 * one.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using Prediktor1.Forms;

namespace Prediktor1
{
    [Serializable()]
    public class outputLayer : block, System.Runtime.Serialization.ISerializable
    {
        public layerForm form;
        public outputLayer() { }
        /// <summary>
        /// Inputs sit at one quarter and three quarters of the height, with ids 1 and 2.
        /// </summary>
        public outputLayer(int[] io, Size size, Point loc, int blockNo, NeuralNet _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[2];
            image[0] = Prediktor1.Properties.Resources.outputLayer;
            image[1] = Prediktor1.Properties.Resources.outputLayer1;
            setImage();

            sensors.Add(new Sensor(new Rectangle(new Point(1, (this.Height / 4 - 5)), new Size(10, 10)), nodeType.input, new ArrayList(), new ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(1, 3*(this.Height / 4) - 5), new Size(10, 10)), nodeType.input, new ArrayList(), new ArrayList(), 2));
            DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Output layer " + blockNo;
            form = new layerForm(this);
        }

        // serialize
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(outputLayer));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
        }
        /// <summary>
        /// Loading constructor: restores the saved fields and takes the stream's context (else
        /// Form.ActiveForm) as a Form1 parent; it loads the outputLayer images, as the designer
        /// constructor does.
        /// </summary>
        public outputLayer(System.Runtime.Serialization.SerializationInfo info,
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
            image[0] = Prediktor1.Properties.Resources.outputLayer;
            image[1] = Prediktor1.Properties.Resources.outputLayer1;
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
            // Packet and schema are stored before any test, so they change even when the check
            // fails.
            bool ok=true;
            packet = data;
            this.schema = schema;

            // provera da li postoje unosi sa svih input  sensora
            foreach (Sensor s1 in sensors)
            {
                // Stops at the first unconnected sensor, so each check appends at most one error
                // line to the parent's log.
                if (s1.ConnectedWith.Count == 0)
                {
                    ok = false;
                    parrent.tbLog.Text += "Error " + blockName + " - has unsatisfactory input!\r\n";
                    break;
                }
            }
            // Both inputs connected, a positive row count and at least one column are all
            // required; only then is isOk set, and nothing is propagated further.
            if (data[0] > 0 && schema.Columns.Count > 0)
            {
                if (ok)
                {
                    isOk = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the result from the first sensor whose first connection is an expectedData
        /// block; if neither qualifies, an unconnected one included, the array comes back as
        /// received, so [5, 8] stays [5, 8].
        /// </summary>
        public override int[] getLayerSchema(int[] schema)
        {
            int[] result;
            foreach (Sensor s1 in sensors)
            {
                if (s1.ConnectedWith.Count > 0 && s1.ConnectedWith[0].GetType().Equals(typeof(expectedData)))
                {
                    result = ((block)s1.ConnectedWith[0]).getLayerSchema(schema);
                    return result;
                }
            }
            return schema;
        }
    }
}
