/*
 * Edits one customer through text boxes bound to its properties. ShowDialog(Customer) stores the
 * customer and calls BindData, which starts an edit before the modal dialog opens. OnClosing ends
 * that edit: an OK result commits it with Update(true), and any other result calls CancelUpdate.
 * If the commit throws, the error is shown and the dialog stays open so the user can retry or
 * cancel. Callers must use ShowDialog(Customer) rather than the inherited ShowDialog, or no
 * customer is bound and closing neither commits nor cancels anything.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Common;
using Infralution.LicenseTracker.Properties;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog for editing the details of a customer.
    /// </summary>
    public class CustomerDialog : BaseForm
    {
        /// <summary>
        /// The OK and Cancel buttons set DialogResult when clicked, which is the value OnClosing
        /// branches on.
        /// </summary>
        private Button _cancelButton;
        private Button _okButton;
        private TextBox _phoneText;
        private TextBox _faxText;
        private TextBox _countryText;
        private TextBox _codeText;
        private TextBox _cityText;
        private TextBox _addressText;
        private TextBox _companyText;
        private Label _phoneLabel;
        private Label _faxLabel;
        private Label _countryLabel;
        private Label _codeLabel;
        private Label _cityLabel;
        private Label _addressLabel;
        private Label _companyLabel;
        private TextBox _lastNameText;
        private Label _lastNameLabel;
        private TextBox _firstNameText;
        private Label _firstNameLabel;
        private TextBox _stateText;
        private Label _stateLabel;
        private TextBox _emailText;
        private Label _emailLabel;
        private TextBox _salutationText;
        private Label _salutationLabel;
        private TextBox _commentsText;
        private Label _commentsLabel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The customer
        /// </summary>
        private Customer _customer;

        public CustomerDialog()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Show the customer dialog
        /// </summary>
        /// <param name="customer"></param>
        public void ShowDialog(Customer customer)
        {
            // Set before BindData, because the bindings and OnClosing both read this field.
            _customer = customer;
            BindData();
            base.ShowDialog();
        }


        /// <summary>
        /// Bind the customer data to the dialog
        /// </summary>
        private void BindData()
        {
            // Edit is called before any binding is added, so every value typed into the boxes
            // belongs to the edit that OnClosing later commits or cancels.
            _customer.Edit();
            _lastNameText.DataBindings.Add(new Binding("Text", _customer, "LastName"));
            _firstNameText.DataBindings.Add(new Binding("Text", _customer, "FirstName"));
            _salutationText.DataBindings.Add(new Binding("Text", _customer, "Salutation"));
            _companyText.DataBindings.Add(new Binding("Text", _customer, "Company"));
            _phoneText.DataBindings.Add(new Binding("Text", _customer, "Phone"));
            _faxText.DataBindings.Add(new Binding("Text", _customer, "Fax"));
            // Some control names differ from the properties they bind to: the address box binds to
            // Street and the code box binds to ZIP.
            _addressText.DataBindings.Add(new Binding("Text", _customer, "Street"));
            _cityText.DataBindings.Add(new Binding("Text", _customer, "City"));
            _stateText.DataBindings.Add(new Binding("Text", _customer, "State"));
            _countryText.DataBindings.Add(new Binding("Text", _customer, "Country"));
            _codeText.DataBindings.Add(new Binding("Text", _customer, "ZIP"));
            _emailText.DataBindings.Add(new Binding("Text", _customer, "Email"));
            _commentsText.DataBindings.Add(new Binding("Text", _customer, "Comments"));
        }

        /// <summary>
        /// Handle closing of the dialog
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // With no customer there is no pending edit, so the base closing handling is skipped
            // as well.
            if (_customer == null) return;
            // Closing with the window's close box rather than a button gives a result other than
            // OK, so it takes the cancel path.
            if (DialogResult == DialogResult.OK)
            {
                try
                {
                    _customer.Update(true);
                }
                catch (Exception ex)
                {
                    MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.DataErrorMsg, ex.Message);
                    // Cancelling the close keeps the edit open and the entered values intact, so
                    // the user can correct them and press OK again.
                    e.Cancel = true;
                }
            }
            else
            {
                _customer.CancelUpdate();
            }
            // Still called after a failed update, so base handlers and Closing subscribers see
            // e.Cancel already set.
            base.OnClosing(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomerDialog));
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._phoneText = new System.Windows.Forms.TextBox();
            this._faxText = new System.Windows.Forms.TextBox();
            this._countryText = new System.Windows.Forms.TextBox();
            this._codeText = new System.Windows.Forms.TextBox();
            this._cityText = new System.Windows.Forms.TextBox();
            this._addressText = new System.Windows.Forms.TextBox();
            this._companyText = new System.Windows.Forms.TextBox();
            this._phoneLabel = new System.Windows.Forms.Label();
            this._faxLabel = new System.Windows.Forms.Label();
            this._countryLabel = new System.Windows.Forms.Label();
            this._codeLabel = new System.Windows.Forms.Label();
            this._cityLabel = new System.Windows.Forms.Label();
            this._addressLabel = new System.Windows.Forms.Label();
            this._companyLabel = new System.Windows.Forms.Label();
            this._lastNameText = new System.Windows.Forms.TextBox();
            this._lastNameLabel = new System.Windows.Forms.Label();
            this._firstNameText = new System.Windows.Forms.TextBox();
            this._firstNameLabel = new System.Windows.Forms.Label();
            this._stateText = new System.Windows.Forms.TextBox();
            this._stateLabel = new System.Windows.Forms.Label();
            this._emailText = new System.Windows.Forms.TextBox();
            this._emailLabel = new System.Windows.Forms.Label();
            this._salutationText = new System.Windows.Forms.TextBox();
            this._salutationLabel = new System.Windows.Forms.Label();
            this._commentsText = new System.Windows.Forms.TextBox();
            this._commentsLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            // 
            // _phoneText
            // 
            resources.ApplyResources(this._phoneText, "_phoneText");
            this._phoneText.Name = "_phoneText";
            // 
            // _faxText
            // 
            resources.ApplyResources(this._faxText, "_faxText");
            this._faxText.Name = "_faxText";
            // 
            // _countryText
            // 
            resources.ApplyResources(this._countryText, "_countryText");
            this._countryText.Name = "_countryText";
            // 
            // _codeText
            // 
            resources.ApplyResources(this._codeText, "_codeText");
            this._codeText.Name = "_codeText";
            // 
            // _cityText
            // 
            resources.ApplyResources(this._cityText, "_cityText");
            this._cityText.Name = "_cityText";
            // 
            // _addressText
            // 
            resources.ApplyResources(this._addressText, "_addressText");
            this._addressText.Name = "_addressText";
            // 
            // _companyText
            // 
            resources.ApplyResources(this._companyText, "_companyText");
            this._companyText.Name = "_companyText";
            // 
            // _phoneLabel
            // 
            resources.ApplyResources(this._phoneLabel, "_phoneLabel");
            this._phoneLabel.Name = "_phoneLabel";
            // 
            // _faxLabel
            // 
            resources.ApplyResources(this._faxLabel, "_faxLabel");
            this._faxLabel.Name = "_faxLabel";
            // 
            // _countryLabel
            // 
            resources.ApplyResources(this._countryLabel, "_countryLabel");
            this._countryLabel.Name = "_countryLabel";
            // 
            // _codeLabel
            // 
            resources.ApplyResources(this._codeLabel, "_codeLabel");
            this._codeLabel.Name = "_codeLabel";
            // 
            // _cityLabel
            // 
            resources.ApplyResources(this._cityLabel, "_cityLabel");
            this._cityLabel.Name = "_cityLabel";
            // 
            // _addressLabel
            // 
            resources.ApplyResources(this._addressLabel, "_addressLabel");
            this._addressLabel.Name = "_addressLabel";
            // 
            // _companyLabel
            // 
            resources.ApplyResources(this._companyLabel, "_companyLabel");
            this._companyLabel.Name = "_companyLabel";
            // 
            // _lastNameText
            // 
            resources.ApplyResources(this._lastNameText, "_lastNameText");
            this._lastNameText.Name = "_lastNameText";
            // 
            // _lastNameLabel
            // 
            resources.ApplyResources(this._lastNameLabel, "_lastNameLabel");
            this._lastNameLabel.Name = "_lastNameLabel";
            // 
            // _firstNameText
            // 
            resources.ApplyResources(this._firstNameText, "_firstNameText");
            this._firstNameText.Name = "_firstNameText";
            // 
            // _firstNameLabel
            // 
            resources.ApplyResources(this._firstNameLabel, "_firstNameLabel");
            this._firstNameLabel.Name = "_firstNameLabel";
            // 
            // _stateText
            // 
            resources.ApplyResources(this._stateText, "_stateText");
            this._stateText.Name = "_stateText";
            // 
            // _stateLabel
            // 
            resources.ApplyResources(this._stateLabel, "_stateLabel");
            this._stateLabel.Name = "_stateLabel";
            // 
            // _emailText
            // 
            resources.ApplyResources(this._emailText, "_emailText");
            this._emailText.Name = "_emailText";
            // 
            // _emailLabel
            // 
            resources.ApplyResources(this._emailLabel, "_emailLabel");
            this._emailLabel.Name = "_emailLabel";
            // 
            // _salutationText
            // 
            resources.ApplyResources(this._salutationText, "_salutationText");
            this._salutationText.Name = "_salutationText";
            // 
            // _salutationLabel
            // 
            resources.ApplyResources(this._salutationLabel, "_salutationLabel");
            this._salutationLabel.Name = "_salutationLabel";
            // 
            // _commentsText
            // 
            this._commentsText.AcceptsReturn = true;
            resources.ApplyResources(this._commentsText, "_commentsText");
            this._commentsText.Name = "_commentsText";
            // 
            // _commentsLabel
            // 
            resources.ApplyResources(this._commentsLabel, "_commentsLabel");
            this._commentsLabel.Name = "_commentsLabel";
            // 
            // CustomerDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._commentsLabel);
            this.Controls.Add(this._commentsText);
            this.Controls.Add(this._salutationText);
            this.Controls.Add(this._emailText);
            this.Controls.Add(this._stateText);
            this.Controls.Add(this._firstNameText);
            this.Controls.Add(this._lastNameText);
            this.Controls.Add(this._phoneText);
            this.Controls.Add(this._faxText);
            this.Controls.Add(this._countryText);
            this.Controls.Add(this._codeText);
            this.Controls.Add(this._cityText);
            this.Controls.Add(this._addressText);
            this.Controls.Add(this._companyText);
            this.Controls.Add(this._salutationLabel);
            this.Controls.Add(this._emailLabel);
            this.Controls.Add(this._stateLabel);
            this.Controls.Add(this._firstNameLabel);
            this.Controls.Add(this._lastNameLabel);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._phoneLabel);
            this.Controls.Add(this._faxLabel);
            this.Controls.Add(this._countryLabel);
            this.Controls.Add(this._codeLabel);
            this.Controls.Add(this._cityLabel);
            this.Controls.Add(this._addressLabel);
            this.Controls.Add(this._companyLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomerDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
