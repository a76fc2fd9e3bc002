using System.Windows.Forms;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Progress form shown while the authentication limits of license keys are set. The
    /// cancellation button, progress bar and label are inherited from ProgressForm.
    /// </summary>
    public class AuthenticationLimitsProgressForm : ProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The default constructor
        /// </summary>
        public AuthenticationLimitsProgressForm()
        {
            // The base constructor runs first, so the inherited controls already exist when their
            // resources are applied.
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationLimitsProgressForm));
            this.SuspendLayout();
            // 
            // cancellationButton
            // 
            resources.ApplyResources(this.cancellationButton, "cancellationButton");
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Message = "Setting Authentication Limits";
            this.Name = "AuthenticationLimitsProgressForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
