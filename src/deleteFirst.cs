/*
 * Drops a chosen number of leading rows, picked by position, from the table passing through this
 * canvas block. inputCheck tests the count against the upstream row count, stores the remaining
 * row count in packet, and propagates the check. processData copies the kept rows into
 * objDataTable and pushes it on. The count is read live from the dialog's numericUpDown1 at both
 * steps.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace Prediktor1
{
    [Serializable]
    public class DeleteFirst : block, ISerializable
    {
        public Forms.DeleteFirstForm form;

        public DeleteFirst()
        { }

        public DeleteFirst(int[] io, System.Drawing.Size size, System.Drawing.Point loc, int blockNo, Form1 _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {
            image = new Bitmap[]{ Properties.Resources.remFirst , Properties.Resources.remFirst1 };
            setImage(false);
            // The input is at mid-height on the left edge and the output at mid-height on the
            // right.
            sensors.Add(new Sensor(new Rectangle(new Point(1, this.Height / 2 - 5), new Size(10, 10)), nodeType.input, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width-11, this.Height/2-5), new Size(10, 10)), nodeType.output, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 2));

            this.DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Delete first " + blockNo.ToString();
            form = new Forms.DeleteFirstForm(this);

        }
        #region Serialize&Deserialize
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {

            // The block is stored under its type name with six named values, and the
            // deserializing constructor reads back only the named ones.
            info.AddValue(this.GetType().ToString(), this, typeof(DeleteFirst));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", this.Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
            info.AddValue("Value1", form.numericUpDown1.Value);

        }

        public DeleteFirst(SerializationInfo info, StreamingContext ctxt)
        {
            this.Location = (Point)info.GetValue("Location1", typeof(Point));
            this.Size = (Size)info.GetValue("Size1", typeof(Size));
            sensors = (System.Collections.ArrayList)info.GetValue("Sensors1", typeof(System.Collections.ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name1", typeof(string));
            // The parent is the main form handed in as the stream's context, else the active form;
            // the registration below needs it.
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
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(block_PreviewKeyDown);
            selectionMark = new SelectionMark(new Rectangle(new Point(this.Width - 5, this.Height - 5), new Size(5, 5)), Color.Black);
            image = new Bitmap[] { Properties.Resources.remFirst, Properties.Resources.remFirst1 };
            setImage(false);

            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new Forms.DeleteFirstForm(this);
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
            if (parrent.drawLine)
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            form.Open();
        }
      
        #endregion

        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
                                //patikrina ar įvestas skırimo taškas neviršija išvedamo iš padavimo bloko matricos dydžio
            if (form.numericUpDown1.Value < data[0] - 1)
            {
                this.schema = schema;
                form.numericUpDown1.Maximum = data[0];
                packet = new int[1];
                packet[0] = (int)(data[0] - form.numericUpDown1.Value);
                return propageteToOutputForCheck();
            }
            else
            {
                return false;
            }   
        }

        public override bool processData(DataTable data)
        {

            // A count of 0, or one not below the row count, passes the table through unchanged.
            if (form.numericUpDown1.Value > 0 & form.numericUpDown1.Value < data.Rows.Count)
            {
                // Keeps the rows after the first count rows, so with 100 rows and a count of 10,
                // rows 11 to 100 remain. Clone copies only the columns, and ImportRow adds each
                // kept row.
                DataRow[] selectedrows = data.Select().Skip((int)form.numericUpDown1.Value).ToArray();
                objDataTable = data.Clone();
                foreach (DataRow row in selectedrows)
                {
                    objDataTable.ImportRow(row);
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
