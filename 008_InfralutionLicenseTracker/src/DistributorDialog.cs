using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Common;
using Infralution.Controls;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog for editing the details of a distributor: its name, comments and the XML definitions
    /// of the importers for its sales and evaluations.
    /// </summary>
    public class DistributorDialog : BaseForm
    {
        #region Member Variables

        private Label _nameLabel;
        private TextBox _nameText;
        private Label _commentsLabel;
        private TextBox _commentsText;
        private Label _saleImporterLabel;
        private TextBox _saleImporterText;
        private Label _evaluationImporterLabel;
        private TextBox _evaluationImporterText;
        private Button _okButton;
        private Button _cancelButton;
        private System.ComponentModel.IContainer components = null;

        private Distributor _distributor;

        #endregion

        /// <summary>
        /// Create a new dialog
        /// </summary>
        public DistributorDialog()
        {
            InitializeComponent();
        }

        #region Public Interface

        /// <summary>
        /// Show the dialog to edit the given distributor. OK saves the changes.
        /// </summary>
        public void ShowDialog(Distributor distributor)
        {
            _distributor = distributor;
            _distributor.Edit();
            _nameText.Text = _distributor.Name;
            _commentsText.Text = (string)_distributor["Comments"];
            _saleImporterText.Text = _distributor.SaleImporterDefinition;
            _evaluationImporterText.Text = _distributor.EvaluationImporterDefinition;
            ShowDialog();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Save the changes on OK, discard them otherwise
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_distributor == null) return;
            if (DialogResult == DialogResult.OK)
            {
                try
                {
                    if (_nameText.Text.Trim().Length == 0)
                    {
                        throw new ArgumentException(new ComponentResourceManager(typeof(DistributorDialog)).GetString("NullNameMsg"));
                    }
                    _distributor.Name = _nameText.Text.Trim();
                    _distributor["Comments"] = StringUtilities.BlankToNull(_commentsText.Text);
                    _distributor.SaleImporterDefinition = StringUtilities.BlankToNull(_saleImporterText.Text);
                    _distributor.EvaluationImporterDefinition = StringUtilities.BlankToNull(_evaluationImporterText.Text);
                    // a definition that cannot be read is refused here rather than at import
                    Importer.Load(_distributor.SaleImporterDefinition, _distributor);
                    Importer.Load(_distributor.EvaluationImporterDefinition, _distributor);
                    _distributor.Update(true);
                }
                catch (Exception ex)
                {
                    MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.DataErrorMsg, ex.Message);
                    e.Cancel = true;
                }
            }
            else
            {
                _distributor.CancelUpdate();
            }
            base.OnClosing(e);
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DistributorDialog));
            this._nameLabel = new System.Windows.Forms.Label();
            this._nameText = new System.Windows.Forms.TextBox();
            this._commentsLabel = new System.Windows.Forms.Label();
            this._commentsText = new System.Windows.Forms.TextBox();
            this._saleImporterLabel = new System.Windows.Forms.Label();
            this._saleImporterText = new System.Windows.Forms.TextBox();
            this._evaluationImporterLabel = new System.Windows.Forms.Label();
            this._evaluationImporterText = new System.Windows.Forms.TextBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this._nameLabel, "_nameLabel");
            this._nameLabel.Name = "_nameLabel";
            resources.ApplyResources(this._nameText, "_nameText");
            this._nameText.Name = "_nameText";
            resources.ApplyResources(this._commentsLabel, "_commentsLabel");
            this._commentsLabel.Name = "_commentsLabel";
            this._commentsText.AcceptsReturn = true;
            resources.ApplyResources(this._commentsText, "_commentsText");
            this._commentsText.Name = "_commentsText";
            resources.ApplyResources(this._saleImporterLabel, "_saleImporterLabel");
            this._saleImporterLabel.Name = "_saleImporterLabel";
            this._saleImporterText.AcceptsReturn = true;
            resources.ApplyResources(this._saleImporterText, "_saleImporterText");
            this._saleImporterText.Name = "_saleImporterText";
            resources.ApplyResources(this._evaluationImporterLabel, "_evaluationImporterLabel");
            this._evaluationImporterLabel.Name = "_evaluationImporterLabel";
            this._evaluationImporterText.AcceptsReturn = true;
            resources.ApplyResources(this._evaluationImporterText, "_evaluationImporterText");
            this._evaluationImporterText.Name = "_evaluationImporterText";
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // DistributorDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._nameLabel);
            this.Controls.Add(this._nameText);
            this.Controls.Add(this._commentsLabel);
            this.Controls.Add(this._commentsText);
            this.Controls.Add(this._saleImporterLabel);
            this.Controls.Add(this._saleImporterText);
            this.Controls.Add(this._evaluationImporterLabel);
            this.Controls.Add(this._evaluationImporterText);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DistributorDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
