using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Licensing;
using Infralution.VirtualData;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Form to display the progress of importing sales records
    /// </summary>
    public class SaleImportProgressForm : ProgressForm
    {
        /// <summary>
        /// Nothing in InitializeComponent assigns this, so it stays null and Dispose only runs the
        /// base cleanup.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Constructs a new instance of the progress form
        /// </summary>
        public SaleImportProgressForm()
        {
            // The importer is given this form as the progress display during an import. The
            // loading message is set at design time.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaleImportProgressForm));
            this.SuspendLayout();
            // 
            // SaleImportProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.Message = "Loading Sales Data...";
            this.Name = "SaleImportProgressForm";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
