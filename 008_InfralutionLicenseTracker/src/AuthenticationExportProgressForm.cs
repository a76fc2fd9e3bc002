using System.Windows.Forms;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
	/// <summary>
	/// A form that can be used to display progress when exporting multiple authorisations
	/// </summary>
	/// <remarks>
	/// The form supports both modal and (non modal) usage.  To use the form modally:
	/// <code>
	/// progressForm.ShowDialog();
	/// </code>
	/// </remarks>
	public class AuthenticationExportProgressForm : ProgressForm
	{
        private System.ComponentModel.IContainer components;

        #region constructor / destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public AuthenticationExportProgressForm()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // InitializeComponent here never creates the container, so it can still be null at
                // disposal.
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        } 
        #endregion

        #region Designer generated code
        /// <summary>
        /// Applies resources to the controls inherited from ProgressForm and sets the message shown
        /// during the export.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationExportProgressForm));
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
            // AuthenticationExportProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.Message = "Exporting Authentications";
            this.Name = "AuthenticationExportProgressForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        } 
        #endregion
	}
}
