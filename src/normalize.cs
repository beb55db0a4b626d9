/*
 * A pipeline block that min-max scales the data columns of a table into one shared range.
 * processData first finds a single minimum and maximum across every column except AutoID. It then
 * copies each row into a new table, mapping every value by (v - min) / (max - min) and writing a
 * running count into the first column, and hands the table on with pushData. There is no settings
 * dialog, so double-click does nothing, and the shape check forwards the incoming row count as is.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using Prediktor1.Properties;

namespace Prediktor1
{
    [Serializable()]
    public class normalize : block, System.Runtime.Serialization.ISerializable
    {
        public normalize() { }
        public normalize(int[] io, Size size, Point loc, int blockNo, Form1 _parrent)
            : base(io, size, loc, blockNo, _parrent)
        {

            image = new Bitmap[2];
            image[0] = Resources.normalize;
            image[1] = Resources.normalize1;
            setImage();

            sensors.Add(new Sensor(new Rectangle(new Point(1, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.input, new ArrayList(), new ArrayList(), 1));
            sensors.Add(new Sensor(new Rectangle(new Point(this.Width - 11, (this.Height / 2 - 5)), new Size(10, 10)), nodeType.output, new ArrayList(), new ArrayList(), 2));
            DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Normalize " + blockNo;
        }

        // serialize
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(normalize));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
        }
        /// <summary>
        /// Loading constructor: restores position, size, sensors, number and name, binds to
        /// the stream's context (else Form.ActiveForm) as the parent Form1, and registers the block on its canvas, tooltip,
        /// block list and tree view.
        /// </summary>
        public normalize(System.Runtime.Serialization.SerializationInfo info,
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
            image[0] = Resources.normalize;
            image[1] = Resources.normalize1;
            setImage();

            this.DoubleClick += new EventHandler(blockDoubleClick);
            parrent.image.Controls.Add(this);
            SensorClick += new ClickHandler(parrent.b_SensorClick);
            parrent.tt.SetToolTip(this, blockName);
            parrent.blocks.Add(this); parrent.refreshTreeView();
        }

        private void blockDoubleClick(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Accepts only a positive row count and a schema table with at least one row; scaling
        /// keeps the shape, so the packet is forwarded unchanged.
        /// </summary>
        public override bool inputCheck(int[] data, DataTable schema, block sender)
        {
            if (data[0] > 0 && schema.Rows.Count > 0)
            {
                this.schema = schema;

                packet = data;
                return propageteToOutputForCheck();
            }
            else return false;
        }

        public override bool processData(DataTable data)
        {
            //find minimums and maximums in the data
            double min = double.MaxValue, max = double.MinValue, element = 0;
           
            // One min and one max for the whole table, not per column: columns ranging 1 to 5 and
            // 10 to 50 give min 1 and max 50.
            foreach (DataColumn dc in data.Columns)
            {
                if (dc.ColumnName != "AutoID")
                {
                    // Compute returns the aggregate boxed; the cast to double requires every
                    // non-AutoID column to hold doubles.
                    element = (double)data.Compute("Min([" + dc.ColumnName + "])", string.Empty);
                    if (element < min)
                        min = element;
                    element = (double)data.Compute("Max([" + dc.ColumnName + "])", string.Empty);
                    if (element > max)
                        max = element;
                }
            }

            //normalize data and create new datatable
            // Moves AutoID to index 0 of the source rows, so the loop starting at index 1 covers
            // only the data columns; the new table is cloned after it, in the same order.
            data.Columns["AutoID"].SetOrdinal(0);
            DataTable tbl = data.Clone();
            int it=1;
            foreach (DataRow dr in data.Rows)
            {
                DataRow newRow = tbl.NewRow();
                Object[] values = new Object[newRow.ItemArray.Length];

                for (int i = 1; i < dr.ItemArray.Length; i++)
                    values[i] = ((double)dr.ItemArray[i]-min)/(max-min);
                // Index 0 of the new row gets a running count starting at 1, whatever the source
                // ids were.
                values[0] = it;
                newRow.ItemArray = values;
                tbl.Rows.Add(newRow);
                it++;
            }
            objDataTable = tbl;
            return pushData();
        }
    }
}
