/*
 * Modal dialog for creating or editing one sale or evaluation record, with its customer,
 * distributor, product, quantity, price and linked license keys. Callers use ShowDialog(Sale) for
 * an existing record or ShowNewSaleDialog for a new one. Both load the customer, product and
 * distributor recordsets into the drop-downs, copy the sale into the controls in BindData and then
 * show the form. BindData opens a database transaction and suspends change notification on the
 * sale's recordset, and OnClosing ends both: OK writes the controls back and commits, while any
 * other result cancels and rolls back. Linking licenses to a new sale first saves it so it has an
 * ID, inside that same transaction.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using Infralution.Common;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog for specifying a new sale
    /// </summary>
    public class SaleDialog : Infralution.Controls.BaseForm
    {
        #region Member variables

        private Label _productLabel;
        private Button _cancelButton;
        private Button _okButton;
        private Label _explanationLabel;
        private Label _dateLabel;
        private DateTimePicker _datePicker;
        private Infralution.Controls.VirtualDropDownList _customerDropDown;
        private Label _customerLabel;
        private Button _newCustomerButton;
        private TextBox _referenceText;
        private Label _referenceLabel;
        private Label _commentsLabel;
        private TextBox _commentsText;
        private Infralution.Controls.VirtualDropDownList _distributorDropDown;
        private Label _distributorLabel;
        private Infralution.Controls.VirtualDropDownList _productDropDown;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private NumericUpDown _quantityUpDown;
        private Label _quantityLabel;
        private Panel _licensePanel;
        private Button _removeLicenseButton;
        private Button _addLicenseButton;
        private Infralution.Controls.VirtualListBox _licenseListBox;
        private Label _keyLabel;
        /// <summary>
        /// These three recordsets are rebuilt by InitializeDataSources and are also the drop-downs'
        /// data sources, so an index found in one of them addresses the item its drop-down shows.
        /// </summary>
        private CustomerRecordset _customers = null;
        private ProductRecordset _products = null;
        private DistributorRecordset _distributors = null;
        /// <summary>
        /// Stays null until one of the Show methods sets it; every event handler returns early
        /// while it is null.
        /// </summary>
        private Sale _sale = null;
        private Panel _topPanel;
        private Panel _bottomPanel;
        private Button _generateLicenseButton;
        private Button _licenseCopyButton;
        private Panel _licenseButtonPanel;
        private CheckBox _upgradeCheckBox;
        private ContextMenuStrip _licenseContextMenuStrip;
        private ToolStripMenuItem _copyToClipboardToolStripMenuItem;
        private NumericUpDown _priceUpDown;
        private Label _priceLabel;
        private ToolStripMenuItem _removeToolStripMenuItem;
        private ToolTip _toolTip;
        private Panel _salePanel;
        /// <summary>
        /// Null for a new, unsaved sale until GenerateLicenses or AddExistingLicenses saves it,
        /// which is why ClearLicenses and UpdateLicenseButtonState test it for null.
        /// </summary>
        private LicenseKeyRecordset _licenseKeys = null;
        #endregion
        /// <summary>
        /// Create a new dialog
        /// </summary>
        public SaleDialog() : base()
        {
            InitializeComponent();
        }
        #region Public methods

        /// <summary>
        /// Show the sale dialog for the given sale
        /// </summary>
        /// <param name="sale"></param>
        public void ShowDialog(Sale sale)
        {
            _sale = sale;
            // Order matters: BindData looks up the sale's customer, distributor and product in the
            // recordsets built here, and UpdateLicenseControls reads the product that BindData
            // selects.
            InitializeDataSources();
            BindData();
            UpdateLicenseControls();
            ShowDialog();
        }
        /// <summary>
        /// Get the Sale
        /// </summary>
        public Sale Sale
        {
            get { return _sale; }
        }

        /// <summary>
        /// Show the dialog ready to enter details for a new sale, 
        /// setting up the default values for the screen
        /// </summary>
        public void ShowNewSaleDialog(Customer customer, bool evaluation)
        {
            // Data sources load first because the count checks below read them.
            InitializeDataSources();
            // we need at least one product and one distributor to make a sale
            if (_products.Count == 0)
            {
                // Without a product or distributor there is nothing to default the sale to, so the
                // dialog is not shown.
                MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.NoProductsForSaleMsg);
                return;
            }
            if (_distributors.Count == 0)
            {
                MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.NoDistributorsForSaleMsg);
                return;
            }
            // if we have no customers, then prompt for one now
            if (_customers.Count == 0)
            {
                MessageBoxEx.ShowMessage(Resources.NewCustomerTitle, Resources.NewCustomerForSaleMsg);
                NewCustomer();
                // If the prompt still leaves the customer list empty, the dialog is not shown.
                if (_customers.Count == 0) return;
            }
            // create the sale
            SaleRecordset recordset = new SaleRecordset(false);
            _sale = recordset.AddNew();
            _sale.Evaluation = evaluation;
            _sale.Date = DateTime.Now;
            // Defaults to the first product and distributor; the checks above ensure both lists
            // have an entry.
            _sale.Product_ID = (_products[0] as Product).ID;
            _sale.Distributor_ID = (_distributors[0] as Distributor).ID;
            _sale.Quantity = 1;
            // A customer passed by the caller is used; otherwise the first customer in the list.
            if (customer != null)
            {
                _sale.Customer_ID = customer.ID;
            }
            else
            {
                _sale.Customer_ID = (_customers[0] as Customer).ID;
            }
            // _sale must be set before BindData, which reads every field from it.
            BindData();
            UpdateLicenseControls();

            this.ShowDialog();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Initialize the datasources on the form
        /// </summary>
        private void InitializeDataSources()
        {
            // Each call replaces all three recordsets and the drop-downs' data sources with new
            // ones.
            _customers = new CustomerRecordset();
            this._customerDropDown.DataSource = _customers;
            _products = ProductRecordset.NonImportProducts();
            this._productDropDown.DataSource = _products;
            _distributors = new DistributorRecordset();
            this._distributorDropDown.DataSource = _distributors;
        }
        /// <summary>
        /// Bind the data to the form controls
        /// </summary>
        private void BindData()
        {
            // control visibility
            _salePanel.Visible = !_sale.Evaluation;
            // update form text
            if (_sale.Evaluation)
            {
                // Evaluations hide the panel holding quantity, price and upgrade, and get the
                // evaluation icon.
                this.Icon = Resources.EvaluationIcon;
            }
            String type = this.Sale.Evaluation ? Resources.EvaluationText : Resources.SaleText;
            // The caption and explanation label are used as format templates, with {0} taking the
            // sale or evaluation wording; the formatted result replaces the template, so a second
            // call would find no placeholder left.
            this.Text = String.Format(this.Text, type);
            _explanationLabel.Text = String.Format(_explanationLabel.Text, type);
            // update data controls
            _sale.VirtualRecordset.SuspendChangeNotification();
 
            // This transaction stays open while the dialog is shown and is committed or rolled
            // back in OnClosing, where the change notification suspended just above is also
            // resumed.
            LicenseDatabase.BeginTransaction();

            _referenceText.Text = _sale.Reference;
            _commentsText.Text = _sale.Comments;
            _datePicker.Value = _sale.Date;
            _quantityUpDown.Value = _sale.Quantity;
            _priceUpDown.Value = _sale.Price;
            _upgradeCheckBox.Checked = _sale.IsUpgrade;
            // Each selection is found by primary key in the matching recordset and the returned
            // index picks the item; for a sale with Customer_ID 42, FindUsingPrimaryKey(42) gives
            // the position of that customer's row.
            int i = _customers.FindUsingPrimaryKey(_sale.Customer_ID);
            _customerDropDown.SelectedItem = _customers[i];
            i = _distributors.FindUsingPrimaryKey(_sale.Distributor_ID);
            _distributorDropDown.SelectedItem = _distributors[i];
            i = _products.FindUsingPrimaryKey(_sale.Product_ID);
            _productDropDown.SelectedItem = _products[i];
            // Only a saved sale can have linked keys. The list is attached after the drop-down
            // selections, so any change handler they raise finds _licenseKeys null and
            // ClearLicenses leaves existing links in place.
            if (!_sale.IsNew)
            {
                _licenseKeys = new LicenseKeyRecordset(_sale);
                _licenseListBox.DataSource = _licenseKeys;
            }
        }
        /// <summary>
        /// Update the sale 
        /// </summary>
        private void UpdateSale()
        {
            // Edit, assign, then Update(true) writes every control value back to the sale; it runs
            // on OK and before licenses are linked.
            _sale.Edit();
            _sale.Reference= _referenceText.Text;
            _sale.Comments= _commentsText.Text;
            _sale.Date = _datePicker.Value;
            // The cast to short is within range because the up-down allows 1 to 10000.
            _sale.Quantity= (short) _quantityUpDown.Value;
            _sale.Price = _priceUpDown.Value;
            _sale.IsUpgrade = _upgradeCheckBox.Checked;
            // These casts assume each drop-down has a selection, which BindData sets for all
            // three.
            _sale.Customer_ID= ((Customer) _customerDropDown.SelectedItem).ID;
            _sale.Product_ID = ((Product) _productDropDown.SelectedItem).ID;
             _sale.Distributor_ID = ((Distributor) _distributorDropDown.SelectedItem).ID;
            _sale.Update(true);
        }
        /// <summary>
        /// Add a new customer
        /// </summary>
        private void NewCustomer()
        {
            // The customer row is added before the dialog opens so the dialog edits it in place;
            // on OK it also becomes the selected customer.
            CustomerDialog dialog = new CustomerDialog();
            Customer customer = _customers.AddNew();
            dialog.ShowDialog(customer);
            if (dialog.DialogResult == DialogResult.OK)
            {
                _customerDropDown.SelectedItem = customer;
            }
        }
        /// <summary>
        /// Clear current license list
        /// </summary>
        private void ClearLicenses()
        {
            // Nothing to clear while the sale has no license list. The list box is detached during
            // the delete and refresh and reattached afterwards, showing the now empty list.
            if (_licenseKeys != null)
            {
                _licenseListBox.DataSource = null;
                LicenseKeySale.Delete(_sale);
                _licenseKeys.Refresh();
                _licenseListBox.DataSource = _licenseKeys;
            }
        }
        /// <summary>
        /// Generate the licenses
        /// </summary>
        private void GenerateLicenses()
        {
            // Both paths save the sale first so generation uses the current control values; a new
            // sale also needs saving to get the ID used as keysale.Sale_ID, and only then can its
            // license list be created.
            if (_sale.IsNew)
            {
                UpdateSale();
                _licenseKeys = new LicenseKeyRecordset(_sale);
            }
            else
            {
                UpdateSale();
            }
            // clear existing licenses (do this here after updating the sale
            // as updating the sale discards the list of licenses)
            ClearLicenses();
            // generate
            Distributor distributor = _distributorDropDown.SelectedItem as Distributor;
            Product product = _productDropDown.SelectedItem as Product;
            Customer customer = _customerDropDown.SelectedItem as Customer;
            
            // Asks for as many keys as the quantity box shows, for the selected distributor,
            // product and customer. A null result attaches nothing, so the list stays empty after
            // the clear above.
            List<LicenseKey> keys = LicenseKey.GenerateKeys(distributor, product, customer, _sale, (int) _quantityUpDown.Value);
            // attach licenses to the sale
            if (keys != null)
            {
                _licenseListBox.DataSource = null;
                // Notifications are suspended for the batch of link inserts and resumed with
                // false, then a single Refresh reloads the list before it is reattached.
                _licenseKeys.SuspendChangeNotification();
                LicenseKeySaleRecordset keysales = new LicenseKeySaleRecordset();
                foreach (LicenseKey key in keys)
                {
                    // Each generated key gets one link row pairing its ID with this sale's ID.
                    LicenseKeySale keysale = keysales.AddNew();
                    keysale.LicenseKey_ID = key.ID;
                    keysale.Sale_ID = _sale.ID;
                    keysale.Update(false);
                }
                _licenseKeys.ResumeChangeNotification(false);
                _licenseKeys.Refresh();
                _licenseListBox.DataSource = _licenseKeys;
            }
        }

        /// <summary>
        /// Add existing licenses
        /// </summary>
        private void AddExistingLicenses()
        {
            // Unlike GenerateLicenses, an existing sale is not saved here; only a new one is, so
            // it has an ID to link to.
            if (_sale.IsNew )
            {
                UpdateSale();
                _licenseKeys = new LicenseKeyRecordset(_sale);
            }
            // select keys to add
            Distributor distributor = _distributorDropDown.SelectedItem as Distributor;
            Product product = _productDropDown.SelectedItem as Product;

            SaleLicenseKeyDialog dlg = new SaleLicenseKeyDialog();
            // The picker gets the selected distributor and product, and only OK attaches its
            // SelectedLicenseKeys.
            dlg.ShowDialog(distributor, product);
            
            // attach licenses to the sale
            if (dlg.DialogResult == DialogResult.OK)
            {
                _licenseListBox.DataSource = null;
                // Same batch pattern as GenerateLicenses; existing links are not cleared first, so
                // picked keys add to those already on the sale.
                _licenseKeys.SuspendChangeNotification();
                LicenseKeySaleRecordset keysales = new LicenseKeySaleRecordset();
                foreach (LicenseKey key in dlg.SelectedLicenseKeys)
                {
                    LicenseKeySale keysale = keysales.AddNew();
                    keysale.LicenseKey_ID = key.ID;
                    keysale.Sale_ID = _sale.ID;
                    keysale.Update(false);
                }
                _licenseKeys.ResumeChangeNotification(false);
                _licenseKeys.Refresh();
                _licenseListBox.DataSource = _licenseKeys;
            }
        }
        /// <summary>
        /// Remove selected licenses from list
        /// </summary>
        private void RemoveSelectedLicenses()
        {
            // Deletes the LicenseKeySale link for each selected key, then clears the selection
            // before Refresh reloads the list.
            foreach (LicenseKey key in _licenseListBox.SelectedItems)
            {
                LicenseKeySale.Delete(_sale, key);
            }
            _licenseListBox.SelectedItems.Clear();
            _licenseKeys.Refresh();
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Override closing to check if user wants to save changes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Nothing to save or roll back when no sale was set.
            if (_sale == null) return;
            // OK writes the controls back and commits. A failure shows the error and cancels the
            // close, leaving the transaction open so the user can correct the data.
            if (DialogResult == DialogResult.OK)
            {
                try
                {
                    UpdateSale();
                    LicenseDatabase.CommitTransaction();
                }
                catch (Exception ex)
                {
                    MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.DataErrorMsg, ex.Message);
                    e.Cancel = true;
                }
            }
            else
            {
                // Any other result discards pending edits and rolls back the transaction begun in
                // BindData, undoing rows written while the dialog was open, such as a sale saved
                // for licensing and its key links.
                _sale.CancelUpdate();
                LicenseDatabase.RollbackTransaction();
            }
            // Pairs with SuspendChangeNotification in BindData.
            _sale.VirtualRecordset.ResumeChangeNotification(false);
            base.OnClosing(e);
        }

        /// <summary>
        /// Handlers guard on _sale because events can fire before a sale is bound, for example
        /// while InitializeDataSources assigns data sources for a new sale.
        /// </summary>
        private void _newCustomerButton_Click(object sender, System.EventArgs e)
        {
            if (_sale == null ) return;
            NewCustomer();
        }


        private void _generateLicenseButton_Click(object sender, EventArgs e)
        {
            if (_sale == null ) return;
            GenerateLicenses();
            // The list content changed, so button enablement is recomputed.
            UpdateLicenseButtonState();
        }

        private void _addLicenseButton_Click(object sender, EventArgs e)
        {
            if (_sale == null) return;
            AddExistingLicenses();
            UpdateLicenseButtonState();
        }

        private void _removeLicenseButton_Click(object sender, EventArgs e)
        {
            if (_sale == null) return;
            RemoveSelectedLicenses();
            UpdateLicenseButtonState();
        }

        /// <summary>
        /// Update the state of the license buttons
        /// </summary>
        private void UpdateLicenseButtonState()
        {
            // Remove needs a selection and copy needs at least one key in the list; the context
            // menu items follow their matching buttons.
            bool enabled = _licenseListBox.SelectedItems.Count > 0;
            _removeLicenseButton.Enabled = enabled;
            _removeToolStripMenuItem.Enabled = enabled;
            enabled = (_licenseKeys != null  && _licenseKeys.Count > 0);
            _licenseCopyButton.Enabled = enabled;
            _copyToClipboardToolStripMenuItem.Enabled = enabled;
        }

        private void _licenseListBox_SelectedItemsChanged(object sender, System.EventArgs e)
        {
            if (_sale == null) return;
            UpdateLicenseButtonState();
        }

        private void _licenseCopyButton_Click(object sender, EventArgs e)
        {
            if (_sale == null) return;
            // Joins the keys with a newline between each pair and none after the last, so three
            // keys give key1, newline, key2, newline, key3. 2000 is only the starting capacity.
            StringBuilder sb = new StringBuilder(2000);
            int count = _licenseKeys.Count;
            for (int i = 0; i < count; i++)
            {
                LicenseKey key = _licenseKeys[i] as LicenseKey;
                sb.Append(key.Key);
                if (i < count - 1)
                {
                    sb.Append(Environment.NewLine);
                }
            }
            Clipboard.SetDataObject(sb.ToString());
        }

        /// <summary>
        /// Update the visibility of licence controls based on the products
        /// </summary>
        private void UpdateLicenseControls()
        {
            // Assumes a product is selected. The base product decides: a LicenseType of None hides
            // the whole license panel, and Generate shows only when the base product also has
            // GenerateKeyOnSale set.
            Product product = _productDropDown.SelectedItem as Product;
            Product baseProduct = product.BaseProduct;
            bool licensed = baseProduct.LicenseType != LicenseType.None;
            // only show the generate button if the base product generates keys on sale
            _generateLicenseButton.Visible = licensed && baseProduct.GenerateKeyOnSale;
            this._licensePanel.Visible = licensed;
            UpdateLicenseButtonState();
        }

        /// <summary>
        /// Changing product removes all license links for the sale, since generation and the picker
        /// both use the selected product, then reapplies that product's license rules.
        /// </summary>
        private void _productDropDown_SelectedItemChanged(object sender, EventArgs e)
        {
            if (_sale == null) return;
            ClearLicenses();
            UpdateLicenseControls();
        }

        /// <summary>
        /// Changing distributor also removes all license links, since generation and the picker
        /// both use it.
        /// </summary>
        private void _distributorDropDown_SelectedItemChanged(object sender, EventArgs e)
        {
            if (_sale == null) return;
            ClearLicenses();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer's component container only on an explicit Dispose, then lets
            // the base form clean up.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaleDialog));
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._productLabel = new System.Windows.Forms.Label();
            this._explanationLabel = new System.Windows.Forms.Label();
            this._dateLabel = new System.Windows.Forms.Label();
            this._datePicker = new System.Windows.Forms.DateTimePicker();
            this._customerDropDown = new Infralution.Controls.VirtualDropDownList();
            this._customerLabel = new System.Windows.Forms.Label();
            this._newCustomerButton = new System.Windows.Forms.Button();
            this._referenceText = new System.Windows.Forms.TextBox();
            this._referenceLabel = new System.Windows.Forms.Label();
            this._commentsLabel = new System.Windows.Forms.Label();
            this._commentsText = new System.Windows.Forms.TextBox();
            this._distributorDropDown = new Infralution.Controls.VirtualDropDownList();
            this._distributorLabel = new System.Windows.Forms.Label();
            this._productDropDown = new Infralution.Controls.VirtualDropDownList();
            this._quantityUpDown = new System.Windows.Forms.NumericUpDown();
            this._quantityLabel = new System.Windows.Forms.Label();
            this._licensePanel = new System.Windows.Forms.Panel();
            this._licenseButtonPanel = new System.Windows.Forms.Panel();
            this._licenseCopyButton = new System.Windows.Forms.Button();
            this._removeLicenseButton = new System.Windows.Forms.Button();
            this._generateLicenseButton = new System.Windows.Forms.Button();
            this._addLicenseButton = new System.Windows.Forms.Button();
            this._licenseListBox = new Infralution.Controls.VirtualListBox();
            this._licenseContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._copyToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._keyLabel = new System.Windows.Forms.Label();
            this._topPanel = new System.Windows.Forms.Panel();
            this._priceUpDown = new System.Windows.Forms.NumericUpDown();
            this._priceLabel = new System.Windows.Forms.Label();
            this._upgradeCheckBox = new System.Windows.Forms.CheckBox();
            this._bottomPanel = new System.Windows.Forms.Panel();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._salePanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._quantityUpDown)).BeginInit();
            this._licensePanel.SuspendLayout();
            this._licenseButtonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._licenseListBox)).BeginInit();
            this._licenseContextMenuStrip.SuspendLayout();
            this._topPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._priceUpDown)).BeginInit();
            this._bottomPanel.SuspendLayout();
            this._salePanel.SuspendLayout();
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
            // _productLabel
            // 
            resources.ApplyResources(this._productLabel, "_productLabel");
            this._productLabel.Name = "_productLabel";
            // 
            // _explanationLabel
            // 
            resources.ApplyResources(this._explanationLabel, "_explanationLabel");
            this._explanationLabel.Name = "_explanationLabel";
            // 
            // _dateLabel
            // 
            resources.ApplyResources(this._dateLabel, "_dateLabel");
            this._dateLabel.Name = "_dateLabel";
            // 
            // _datePicker
            // 
            resources.ApplyResources(this._datePicker, "_datePicker");
            this._datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._datePicker.Name = "_datePicker";
            // 
            // _customerDropDown
            // 
            resources.ApplyResources(this._customerDropDown, "_customerDropDown");
            this._customerDropDown.Name = "_customerDropDown";
            // 
            // _customerLabel
            // 
            resources.ApplyResources(this._customerLabel, "_customerLabel");
            this._customerLabel.Name = "_customerLabel";
            // 
            // _newCustomerButton
            // 
            resources.ApplyResources(this._newCustomerButton, "_newCustomerButton");
            this._newCustomerButton.Name = "_newCustomerButton";
            this._toolTip.SetToolTip(this._newCustomerButton, resources.GetString("_newCustomerButton.ToolTip"));
            this._newCustomerButton.Click += new System.EventHandler(this._newCustomerButton_Click);
            // 
            // _referenceText
            // 
            resources.ApplyResources(this._referenceText, "_referenceText");
            this._referenceText.Name = "_referenceText";
            // 
            // _referenceLabel
            // 
            resources.ApplyResources(this._referenceLabel, "_referenceLabel");
            this._referenceLabel.Name = "_referenceLabel";
            // 
            // _commentsLabel
            // 
            resources.ApplyResources(this._commentsLabel, "_commentsLabel");
            this._commentsLabel.Name = "_commentsLabel";
            // 
            // _commentsText
            // 
            this._commentsText.AcceptsReturn = true;
            resources.ApplyResources(this._commentsText, "_commentsText");
            this._commentsText.Name = "_commentsText";
            // 
            // _distributorDropDown
            // 
            this._distributorDropDown.DisplayMember = "Name";
            resources.ApplyResources(this._distributorDropDown, "_distributorDropDown");
            this._distributorDropDown.Name = "_distributorDropDown";
            this._distributorDropDown.SelectedItemChanged += new System.EventHandler(this._distributorDropDown_SelectedItemChanged);
            // 
            // _distributorLabel
            // 
            resources.ApplyResources(this._distributorLabel, "_distributorLabel");
            this._distributorLabel.Name = "_distributorLabel";
            // 
            // _productDropDown
            // 
            this._productDropDown.DisplayMember = "Name";
            resources.ApplyResources(this._productDropDown, "_productDropDown");
            this._productDropDown.Name = "_productDropDown";
            this._productDropDown.SelectedItemChanged += new System.EventHandler(this._productDropDown_SelectedItemChanged);
            // 
            // _quantityUpDown
            // 
            resources.ApplyResources(this._quantityUpDown, "_quantityUpDown");
            this._quantityUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._quantityUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this._quantityUpDown.Name = "_quantityUpDown";
            this._toolTip.SetToolTip(this._quantityUpDown, resources.GetString("_quantityUpDown.ToolTip"));
            this._quantityUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // _quantityLabel
            // 
            resources.ApplyResources(this._quantityLabel, "_quantityLabel");
            this._quantityLabel.Name = "_quantityLabel";
            // 
            // _licensePanel
            // 
            this._licensePanel.Controls.Add(this._licenseButtonPanel);
            this._licensePanel.Controls.Add(this._licenseListBox);
            this._licensePanel.Controls.Add(this._keyLabel);
            resources.ApplyResources(this._licensePanel, "_licensePanel");
            this._licensePanel.Name = "_licensePanel";
            // 
            // _licenseButtonPanel
            // 
            resources.ApplyResources(this._licenseButtonPanel, "_licenseButtonPanel");
            this._licenseButtonPanel.Controls.Add(this._licenseCopyButton);
            this._licenseButtonPanel.Controls.Add(this._removeLicenseButton);
            this._licenseButtonPanel.Controls.Add(this._generateLicenseButton);
            this._licenseButtonPanel.Controls.Add(this._addLicenseButton);
            this._licenseButtonPanel.Name = "_licenseButtonPanel";
            // 
            // _licenseCopyButton
            // 
            resources.ApplyResources(this._licenseCopyButton, "_licenseCopyButton");
            this._licenseCopyButton.Name = "_licenseCopyButton";
            this._toolTip.SetToolTip(this._licenseCopyButton, resources.GetString("_licenseCopyButton.ToolTip"));
            this._licenseCopyButton.Click += new System.EventHandler(this._licenseCopyButton_Click);
            // 
            // _removeLicenseButton
            // 
            resources.ApplyResources(this._removeLicenseButton, "_removeLicenseButton");
            this._removeLicenseButton.Name = "_removeLicenseButton";
            this._toolTip.SetToolTip(this._removeLicenseButton, resources.GetString("_removeLicenseButton.ToolTip"));
            this._removeLicenseButton.Click += new System.EventHandler(this._removeLicenseButton_Click);
            // 
            // _generateLicenseButton
            // 
            resources.ApplyResources(this._generateLicenseButton, "_generateLicenseButton");
            this._generateLicenseButton.Name = "_generateLicenseButton";
            this._toolTip.SetToolTip(this._generateLicenseButton, resources.GetString("_generateLicenseButton.ToolTip"));
            this._generateLicenseButton.Click += new System.EventHandler(this._generateLicenseButton_Click);
            // 
            // _addLicenseButton
            // 
            resources.ApplyResources(this._addLicenseButton, "_addLicenseButton");
            this._addLicenseButton.Name = "_addLicenseButton";
            this._toolTip.SetToolTip(this._addLicenseButton, resources.GetString("_addLicenseButton.ToolTip"));
            this._addLicenseButton.Click += new System.EventHandler(this._addLicenseButton_Click);
            // 
            // _licenseListBox
            // 
            resources.ApplyResources(this._licenseListBox, "_licenseListBox");
            this._licenseListBox.AllowHorizontalScrolling = true;
            this._licenseListBox.ContextMenuStrip = this._licenseContextMenuStrip;
            this._licenseListBox.Name = "_licenseListBox";
            this._licenseListBox.SelectedItemsChanged += new System.EventHandler(this._licenseListBox_SelectedItemsChanged);
            // 
            // _licenseContextMenuStrip
            // 
            this._licenseContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._copyToClipboardToolStripMenuItem,
            this._removeToolStripMenuItem});
            this._licenseContextMenuStrip.Name = "_licenseContextMenuStrip";
            resources.ApplyResources(this._licenseContextMenuStrip, "_licenseContextMenuStrip");
            // 
            // _copyToClipboardToolStripMenuItem
            // 
            resources.ApplyResources(this._copyToClipboardToolStripMenuItem, "_copyToClipboardToolStripMenuItem");
            this._copyToClipboardToolStripMenuItem.Name = "_copyToClipboardToolStripMenuItem";
            this._copyToClipboardToolStripMenuItem.Click += new System.EventHandler(this._licenseCopyButton_Click);
            // 
            // _removeToolStripMenuItem
            // 
            resources.ApplyResources(this._removeToolStripMenuItem, "_removeToolStripMenuItem");
            this._removeToolStripMenuItem.Name = "_removeToolStripMenuItem";
            this._removeToolStripMenuItem.Click += new System.EventHandler(this._removeLicenseButton_Click);
            // 
            // _keyLabel
            // 
            resources.ApplyResources(this._keyLabel, "_keyLabel");
            this._keyLabel.Name = "_keyLabel";
            // 
            // _topPanel
            // 
            this._topPanel.Controls.Add(this._referenceText);
            this._topPanel.Controls.Add(this._dateLabel);
            this._topPanel.Controls.Add(this._productLabel);
            this._topPanel.Controls.Add(this._explanationLabel);
            this._topPanel.Controls.Add(this._customerDropDown);
            this._topPanel.Controls.Add(this._customerLabel);
            this._topPanel.Controls.Add(this._newCustomerButton);
            this._topPanel.Controls.Add(this._referenceLabel);
            this._topPanel.Controls.Add(this._datePicker);
            this._topPanel.Controls.Add(this._distributorDropDown);
            this._topPanel.Controls.Add(this._distributorLabel);
            this._topPanel.Controls.Add(this._productDropDown);
            resources.ApplyResources(this._topPanel, "_topPanel");
            this._topPanel.Name = "_topPanel";
            // 
            // _priceUpDown
            // 
            this._priceUpDown.DecimalPlaces = 2;
            resources.ApplyResources(this._priceUpDown, "_priceUpDown");
            this._priceUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this._priceUpDown.Name = "_priceUpDown";
            this._toolTip.SetToolTip(this._priceUpDown, resources.GetString("_priceUpDown.ToolTip"));
            // 
            // _priceLabel
            // 
            resources.ApplyResources(this._priceLabel, "_priceLabel");
            this._priceLabel.Name = "_priceLabel";
            // 
            // _upgradeCheckBox
            // 
            resources.ApplyResources(this._upgradeCheckBox, "_upgradeCheckBox");
            this._upgradeCheckBox.Name = "_upgradeCheckBox";
            this._toolTip.SetToolTip(this._upgradeCheckBox, resources.GetString("_upgradeCheckBox.ToolTip"));
            // 
            // _bottomPanel
            // 
            this._bottomPanel.Controls.Add(this._commentsLabel);
            this._bottomPanel.Controls.Add(this._commentsText);
            this._bottomPanel.Controls.Add(this._okButton);
            this._bottomPanel.Controls.Add(this._cancelButton);
            resources.ApplyResources(this._bottomPanel, "_bottomPanel");
            this._bottomPanel.Name = "_bottomPanel";
            // 
            // _salePanel
            // 
            this._salePanel.Controls.Add(this._upgradeCheckBox);
            this._salePanel.Controls.Add(this._priceUpDown);
            this._salePanel.Controls.Add(this._quantityLabel);
            this._salePanel.Controls.Add(this._priceLabel);
            this._salePanel.Controls.Add(this._quantityUpDown);
            resources.ApplyResources(this._salePanel, "_salePanel");
            this._salePanel.Name = "_salePanel";
            // 
            // SaleDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._bottomPanel);
            this.Controls.Add(this._licensePanel);
            this.Controls.Add(this._salePanel);
            this.Controls.Add(this._topPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaleDialog";
            ((System.ComponentModel.ISupportInitialize)(this._quantityUpDown)).EndInit();
            this._licensePanel.ResumeLayout(false);
            this._licensePanel.PerformLayout();
            this._licenseButtonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._licenseListBox)).EndInit();
            this._licenseContextMenuStrip.ResumeLayout(false);
            this._topPanel.ResumeLayout(false);
            this._topPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._priceUpDown)).EndInit();
            this._bottomPanel.ResumeLayout(false);
            this._bottomPanel.PerformLayout();
            this._salePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
    
}
