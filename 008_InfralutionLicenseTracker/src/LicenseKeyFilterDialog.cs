/*
 * A modeless filter dialog builds a SQL-style where clause for a LicenseKeyRecordset from key,
 * issue and sale dates, customer text, product and distributor selections, and authentication
 * criteria. Show copies the last applied filter, held in static fields, into the controls and
 * opens the form. Apply, OK and Clear call ApplyFilter, which reads the controls back into those
 * statics. It then composes the clause through the Add*FilterClause helpers, assigns it to the
 * recordset and raises the static FilterChanged event. Because the state is static, the filter and
 * FilterClear carry over to every later instance of the dialog.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;


using Infralution.Common;
using Infralution.Controls;



namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog that allows the user to set the filter applied to the license keys
    /// </summary>
    public class LicenseKeyFilterDialog : Infralution.Controls.BaseForm
    {

        //---------------------------------------------------------------------------------
        //  Data Members
        //---------------------------------------------------------------------------------
        private LicenseKeyRecordset _licenseKeys;
        /// <summary>
        /// DateTime.MinValue is the "not set" value for each of these date fields; ApplyFilter
        /// writes it when a picker is unchecked, and Show unchecks a picker when it finds it.
        /// </summary>
        private static DateTime _fromIssueDate  = DateTime.MinValue;
        private static DateTime _toIssueDate    = DateTime.MinValue;
        private static DateTime _fromSoldDate   = DateTime.MinValue;
        private static DateTime _toSoldDate     = DateTime.MinValue;
        /// <summary>
        /// Text filters use null for "not set", which is what FilterClear and AddTextFilterClause
        /// test for.
        /// </summary>
        private static string   _keyFilter      = null;
        private static string   _lastNameFilter = null;
        private static string   _firstNameFilter = null;
        private static string   _companyFilter  = null;
        private static string   _emailFilter    = null;
        private static string   _countryFilter  = null;
        /// <summary>
        /// An empty list means no product condition, and ApplyFilter stores an empty list both when
        /// nothing is checked and when every item is checked.
        /// </summary>
        private static ArrayList _selectedProducts     = new ArrayList();
        private static ArrayList _selectedDistributors = new ArrayList();
        private static string _computer         = null;
        private static string _ipAddress        = null;
        private static DateTime _fromAuthenticationDate = DateTime.MinValue;
        private static DateTime _toAuthenticationDate   = DateTime.MinValue;
        /// <summary>
        /// Zero adds no count condition; any positive value requires at least that many
        /// authentications per key.
        /// </summary>
        private static int _authenticationCount = 0;
        /// <summary>
        /// Only read when _authenticationCount is above zero, and it defaults to true again after
        /// Clear.
        /// </summary>
        private static bool _uniqueAuthentications = true;

        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _applyButton;
        private System.Windows.Forms.Button _clearButton;
        private System.Windows.Forms.DateTimePicker _fromIssueDatePicker;
        private System.Windows.Forms.DateTimePicker _toIssueDatePicker;
        private System.Windows.Forms.Label _fromIssueDateLabel;
        private System.Windows.Forms.Label _toIssueDateLabel;
        private System.Windows.Forms.TextBox _keyText;
        private System.Windows.Forms.Label _keyLabel;
        private System.Windows.Forms.DateTimePicker _toSoldDatePicker;
        private System.Windows.Forms.DateTimePicker _fromSoldDatePicker;
        private System.Windows.Forms.Label _toSoldLabel;
        private System.Windows.Forms.Label _fromSoldLabel;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.TabPage _productsTab;
        private System.Windows.Forms.Button _allProductsButton;
        private System.Windows.Forms.Button _clearProductsButton;
        private System.Windows.Forms.CheckedListBox _productsListBox;
        private System.Windows.Forms.TabPage _customerTab;
        private System.Windows.Forms.Label _companyLabel;
        private System.Windows.Forms.TextBox _companyText;
        private System.Windows.Forms.TextBox _countryText;
        private System.Windows.Forms.TextBox _emailText;
        private System.Windows.Forms.TextBox _firstNameText;
        private System.Windows.Forms.TextBox _lastNameText;
        private System.Windows.Forms.Label _countryLabel;
        private System.Windows.Forms.Label _emailLabel;
        private System.Windows.Forms.Label _firstNameLabel;
        private System.Windows.Forms.Label _lastNameLabel;
        private System.Windows.Forms.TabPage _distributorTab;
        private System.Windows.Forms.Button _allDistributorsButton;
        private System.Windows.Forms.Button _clearDistributorsButton;
        private System.Windows.Forms.CheckedListBox _distributorsListBox;
        private System.Windows.Forms.TabPage _authenticationTab;
        private System.Windows.Forms.TextBox _ipText;
        private System.Windows.Forms.Label _ipLabel;
        private System.Windows.Forms.TextBox _computerText;
        private System.Windows.Forms.Label _computerLabel;
        private System.Windows.Forms.DateTimePicker _toAuthenticationDatePicker;
        private System.Windows.Forms.DateTimePicker _fromAuthenticationDatePicker;
        private System.Windows.Forms.Label _authenticationToLabel;
        private System.Windows.Forms.Label _authenticationFromLabel;
        private System.Windows.Forms.CheckBox _uniqueAuthenticationsCheck;
        private System.Windows.Forms.Label _authenticationCountLabel;
        private System.Windows.Forms.NumericUpDown _authenticationCountUpDown;


        //---------------------------------------------------------------------------------
        //  Events
        //---------------------------------------------------------------------------------

        /// <summary>
        /// Raised when the user applies a new filter
        /// </summary>
        public static event EventHandler FilterChanged;


        //---------------------------------------------------------------------------------
        //  Constructor/Dispose
        //---------------------------------------------------------------------------------
        public LicenseKeyFilterDialog()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Container for designer components; Dispose releases it when disposing is true.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Disposes designer components only on an explicit dispose, then defers to the base form
        /// for the rest.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region  Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseKeyFilterDialog));
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._applyButton = new System.Windows.Forms.Button();
            this._clearButton = new System.Windows.Forms.Button();
            this._fromIssueDatePicker = new System.Windows.Forms.DateTimePicker();
            this._toIssueDatePicker = new System.Windows.Forms.DateTimePicker();
            this._fromIssueDateLabel = new System.Windows.Forms.Label();
            this._toIssueDateLabel = new System.Windows.Forms.Label();
            this._keyText = new System.Windows.Forms.TextBox();
            this._keyLabel = new System.Windows.Forms.Label();
            this._toSoldDatePicker = new System.Windows.Forms.DateTimePicker();
            this._fromSoldDatePicker = new System.Windows.Forms.DateTimePicker();
            this._toSoldLabel = new System.Windows.Forms.Label();
            this._fromSoldLabel = new System.Windows.Forms.Label();
            this._tabControl = new System.Windows.Forms.TabControl();
            this._productsTab = new System.Windows.Forms.TabPage();
            this._allProductsButton = new System.Windows.Forms.Button();
            this._clearProductsButton = new System.Windows.Forms.Button();
            this._productsListBox = new System.Windows.Forms.CheckedListBox();
            this._customerTab = new System.Windows.Forms.TabPage();
            this._companyLabel = new System.Windows.Forms.Label();
            this._companyText = new System.Windows.Forms.TextBox();
            this._countryText = new System.Windows.Forms.TextBox();
            this._emailText = new System.Windows.Forms.TextBox();
            this._firstNameText = new System.Windows.Forms.TextBox();
            this._lastNameText = new System.Windows.Forms.TextBox();
            this._countryLabel = new System.Windows.Forms.Label();
            this._emailLabel = new System.Windows.Forms.Label();
            this._firstNameLabel = new System.Windows.Forms.Label();
            this._lastNameLabel = new System.Windows.Forms.Label();
            this._distributorTab = new System.Windows.Forms.TabPage();
            this._allDistributorsButton = new System.Windows.Forms.Button();
            this._clearDistributorsButton = new System.Windows.Forms.Button();
            this._distributorsListBox = new System.Windows.Forms.CheckedListBox();
            this._authenticationTab = new System.Windows.Forms.TabPage();
            this._uniqueAuthenticationsCheck = new System.Windows.Forms.CheckBox();
            this._authenticationCountLabel = new System.Windows.Forms.Label();
            this._authenticationCountUpDown = new System.Windows.Forms.NumericUpDown();
            this._ipText = new System.Windows.Forms.TextBox();
            this._ipLabel = new System.Windows.Forms.Label();
            this._computerText = new System.Windows.Forms.TextBox();
            this._computerLabel = new System.Windows.Forms.Label();
            this._toAuthenticationDatePicker = new System.Windows.Forms.DateTimePicker();
            this._fromAuthenticationDatePicker = new System.Windows.Forms.DateTimePicker();
            this._authenticationToLabel = new System.Windows.Forms.Label();
            this._authenticationFromLabel = new System.Windows.Forms.Label();
            this._tabControl.SuspendLayout();
            this._productsTab.SuspendLayout();
            this._customerTab.SuspendLayout();
            this._distributorTab.SuspendLayout();
            this._authenticationTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._authenticationCountUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _applyButton
            // 
            resources.ApplyResources(this._applyButton, "_applyButton");
            this._applyButton.Name = "_applyButton";
            this._applyButton.Click += new System.EventHandler(this._applyButton_Click);
            // 
            // _clearButton
            // 
            resources.ApplyResources(this._clearButton, "_clearButton");
            this._clearButton.Name = "_clearButton";
            this._clearButton.Click += new System.EventHandler(this._clearButton_Click);
            // 
            // _fromIssueDatePicker
            // 
            this._fromIssueDatePicker.Checked = false;
            this._fromIssueDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this._fromIssueDatePicker, "_fromIssueDatePicker");
            this._fromIssueDatePicker.Name = "_fromIssueDatePicker";
            this._fromIssueDatePicker.ShowCheckBox = true;
            this._fromIssueDatePicker.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _toIssueDatePicker
            // 
            resources.ApplyResources(this._toIssueDatePicker, "_toIssueDatePicker");
            this._toIssueDatePicker.Checked = false;
            this._toIssueDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._toIssueDatePicker.Name = "_toIssueDatePicker";
            this._toIssueDatePicker.ShowCheckBox = true;
            this._toIssueDatePicker.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _fromIssueDateLabel
            // 
            resources.ApplyResources(this._fromIssueDateLabel, "_fromIssueDateLabel");
            this._fromIssueDateLabel.Name = "_fromIssueDateLabel";
            // 
            // _toIssueDateLabel
            // 
            resources.ApplyResources(this._toIssueDateLabel, "_toIssueDateLabel");
            this._toIssueDateLabel.Name = "_toIssueDateLabel";
            // 
            // _keyText
            // 
            resources.ApplyResources(this._keyText, "_keyText");
            this._keyText.Name = "_keyText";
            this._keyText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _keyLabel
            // 
            resources.ApplyResources(this._keyLabel, "_keyLabel");
            this._keyLabel.Name = "_keyLabel";
            // 
            // _toSoldDatePicker
            // 
            resources.ApplyResources(this._toSoldDatePicker, "_toSoldDatePicker");
            this._toSoldDatePicker.Checked = false;
            this._toSoldDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._toSoldDatePicker.Name = "_toSoldDatePicker";
            this._toSoldDatePicker.ShowCheckBox = true;
            this._toSoldDatePicker.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _fromSoldDatePicker
            // 
            this._fromSoldDatePicker.Checked = false;
            this._fromSoldDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this._fromSoldDatePicker, "_fromSoldDatePicker");
            this._fromSoldDatePicker.Name = "_fromSoldDatePicker";
            this._fromSoldDatePicker.ShowCheckBox = true;
            this._fromSoldDatePicker.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _toSoldLabel
            // 
            resources.ApplyResources(this._toSoldLabel, "_toSoldLabel");
            this._toSoldLabel.Name = "_toSoldLabel";
            // 
            // _fromSoldLabel
            // 
            resources.ApplyResources(this._fromSoldLabel, "_fromSoldLabel");
            this._fromSoldLabel.Name = "_fromSoldLabel";
            // 
            // _tabControl
            // 
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Controls.Add(this._productsTab);
            this._tabControl.Controls.Add(this._customerTab);
            this._tabControl.Controls.Add(this._distributorTab);
            this._tabControl.Controls.Add(this._authenticationTab);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            // 
            // _productsTab
            // 
            this._productsTab.Controls.Add(this._allProductsButton);
            this._productsTab.Controls.Add(this._clearProductsButton);
            this._productsTab.Controls.Add(this._productsListBox);
            resources.ApplyResources(this._productsTab, "_productsTab");
            this._productsTab.Name = "_productsTab";
            this._productsTab.UseVisualStyleBackColor = true;
            // 
            // _allProductsButton
            // 
            resources.ApplyResources(this._allProductsButton, "_allProductsButton");
            this._allProductsButton.Name = "_allProductsButton";
            this._allProductsButton.UseVisualStyleBackColor = true;
            this._allProductsButton.Click += new System.EventHandler(this._allProductsButton_Click);
            // 
            // _clearProductsButton
            // 
            resources.ApplyResources(this._clearProductsButton, "_clearProductsButton");
            this._clearProductsButton.Name = "_clearProductsButton";
            this._clearProductsButton.UseVisualStyleBackColor = true;
            this._clearProductsButton.Click += new System.EventHandler(this._clearProductsButton_Click);
            // 
            // _productsListBox
            // 
            resources.ApplyResources(this._productsListBox, "_productsListBox");
            this._productsListBox.CheckOnClick = true;
            this._productsListBox.Name = "_productsListBox";
            this._productsListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
            // 
            // _customerTab
            // 
            this._customerTab.Controls.Add(this._companyLabel);
            this._customerTab.Controls.Add(this._companyText);
            this._customerTab.Controls.Add(this._countryText);
            this._customerTab.Controls.Add(this._emailText);
            this._customerTab.Controls.Add(this._firstNameText);
            this._customerTab.Controls.Add(this._lastNameText);
            this._customerTab.Controls.Add(this._countryLabel);
            this._customerTab.Controls.Add(this._emailLabel);
            this._customerTab.Controls.Add(this._firstNameLabel);
            this._customerTab.Controls.Add(this._lastNameLabel);
            resources.ApplyResources(this._customerTab, "_customerTab");
            this._customerTab.Name = "_customerTab";
            this._customerTab.UseVisualStyleBackColor = true;
            // 
            // _companyLabel
            // 
            resources.ApplyResources(this._companyLabel, "_companyLabel");
            this._companyLabel.Name = "_companyLabel";
            // 
            // _companyText
            // 
            resources.ApplyResources(this._companyText, "_companyText");
            this._companyText.Name = "_companyText";
            this._companyText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _countryText
            // 
            resources.ApplyResources(this._countryText, "_countryText");
            this._countryText.Name = "_countryText";
            this._countryText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _emailText
            // 
            resources.ApplyResources(this._emailText, "_emailText");
            this._emailText.Name = "_emailText";
            this._emailText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _firstNameText
            // 
            resources.ApplyResources(this._firstNameText, "_firstNameText");
            this._firstNameText.Name = "_firstNameText";
            this._firstNameText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _lastNameText
            // 
            resources.ApplyResources(this._lastNameText, "_lastNameText");
            this._lastNameText.Name = "_lastNameText";
            this._lastNameText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _countryLabel
            // 
            resources.ApplyResources(this._countryLabel, "_countryLabel");
            this._countryLabel.Name = "_countryLabel";
            // 
            // _emailLabel
            // 
            resources.ApplyResources(this._emailLabel, "_emailLabel");
            this._emailLabel.Name = "_emailLabel";
            // 
            // _firstNameLabel
            // 
            resources.ApplyResources(this._firstNameLabel, "_firstNameLabel");
            this._firstNameLabel.Name = "_firstNameLabel";
            // 
            // _lastNameLabel
            // 
            resources.ApplyResources(this._lastNameLabel, "_lastNameLabel");
            this._lastNameLabel.Name = "_lastNameLabel";
            // 
            // _distributorTab
            // 
            this._distributorTab.Controls.Add(this._allDistributorsButton);
            this._distributorTab.Controls.Add(this._clearDistributorsButton);
            this._distributorTab.Controls.Add(this._distributorsListBox);
            resources.ApplyResources(this._distributorTab, "_distributorTab");
            this._distributorTab.Name = "_distributorTab";
            this._distributorTab.UseVisualStyleBackColor = true;
            // 
            // _allDistributorsButton
            // 
            resources.ApplyResources(this._allDistributorsButton, "_allDistributorsButton");
            this._allDistributorsButton.Name = "_allDistributorsButton";
            this._allDistributorsButton.UseVisualStyleBackColor = true;
            this._allDistributorsButton.Click += new System.EventHandler(this._allDistributorsButton_Click);
            // 
            // _clearDistributorsButton
            // 
            resources.ApplyResources(this._clearDistributorsButton, "_clearDistributorsButton");
            this._clearDistributorsButton.Name = "_clearDistributorsButton";
            this._clearDistributorsButton.UseVisualStyleBackColor = true;
            this._clearDistributorsButton.Click += new System.EventHandler(this._clearDistributorsButton_Click);
            // 
            // _distributorsListBox
            // 
            resources.ApplyResources(this._distributorsListBox, "_distributorsListBox");
            this._distributorsListBox.CheckOnClick = true;
            this._distributorsListBox.Name = "_distributorsListBox";
            this._distributorsListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
            // 
            // _authenticationTab
            // 
            this._authenticationTab.Controls.Add(this._uniqueAuthenticationsCheck);
            this._authenticationTab.Controls.Add(this._authenticationCountLabel);
            this._authenticationTab.Controls.Add(this._authenticationCountUpDown);
            this._authenticationTab.Controls.Add(this._ipText);
            this._authenticationTab.Controls.Add(this._ipLabel);
            this._authenticationTab.Controls.Add(this._computerText);
            this._authenticationTab.Controls.Add(this._computerLabel);
            this._authenticationTab.Controls.Add(this._toAuthenticationDatePicker);
            this._authenticationTab.Controls.Add(this._fromAuthenticationDatePicker);
            this._authenticationTab.Controls.Add(this._authenticationToLabel);
            this._authenticationTab.Controls.Add(this._authenticationFromLabel);
            resources.ApplyResources(this._authenticationTab, "_authenticationTab");
            this._authenticationTab.Name = "_authenticationTab";
            this._authenticationTab.UseVisualStyleBackColor = true;
            // 
            // _uniqueAuthenticationsCheck
            // 
            resources.ApplyResources(this._uniqueAuthenticationsCheck, "_uniqueAuthenticationsCheck");
            this._uniqueAuthenticationsCheck.Name = "_uniqueAuthenticationsCheck";
            this._uniqueAuthenticationsCheck.UseVisualStyleBackColor = true;
            this._uniqueAuthenticationsCheck.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _authenticationCountLabel
            // 
            resources.ApplyResources(this._authenticationCountLabel, "_authenticationCountLabel");
            this._authenticationCountLabel.Name = "_authenticationCountLabel";
            // 
            // _authenticationCountUpDown
            // 
            resources.ApplyResources(this._authenticationCountUpDown, "_authenticationCountUpDown");
            this._authenticationCountUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._authenticationCountUpDown.Name = "_authenticationCountUpDown";
            this._authenticationCountUpDown.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _ipText
            // 
            resources.ApplyResources(this._ipText, "_ipText");
            this._ipText.Name = "_ipText";
            this._ipText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _ipLabel
            // 
            resources.ApplyResources(this._ipLabel, "_ipLabel");
            this._ipLabel.Name = "_ipLabel";
            // 
            // _computerText
            // 
            resources.ApplyResources(this._computerText, "_computerText");
            this._computerText.Name = "_computerText";
            this._computerText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _computerLabel
            // 
            resources.ApplyResources(this._computerLabel, "_computerLabel");
            this._computerLabel.Name = "_computerLabel";
            // 
            // _toAuthenticationDatePicker
            // 
            resources.ApplyResources(this._toAuthenticationDatePicker, "_toAuthenticationDatePicker");
            this._toAuthenticationDatePicker.Checked = false;
            this._toAuthenticationDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._toAuthenticationDatePicker.Name = "_toAuthenticationDatePicker";
            this._toAuthenticationDatePicker.ShowCheckBox = true;
            this._toAuthenticationDatePicker.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _fromAuthenticationDatePicker
            // 
            this._fromAuthenticationDatePicker.Checked = false;
            this._fromAuthenticationDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this._fromAuthenticationDatePicker, "_fromAuthenticationDatePicker");
            this._fromAuthenticationDatePicker.Name = "_fromAuthenticationDatePicker";
            this._fromAuthenticationDatePicker.ShowCheckBox = true;
            this._fromAuthenticationDatePicker.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _authenticationToLabel
            // 
            resources.ApplyResources(this._authenticationToLabel, "_authenticationToLabel");
            this._authenticationToLabel.Name = "_authenticationToLabel";
            // 
            // _authenticationFromLabel
            // 
            resources.ApplyResources(this._authenticationFromLabel, "_authenticationFromLabel");
            this._authenticationFromLabel.Name = "_authenticationFromLabel";
            // 
            // LicenseKeyFilterDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._tabControl);
            this.Controls.Add(this._toSoldDatePicker);
            this.Controls.Add(this._fromSoldDatePicker);
            this.Controls.Add(this._toSoldLabel);
            this.Controls.Add(this._fromSoldLabel);
            this.Controls.Add(this._toIssueDatePicker);
            this.Controls.Add(this._fromIssueDatePicker);
            this.Controls.Add(this._toIssueDateLabel);
            this.Controls.Add(this._fromIssueDateLabel);
            this.Controls.Add(this._clearButton);
            this.Controls.Add(this._applyButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._keyText);
            this.Controls.Add(this._keyLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseKeyFilterDialog";
            this._tabControl.ResumeLayout(false);
            this._productsTab.ResumeLayout(false);
            this._customerTab.ResumeLayout(false);
            this._customerTab.PerformLayout();
            this._distributorTab.ResumeLayout(false);
            this._authenticationTab.ResumeLayout(false);
            this._authenticationTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._authenticationCountUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        
        //---------------------------------------------------------------------------------
        //  Public methods
        //---------------------------------------------------------------------------------
       
        /// <summary>
        /// True if all filter values are cleared
        /// </summary>
        static public bool FilterClear
        {
            get
            {
                // _uniqueAuthentications is not tested here because it changes the clause only
                // when _authenticationCount is non-zero, and that count is checked.
                return 
                    _fromIssueDate      == DateTime.MinValue &&
                    _toIssueDate        == DateTime.MinValue &&
                    _fromSoldDate       == DateTime.MinValue &&
                    _toSoldDate         == DateTime.MinValue &&
                    _keyFilter          == null &&
                    _lastNameFilter     == null &&
                    _firstNameFilter    == null &&
                    _companyFilter      == null &&
                    _emailFilter        == null &&
                    _countryFilter      == null &&
                    _selectedDistributors.Count == 0 &&
                    _selectedProducts.Count == 0 && 
                    _computer           == null &&
                    _ipAddress          == null &&
                    _fromAuthenticationDate == DateTime.MinValue &&
                    _toAuthenticationDate   == DateTime.MinValue &&
                    _authenticationCount    == 0;
            }
        }

        /// <summary>
        /// Show the dialog with the filter values initialised from the current filter
        /// </summary>
        public void Show(IWin32Window owner, LicenseKeyRecordset licenseKeys)
        {
            // Kept for ApplyFilter, which does nothing while this is null, so the filter can only
            // be applied after opening through this overload.
            _licenseKeys = licenseKeys;

            // list the non-import products, checking those currently selected
            ProductRecordset products = ProductRecordset.NonImportProducts();
            // Items are added with their checked state in one call; an item is checked only if it
            // is in the saved selection, so an empty saved list, meaning no filter, shows every
            // item unchecked.
            foreach (Product product in products)
            {
                bool isChecked = _selectedProducts.Contains(product);
                _productsListBox.Items.Add(product, isChecked);
            }

            // list the distributors, checking those currently selected
            DistributorRecordset distributors = new DistributorRecordset();
            foreach (Distributor distributor in distributors)
            {
                bool isChecked = _selectedDistributors.Contains(distributor);
                _distributorsListBox.Items.Add(distributor, isChecked);
            }
            
            // default the from issue date to the current filter
            _fromIssueDatePicker.Checked = _fromIssueDate != DateTime.MinValue;
            // Value is assigned only when a date is saved, because DateTime.MinValue is earlier
            // than a DateTimePicker accepts; the picker keeps its own default value while
            // unchecked.
            if (_fromIssueDatePicker.Checked)
            {
                _fromIssueDatePicker.Value = _fromIssueDate;
            }

            // default the to issue date to the current filter
            _toIssueDatePicker.Checked = _toIssueDate != DateTime.MinValue;
            if (_toIssueDatePicker.Checked)
            {
                _toIssueDatePicker.Value = _toIssueDate;
            }

            // default the from sold date to the current filter
            _fromSoldDatePicker.Checked = _fromSoldDate != DateTime.MinValue;
            if (_fromSoldDatePicker.Checked)
            {
                _fromSoldDatePicker.Value = _fromSoldDate;
            }

            // default the to sold date to the current filter
            _toSoldDatePicker.Checked = _toSoldDate != DateTime.MinValue;
            if (_toSoldDatePicker.Checked)
            {
                _toSoldDatePicker.Value = _toSoldDate;
            }

            // default other filter values to the current filter
            _keyText.Text       = _keyFilter;
            // Assigning text here raises TextChanged, which enables the Apply button; the step
            // that disables it must stay after all of these assignments.
            _lastNameText.Text  = _lastNameFilter;
            _firstNameText.Text = _firstNameFilter;
            _companyText.Text   = _companyFilter;
            _emailText.Text     = _emailFilter;
            _countryText.Text   = _countryFilter;
            _computerText.Text  = _computer;
            _ipText.Text        = _ipAddress;

            // The authentication range follows the same MinValue-means-unchecked rule as the issue
            // and sale dates.
            _fromAuthenticationDatePicker.Checked = _fromAuthenticationDate != DateTime.MinValue;
            if (_fromAuthenticationDatePicker.Checked)
            {
                _fromAuthenticationDatePicker.Value = _fromAuthenticationDate;
            }


            _toAuthenticationDatePicker.Checked = _toAuthenticationDate != DateTime.MinValue;
            if (_toAuthenticationDatePicker.Checked)
            {
                _toAuthenticationDatePicker.Value = _toAuthenticationDate;
            }

            // The saved count came from this control in an earlier ApplyFilter, so it lies within
            // the control's range of zero to 10000.
            _authenticationCountUpDown.Value = _authenticationCount;
            _uniqueAuthenticationsCheck.Checked = _uniqueAuthentications;

            // Filling the controls above fires change handlers that enable Apply, so it is turned
            // off only after they have run, leaving the dialog unchanged from the saved filter.
            _applyButton.Enabled = false;
            
            // Calls the base Show, which opens the form modelessly; this overload returns at once
            // and filtering happens later through the button handlers.
            Show(owner);

        }

        //---------------------------------------------------------------------------------
        //  Private methods
        //---------------------------------------------------------------------------------
        private void ClearListBox(CheckedListBox listBox)
        {
            // Unchecking each item raises ItemCheck, so Apply becomes enabled even though nothing
            // has been applied yet.
            for (int i=0; i<listBox.Items.Count; i++)
            {
                listBox.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// Checking every item leads ApplyFilter to store no selection, so "all" has the same
        /// effect as "none".
        /// </summary>
        private void SelectAll(CheckedListBox listBox)
        {
            for (int i=0; i<listBox.Items.Count; i++)
            {
                listBox.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// Add an OR condition to the given where clause
        /// </summary>
        private string AddOrFilterClause(string clause, string filter)
        {
            // Joins without parentheses; callers wrap the OR chain so that it binds as one term
            // when ANDed with other conditions.
            if (clause != null)
            {
                return string.Format("{0} OR {1}", clause, filter);
            }
            return filter;
        }

        /// <summary>
        /// Add an AND condition to the given where clause
        /// </summary>
        private string AddAndFilterClause(string clause, string filter)
        {
            // A null clause means no condition yet, so the first filter becomes the clause
            // unchanged, for example null then "A" gives "A", and then "B" gives "A AND B".
            if (clause != null)
            {
                return string.Format("{0} AND {1}", clause, filter);
            }
            return filter;
        }

        /// <summary>
        /// Add an filter clause on a text field
        /// </summary>
        private string AddTextFilterClause(string clause, string field, string pattern)
        {
            // A null pattern leaves the clause as it is, which is how unset text fields drop out.
            if (pattern == null) return clause;
            
            // Doubling single quotes keeps the value inside the quoted literal, for example
            // O'Brien becomes 'O''Brien'.
            pattern = pattern.Replace("'", "''");
            // A user's * is mapped to the database's own wildcard, so "Sm*" matches any value
            // starting with Sm; text without * must match the whole field.
            pattern = pattern.Replace("*", LicenseDatabase.WildCard);

            // Produces, for example, LastName LIKE 'Smith', then ANDs it onto the existing clause.
            string filter = string.Format("{0} LIKE '{1}'", field, pattern);
            return AddAndFilterClause(clause, filter);
        }

        /// <summary>
        /// Add an filter clause on a date field
        /// </summary>
        private string AddDateFilterClause(string clause, string field, DateTime date, string op)
        {
            // date.Date drops the time of day, so the picker's time part never narrows the range;
            // the formatting of the literal is left to LicenseDatabase.
            string dateString = LicenseDatabase.DateQueryString(date.Date);           
            string filter = string.Format("{0} {1} {2}", field, op, dateString);
            return AddAndFilterClause(clause, filter);
        }
        
        
        /// <summary>
        /// Apply the filter settings 
        /// </summary>
        private void ApplyFilter()
        {
            // Without a recordset there is nothing to filter, and the controls are not copied into
            // the static fields either.
            if (_licenseKeys == null)
            {
                return;
            }
            
            // save off the filter values
            _fromIssueDate = _fromIssueDatePicker.Checked ? _fromIssueDatePicker.Value : DateTime.MinValue;
            // An unchecked picker saves MinValue, which clears that bound.
            _toIssueDate   = _toIssueDatePicker.Checked   ? _toIssueDatePicker.Value   : DateTime.MinValue;
            
            _fromSoldDate  = _fromSoldDatePicker.Checked ? _fromSoldDatePicker.Value : DateTime.MinValue;
            _toSoldDate    = _toSoldDatePicker.Checked   ? _toSoldDatePicker.Value   : DateTime.MinValue;
                        
            // Text goes through BlankToNull before being stored, because the clause builders and
            // FilterClear treat only null as unset.
            _keyFilter = StringUtilities.BlankToNull(_keyText.Text);
            
            // Cleared before refilling so that the saved selection holds just the current checked
            // items.
            _selectedProducts.Clear();
            // When every product is checked the list stays empty and no product condition is
            // written; for example 3 of 3 checked gives no clause, while 2 of 3 gives an OR of two
            // IDs.
            if (_productsListBox.CheckedItems.Count < _productsListBox.Items.Count)
            {
                foreach (Product product in _productsListBox.CheckedItems)
                {
                    _selectedProducts.Add(product);
                }
            }

            // Distributors follow the same rule as products: all checked and none checked both
            // store an empty list.
            _selectedDistributors.Clear();
            if (_distributorsListBox.CheckedItems.Count < _distributorsListBox.Items.Count)
            {
                foreach (Distributor distributor in _distributorsListBox.CheckedItems)
                {
                    _selectedDistributors.Add(distributor);
                }
            }

            // Customer fields are stored like the key text, with BlankToNull mapping them to null
            // when unset.
            _lastNameFilter  = StringUtilities.BlankToNull(_lastNameText.Text);
            _firstNameFilter = StringUtilities.BlankToNull(_firstNameText.Text);
            _companyFilter   = StringUtilities.BlankToNull(_companyText.Text);
            _emailFilter     = StringUtilities.BlankToNull(_emailText.Text);
            _countryFilter   = StringUtilities.BlankToNull(_countryText.Text);

            _computer    = StringUtilities.BlankToNull(_computerText.Text);
            _ipAddress   = StringUtilities.BlankToNull(_ipText.Text);

            // Authentication dates use the same checked-or-MinValue rule as the other pickers.
            _fromAuthenticationDate = _fromAuthenticationDatePicker.Checked ? _fromAuthenticationDatePicker.Value : DateTime.MinValue;
            _toAuthenticationDate   = _toAuthenticationDatePicker.Checked ? _toAuthenticationDatePicker.Value : DateTime.MinValue;
            
            // The up-down returns a decimal; its zero to 10000 range fits an int.
            _authenticationCount       = (int)_authenticationCountUpDown.Value;
            _uniqueAuthentications = _uniqueAuthenticationsCheck.Checked;
            
            // create the where clause from the filter values that are set
            string whereClause = null;
            // Each set value appends one AND term, so a record must meet every condition given;
            // with nothing set the clause stays null.
            whereClause = AddTextFilterClause(whereClause, "[Key]", _keyFilter);
            if (_fromIssueDate != DateTime.MinValue)
            {
                whereClause = AddDateFilterClause(whereClause, "DateIssued", _fromIssueDate, ">=");
            }
            if (_toIssueDate != DateTime.MinValue)
            {
                // The upper bound is made exclusive on the following day so the whole end date is
                // included; a to date of 5 March gives DateIssued < 6 March, which keeps keys
                // issued at any time on the 5th.
                whereClause = AddDateFilterClause(whereClause, "DateIssued", _toIssueDate.AddDays(1), "<");
            }
            if (_fromSoldDate != DateTime.MinValue)
            {
                // The sale date range is tested on Sale.Date with the same inclusive start and
                // day-after exclusive end.
                whereClause = AddDateFilterClause(whereClause, "Sale.Date", _fromSoldDate, ">=");
            }
            if (_toSoldDate != DateTime.MinValue)
            {
                whereClause = AddDateFilterClause(whereClause, "Sale.Date", _toSoldDate.AddDays(1), "<");
            }
            whereClause = AddTextFilterClause(whereClause, "LastName", _lastNameFilter);
            whereClause = AddTextFilterClause(whereClause, "FirstName", _firstNameFilter);
            whereClause = AddTextFilterClause(whereClause, "Email", _emailFilter);
            whereClause = AddTextFilterClause(whereClause, "Company", _companyFilter);
            whereClause = AddTextFilterClause(whereClause, "Country", _countryFilter);
            
            // create filter for the product
            string productClause = null;
            // Each selected product adds one equality, and these are ORed so a key matches any
            // selected product, for example IDs 4 and 7 give "LicenseKey.Product_ID = 4 OR
            // LicenseKey.Product_ID = 7".
            foreach (Product product in _selectedProducts)
            {
                string filter = string.Format("LicenseKey.Product_ID = {0}", product.ID);
                productClause = AddOrFilterClause(productClause, filter);
            }
            if (productClause != null)
            {
                // Parentheses are needed because AND binds tighter than OR; without them "A AND B
                // OR C" would let product C bypass every earlier condition.
                productClause = string.Format("({0})", productClause);
                whereClause = AddAndFilterClause(whereClause, productClause);
            }
            
            // create filter for the distributor
            string distributorClause = null;
            foreach (Distributor distributor in _selectedDistributors)
            {
                string filter = string.Format("LicenseKey.Distributor_ID = {0}", distributor.ID);
                distributorClause = AddOrFilterClause(distributorClause, filter);
            }
            if (distributorClause != null)
            {
                distributorClause = string.Format("({0})", distributorClause);
                whereClause = AddAndFilterClause(whereClause, distributorClause);
            }

            // create filter for the authentications
            string authenticationClause = null;
            // Computer, IP and date conditions are collected separately and ANDed, so all of them
            // must hold for the same authentication row.
            authenticationClause = AddTextFilterClause(authenticationClause, "Computer", _computer);
            authenticationClause = AddTextFilterClause(authenticationClause, "IPAddress", _ipAddress);
            if (_fromAuthenticationDate != DateTime.MinValue)
            {
                authenticationClause = AddDateFilterClause(authenticationClause, "FirstDate", _fromAuthenticationDate, ">=");
            }
            if (_toAuthenticationDate != DateTime.MinValue)
            {
                authenticationClause = AddDateFilterClause(authenticationClause, "FirstDate", _toAuthenticationDate.AddDays(1), "<");
            }

            if (authenticationClause != null)
            {
                // EXISTS keeps a key when at least one of its authentication rows satisfies every
                // collected condition, and it adds no extra rows to the result.
                authenticationClause = "EXISTS (Select * FROM Authentication WHERE Authentication.LicenseKey_ID = LicenseKey.ID AND (" + authenticationClause + "))";
                whereClause = AddAndFilterClause(whereClause, authenticationClause);
            }

            // The count condition is independent of the EXISTS clause above, so it counts all of a
            // key's authentications, not only those matching computer, IP or date.
            if (_authenticationCount > 0)
            {
                string countClause; 
                if (_uniqueAuthentications)
                {
                    // Counts distinct computers per key: a key authenticated three times from two
                    // computers counts as 2.
                    countClause = "(SELECT COUNT(*) FROM (SELECT DISTINCT Computer, LicenseKey_ID FROM Authentication) AS DistinctAuthentications WHERE LicenseKey_ID = LicenseKey.ID) >= {0}";
                }
                else
                {
                    // Counts every authentication row for the key, so the same example counts as
                    // 3.
                    countClause = "(SELECT COUNT(*) FROM Authentication WHERE LicenseKey_ID = LicenseKey.ID) >= {0}";
                }
                
                countClause = string.Format(countClause, _authenticationCount);
                whereClause = AddAndFilterClause(whereClause, countClause);
            }
            
            // A null clause, when no filter is set, is assigned as is.
            _licenseKeys.WhereClause = whereClause;
            
            // Disabled after applying so it only lights up again when a control changes.
            _applyButton.Enabled = false;

            // fire the change filter event
            if (FilterChanged != null)
            {
                // The event is static, so subscribers hear changes from any instance of the
                // dialog.
                FilterChanged(this, new EventArgs());
            }
            
        }

        /// <summary>
        /// Handle clicking on the apply button
        /// </summary>
        private void _applyButton_Click(object sender, System.EventArgs e)
        {
            // Applies without closing, so the user can keep adjusting the filter.
            ApplyFilter();
        }

        /// <summary>
        /// Handle clicking on the ok button
        /// </summary>
        private void _okButton_Click(object sender, System.EventArgs e)
        {
            // The button's DialogResult is OK, and this handler also applies the current values
            // before closing.
            ApplyFilter();
            Close();
        }

        /// <summary>
        /// Handle clicking on the cancel button
        /// </summary>
        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            // Unapplied edits are lost, because the static fields keep the last applied filter and
            // Show reloads from them.
            Close();
        }

        /// <summary>
        /// Called when the form values are changed
        /// </summary>
        private void OnFormChanged()
        {
            // All change handlers funnel here, so anything that differs from the applied filter
            // enables Apply.
            _applyButton.Enabled = true;
        }

        /// <summary>
        /// Handle the value changed event from any of the controls
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            // Shared by text boxes, date pickers, the up-down and the check box.
            OnFormChanged();
        }

        /// <summary>
        /// Handle the item check event from any of the controls
        /// </summary>
        private void OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Shared by both checked list boxes; it fires before the checked state changes, which
            // is enough to enable Apply.
            OnFormChanged();
        }

        /// <summary>
        /// Clear all the filters
        /// </summary>
        private void _clearButton_Click(object sender, System.EventArgs e)
        {           
            // Resets each control to its unset state, so ApplyFilter then saves MinValue, null or
            // empty for every field.
            _keyText.Text = null;
            _fromIssueDatePicker.Checked = false;
            _toIssueDatePicker.Checked = false;
            _fromSoldDatePicker.Checked = false;
            _toSoldDatePicker.Checked = false;
            _lastNameText.Text = null;
            _firstNameText.Text = null;
            _companyText.Text = null;
            _emailText.Text = null;
            _countryText.Text = null;
            ClearListBox(_productsListBox);
            ClearListBox(_distributorsListBox);
            _computerText.Text = null;
            _ipText.Text = null;
            _fromAuthenticationDatePicker.Checked = false;
            _toAuthenticationDatePicker.Checked = false;
            _authenticationCountUpDown.Value = 0;
            // Restored to true to match the field's initial value, which FilterClear does not
            // check.
            _uniqueAuthenticationsCheck.Checked = true;
            // Clear takes effect at once, without the user also pressing Apply, and this call
            // disables Apply again.
            ApplyFilter();

        }

        /// <summary>
        /// Only changes the checkboxes; the filter is unchanged until Apply or OK.
        /// </summary>
        private void _clearProductsButton_Click(object sender, System.EventArgs e)
        {
            ClearListBox(_productsListBox);
        }

        private void _clearDistributorsButton_Click(object sender, System.EventArgs e)
        {
            ClearListBox(_distributorsListBox);
        }

        /// <summary>
        /// Checking all products is saved as no product filter when applied.
        /// </summary>
        private void _allProductsButton_Click(object sender, System.EventArgs e)
        {
            SelectAll(_productsListBox);
        }

        private void _allDistributorsButton_Click(object sender, System.EventArgs e)
        {
            SelectAll(_distributorsListBox);
        }
        


    }
}
