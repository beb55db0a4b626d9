/*
 * Implements the text-file block: an end block with one input sensor that writes incoming tables
 * to a delimited text file, in the format the source block reads (a header row, comma-separated
 * values in invariant culture, no AutoID column). Double-clicking asks for the file name, which is
 * saved with the diagram. The checks follow the scope block.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;
using Prediktor1.Classes;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Prediktor1
{
    [Serializable]
    public class textFile : block, ISerializable
    {
        /// <summary>
        /// File that processData writes; empty until one is chosen.
        /// </summary>
        public string fileName = "";

        public textFile() : base() { }
        public textFile(int[] io, Size size, Point loc, int blockNo, Form1 _parrent) : base(io, size, loc, blockNo, _parrent)
        {
            image = new Bitmap[] { Properties.Resources.textFile, Properties.Resources.textFile1 };
            setImage(false);
            // The single input sensor, number 1, sits 1 pixel in from the left edge, centred
            // vertically.
            sensors.Add(new Sensor(new Rectangle(new Point(1, this.Height / 2 - 5), new Size(10, 10)), nodeType.input, new ArrayList(), new ArrayList(), 1));

            this.DoubleClick += new EventHandler(blockDoubleClick);
            blockName = "Text file " + blockNo.ToString();
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue(this.GetType().ToString(), this, typeof(textFile));
            info.AddValue("Location1", this.Location);
            info.AddValue("Size1", this.Size);
            info.AddValue("Sensors1", sensors);
            info.AddValue("Number", blockNr);
            info.AddValue("Name1", blockName);
            info.AddValue("FileName1", fileName);
        }
        public textFile(SerializationInfo info, StreamingContext ctxt)
            : base()
        {
            this.Location = (Point)info.GetValue("Location1", typeof(Point));
            this.Size = (Size)info.GetValue("Size1", typeof(Size));
            sensors = (ArrayList)info.GetValue("Sensors1", typeof(ArrayList));
            blockNr = (int)info.GetValue("Number", typeof(int));
            blockName = (string)info.GetValue("Name1", typeof(string));
            fileName = (string)info.GetValue("FileName1", typeof(string));
            // The owner is the main window handed in as the stream's context, else the active form.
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

            image = new Bitmap[] { Properties.Resources.textFile, Properties.Resources.textFile1 };
            setImage(false);
            this.DoubleClick += new EventHandler(blockDoubleClick);

            parrent.image.Controls.Add(this);

            this.SensorClick += new block.ClickHandler(parrent.b_SensorClick);

            parrent.tt.SetToolTip(this, blockName);
            parrent.blocks.Add(this);

            parrent.refreshTreeView();
        }

        /// <summary>
        /// Asks where to write; cancelling keeps the previous file name.
        /// </summary>
        public override void openForm()
        {
            SaveFileDialog s = new SaveFileDialog();
            s.DefaultExt = "csv";
            s.Filter = "Text files (*.csv)|*.csv|All files (*.*)|*.*";
            s.AddExtension = true;
            s.Title = "Where do you want to write the data?";
            if (s.ShowDialog() == DialogResult.OK)
            {
                fileName = s.FileName;
            }
            s.Dispose();
        }

        private void blockDoubleClick(object sender, EventArgs e)
        {
            // In line-drawing mode the double-click first acts as a left click at (0,0) on the
            // connection handler; then the file dialog opens.
            if (parrent.drawLine)
            {
                parrent.Mark_MouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            openForm();
        }

        /// <summary>
        /// With no output sensor there is nothing further to check.
        /// </summary>
        public override bool propageteToOutputForCheck()
        {
            return true;
        }

        /// <summary>
        /// Same rule as the scope: a positive row count and a schema with columns.
        /// </summary>
        public override bool inputCheck(Int32[] data, DataTable schema, block sender)
        {
            if (data[0] > 0 && schema.Columns.Count > 0)
            {
                this.isOk = true;
                return true;
            }
            return false;
        }

        public override bool processData(DataTable data)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                parrent.tbLog.Text += "Error: " + this.blockName + " - no file chosen, double-click the block to choose one!\r\n";
                return false;
            }
            // AutoID is left out; the source block numbers the rows again when it reads the file.
            List<DataColumn> columns = data.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "AutoID").ToList();
            try
            {
                using (StreamWriter w = new StreamWriter(fileName))
                {
                    w.WriteLine(string.Join(",", columns.Select(c => c.ColumnName)));
                    foreach (DataRow dr in data.Rows)
                    {
                        // "R" writes doubles so that they read back to the same value.
                        w.WriteLine(string.Join(",", columns.Select(c => dr[c] is double
                            ? ((double)dr[c]).ToString("R", CultureInfo.InvariantCulture)
                            : Convert.ToString(dr[c], CultureInfo.InvariantCulture))));
                    }
                }
            }
            catch (Exception ex)
            {
                parrent.tbLog.Text += "Error: " + this.blockName + " - cannot write " + fileName + ": " + ex.Message + "\r\n";
                return false;
            }
            return true;
        }
    }
}
