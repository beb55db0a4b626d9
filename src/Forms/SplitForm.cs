/*
 * Settings dialog of the split block: numericUpDown1 is the number of rows sent to the first
 * output; label2 shows the row count of the second output from the last check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Forms
{
    public class SplitForm : BlockForm
    {
        split block;
        public NumericUpDown numericUpDown1 = new NumericUpDown();
        Label label1 = new Label();
        public Label label2 = new Label();
        Button button1 = new Button();

        public SplitForm(split _block)
        {
            block = _block;
            this.Text = block.blockName;
            this.ClientSize = new Size(260, 110);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;

            label1.Text = "Rows to the first output:";
            label1.Location = new Point(12, 14);
            label1.Size = new Size(160, 15);

            // The first output needs at least one row; inputCheck lowers Maximum.
            numericUpDown1.Maximum = 100000;
            numericUpDown1.Minimum = 1;
            numericUpDown1.Value = 1;
            numericUpDown1.Location = new Point(176, 12);
            numericUpDown1.Size = new Size(72, 20);

            label2.Text = "Row count : ";
            label2.Location = new Point(12, 44);
            label2.Size = new Size(236, 15);

            button1.Text = "OK";
            button1.Location = new Point(173, 75);
            button1.Size = new Size(75, 23);
            button1.Click += new EventHandler(button1_Click);

            this.Controls.Add(label1);
            this.Controls.Add(numericUpDown1);
            this.Controls.Add(label2);
            this.Controls.Add(button1);
            this.AcceptButton = button1;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
