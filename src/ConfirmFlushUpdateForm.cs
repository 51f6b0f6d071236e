using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor {
    /// <summary>
    /// Asks whether pending changes are to be updated, kept pending or deleted
    /// </summary>
    public partial class ConfirmFlushUpdateForm : Controls.IxdavoForm {
        /// <summary>
        /// The constructor of the confirmation form.
        /// </summary>
        public ConfirmFlushUpdateForm() {
            this.InitializeComponent();
            this.InitializeControl();
        }

        /// <summary>
        /// The click event member function of the [Yes] button
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event argument</param>
        private void
        buttonYes_Click(object sender, System.EventArgs e) {
        }

        /// <summary>
        /// The click event member function of the [No] button
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event argument</param>
        private void
        buttonNo_Click(object sender, System.EventArgs e) {
        }

        /// <summary>
        /// The member function that initializes the controls
        /// </summary>
        private void
        InitializeControl() {
            this.Text = this.ProductName;
            this.pictureBoxSysIcon.Image = SystemIcons.Question.ToBitmap();

            // Update is the default, so OperationMode returns Update unless the user picks another
            // option.
            this.radioButtonUpdate.Checked = true;
        }

        /// <summary>
        /// Meant to be read after the dialog closes.
        /// </summary>
        public ConfirmFlushUpdateOperationMode OperationMode {
            get {
                // Anything other than Update or Pending is reported as Delete, including the case
                // where no radio button is checked.
                if (this.radioButtonUpdate.Checked) {
                    return ConfirmFlushUpdateOperationMode.Update;
                } else if (this.radioButtonPending.Checked) {
                    return ConfirmFlushUpdateOperationMode.Pending;
                } else {
                    return ConfirmFlushUpdateOperationMode.Delete;
                }
            }
        }
    }
}
