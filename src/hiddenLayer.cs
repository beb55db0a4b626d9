/*
 * A hidden layer block for the network editor, with one input and one output sensor. It accepts
 * any incoming shape, storing the schema and forwarding the packet unchanged. During the
 * layer-size walk it appends its own neuron count, read from the dialog spinner, before passing
 * the array to the block on its output.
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
    public class hiddenLayer : block, System.Runtime.Serialization.ISerializable
    {
        public layerForm form;
        public hiddenLayer() { }
        /// <summary>
        /// Designer constructor; it enables the spinner, which the loading constructor does not do.
        /// </summary>
        public hiddenLayer(int[] io, Size size, Point loc, int blockNo, NeuralNet _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[2];
            image[0] = Prediktor1.Properties.Resources.hiddenLayer;
            image[1] = Prediktor1.Properties.Resources.hiddenLayer1;
            setImage();

            sensors.Add(new Sensor(new Rectangle(new Point(1, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.input, new ArrayList(), new ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.output, new ArrayList(), new ArrayList(), 2));
            DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Hidden layer " + blockNo;
            form = new layerForm(this);
            form.numericUpDown1.Enabled = true;
        }

        // serialize
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(hiddenLayer));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
            info.AddValue("Value1", form.numericUpDown1.Value);
        }
        /// <summary>
        /// Loading constructor: restores the saved fields, takes the stream's context (else Form.ActiveForm) as a Form1
        /// parent
        /// and recreates the dialog with the neuron count restored from the stream.
        /// </summary>
        public hiddenLayer(System.Runtime.Serialization.SerializationInfo info,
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
            image[0] = Prediktor1.Properties.Resources.hiddenLayer;
            image[1] = Prediktor1.Properties.Resources.hiddenLayer1;
            setImage();

            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new layerForm(this);
            restoreSetting(info, form.numericUpDown1);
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

        /// <summary>
        /// No shape rule here: every input passes, and the result depends only on what
        /// propageteToOutputForCheck reports for later blocks.
        /// </summary>
        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
            this.schema = schema;

            packet = data;
            return propageteToOutputForCheck();
        }

        public override int[] getLayerSchema(int[] schema)
        {
            // Array.Resize makes a new array one longer, so the caller's array is left as it was;
            // [5] with spinner 8 becomes [5, 8].
            Array.Resize(ref schema,schema.Length+1);
            schema[schema.Length - 1] = (int)form.numericUpDown1.Value;
            // Only the output sensor is followed, and only its first connection; if the loop finds
            // no output sensor, an empty array is returned.
            foreach (Sensor s1 in sensors)
            {
                if (s1.Type == nodeType.output)
                    return ((block)s1.ConnectedWith[0]).getLayerSchema(schema);
            }
            return new int[0];
        }
    }
}
