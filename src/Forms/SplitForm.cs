/*
 * Settings dialog of the split block: numericUpDown1 is the number of rows sent to the first
 * output; label2 shows the row count of the second output from the last check.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Forms
{
    public class SplitForm : NumberForm
    {
        public Label label2 = new Label();

        // The first output needs at least one row.
        public SplitForm(split block)
            : base(block, "Rows to the first output:", 1, 1)
        {
            this.ClientSize = new Size(260, 110);
            okButton.Location = new Point(173, 75);

            label2.Text = "Row count : ";
            label2.Location = new Point(12, 44);
            label2.Size = new Size(236, 15);
            this.Controls.Add(label2);
        }
    }
}
