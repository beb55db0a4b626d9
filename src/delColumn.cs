/*
 * Removes chosen columns from the table passing through, as a block on the canvas. inputCheck
 * refills the dialog's first list with the upstream schema's COLUMN_NAME values not in the second
 * list. It then strips the columns named in the second list from a copy of that schema and forwards
 * the unchanged row counts. processData later removes the same columns from a copy of the data, so
 * the second list governs both the check and the run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace Prediktor1
{
    [Serializable]
    public class delColumn : block, ISerializable
    {
        public Forms.RemoveColumns form;
        public delColumn()
        { }
        public delColumn(int[] io, System.Drawing.Size size, System.Drawing.Point loc, int blockNo, Form1 _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {
            image = new Bitmap[] { Properties.Resources.delCol, Properties.Resources.delCol1 };
            setImage(false);
            // The input is at mid-height on the left edge and the output at mid-height on the
            // right.
            sensors.Add(new Sensor(new Rectangle(new Point(1, this.Height / 2 - 5), new Size(10, 10)), nodeType.input, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, this.Height / 2 - 5), new Size(10, 10)), nodeType.output, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 2));

            this.DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Delete Columns " + blockNo.ToString();
            form = new Forms.RemoveColumns(this);

        }
        #region Serialize&Deserialize
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {

            info.AddValue(this.GetType().ToString(), this, typeof(delColumn));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", this.Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);

        }

        public delColumn(SerializationInfo info, StreamingContext ctxt)
        {
            this.Location = (Point)info.GetValue("Location1", typeof(Point));
            this.Size = (Size)info.GetValue("Size1", typeof(Size));
            sensors = (System.Collections.ArrayList)info.GetValue("Sensors1", typeof(System.Collections.ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name1", typeof(string));
            // The parent is the main form handed in as the stream's context, else the active form.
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
            image = new Bitmap[] { Properties.Resources.delCol, Properties.Resources.delCol1 };
            setImage(false);

            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new Forms.RemoveColumns(this);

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
        public override bool inputCheck(int[] data, DataTable s, block sender)
        {
            try
            {
                // Failures while reading COLUMN_NAME, such as a schema lacking that column, are
                // swallowed and leave the list as far as it was filled.
                form.listBox1.Items.Clear();
                foreach (DataRow row in s.Rows)
                {
                    if (!form.listBox2.Items.Contains(row["COLUMN_NAME"]))
                        form.listBox1.Items.Add(row["COLUMN_NAME"]);
                }
            }
            catch
            {
            }

            // The removals below work on a copy, so the caller's schema keeps its rows.
            schema = s.Copy();
            if (form.listBox1.Items.Count > 0)
            {
                // Walking backwards keeps the indices of rows not yet visited valid as rows are
                // removed.
                for (int i = schema.Rows.Count - 1; i >= 0; i--)
                {

                    if (form.listBox2.Items.Contains(schema.Rows[i]["COLUMN_NAME"]))
                    {
                        schema.Rows.Remove(schema.Rows[i]);
                    }
                }
                // Dropping columns leaves the row counts as they are, so the incoming packet is
                // forwarded unchanged.
                packet = data;
                return propageteToOutputForCheck();
            }
            else
            {
                return false;
            }
        }
        public override bool processData(DataTable data)
        {

            // Columns are removed from a copy, so the incoming table keeps them. Columns.Remove
            // throws ArgumentException for a name the table lacks.
            data = data.Copy();
            foreach (string item in form.listBox2.Items)
            {
                data.Columns.Remove(item);
            }
            objDataTable = data;
            return pushData();
        }
    }
}
