/*
 * Settings dialog of the average block: numericUpDown1 is the number of rows averaged into one.
 */
namespace Prediktor1.Forms
{
    public class AverageForm : NumberForm
    {
        // The block divides by the value, so it starts at 1.
        public AverageForm(avr block)
            : base(block, "Rows in a group:", 1, 2)
        {
        }
    }
}
