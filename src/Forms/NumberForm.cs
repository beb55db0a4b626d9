/*
 * Settings dialog of a block that takes one number, numericUpDown1; the block's inputCheck lowers
 * its Maximum to what the data allows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Forms
{
    public class NumberForm : BlockForm
    {
        public NumericUpDown numericUpDown1 = new NumericUpDown();
        Label label1 = new Label();
        Button button1 = new Button();

        public NumberForm(block block, string label, decimal minimum, decimal value)
        {
            this.Text = block.blockName;
            this.ClientSize = new Size(260, 90);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;

            label1.Text = label;
            label1.Location = new Point(12, 14);
            label1.Size = new Size(160, 15);

            numericUpDown1.Maximum = 100000;
            numericUpDown1.Minimum = minimum;
            numericUpDown1.Value = value;
            numericUpDown1.Location = new Point(176, 12);
            numericUpDown1.Size = new Size(72, 20);

            button1.Text = "OK";
            button1.Location = new Point(173, 55);
            button1.Size = new Size(75, 23);
            button1.Click += new EventHandler(button1_Click);

            this.Controls.Add(label1);
            this.Controls.Add(numericUpDown1);
            this.Controls.Add(button1);
            this.AcceptButton = button1;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
