/*
 * A pipeline block that shortens tables by row count, read from the spinner on its DeleteLastForm.
 * During a check pass inputCheck tests the spinner against the incoming row count, records the
 * schema and forwards a reduced row count. During a run processData builds the reduced table and
 * hands it on through pushData. The serialization pair saves position, sensors, number and name,
 * and the loading constructor rebuilds the control and registers it with the active main form.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using Prediktor1.Properties;
using Prediktor1.Forms;

namespace Prediktor1
{
    [Serializable()]
    public class DeleteLast : block, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Settings dialog; its numericUpDown1 holds the row count that both inputCheck and
        /// processData read.
        /// </summary>
        public DeleteLastForm form;
        public DeleteLast() { }
        /// <summary>
        /// Designer constructor: one input sensor on the left edge and one output sensor on the
        /// right, each 10 by 10, vertically centered, with ids 1 and 2.
        /// </summary>
        public DeleteLast(int[] io, Size size, Point loc, int blockNo, Form1 _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[2];
            image[0] = Resources.remLast;
            image[1] = Resources.remLast1;
            setImage();

            sensors.Add(new Sensor(new Rectangle(new Point(1, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.input, new ArrayList(), new ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.output, new ArrayList(), new ArrayList(), 2));
            DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Delete last " + blockNo;
            form = new DeleteLastForm(this);
        }

        // serialize
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(DeleteLast));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
            info.AddValue("Value1", form.numericUpDown1.Value);
        }
        /// <summary>
        /// Loading constructor: restores what GetObjectData wrote and casts the stream's context
        /// (else Form.ActiveForm) to Form1. It then rewires handlers and
        /// adds the block to the parent's canvas, tooltip, block list and tree view. The spinner
        /// value is among the saved values.
        /// </summary>
        public DeleteLast(System.Runtime.Serialization.SerializationInfo info,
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
            image[0] = Resources.remLast;
            image[1] = Resources.remLast1;
            setImage();

            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new DeleteLastForm(this);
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
        private void blockDoubleClick(object sender, EventArgs e)
        {
            // In line-drawing mode the double-click first reaches the parent as a left mouse-down
            // on this block; then the dialog opens modally.
            if (parrent.drawLine)
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            form.Open();
        }

        // data input validation
        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
            // Passes only when the spinner is below rows minus one: 100 rows with spinner 5
            // forwards 95, while spinner 99 fails and nothing is propagated.
            if (form.numericUpDown1.Value < data[0] - 1)
            {
                this.schema = schema;
                // Caps the spinner at the current row count for later edits.
                form.numericUpDown1.Maximum = data[0];

                packet = new int[1] { (int)(data[0] - form.numericUpDown1.Value) };
                return propageteToOutputForCheck();
            }
            else
                return false;
        }
        

        // delete last function
        public override bool processData(DataTable data)
        {
            // A spinner of zero, or one not below the row count, passes the table through
            // unchanged.
            if (form.numericUpDown1.Value > 0 && form.numericUpDown1.Value < data.Rows.Count)
            {
                // Keeps all but the last spinner-value rows, as inputCheck forwards: 100 rows with
                // spinner 3 keep the first 97.
                DataRow[] results = data.Select().Take(data.Rows.Count - (int)form.numericUpDown1.Value).ToArray();
                // Clone copies the columns without rows, so ImportRow fills a table of the same
                // shape.
                objDataTable = data.Clone();
                foreach (DataRow dr in results)
                {
                    objDataTable.ImportRow(dr);
                }
            }
            else
            {
                objDataTable = data;
            }

            return pushData();
        }
    }
}
