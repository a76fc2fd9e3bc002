/*
 * Edits one product record in place. ShowDialog(Product) stores the product, starts an edit on it
 * and copies its values into the controls; OnClosing then either validates, writes the controls
 * back and commits, or cancels the edit. A product with a parent is treated as a variant and shows
 * only the import options, while a base product shows the license settings. The license type combo
 * enables only the controls that type uses. The parameters object in _parameters is built on
 * demand and reused between the parameters preview and the final save.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Common;
using Infralution.Controls;
using Infralution.Licensing;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog for editing the details of a product: its name, the type of license keys issued for
    /// it and their parameters (for a base product) or how its sales are imported (for a variant).
    /// </summary>
    public class ProductDialog : BaseForm
    {
        #region Member Variables

        private Label _nameLabel;
        private TextBox _nameText;
        private Label _productInfoLabel;
        private TextBox _productInfoText;
        private Label _commentsLabel;
        private TextBox _commentsText;
        private GroupBox _licenseGroup;
        private Label _licenseTypeLabel;
        private ComboBox _licenseTypeCombo;
        private Label _passwordLabel;
        private TextBox _passwordText;
        private Label _serverUrlLabel;
        private TextBox _serverUrlText;
        private Label _lastSerialNoLabel;
        private NumericUpDown _lastSerialNoUpDown;
        private CheckBox _generateKeyOnSaleCheckBox;
        private Button _parametersButton;
        private GroupBox _variantGroup;
        private CheckBox _importAsParentCheckBox;
        private CheckBox _importAsUpgradeCheckBox;
        private Button _okButton;
        private Button _cancelButton;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The record being edited. It is null until ShowDialog(Product) is called, and the event
        /// handlers do nothing while it is null.
        /// </summary>
        private Product _product;
        /// <summary>
        /// Kept between UpdateParameters calls so the same object serves both the preview and the
        /// save; null when the product has no stored parameters.
        /// </summary>
        private EncryptedLicenseParameters _parameters;
        /// <summary>
        /// Looks up the dialog's localized validation messages.
        /// </summary>
        private ComponentResourceManager _resources = new ComponentResourceManager(typeof(ProductDialog));

        #endregion

        /// <summary>
        /// Create a new dialog
        /// </summary>
        public ProductDialog()
        {
            InitializeComponent();
            // Items are added after designer setup. The SelectedItem assignment in BindData
            // matches only when the product's LicenseType equals one of these three values.
            _licenseTypeCombo.Items.AddRange(new object[] { LicenseType.EncryptedLicense, LicenseType.AuthenticatedLicense, LicenseType.None });
        }

        #region Public Interface

        /// <summary>
        /// Show the dialog to edit the given product. OK saves the changes.
        /// </summary>
        public void ShowDialog(Product product)
        {
            _product = product;
            BindData();
            ShowDialog();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Return the license parameters of the product, or null if it has none yet
        /// </summary>
        private EncryptedLicenseParameters GetParameters()
        {
            // A missing or empty stored value gives null instead of being parsed, and
            // UpdateParameters then creates fresh parameters.
            return string.IsNullOrEmpty((string)_product["LicenseParameters"]) ? null : _product.GetLicenseParameters();
        }

        /// <summary>
        /// Show the product's values
        /// </summary>
        private void BindData()
        {
            // Edit is paired with Update(true) or CancelUpdate in OnClosing.
            _product.Edit();
            _nameText.Text = _product.Name;
            _productInfoText.Text = _product.DefaultProductInfo;
            _commentsText.Text = _product.Comments;
            _lastSerialNoUpDown.Value = _product.LastSerialNo;
            _generateKeyOnSaleCheckBox.Checked = _product.GenerateKeyOnSale;
            // Setting the selection raises SelectedIndexChanged, which updates the license
            // controls now that _product is set.
            _licenseTypeCombo.SelectedItem = _product.LicenseType;
            _parameters = GetParameters();
            if (_parameters != null)
            {
                _passwordText.Text = _parameters.ProductPassword;
                AuthenticatedLicenseParameters authenticated = _parameters as AuthenticatedLicenseParameters;
                if (authenticated != null)
                {
                    _serverUrlText.Text = authenticated.AuthenticationServerURL;
                }
            }
            // A null stored flag reads as false.
            _importAsParentCheckBox.Checked = Convert.ToBoolean(_product["ImportAsParentProduct"] ?? false);
            _importAsUpgradeCheckBox.Checked = Convert.ToBoolean(_product["ImportAsUpgrade"] ?? false);
            // variants take their license type, parameters and serial numbers from the base product
            bool variant = _product.Parent_ID != null;
            _licenseGroup.Visible = !variant;
            _variantGroup.Visible = variant;
            // Also called directly, because the selection event does not fire when the selected
            // item is unchanged.
            UpdateLicenseControls();
        }

        /// <summary>
        /// Enable the license controls that the selected license type uses
        /// </summary>
        private void UpdateLicenseControls()
        {
            // Password, serial number, key-on-sale and parameters apply to both licensed types,
            // while the server URL applies only to authenticated licenses.
            LicenseType type = (LicenseType)_licenseTypeCombo.SelectedItem;
            bool licensed = type != LicenseType.None;
            _passwordText.Enabled = licensed;
            _lastSerialNoUpDown.Enabled = licensed;
            _generateKeyOnSaleCheckBox.Enabled = licensed;
            _parametersButton.Enabled = licensed;
            _serverUrlText.Enabled = type == LicenseType.AuthenticatedLicense;
        }

        /// <summary>
        /// Show an error and return false if the values entered are not complete
        /// </summary>
        private bool ValidateData()
        {
            string error = null;
            // Only the first failing check is reported; a name of only spaces fails because it is
            // trimmed.
            if (_nameText.Text.Trim().Length == 0)
            {
                error = _resources.GetString("NullNameMsg");
            }
            else if (_licenseGroup.Visible && _passwordText.Enabled && _passwordText.Text.Length == 0)
            {
                // Checked only for base products with a licensed type, since variants hide the
                // group and None disables the box.
                error = _resources.GetString("NullPasswordMsg");
            }
            else if (_licenseGroup.Visible && _serverUrlText.Enabled && !Uri.IsWellFormedUriString(_serverUrlText.Text, UriKind.Absolute))
            {
                // The URL is checked only when the authenticated type enables its box, and it must
                // be absolute, so text without a scheme is rejected.
                error = _resources.GetString("InvalidUrlMsg");
            }
            if (error != null)
            {
                MessageBoxEx.ShowError(Resources.ErrorTitle, error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return the license parameters for the values entered. Their keys stay the same while the
        /// dialog is open, unless the license type changes.
        /// </summary>
        private EncryptedLicenseParameters UpdateParameters()
        {
            LicenseType type = (LicenseType)_licenseTypeCombo.SelectedItem;
            bool authenticated = type == LicenseType.AuthenticatedLicense;
            // A new object is made when none exists or when its kind no longer matches the type.
            // Switching a stored encrypted product to AuthenticatedLicense replaces it with new
            // AuthenticatedLicenseParameters, and switching back makes new encrypted parameters
            // rather than restoring the first ones.
            if (_parameters == null || (_parameters is AuthenticatedLicenseParameters) != authenticated)
            {
                _parameters = authenticated ? new AuthenticatedLicenseParameters() : new EncryptedLicenseParameters();
            }
            // Name and password are copied on every call, so the parameters always reflect the
            // current text.
            _parameters.ProductName = _nameText.Text.Trim();
            _parameters.ProductPassword = _passwordText.Text;
            if (authenticated)
            {
                ((AuthenticatedLicenseParameters)_parameters).AuthenticationServerURL = _serverUrlText.Text;
            }
            return _parameters;
        }

        /// <summary>
        /// Copy the values entered to the product
        /// </summary>
        private void UpdateProduct()
        {
            // The name is stored trimmed, matching the check in ValidateData.
            _product.Name = _nameText.Text.Trim();
            _product.DefaultProductInfo = StringUtilities.BlankToNull(_productInfoText.Text);
            _product.Comments = StringUtilities.BlankToNull(_commentsText.Text);
            if (_licenseGroup.Visible)
            {
                LicenseType type = (LicenseType)_licenseTypeCombo.SelectedItem;
                _product.LicenseType = type;
                // The up-down's maximum is int.MaxValue, so the cast to int keeps the shown value.
                _product.LastSerialNo = (int)_lastSerialNoUpDown.Value;
                // A disabled checkbox keeps its checked state, so key-on-sale is forced off here
                // for None.
                _product.GenerateKeyOnSale = _generateKeyOnSaleCheckBox.Checked && type != LicenseType.None;
                if (type != LicenseType.None)
                {
                    // For None the stored parameters are left as they were rather than cleared.
                    _product["LicenseParameters"] = UpdateParameters().WriteToString(true);
                }
            }
            else
            {
                // Variants save only the import flags; their license fields are not touched.
                _product["ImportAsParentProduct"] = _importAsParentCheckBox.Checked;
                _product["ImportAsUpgrade"] = _importAsUpgradeCheckBox.Checked;
            }
        }

        /// <summary>
        /// Save the changes on OK, discard them otherwise
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Without a product there is nothing to save or cancel.
            if (_product == null) return;
            if (DialogResult == DialogResult.OK)
            {
                // Invalid input cancels the close and leaves the record in edit mode for
                // correction.
                if (!ValidateData())
                {
                    e.Cancel = true;
                    return;
                }
                try
                {
                    UpdateProduct();
                    // UpdateProduct only writes to the record; Update(true) is the step that
                    // commits it.
                    _product.Update(true);
                }
                catch (Exception ex)
                {
                    MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.DataErrorMsg, ex.Message);
                    // The close is cancelled so the user can adjust the values and press OK again.
                    e.Cancel = true;
                }
            }
            else
            {
                // Any other result, including closing the window, discards the edit started in
                // BindData.
                _product.CancelUpdate();
            }
            base.OnClosing(e);
        }

        private void _licenseTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_product == null) return;
            UpdateLicenseControls();
        }

        private void _parametersButton_Click(object sender, EventArgs e)
        {
            // Validates first, so the preview is built from a complete name, password and URL; the
            // parameters it builds stay in _parameters for the later save.
            if (_product == null || !ValidateData()) return;
            LicenseKeyParametersDialog dialog = new LicenseKeyParametersDialog();
            dialog.ShowDialog(UpdateParameters().WriteToString(false));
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductDialog));
            this._nameLabel = new System.Windows.Forms.Label();
            this._nameText = new System.Windows.Forms.TextBox();
            this._productInfoLabel = new System.Windows.Forms.Label();
            this._productInfoText = new System.Windows.Forms.TextBox();
            this._commentsLabel = new System.Windows.Forms.Label();
            this._commentsText = new System.Windows.Forms.TextBox();
            this._licenseGroup = new System.Windows.Forms.GroupBox();
            this._licenseTypeLabel = new System.Windows.Forms.Label();
            this._licenseTypeCombo = new System.Windows.Forms.ComboBox();
            this._passwordLabel = new System.Windows.Forms.Label();
            this._passwordText = new System.Windows.Forms.TextBox();
            this._serverUrlLabel = new System.Windows.Forms.Label();
            this._serverUrlText = new System.Windows.Forms.TextBox();
            this._lastSerialNoLabel = new System.Windows.Forms.Label();
            this._lastSerialNoUpDown = new System.Windows.Forms.NumericUpDown();
            this._generateKeyOnSaleCheckBox = new System.Windows.Forms.CheckBox();
            this._parametersButton = new System.Windows.Forms.Button();
            this._variantGroup = new System.Windows.Forms.GroupBox();
            this._importAsParentCheckBox = new System.Windows.Forms.CheckBox();
            this._importAsUpgradeCheckBox = new System.Windows.Forms.CheckBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._licenseGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lastSerialNoUpDown)).BeginInit();
            this._variantGroup.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this._nameLabel, "_nameLabel");
            this._nameLabel.Name = "_nameLabel";
            resources.ApplyResources(this._nameText, "_nameText");
            this._nameText.Name = "_nameText";
            resources.ApplyResources(this._productInfoLabel, "_productInfoLabel");
            this._productInfoLabel.Name = "_productInfoLabel";
            resources.ApplyResources(this._productInfoText, "_productInfoText");
            this._productInfoText.Name = "_productInfoText";
            resources.ApplyResources(this._commentsLabel, "_commentsLabel");
            this._commentsLabel.Name = "_commentsLabel";
            this._commentsText.AcceptsReturn = true;
            resources.ApplyResources(this._commentsText, "_commentsText");
            this._commentsText.Name = "_commentsText";
            // 
            // _licenseGroup
            // 
            this._licenseGroup.Controls.Add(this._licenseTypeLabel);
            this._licenseGroup.Controls.Add(this._licenseTypeCombo);
            this._licenseGroup.Controls.Add(this._passwordLabel);
            this._licenseGroup.Controls.Add(this._passwordText);
            this._licenseGroup.Controls.Add(this._serverUrlLabel);
            this._licenseGroup.Controls.Add(this._serverUrlText);
            this._licenseGroup.Controls.Add(this._lastSerialNoLabel);
            this._licenseGroup.Controls.Add(this._lastSerialNoUpDown);
            this._licenseGroup.Controls.Add(this._generateKeyOnSaleCheckBox);
            this._licenseGroup.Controls.Add(this._parametersButton);
            resources.ApplyResources(this._licenseGroup, "_licenseGroup");
            this._licenseGroup.Name = "_licenseGroup";
            this._licenseGroup.TabStop = false;
            resources.ApplyResources(this._licenseTypeLabel, "_licenseTypeLabel");
            this._licenseTypeLabel.Name = "_licenseTypeLabel";
            this._licenseTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._licenseTypeCombo, "_licenseTypeCombo");
            this._licenseTypeCombo.Name = "_licenseTypeCombo";
            this._licenseTypeCombo.SelectedIndexChanged += new System.EventHandler(this._licenseTypeCombo_SelectedIndexChanged);
            resources.ApplyResources(this._passwordLabel, "_passwordLabel");
            this._passwordLabel.Name = "_passwordLabel";
            resources.ApplyResources(this._passwordText, "_passwordText");
            this._passwordText.Name = "_passwordText";
            resources.ApplyResources(this._serverUrlLabel, "_serverUrlLabel");
            this._serverUrlLabel.Name = "_serverUrlLabel";
            resources.ApplyResources(this._serverUrlText, "_serverUrlText");
            this._serverUrlText.Name = "_serverUrlText";
            resources.ApplyResources(this._lastSerialNoLabel, "_lastSerialNoLabel");
            this._lastSerialNoLabel.Name = "_lastSerialNoLabel";
            resources.ApplyResources(this._lastSerialNoUpDown, "_lastSerialNoUpDown");
            this._lastSerialNoUpDown.Maximum = new decimal(new int[] { int.MaxValue, 0, 0, 0 });
            this._lastSerialNoUpDown.Name = "_lastSerialNoUpDown";
            resources.ApplyResources(this._generateKeyOnSaleCheckBox, "_generateKeyOnSaleCheckBox");
            this._generateKeyOnSaleCheckBox.Name = "_generateKeyOnSaleCheckBox";
            resources.ApplyResources(this._parametersButton, "_parametersButton");
            this._parametersButton.Name = "_parametersButton";
            this._parametersButton.Click += new System.EventHandler(this._parametersButton_Click);
            // 
            // _variantGroup
            // 
            this._variantGroup.Controls.Add(this._importAsParentCheckBox);
            this._variantGroup.Controls.Add(this._importAsUpgradeCheckBox);
            resources.ApplyResources(this._variantGroup, "_variantGroup");
            this._variantGroup.Name = "_variantGroup";
            this._variantGroup.TabStop = false;
            resources.ApplyResources(this._importAsParentCheckBox, "_importAsParentCheckBox");
            this._importAsParentCheckBox.Name = "_importAsParentCheckBox";
            resources.ApplyResources(this._importAsUpgradeCheckBox, "_importAsUpgradeCheckBox");
            this._importAsUpgradeCheckBox.Name = "_importAsUpgradeCheckBox";
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // ProductDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._nameLabel);
            this.Controls.Add(this._nameText);
            this.Controls.Add(this._productInfoLabel);
            this.Controls.Add(this._productInfoText);
            this.Controls.Add(this._licenseGroup);
            this.Controls.Add(this._variantGroup);
            this.Controls.Add(this._commentsLabel);
            this.Controls.Add(this._commentsText);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProductDialog";
            this._licenseGroup.ResumeLayout(false);
            this._licenseGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._lastSerialNoUpDown)).EndInit();
            this._variantGroup.ResumeLayout(false);
            this._variantGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
