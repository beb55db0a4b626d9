/*
 * Splits a table in two by row position, as a block on the canvas. During the checking pass,
 * inputCheck limits the split count to the upstream row count, stores the expected row counts in
 * packet and packet1, and propagates the check. processData then selects rows by their position
 * and pushes both tables together. The second constructor rebuilds a block from a saved layout and
 * registers it with the main form.
 */
using System;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace Prediktor1
{
    [Serializable]
    public class split: block, ISerializable
    {
        /// <summary>
        /// Dialog whose numericUpDown1 holds the split count; both inputCheck and processData read
        /// the count live from it.
        /// </summary>
        public Forms.SplitForm form;
        public split()
        { }
        public split(int[] io, System.Drawing.Size size, System.Drawing.Point loc, int blockNo, Form1 _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[] { Properties.Resources.split, Properties.Resources.split1 };
            setImage(false);

            // The two outputs sit on the right edge at a quarter and three quarters of the height,
            // and the input sits at mid-height on the left. With Height 60 the boxes start at y =
            // 10, 40 and 25.
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, this.Height / 4 - 5), new Size(10, 10)), nodeType.output, new System.Collections.ArrayList(),new System.Collections.ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, 3 * (this.Height / 4) - 5), new Size(10, 10)), nodeType.output, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 2));
            sensors.Add(new Sensor(new Rectangle(new Point(1, this.Height / 2 - 5), new Size(10, 10)), nodeType.input,new System.Collections.ArrayList(),new System.Collections.ArrayList(), 3));

            this.DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Split " + blockNo.ToString();
            form = new Forms.SplitForm(this);
        }
        #region Serialize&Deserialize
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {

            // The block is stored under its type name along with six named values; the
            // deserializing constructor reads back only the six named ones.
            info.AddValue(this.GetType().ToString(), this, typeof(split));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", this.Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
            info.AddValue("Value1", form.numericUpDown1.Value);

        }

        /// <summary>
        /// Restores the persisted fields, then redoes the appearance and event wiring, which are
        /// not saved.
        /// </summary>
        public split(SerializationInfo info, StreamingContext ctxt)
        {
            this.Location = (Point)info.GetValue("Location1", typeof(Point));
            this.Size = (Size)info.GetValue("Size1", typeof(Size));
            sensors = (System.Collections.ArrayList)info.GetValue("Sensors1", typeof(System.Collections.ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name1", typeof(string));
            // The parent is the main form handed in as the stream's context, else the active form;
            // every registration call at the end uses it.
            parrent = (Form1)(ctxt.Context ?? Form.ActiveForm);
            //this
            this.BackColor = Color.White;
            this.Visible = true;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.BringToFront();
            //Actions

            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pb_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pb_MouseUp);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pb_MouseMove);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.pb_Paint);
            this.PreviewKeyDown +=new PreviewKeyDownEventHandler(block_PreviewKeyDown);
            selectionMark = new SelectionMark(new Rectangle(new Point(this.Width - 5, this.Height - 5), new Size(5, 5)), Color.Black);
            image = new Bitmap[] { Properties.Resources.split, Properties.Resources.split1 };
            setImage(false);

            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new Forms.SplitForm(this);
            restoreSetting(info, form.numericUpDown1);

            parrent.image.Controls.Add(this);
            SensorClick += new block.ClickHandler(parrent.b_SensorClick);
            parrent.tt.SetToolTip(this, blockName);
            parrent.blocks.Add(this);
            parrent.refreshTreeView();
        }
        #endregion
        public override void openForm()
        {
            form.Show();
        }
        #region DoubleClick
        private void blockDoubleClick(object sender, EventArgs e)
        {
            // While a connection is being drawn, the double click is also forwarded to
            // Mark_MouseDown as a left-button press at (0, 0).
            if (parrent.drawLine)
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // packet1 is null until inputCheck has succeeded, so the exception is caught and a
            // prompt is shown in place of a count.
            try
            {
                form.label2.Text = "Row count : " + packet1[0].ToString();
            }
            catch ( System.Exception )
            {
                form.label2.Text = "Row count : Please insert valid input first!";
            }
            form.Open();
        }
        #endregion
        /// <summary>
        /// Example: with data[0] = 100 the maximum becomes 99; a count of 30 gives packet = {30,
        /// 100} and packet1 = {70, 100}, and a count of 99 gives {99, 100} and {1, 100}.
        /// </summary>
        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
            //patikrina ar įvestas skırimo taškas neviršija išvedamo iš padavimo bloko matricos dydžio
            form.numericUpDown1.Maximum = data[0] - 1;
            if (form.numericUpDown1.Value <= data[0] - 1)
            {
                this.schema = schema;
                packet = new int[2];
                packet1 = new int[2];
                packet[0] = (int)form.numericUpDown1.Value;
                packet[1] = data[0];
                packet1[0] = (int)(data[0] - form.numericUpDown1.Value);
                packet1[1] = data[0];
                return propageteToOutputForCheck();
            }
            else
            {
                return false;
            }
        }

        public override bool processData(DataTable data)
        {

            DataTable output1 = new DataTable();
            DataTable output2 = new DataTable();

            // Only counts from 1 to one below the row count split; otherwise both outputs remain
            // new tables with no columns and no rows.
            if (form.numericUpDown1.Value > 0 & form.numericUpDown1.Value < data.Rows.Count)
            {
                // With 100 rows and a count of 30, output1 receives rows 31 to 100 and output2
                // receives rows 1 to 30.
                DataRow[] selectedrows = data.Select().Skip((int)form.numericUpDown1.Value).ToArray();
                output1 = data.Clone();
                foreach (DataRow row in selectedrows)
                {
                    output1.ImportRow(row);
                }
                selectedrows = data.Select().Take((int)form.numericUpDown1.Value).ToArray();
                output2 = data.Clone();
                foreach (DataRow row in selectedrows)
                {
                    output2.ImportRow(row);
                }
            }
            // output2, the rows up to the split, is passed first.
            return pushMultipleData(output2, output1);
        }
    }
}
