/*
 * Base of the blocks' dialogs. A block keeps its dialog, so closing a dialog shown with Show only
 * hides it; a dialog shown with ShowDialog closes normally, which ends the modal loop and keeps the
 * form.
 */
using System.Windows.Forms;

namespace Prediktor1.Forms {
    public class BlockForm : Form {
        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.UserClosing && !this.Modal) {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
