/*
 * Window of the scope block: plots columns of the last table it received against the row number.
 * listBox1 lists the table's columns (without AutoID) and listBox2 the plotted ones; after AddCols
 * every column is plotted. A column is added to the plot with > or a double-click in listBox1, and
 * taken off with < or a double-click in listBox2.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace Prediktor1.Forms
{
    /// <summary>
    /// Shows the scope block's last table as a line chart. AddCols stores the table, fills both
    /// lists with its column names except AutoID and plots them all; the arrow buttons and
    /// double-clicks then change listBox2, after which plot redraws one curve per listed column
    /// from the stored table. The form is built without BlockForm's OK button, so button3 closes
    /// it, and BlockForm's closing rule then hides a form that was not shown modally.
    /// </summary>
    public class ScopeForm : BlockForm
    {
        scope block;
        /// <summary>
        /// Null until the first AddCols, which is why plot returns early before any data arrives.
        /// </summary>
        DataTable table;
        public ListBox listBox1 = new ListBox();
        public ListBox listBox2 = new ListBox();
        ZedGraphControl zedGraphControl1 = new ZedGraphControl();
        Panel panel1 = new Panel();
        System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
        System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
        Button button1 = new Button();
        Button button2 = new Button();
        Button button3 = new Button();
        /// <summary>
        /// Curve colours are taken in turn and wrap around: the ninth plotted column gets Blue
        /// again, as 8 % 8 is 0.
        /// </summary>
        static Color[] colors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Magenta, Color.Black };

        /// <summary>
        /// Uses BlockForm's parameterless constructor, so the title, size and closing button are
        /// all set here.
        /// </summary>
        public ScopeForm(scope _block)
        {
            block = _block;
            this.Text = block.blockName;
            this.ClientSize = new Size(700, 420);
            this.StartPosition = FormStartPosition.CenterParent;

            zedGraphControl1.Dock = DockStyle.Fill;
            zedGraphControl1.GraphPane.Title.Text = block.blockName;
            zedGraphControl1.GraphPane.XAxis.Title.Text = "Row";
            zedGraphControl1.GraphPane.YAxis.Title.Text = "Value";

            panel1.Dock = DockStyle.Right;
            panel1.Width = 160;
            label1.Text = "Columns";
            label1.Location = new Point(8, 8);
            label1.Size = new Size(144, 15);
            listBox1.Location = new Point(8, 26);
            listBox1.Size = new Size(144, 130);
            listBox1.DoubleClick += new EventHandler(button1_Click);
            button1.Text = ">";
            button1.Location = new Point(8, 160);
            button1.Size = new Size(68, 23);
            button1.Click += new EventHandler(button1_Click);
            button2.Text = "<";
            button2.Location = new Point(84, 160);
            button2.Size = new Size(68, 23);
            button2.Click += new EventHandler(button2_Click);
            label2.Text = "Plotted";
            label2.Location = new Point(8, 190);
            label2.Size = new Size(144, 15);
            listBox2.Location = new Point(8, 208);
            listBox2.Size = new Size(144, 130);
            listBox2.DoubleClick += new EventHandler(button2_Click);
            button3.Text = "OK";
            button3.Location = new Point(77, 385);
            button3.Size = new Size(75, 23);
            button3.Click += new EventHandler(button3_Click);
            panel1.Controls.AddRange(new Control[] { label1, listBox1, button1, button2, label2, listBox2, button3 });

            // The filling graph is added before the right-docked panel; WinForms docks later-added
            // controls first, so the graph takes only the space the panel leaves.
            this.Controls.Add(zedGraphControl1);
            this.Controls.Add(panel1);
        }

        /// <summary>
        /// Keeps the table and plots all of its columns except AutoID.
        /// </summary>
        public void AddCols(DataTable data)
        {
            table = data;
            listBox1.Items.Clear();
            listBox2.Items.Clear();
            // Both lists start with the same names, so every column is plotted and the > button
            // has nothing to add until one is taken off.
            foreach (DataColumn dc in data.Columns)
            {
                if (dc.ColumnName != "AutoID")
                {
                    listBox1.Items.Add(dc.ColumnName);
                    listBox2.Items.Add(dc.ColumnName);
                }
            }
            plot();
        }

        public void ClearLineGraph()
        {
            // Removes every curve and repaints; the stored table and both lists stay as they are.
            zedGraphControl1.GraphPane.CurveList.Clear();
            zedGraphControl1.Invalidate();
        }

        // One line per column in listBox2, x is the row number from 1.
        private void plot()
        {
            ClearLineGraph();
            if (table == null) return;
            int c = 0;
            foreach (string name in listBox2.Items)
            {
                PointPairList points = new PointPairList();
                for (int i = 0; i < table.Rows.Count; i++)
                    points.Add(i + 1, Convert.ToDouble(table.Rows[i][name]));
                zedGraphControl1.GraphPane.AddCurve(name, points, colors[c++ % colors.Length], SymbolType.None);
            }
            // AxisChange rescales the axes to the new curves before the repaint.
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The Contains check keeps a column from being plotted twice.
            if (listBox1.SelectedItem != null && !listBox2.Items.Contains(listBox1.SelectedItem))
            {
                listBox2.Items.Add(listBox1.SelectedItem);
                plot();
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            if (listBox2.SelectedItem != null)
            {
                // Only the curve goes; the name stays in listBox1.
                listBox2.Items.Remove(listBox2.SelectedItem);
                plot();
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
