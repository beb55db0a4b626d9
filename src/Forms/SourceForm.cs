/*
 * Settings dialog of the source block. It reads a delimited text file with a header row (comma or
 * semicolon, numbers in invariant culture) and gives the block its table, with a leading AutoID
 * column numbered from 1, a schema with one COLUMN_NAME row per data column, and the row count.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Prediktor1.Forms
{
    public class SourceForm : BlockForm
    {
        source block;
        Button button1 = new Button();
        Label label1 = new Label();

        public SourceForm(source _block)
            : base(_block.blockName, new Size(320, 90))
        {
            block = _block;

            button1.Text = "Open file...";
            button1.Location = new Point(12, 12);
            button1.Size = new Size(100, 23);
            button1.Click += new EventHandler(button1_Click);

            label1.Text = "No file loaded";
            label1.Location = new Point(12, 42);
            label1.Size = new Size(296, 15);

            this.Controls.Add(button1);
            this.Controls.Add(label1);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileDialog o = new OpenFileDialog();
            o.Filter = "Text files (*.csv;*.txt)|*.csv;*.txt|All files (*.*)|*.*";
            o.Title = "Open data file";
            if (o.ShowDialog() == DialogResult.OK)
            {
                LoadFile(o.FileName);
            }
            o.Dispose();
        }

        /// <summary>
        /// A file that cannot be read shows a message, leaves the block as it was and returns
        /// false.
        /// </summary>
        public bool LoadFile(string path)
        {
            DataTable table = new DataTable();
            DataTable columns = new DataTable();
            try
            {
                string[] lines = File.ReadAllLines(path);
                char delimiter = lines[0].Contains(";") ? ';' : ',';
                table.Columns.Add("AutoID", typeof(int));
                columns.Columns.Add("COLUMN_NAME", typeof(string));
                foreach (string name in lines[0].Split(delimiter))
                {
                    table.Columns.Add(name.Trim(), typeof(double));
                    columns.Rows.Add(name.Trim());
                }
                for (int i = 1; i < lines.Length; i++)
                {
                    if (lines[i].Trim().Length == 0) continue;
                    string[] fields = lines[i].Split(delimiter);
                    if (fields.Length != columns.Rows.Count)
                        throw new FormatException("line " + (i + 1) + " does not match the header.");
                    DataRow row = table.NewRow();
                    row[0] = table.Rows.Count + 1;
                    for (int j = 0; j < fields.Length; j++)
                        row[j + 1] = double.Parse(fields[j], CultureInfo.InvariantCulture);
                    table.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot read " + path + ": " + ex.Message, block.blockName);
                return false;
            }

            block.objDataTable = table;
            block.schema = columns;
            block.packet = new int[] { table.Rows.Count };
            label1.Text = Path.GetFileName(path) + ": " + table.Rows.Count + " rows, " + columns.Rows.Count + " columns";
            block.parrent.check();
            return true;
        }
    }
}
