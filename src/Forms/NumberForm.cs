/*
 * Settings dialog of a block that takes one number, numericUpDown1; the block's inputCheck lowers
 * its Maximum to what the data allows.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Forms
{
    public class NumberForm : BlockForm
    {
        public NumericUpDown numericUpDown1 = new NumericUpDown();
        Label label1 = new Label();

        public NumberForm(block block, string label, decimal minimum, decimal value)
            : base(block.blockName, new Size(260, 90))
        {
            label1.Text = label;
            label1.Location = new Point(12, 14);
            label1.Size = new Size(160, 15);

            numericUpDown1.Maximum = 100000;
            numericUpDown1.Minimum = minimum;
            numericUpDown1.Value = value;
            numericUpDown1.Location = new Point(176, 12);
            numericUpDown1.Size = new Size(72, 20);

            this.Controls.Add(label1);
            this.Controls.Add(numericUpDown1);
        }
    }
}
