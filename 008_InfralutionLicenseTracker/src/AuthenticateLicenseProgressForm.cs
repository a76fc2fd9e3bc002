using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Controls;
using Infralution.Licensing;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Summary description for AuthenticateLicenseProgressForm.
    /// </summary>
    public class AuthenticateLicenseProgressForm : ProgressForm
    {
        /// <summary>
        /// Create a new progress dialog
        /// </summary>
        public AuthenticateLicenseProgressForm() : base()
        {
            // ProgressForm creates the cancel button, progress bar and label. This call only
            // applies this form's localized resources to them and sets the authentication message.
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            // Runs whether or not disposing is true, so the base form always releases its own
            // resources.
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticateLicenseProgressForm));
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
            //
            // Other properties
            //
            this.Message = "Authenticating License File";
            this.Name = "AuthenticateLicenseProgressForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
