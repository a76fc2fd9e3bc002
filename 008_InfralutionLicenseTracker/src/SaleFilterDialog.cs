/*
 * Lets the user narrow a sale recordset by date range, reference, kind of sale, customer text
 * fields, products and distributors. The criteria live in static fields, so they outlive each
 * dialog instance. Show copies them into the controls and opens the form with Show(owner).
 * ApplyFilter copies the controls back, builds a SQL-style where clause and assigns it to the
 * recordset given to Show. Any edit enables Apply; Apply, OK and Clear call ApplyFilter, which
 * then raises the static FilterChanged event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ADODB;
using Infralution.Common;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
	/// <summary>
	/// This dialog is used to filter the sales shown
	/// </summary>
    public class SaleFilterDialog : BaseForm
    {

        /// <summary>
        /// DateTime.MinValue means no bound on that side; ApplyFilter, Show and FilterClear all
        /// test for it.
        /// </summary>
        private static DateTime _fromDate = DateTime.MinValue;
        private static DateTime _toDate = DateTime.MinValue;
        /// <summary>
        /// Text criteria are null when their box was blank, and null is what AddTextFilterClause
        /// and FilterClear treat as no criterion.
        /// </summary>
        private static string   _referenceFilter = null;
        private static string   _lastNameFilter = null;
        private static string   _firstNameFilter = null;
        private static string   _companyFilter = null;
        private static string   _emailFilter = null;
        private static string   _countryFilter = null;
        /// <summary>
        /// SalesFilter.All adds no clause; each other value adds conditions on the Evaluation and
        /// IsUpgrade columns.
        /// </summary>
        private static SalesFilter       _salesFilter = SalesFilter.All;

        /// <summary>
        /// Items checked at the last apply. An empty list means no restriction, and ApplyFilter
        /// also leaves it empty when every item was checked. Show re-checks items with
        /// ArrayList.Contains, which compares each stored object with Equals.
        /// </summary>
        private static ArrayList _selectedProducts = new ArrayList();
        private static ArrayList _selectedDistributors = new ArrayList();

        /// <summary>
        /// Recordset whose WhereClause ApplyFilter sets; it stays null until Show runs, and
        /// ApplyFilter does nothing while it is null.
        /// </summary>
        private SaleRecordset _sales;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _applyButton;
        private System.Windows.Forms.Button _clearButton;
        private System.Windows.Forms.Panel _upgradePanel;
        private System.Windows.Forms.RadioButton _allSalesButton;
        private System.Windows.Forms.RadioButton _newOnlyButton;
        private System.Windows.Forms.RadioButton _upgradeOnlyButton;
        private System.Windows.Forms.Panel _mainPanel;
        private System.Windows.Forms.TextBox _referenceText;
        private System.Windows.Forms.DateTimePicker _toDatePicker;
        private System.Windows.Forms.DateTimePicker _fromDatePicker;
        private System.Windows.Forms.Label _referenceLabel;
        private System.Windows.Forms.Label _toDateLabel;
        private System.Windows.Forms.Label _fromDateLabel;
        private System.Windows.Forms.RadioButton _evaluationsOnlyButton;
        private System.Windows.Forms.RadioButton _salesOnlyButton;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.TabPage _productsTab;
        private System.Windows.Forms.Button _clearProductsButton;
        private System.Windows.Forms.CheckedListBox _productsListBox;
        private System.Windows.Forms.TabPage _customerTab;
        private System.Windows.Forms.TabPage _distributorTab;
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
        private System.Windows.Forms.CheckedListBox _distributorsListBox;
        private System.Windows.Forms.Button _clearDistributorsButton;
        private System.Windows.Forms.Button _allProductsButton;
        private System.Windows.Forms.Button _allDistributorsButton;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Create a new Sale Filter Dialog
        /// </summary>
        public SaleFilterDialog()
        {
			// InitializeComponent connects every input's change event to OnValueChanged or
			// OnItemCheck, which is what enables Apply.
			InitializeComponent();
        }

        /// <summary>
        /// Show the dialog with the specified records
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="sales"></param>
        public void Show(IWin32Window owner, SaleRecordset sales)
        {
            _sales = sales;
            // Each product is added checked if it was in the last applied selection, so reopening
            // the dialog restores the product ticks.
            ProductRecordset products = ProductRecordset.NonImportProducts();
            foreach (Product product in products)
            {
                bool selected = _selectedProducts.Contains(product);
                _productsListBox.Items.Add(product, selected);
            }
            // Distributors are loaded the same way, from a new DistributorRecordset with no
            // arguments.
            DistributorRecordset distributors = new DistributorRecordset();
            foreach (Distributor distributor in distributors)
            {
                bool selected = _selectedDistributors.Contains(distributor);
                _distributorsListBox.Items.Add(distributor, selected);
            }

            // A MinValue date leaves the picker unchecked and its displayed value untouched;
            // otherwise the saved date is shown.
            _fromDatePicker.Checked = (_fromDate != DateTime.MinValue);
            if (_fromDatePicker.Checked)
            {
                _fromDatePicker.Value = _fromDate;
            }
 
            _toDatePicker.Checked = (_toDate != DateTime.MinValue);
            if (_toDatePicker.Checked)
            {
                _toDatePicker.Value = _toDate;
            }
            _referenceText.Text = _referenceFilter;

            // _salesFilter holds one value, so exactly one radio button ends up checked.
            _allSalesButton.Checked = (_salesFilter == SalesFilter.All);
            _upgradeOnlyButton.Checked = (_salesFilter == SalesFilter.Upgrades);
            _newOnlyButton.Checked = (_salesFilter == SalesFilter.NewSales);
            _evaluationsOnlyButton.Checked = (_salesFilter == SalesFilter.Evaluations);
            _salesOnlyButton.Checked = (_salesFilter == SalesFilter.Sales);

            _lastNameText.Text = _lastNameFilter;
            _firstNameText.Text = _firstNameFilter;
            _companyText.Text = _companyFilter;
            _emailText.Text = _emailFilter;
            _countryText.Text = _countryFilter;
            
            // Loading the saved values above raises change events that enable Apply; disabling it
            // last keeps Apply off until the user really edits something.
            _applyButton.Enabled = false;

            base.Show(owner);
            
        }
        /// <summary>
        /// Event that is fired when the search criteria is changed
        /// </summary>
        public static event EventHandler FilterChanged;

        /// <summary>
        /// True if there is no criteria
        /// </summary>
        public static bool FilterClear
        {
            get
            {
                // True only when every criterion is at its empty value. A product or distributor
                // list with every item checked still counts as clear, because ApplyFilter stores
                // an empty selection in that case.
                return _fromDate == DateTime.MinValue &&
                    _toDate      == DateTime.MinValue &&
                    _referenceFilter   == null &&
                    _lastNameFilter    == null &&
                    _firstNameFilter   == null &&
                    _companyFilter     == null &&
                    _emailFilter == null &&
                    _countryFilter == null &&
                    _salesFilter == SalesFilter.All &&
                    _selectedDistributors.Count == 0 &&
                    _selectedProducts.Count == 0;
            }
        }

        /// <summary>
        /// The start date used in the filter
        /// </summary>
        public static DateTime FromDate
        {
            get
            {
                // DateTime.MinValue when no lower bound is set; it keeps the time of day from the
                // picker.
                return _fromDate;
            }
        }

        /// <summary>
        /// The end date used in the filter
        /// </summary>
        public static DateTime ToDate
        {
            get
            {
                // Holds the date as picked; the extra day that ApplyFilter adds is used only in
                // the query.
                return _toDate;
            }
        }

        /// <summary>
        /// The sales filter to use, used to filter for upgrade sales etc.
        /// </summary>
        public static SalesFilter SalesFilter
        {
            get
            {
                return _salesFilter;
            }
        }

        /// <summary>
        /// Uncheck all items in a list box
        /// </summary>
        /// <param name="listBox"></param>
        private void ClearListBox(CheckedListBox listBox)
        {
            // Any item whose check state changes raises ItemCheck, so clearing also enables Apply
            // through OnItemCheck.
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                listBox.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// Check all items in a list box
        /// </summary>
        /// <param name="listBox"></param>
        private void SelectAll(CheckedListBox listBox)
        {
            // Checking every item is stored by ApplyFilter as no restriction, not as an OR of
            // every ID.
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                listBox.SetItemChecked(i, true);
            }
        }

        /// <summary>
        /// Add an 'OR' clause to the filter
        /// </summary>
        /// <param name="clause"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string AddOrFilterClause(string clause, string filter)
        {
            // A null clause means nothing has been built yet, so the filter becomes the whole
            // clause. Starting from null, adding "Product_ID = 3" and then "Product_ID = 7" gives
            // "Product_ID = 3 OR Product_ID = 7". No parentheses are added here; ApplyFilter wraps
            // OR groups itself.
            if (clause == null) 
            {
                return filter;
            }
            return string.Format("{0} OR {1}", clause, filter);
        }

        /// <summary>
        /// Add an 'AND' clause to the filter
        /// </summary>
        /// <param name="clause"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string AddAndFilterClause(string clause, string filter)
        {
            // Same chaining with AND: null plus "A" gives "A", then adding "B" gives "A AND B".
            if (clause == null) 
            {
                return filter;
            }
            return string.Format("{0} AND {1}", clause, filter);
        }

        /// <summary>
        /// Add a text clause to the filter
        /// </summary>
        /// <param name="clause"></param>
        /// <param name="field"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        private string AddTextFilterClause(string clause, string field, string pattern)
        {
            // A null pattern (a blank box) leaves the clause as it was. Otherwise a pattern such
            // as ab'c* becomes field LIKE 'ab''c' followed by LicenseDatabase.WildCard. Text
            // without * has to match the whole field value.
            if (pattern == null) 
            {
                return clause;
            }

            // escape any apostrophes 
            pattern = pattern.Replace("'", "''");

            // convert the wildcard
            pattern = pattern.Replace("*", LicenseDatabase.WildCard);

            // build filter string
            string filter = string.Format("{0} LIKE '{1}'", field, pattern);
             
            // add with a logical and
            return this.AddAndFilterClause(clause, filter);
        }

        /// <summary>
        /// Add a date clause to the filter
        /// </summary>
        /// <param name="clause"></param>
        /// <param name="date"></param>
        /// <param name="op"></param>
        /// <returns></returns>
        private string AddDateFilterClause(string clause, DateTime date, string op)
        {
            // Only the date part is kept, so the time of day from the picker never reaches the
            // query; DateQueryString provides the literal format.
            string dateLiteral = LicenseDatabase.DateQueryString(date.Date);
            // Gives, for example, "Date >= " followed by the literal, joined to the clause with
            // AND.
            string filter = string.Format("Date {0} {1}", op, dateLiteral);
            return AddAndFilterClause(clause, filter);
        }

        /// <summary>
        /// Apply the filter with the current values
        /// </summary>
        private void ApplyFilter()
        {
            // Nothing is saved or applied until Show has supplied a recordset; the static criteria
            // stay as they were.
            if (_sales == null)
            {
                return;
            }

            // update search criteria fields
            _fromDate = (_fromDatePicker.Checked) ? _fromDatePicker.Value : DateTime.MinValue;
            // Picker values carry a time of day, which AddDateFilterClause later drops.
            _toDate = (_toDatePicker.Checked) ? _toDatePicker.Value : DateTime.MinValue;
            // BlankToNull stores an empty box as null, which is the no-criterion value for every
            // text filter.
            _referenceFilter = StringUtilities.BlankToNull(_referenceText.Text);
            
            // get sales filter
            if (_upgradeOnlyButton.Checked)
            {
                // Radio buttons are tested in this order, and if none is checked the filter falls
                // back to All.
                _salesFilter = SalesFilter.Upgrades;
            }
            else if (_newOnlyButton.Checked)
            {
                _salesFilter = SalesFilter.NewSales;
            }
            else if (_evaluationsOnlyButton.Checked)
            {
                _salesFilter = SalesFilter.Evaluations;
            }
            else if (_salesOnlyButton.Checked)
            {
                _salesFilter = SalesFilter.Sales;
            }
            else
            {
                _salesFilter = SalesFilter.All;
            }
            
            // get selected products
            _selectedProducts.Clear();
            // Products are saved only when some but not all are checked. With 2 of 3 checked,
            // those 2 are saved; with 3 of 3, or 0 checked, the list stays empty and no product
            // clause is built.
            if (_productsListBox.CheckedItems.Count < _productsListBox.Items.Count)
            {
                foreach (Product product in _productsListBox.CheckedItems)
                {
                    _selectedProducts.Add(product);
                }
            }

            // get selected distributors
            _selectedDistributors.Clear();
            // Distributors follow the same rule as products: none or all checked gives no
            // distributor restriction.
            if (_distributorsListBox.CheckedItems.Count < _distributorsListBox.Items.Count)
            {
                foreach (Distributor distributor in _distributorsListBox.CheckedItems)
                {
                    _selectedDistributors.Add(distributor);
                }
            }

            // Customer text boxes are stored with the same blank-to-null rule as the reference.
            _lastNameFilter = StringUtilities.BlankToNull(_lastNameText.Text);
            _firstNameFilter = StringUtilities.BlankToNull(_firstNameText.Text);
            _companyFilter = StringUtilities.BlankToNull(_companyText.Text);
            _emailFilter = StringUtilities.BlankToNull(_emailText.Text);
            _countryFilter = StringUtilities.BlankToNull(_countryText.Text);

            // build SQL filter string
            string clause = null;

            // build from and to date filter
            if (_fromDate != DateTime.MinValue)
            {
                // The lower bound is inclusive from the start of the From day.
                clause = AddDateFilterClause(clause, _fromDate, ">=");
            }
            if (_toDate != DateTime.MinValue)
            {
                // The upper bound adds one day and uses <, so every sale at any time on the To day
                // is included. A To day of D gives Date < D+1.
                clause = AddDateFilterClause(clause, _toDate.AddDays(1), "<");
            }

            // handle sales filter
            if (_salesFilter == SalesFilter.NewSales)
            {
                // Flags are compared with 0, so any nonzero Evaluation or IsUpgrade counts as set.
                // New sales are neither evaluations nor upgrades.
                clause = AddAndFilterClause(clause, "Evaluation = 0");
                clause = AddAndFilterClause(clause, "IsUpgrade = 0");
            }
            else if (_salesFilter == SalesFilter.Upgrades)
            {
                // Upgrades are non-evaluation rows with a nonzero IsUpgrade.
                clause = AddAndFilterClause(clause, "Evaluation = 0");
                clause = AddAndFilterClause(clause, "IsUpgrade <> 0");
            }
            else if (_salesFilter == SalesFilter.Sales)
            {
                // Sales covers every non-evaluation row, new or upgrade.
                clause = AddAndFilterClause(clause, "Evaluation = 0");
            }
            else if (_salesFilter == SalesFilter.Evaluations)
            {
                // Evaluations covers any row whose Evaluation is nonzero.
                clause = AddAndFilterClause(clause, "Evaluation <> 0");                
            }

            // text filters
            clause = AddTextFilterClause(clause, "Reference",  _referenceFilter);
            // Each filled text field adds a LIKE joined with AND, so a row must match every filled
            // field.
            clause = AddTextFilterClause(clause, "LastName",   _lastNameFilter);
            clause = AddTextFilterClause(clause, "FirstName",  _firstNameFilter);
            clause = AddTextFilterClause(clause, "Email",      _emailFilter);
            clause = AddTextFilterClause(clause, "Company",    _companyFilter);
            clause = AddTextFilterClause(clause, "Country",    _countryFilter);

            // product filter
            string productClause = null;
            // Selected products are ORed, then wrapped in parentheses before the AND. Otherwise
            // AND would bind tighter than OR, and "X AND Product_ID = 1 OR Product_ID = 2" would
            // let any product-2 row through.
            foreach (Product product in _selectedProducts)
            {
                string productFilter = string.Format("Product_ID = {0}", product.ID);
                productClause = AddOrFilterClause(productClause, productFilter);
            }
            if (productClause != null)
            {
                productClause = string.Format("({0})", productClause);
                clause = AddAndFilterClause(clause, productClause);
            }
            
            // distributor filter
            string distributorClause = null;
            // Distributors are grouped the same way, so the result reads "... AND (Distributor_ID
            // = 1 OR Distributor_ID = 2)".
            foreach (Distributor distributor in _selectedDistributors)
            {
                string distributorFilter = string.Format("Distributor_ID = {0}", distributor.ID);
                distributorClause = AddOrFilterClause(distributorClause, distributorFilter);
            }
            if (distributorClause != null)
            {
                distributorClause = string.Format("({0})", distributorClause);
                clause = AddAndFilterClause(clause, distributorClause);
            }
 
            // apply filter
            _sales.WhereClause = clause;
            // The recordset now has the clause, which is null when no criterion was set; Apply
            // stays off until the next edit.
            _applyButton.Enabled = false;

            // Fire filter changed event
            if (FilterChanged != null)
            {
                // Handlers run after WhereClause is set and the static fields are updated, so they
                // can read FromDate, ToDate, SalesFilter and FilterClear.
                FilterChanged(this, new EventArgs());
            }

        }

        #region Event Handlers

        /// <summary>
        /// Applies the filter while leaving the dialog open.
        /// </summary>
        private void _applyButton_Click(object sender, System.EventArgs e)
        {
            ApplyFilter();    
        }

        /// <summary>
        /// Applies before closing, so OK always leaves the recordset matching what is shown.
        /// </summary>
        private void _okButton_Click(object sender, System.EventArgs e)
        {
            ApplyFilter();
            Close();
        }

        /// <summary>
        /// Closes without applying: edits since the last apply are lost, and the static fields keep
        /// the last applied criteria.
        /// </summary>
        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only marks pending edits; nothing reaches the recordset until Apply, OK or Clear.
        /// </summary>
        private void OnFormChanged()
        {
            _applyButton.Enabled = true;
        }
        
        /// <summary>
        /// Shared by the text boxes, date pickers and radio buttons.
        /// </summary>
        private void OnValueChanged(object sender, System.EventArgs e)
        {
            OnFormChanged();
        }

        /// <summary>
        /// ItemCheck fires before the new state is set, which is enough here because only Apply's
        /// enabled state changes.
        /// </summary>
        private void OnItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            OnFormChanged();
        }
        #endregion

        #region Clear Handlers
        /// <summary>
        /// Clear all selected filter criteria
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _clearButton_Click(object sender, System.EventArgs e)
        {
            // Resets every control and then applies at once, so the stored criteria go back to
            // their empty values and the recordset gets a null clause without pressing Apply.
            _allSalesButton.Checked = true;
            _referenceText.Text = null;
            _fromDatePicker.Checked = false;
            _toDatePicker.Checked = false;
            _lastNameText.Text = null;
            _firstNameText.Text = null;
            _companyText.Text = null;
            _emailText.Text = null;
            _countryText.Text = null;
            ClearListBox(_productsListBox);
            ClearListBox(_distributorsListBox);
            ApplyFilter();
        }

        /// <summary>
        /// Uncheck all products from the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _clearProductsButton_Click(object sender, System.EventArgs e)
        {
            // Only changes the ticks. With none checked, ApplyFilter stores an empty selection,
            // which has the same effect as checking every product.
            ClearListBox(_productsListBox);
        }

        /// <summary>
        /// Uncheck all distributors in the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _clearDistributorsButton_Click(object sender, System.EventArgs e)
        {
            // Only changes the ticks; an unticked distributor list means no distributor
            // restriction once the filter is applied.
            ClearListBox(_distributorsListBox);
        }
        #endregion

        #region Select All Handlers
        /// <summary>
        /// Check all products
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _allProductsButton_Click(object sender, System.EventArgs e)
        {
            // Changes the ticks only; the result is stored as no product restriction when the
            // filter is applied.
            SelectAll(_productsListBox);
        }

        /// <summary>
        /// Check all distributors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _allDistributorsButton_Click(object sender, System.EventArgs e)
        {
            // Changes the ticks only; the result is stored as no distributor restriction when the
            // filter is applied.
            SelectAll(_distributorsListBox);
        }
        #endregion
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The components container is disposed only on an explicit dispose; the base class
            // then releases the form and its controls.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaleFilterDialog));
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._applyButton = new System.Windows.Forms.Button();
            this._clearButton = new System.Windows.Forms.Button();
            this._upgradePanel = new System.Windows.Forms.Panel();
            this._salesOnlyButton = new System.Windows.Forms.RadioButton();
            this._evaluationsOnlyButton = new System.Windows.Forms.RadioButton();
            this._allSalesButton = new System.Windows.Forms.RadioButton();
            this._newOnlyButton = new System.Windows.Forms.RadioButton();
            this._upgradeOnlyButton = new System.Windows.Forms.RadioButton();
            this._mainPanel = new System.Windows.Forms.Panel();
            this._referenceText = new System.Windows.Forms.TextBox();
            this._toDatePicker = new System.Windows.Forms.DateTimePicker();
            this._fromDatePicker = new System.Windows.Forms.DateTimePicker();
            this._referenceLabel = new System.Windows.Forms.Label();
            this._toDateLabel = new System.Windows.Forms.Label();
            this._fromDateLabel = new System.Windows.Forms.Label();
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
            this._upgradePanel.SuspendLayout();
            this._mainPanel.SuspendLayout();
            this._tabControl.SuspendLayout();
            this._productsTab.SuspendLayout();
            this._customerTab.SuspendLayout();
            this._distributorTab.SuspendLayout();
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
            // _upgradePanel
            // 
            this._upgradePanel.Controls.Add(this._salesOnlyButton);
            this._upgradePanel.Controls.Add(this._evaluationsOnlyButton);
            this._upgradePanel.Controls.Add(this._allSalesButton);
            this._upgradePanel.Controls.Add(this._newOnlyButton);
            this._upgradePanel.Controls.Add(this._upgradeOnlyButton);
            resources.ApplyResources(this._upgradePanel, "_upgradePanel");
            this._upgradePanel.Name = "_upgradePanel";
            // 
            // _salesOnlyButton
            // 
            resources.ApplyResources(this._salesOnlyButton, "_salesOnlyButton");
            this._salesOnlyButton.Name = "_salesOnlyButton";
            this._salesOnlyButton.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _evaluationsOnlyButton
            // 
            resources.ApplyResources(this._evaluationsOnlyButton, "_evaluationsOnlyButton");
            this._evaluationsOnlyButton.Name = "_evaluationsOnlyButton";
            this._evaluationsOnlyButton.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _allSalesButton
            // 
            this._allSalesButton.Checked = true;
            resources.ApplyResources(this._allSalesButton, "_allSalesButton");
            this._allSalesButton.Name = "_allSalesButton";
            this._allSalesButton.TabStop = true;
            this._allSalesButton.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _newOnlyButton
            // 
            resources.ApplyResources(this._newOnlyButton, "_newOnlyButton");
            this._newOnlyButton.Name = "_newOnlyButton";
            this._newOnlyButton.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _upgradeOnlyButton
            // 
            resources.ApplyResources(this._upgradeOnlyButton, "_upgradeOnlyButton");
            this._upgradeOnlyButton.Name = "_upgradeOnlyButton";
            this._upgradeOnlyButton.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _mainPanel
            // 
            this._mainPanel.Controls.Add(this._referenceText);
            this._mainPanel.Controls.Add(this._toDatePicker);
            this._mainPanel.Controls.Add(this._fromDatePicker);
            this._mainPanel.Controls.Add(this._referenceLabel);
            this._mainPanel.Controls.Add(this._toDateLabel);
            this._mainPanel.Controls.Add(this._fromDateLabel);
            resources.ApplyResources(this._mainPanel, "_mainPanel");
            this._mainPanel.Name = "_mainPanel";
            // 
            // _referenceText
            // 
            resources.ApplyResources(this._referenceText, "_referenceText");
            this._referenceText.Name = "_referenceText";
            this._referenceText.TextChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _toDatePicker
            // 
            resources.ApplyResources(this._toDatePicker, "_toDatePicker");
            this._toDatePicker.Checked = false;
            this._toDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._toDatePicker.Name = "_toDatePicker";
            this._toDatePicker.ShowCheckBox = true;
            this._toDatePicker.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _fromDatePicker
            // 
            this._fromDatePicker.Checked = false;
            this._fromDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this._fromDatePicker, "_fromDatePicker");
            this._fromDatePicker.Name = "_fromDatePicker";
            this._fromDatePicker.ShowCheckBox = true;
            this._fromDatePicker.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // _referenceLabel
            // 
            resources.ApplyResources(this._referenceLabel, "_referenceLabel");
            this._referenceLabel.Name = "_referenceLabel";
            // 
            // _toDateLabel
            // 
            resources.ApplyResources(this._toDateLabel, "_toDateLabel");
            this._toDateLabel.Name = "_toDateLabel";
            // 
            // _fromDateLabel
            // 
            resources.ApplyResources(this._fromDateLabel, "_fromDateLabel");
            this._fromDateLabel.Name = "_fromDateLabel";
            // 
            // _tabControl
            // 
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Controls.Add(this._productsTab);
            this._tabControl.Controls.Add(this._customerTab);
            this._tabControl.Controls.Add(this._distributorTab);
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
            // SaleFilterDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._mainPanel);
            this.Controls.Add(this._upgradePanel);
            this.Controls.Add(this._clearButton);
            this.Controls.Add(this._applyButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._tabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaleFilterDialog";
            this._upgradePanel.ResumeLayout(false);
            this._mainPanel.ResumeLayout(false);
            this._mainPanel.PerformLayout();
            this._tabControl.ResumeLayout(false);
            this._productsTab.ResumeLayout(false);
            this._customerTab.ResumeLayout(false);
            this._customerTab.PerformLayout();
            this._distributorTab.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
