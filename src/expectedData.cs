/*
 * The expected-data block of the network editor: it has one output sensor, joined to the output
 * layer, and stands for the table that arrives on the neural network's second input. The network's
 * check sizes its dialog and calls inputCheck, which propagates to the output layer. processData
 * keeps the table, and getLayerSchema ends the layer-size walk by appending its column count.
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
    public class expectedData : block, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Dialog: numericUpDown1 columns, numericUpDown2 largest allowed error, numericUpDown3
        /// training cycles.
        /// </summary>
        public expectedDataForm form;
        public expectedData() { }
        public expectedData(int[] io, Size size, Point loc, int blockNo, NeuralNet _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[2];
            image[0] = Prediktor1.Properties.Resources.expected;
            image[1] = Prediktor1.Properties.Resources.expected1;
            setImage();

            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.output, new ArrayList(), new ArrayList(), 1));
            DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Expected data " + blockNo;
            schema = ((NeuralNet)parrent).checkSchema;
            packet = ((NeuralNet)parrent).checkData;
            form = new expectedDataForm(this);
        }

        // serialize
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(expectedData));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
        }
        public expectedData(System.Runtime.Serialization.SerializationInfo info,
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
            image[0] = Prediktor1.Properties.Resources.expected;
            image[1] = Prediktor1.Properties.Resources.expected1;
            setImage();
            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new expectedDataForm(this);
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
        /// Called by the neural network's expected-side check with the expected schema; the check
        /// goes on to the output layer.
        /// </summary>
        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
            this.schema = schema;

            packet = data;
            return propageteToOutputForCheck();
        }

        /// <summary>
        /// Keeps the expected table (AutoID already removed); getLayerSchema reads its column count.
        /// </summary>
        public override bool processData(DataTable data)
        {
            objDataTable = data;
            return true;
        }

        /// <summary>
        /// Last step of the walk: appends the number of expected columns, e.g. [2, 3] becomes
        /// [2, 3, 1] for one column.
        /// </summary>
        public override int[] getLayerSchema(int[] schema)
        {
            Array.Resize(ref schema, schema.Length + 1);
            schema[schema.Length - 1] = objDataTable.Columns.Count;
            return schema;
        }
    }
}

namespace Prediktor1.Forms
{
    /// <summary>
    /// Dialog of the expected-data block: columns of the expected table (set by the check), the
    /// largest allowed error of an output and the cap on training cycles.
    /// </summary>
    public class expectedDataForm : BlockForm
    {
        public NumericUpDown numericUpDown1 = new NumericUpDown();
        public NumericUpDown numericUpDown2 = new NumericUpDown();
        public NumericUpDown numericUpDown3 = new NumericUpDown();
        protected Label label1 = new Label();
        protected Label label2 = new Label();
        protected Label label3 = new Label();

        public expectedDataForm(expectedData b)
            : base(b.blockName, new Size(260, 140))
        {

            label1.Text = "Columns:";
            label1.Location = new Point(10, 12);
            label1.AutoSize = true;
            numericUpDown1.Location = new Point(150, 10);
            numericUpDown1.Size = new Size(100, 20);
            numericUpDown1.Minimum = 1;
            numericUpDown1.Maximum = 100000;
            numericUpDown1.Value = 1;
            numericUpDown1.Enabled = false;

            label2.Text = "Largest allowed error:";
            label2.Location = new Point(10, 42);
            label2.AutoSize = true;
            numericUpDown2.Location = new Point(150, 40);
            numericUpDown2.Size = new Size(100, 20);
            numericUpDown2.DecimalPlaces = 3;
            numericUpDown2.Increment = 0.01M;
            numericUpDown2.Minimum = 0.001M;
            numericUpDown2.Maximum = 1;
            numericUpDown2.Value = 0.2M;

            label3.Text = "Training cycles:";
            label3.Location = new Point(10, 72);
            label3.AutoSize = true;
            numericUpDown3.Location = new Point(150, 70);
            numericUpDown3.Size = new Size(100, 20);
            numericUpDown3.Minimum = 1;
            numericUpDown3.Maximum = 10000000;
            numericUpDown3.Value = 1000;

            this.Controls.AddRange(new Control[] { label1, numericUpDown1, label2, numericUpDown2, label3, numericUpDown3 });
        }
    }
}
