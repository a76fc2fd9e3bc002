using System.Windows.Forms;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog asking whether to import only the authentications that changed on the
    /// authentication server since the last import, or all of them.
    /// </summary>
    public class AuthenticationImportDialog : BaseForm
    {
        #region Member Variables

        private Label _explanationLabel;
        private RadioButton _changedButton;
        private RadioButton _allButton;
        private Button _okButton;
        private Button _cancelButton;
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// Create a new dialog
        /// </summary>
        public AuthenticationImportDialog()
        {
            InitializeComponent();
        }

        #region Public Interface

        /// <summary>
        /// True to import all authentications, false to import only those changed since the last import
        /// </summary>
        public bool ImportAll
        {
            get { return _allButton.Checked; }
            set
            {
                _allButton.Checked = value;
                _changedButton.Checked = !value;
            }
        }

        #endregion

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationImportDialog));
            this._explanationLabel = new System.Windows.Forms.Label();
            this._changedButton = new System.Windows.Forms.RadioButton();
            this._allButton = new System.Windows.Forms.RadioButton();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this._explanationLabel, "_explanationLabel");
            this._explanationLabel.Name = "_explanationLabel";
            resources.ApplyResources(this._changedButton, "_changedButton");
            this._changedButton.Checked = true;
            this._changedButton.Name = "_changedButton";
            resources.ApplyResources(this._allButton, "_allButton");
            this._allButton.Name = "_allButton";
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // AuthenticationImportDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._explanationLabel);
            this.Controls.Add(this._changedButton);
            this.Controls.Add(this._allButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Name = "AuthenticationImportDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
