/*
 * Settings dialog of the delete-first block: numericUpDown1 is the number of leading rows dropped.
 */
namespace Prediktor1.Forms
{
    public class DeleteFirstForm : NumberForm
    {
        // 0 passes the table through.
        public DeleteFirstForm(DeleteFirst block)
            : base(block, "Rows to delete from the start:", 0, 1)
        {
        }
    }
}
