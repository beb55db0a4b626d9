/*
 * A pipeline block that thins a table by keeping every c-th row, where c is the spinner value on
 * its AlternateForm. inputCheck sets the spinner's upper limit from the incoming row count,
 * records the schema and forwards the expected row count. processData builds the thinned table and
 * passes it on with pushData. Saving and loading follow the same scheme as the other pipeline
 * blocks, and the loading constructor registers the block with the active main form.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using Prediktor1.Properties;
using Prediktor1.Forms;
namespace Prediktor1
{
    [Serializable()]
    public class alt : block, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Settings dialog; numericUpDown1 is the step c.
        /// </summary>
        public AlternateForm form;
        public alt() { }
        public alt(int[] io, Size size, Point loc, int blockNo, Form1 _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[2];
            image[0] = Resources.alt1;
            image[1] = Resources.alt11;
            setImage();

            sensors.Add(new Sensor(new Rectangle(new Point(1, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.input, new ArrayList(), new ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.output, new ArrayList(), new ArrayList(), 2));
            DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Alternate " + blockNo;
            form = new AlternateForm(this);
        }

        // serialize
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(alt));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
            info.AddValue("Value1", form.numericUpDown1.Value);
        }
        /// <summary>
        /// Loading constructor: the main Form1 window (the stream's context, else Form.ActiveForm)
        /// must be the owner, since the block adds
        /// itself to that form's canvas, block list and tree view. The step is restored from the
        /// stream.
        /// </summary>
        public alt(System.Runtime.Serialization.SerializationInfo info,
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
            image[0] = Resources.alt1;
            image[1] = Resources.alt11;
            setImage();

            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new AlternateForm(this);
            restoreSetting(info, form.numericUpDown1);
            parrent.image.Controls.Add(this);
            SensorClick += new ClickHandler(parrent.b_SensorClick);
            parrent.tt.SetToolTip(this, blockName);
            parrent.blocks.Add(this); parrent.refreshTreeView();
        }


        public override void openForm()
        {
            form.Show();
        }
        /// <summary>
        /// In line-drawing mode the double-click is first forwarded as a left mouse-down on this
        /// block, then the dialog opens modally.
        /// </summary>
        private void blockDoubleClick(object sender, EventArgs e)
        {
            if (parrent.drawLine)
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            form.Open();
        }

        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
            // The limit is set before the test, so the spinner cannot exceed half the rows minus
            // one; 100 rows gives a limit of 49.
            form.numericUpDown1.Maximum = data[0] / 2 - 1;
            if (form.numericUpDown1.Value < data[0] / 2 - 1)
            {
                this.schema = schema;

                // The forwarded count is rows divided by the step, rounded up as processData keeps
                // them: 100 rows with step 3 gives 34.
                packet = new int[1] { (int)Math.Ceiling((decimal)data[0] / (form.numericUpDown1.Value)) };
                return propageteToOutputForCheck();
            }
            else return false;
        }

        public override bool processData(DataTable data)
        {
            DataTable tbl = data.Clone();
            int c = (int)form.numericUpDown1.Value;
            // A step of 0 or 1 passes the table through unchanged.
            if (c > 1)
            {
                // Copies rows 0, c, 2c and so on: 10 rows with c = 3 keeps rows 0, 3, 6 and 9.
                for (int i = 0; i < data.Rows.Count; i += c)
                {
                    tbl.ImportRow(data.Rows[i]);
                }
                objDataTable = tbl;
            }
            else objDataTable = data;
            return pushData();
        }
    }
}
