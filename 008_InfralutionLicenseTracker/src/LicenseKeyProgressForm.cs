using System;
using System.Windows.Forms;
using System.Data.OleDb;

using Infralution.Controls;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Progress indicator shown while license keys are generated.
    /// </summary>
    public class LicenseKeyProgressForm : Infralution.Controls.ProgressForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The message text and layout come from the designer code and resources below. The
        /// progress bar, label and cancellation button are inherited from ProgressForm, which the
        /// designer code only restyles here.
        /// </summary>
        public LicenseKeyProgressForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseKeyProgressForm));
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
            // LicenseKeyProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.Message = "Generating License Keys";
            this.Name = "LicenseKeyProgressForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
