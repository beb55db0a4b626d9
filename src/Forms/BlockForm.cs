/*
 * Base of the blocks' dialogs. A block keeps its dialog, so closing a dialog shown with Show only
 * hides it; a dialog shown with ShowDialog closes normally, which ends the modal loop and keeps the
 * form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Prediktor1.Forms {
    public class BlockForm : Form {
        /// <summary>
        /// Closes the dialog; only fixed dialogs have it.
        /// </summary>
        protected Button okButton;

        public BlockForm() { }

        /// <summary>
        /// A fixed dialog titled text, with the OK button in its lower right corner, after the
        /// dialog's own controls in the tab order.
        /// </summary>
        public BlockForm(string text, Size clientSize) {
            this.Text = text;
            this.ClientSize = clientSize;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;

            okButton = new Button();
            okButton.Text = "OK";
            okButton.Size = new Size(75, 23);
            okButton.Location = new Point(clientSize.Width - 87, clientSize.Height - 35);
            okButton.TabIndex = 100;
            okButton.Click += delegate { this.Close(); };
            this.Controls.Add(okButton);
            this.AcceptButton = okButton;
        }

        /// <summary>
        /// Shows the dialog modally for a double-click on its block; when the block's openForm
        /// already shows it, it is brought forward instead, as a visible form cannot become a dialog.
        /// </summary>
        public void Open() {
            if (this.Visible) this.Activate();
            else {
                // a dialog that was shown and hidden is still an open form, which ShowDialog disables
                if (this.IsHandleCreated) this.DestroyHandle();
                this.ShowDialog();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);
            if (e.CloseReason == CloseReason.UserClosing && !this.Modal) {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
