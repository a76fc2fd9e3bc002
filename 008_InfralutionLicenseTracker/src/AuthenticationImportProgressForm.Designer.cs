namespace Infralution.LicenseTracker
{
    partial class AuthenticationImportProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationImportProgressForm));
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
            // AuthenticationImportProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.Message = "Importing Authentications";
            this.Name = "AuthenticationImportProgressForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
