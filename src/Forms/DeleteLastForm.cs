/*
 * Settings dialog of the delete-last block: numericUpDown1 is the number of trailing rows dropped.
 */
namespace Prediktor1.Forms
{
    public class DeleteLastForm : NumberForm
    {
        // 0 passes the table through.
        public DeleteLastForm(DeleteLast block)
            : base(block, "Rows to delete from the end:", 0, 1)
        {
        }
    }
}
