/*
 * Settings dialog of the alternate block: numericUpDown1 is the step n; every n-th row is kept.
 */
namespace Prediktor1.Forms
{
    public class AlternateForm : NumberForm
    {
        // The block divides by the value, so it starts at 1.
        public AlternateForm(alt block)
            : base(block, "Keep every n-th row, n:", 1, 2)
        {
        }
    }
}
