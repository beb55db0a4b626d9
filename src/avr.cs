/*
 * Shrinks a table by replacing consecutive runs of rows with one row of column averages, as a
 * block on the canvas. The run length comes from its dialog. inputCheck bounds that setting by the
 * upstream row count and stores the expected output row count in packet before propagating the
 * check. processData builds the averaged table in objDataTable, or passes the input through
 * unchanged, and hands it to pushData. The second constructor rebuilds a saved block and registers
 * it with the main form.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace Prediktor1
{
    [Serializable]
    public class avr : block, ISerializable
    {
        /// <summary>
        /// Dialog whose numericUpDown1 holds the group size used by both inputCheck and
        /// processData.
        /// </summary>
        public Forms.AverageForm form;
        public avr()
        { }
        public avr(int[] io, System.Drawing.Size size, System.Drawing.Point loc, int blockNo, Form1 _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {
            image = new Bitmap[]{ Properties.Resources.avr1 , Properties.Resources.avr11 };
            setImage(false);
            // The input is at mid-height on the left edge and the output at mid-height on the
            // right; with Height 40 both boxes start at y = 15.
            sensors.Add(new Sensor(new Rectangle(new Point(1, this.Height / 2 - 5), new Size(10, 10)), nodeType.input,new System.Collections.ArrayList(),new System.Collections.ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width-11, this.Height/2-5), new Size(10, 10)), nodeType.output, new System.Collections.ArrayList(), new System.Collections.ArrayList(), 2));

            this.DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Average " + blockNo.ToString();
            form = new Forms.AverageForm(this);
        }
        #region Serialize&Deserialize
        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {

            // The block is stored under its type name with six named values, and the
            // deserializing constructor reads back only the named ones.
            info.AddValue(this.GetType().ToString(), this, typeof(avr));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", this.Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
            info.AddValue("Value1", form.numericUpDown1.Value);

        }

        public avr(SerializationInfo info, StreamingContext ctxt)
        {
            this.Location = (Point)info.GetValue("Location1", typeof(Point));
            this.Size = (Size)info.GetValue("Size1", typeof(Size));
            sensors = (System.Collections.ArrayList)info.GetValue("Sensors1", typeof(System.Collections.ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name1", typeof(string));
            // The parent is the main form handed in as the stream's context, else the active form;
            // the registration calls below depend on it.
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
            image = new Bitmap[] { Properties.Resources.avr1, Properties.Resources.avr11 };
            setImage(false);

            this.DoubleClick += new EventHandler(blockDoubleClick);
            form = new Forms.AverageForm(this);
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
            form.numericUpDown1.Maximum = data[0];
            // packet[0] is the floor of the row count divided by the group size. For example, 100
            // rows grouped by 7 give 14. The setting must be below the row count minus one.
            if (form.numericUpDown1.Value < data[0] - 1)
            {

                this.schema = schema;
                packet = new int[1];
                packet[0] = (int)Math.Floor(data[0] / form.numericUpDown1.Value);
                return propageteToOutputForCheck();
            }
            else
            {
                return false;
            }
        }
        public override bool processData(DataTable data)
        {
            int groupBy = (int)form.numericUpDown1.Value;
            // A group size of 1 or less, or one not below the row count, sends the data on
            // unchanged through the else branch.
            if (groupBy > 1 && groupBy < data.Rows.Count)
            {
                DataTable output = new DataTable();
                DataTable blockdata = new DataTable();
                output = data.Clone();
                blockdata = data.Clone();
                int counter1 = 0;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    // counter1 counts the rows collected since the last flush. Once groupBy rows
                    // are collected they are averaged into one output row; a last, incomplete
                    // group is dropped, so the output has floor(rows / groupBy) rows.
                    blockdata.ImportRow(data.Rows[i]);
                    ++counter1;
                    if (counter1 == groupBy)
                    {

                        DataRow newrow;
                        newrow = output.NewRow();
                        foreach (DataColumn col1 in blockdata.Columns)
                        {
                            try
                            {
                                // AVG only works on numeric columns; when Compute throws, for
                                // instance on a text column, the group's first value for that
                                // column is copied instead.
                                newrow[col1.ColumnName] = blockdata.Compute("AVG([" + col1.ColumnName + "])", "");
                            }
                            catch
                            {
                                newrow[col1.ColumnName] = blockdata.Rows[0].ItemArray[blockdata.Columns[col1.ColumnName].Ordinal];
                            }
                        }
                        output.Rows.Add(newrow);

                        counter1 = 0;

                        // Clear removes the rows but keeps the columns, so the same table collects
                        // the next group.
                        blockdata.Clear();
                    }
                }
                objDataTable = output;
            }
            else
            {
                objDataTable = data;
            }
            return pushData();
        }
    }
}
