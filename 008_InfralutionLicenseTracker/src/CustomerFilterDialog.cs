/*
 * Lets the user narrow the customer list, turning the entries into an SQL WHERE clause that is set
 * on a CustomerRecordset. The filter values live in static fields, so they outlast any one dialog
 * and can be read through FilterClear without an instance. Show copies those statics into the
 * controls and opens the dialog modelessly. Any edit only enables Apply. Apply, OK and Clear run
 * ApplyFilter, which reads the controls back into the statics, builds the clause, assigns it to
 * the recordset and raises the static FilterChanged event.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Collections;

using Infralution.Common;
using Infralution.VirtualData;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using Infralution.Licensing;


namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The dialog that filters the customer list
    /// </summary>
    public class CustomerFilterDialog : Infralution.Controls.BaseForm
    {
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _applyButton;
        private System.Windows.Forms.CheckBox _evaluationCheckBox;
        private System.Windows.Forms.TextBox _lastNameText;
        private System.Windows.Forms.Label _lastNameLabel;
        private System.Windows.Forms.Label _firstNameLabel;
        private System.Windows.Forms.TextBox _firstNameText;
        private System.Windows.Forms.Label _emailLabel;
        private System.Windows.Forms.TextBox _emailText;
        private System.Windows.Forms.Label _stateLabel;
        private System.Windows.Forms.TextBox _stateText;
        private System.Windows.Forms.Label _countryLabel;
        private System.Windows.Forms.TextBox _countryText;
        private System.Windows.Forms.Label _companyLabel;
        private System.Windows.Forms.TextBox _companyText;
        private System.Windows.Forms.Button _clearButton;
        private System.Windows.Forms.TabControl _tabControl;
        private System.Windows.Forms.TabPage _productsTab;
        private System.Windows.Forms.Button _allProductsButton;
        private System.Windows.Forms.Button _clearProductsButton;
        private System.Windows.Forms.CheckedListBox _productsListBox;
        private System.Windows.Forms.TabPage _distributorTab;
        private System.Windows.Forms.Button _allDistributorsButton;
        private System.Windows.Forms.Button _clearDistributorsButton;
        private System.Windows.Forms.CheckedListBox _distributorsListBox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Recordset that receives the built clause; set by Show, and until then ApplyFilter does
        /// nothing.
        /// </summary>
        private CustomerRecordset _customers = null;

        /// <summary>
        /// A null text filter means that field adds no LIKE term to the clause.
        /// </summary>
        private static string _lastNameFilter = null;
        private static string _firstNameFilter = null;
        private static string _companyFilter = null;
        private static string _emailFilter = null;
        private static string _stateFilter = null;
        private static string _countryFilter = null;
        /// <summary>
        /// An empty list means no product restriction; ApplyFilter also leaves it empty when every
        /// product is checked.
        /// </summary>
        private static ArrayList _selectedProducts = new ArrayList();
        private static ArrayList _selectedDistributors = new ArrayList();
        /// <summary>
        /// True, the default, adds no evaluation term; false requires a non-evaluation sale.
        /// </summary>
        private static bool _includeEvaluationCustomers = true;

        public CustomerFilterDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
         }

        /// <summary>
        /// Restores the stored filter into the controls before showing, so reopening the dialog
        /// shows the last applied filter; the list boxes are refilled from new ProductRecordset and
        /// DistributorRecordset queries.
        /// </summary>
        public void Show(IWin32Window owner, CustomerRecordset customers)
        {
            _customers = customers;
            _lastNameText.Text = _lastNameFilter;
            _firstNameText.Text = _firstNameFilter;
            _companyText.Text = _companyFilter;
            _emailText.Text = _emailFilter;
            _stateText.Text = _stateFilter;
            _countryText.Text = _countryFilter;
         
            ProductRecordset products = ProductRecordset.NonImportProducts();
            foreach (Product product in products)
            {
                // ArrayList.Contains compares with Equals, so an item is checked only if a stored
                // product equals the freshly loaded one.
                bool  selected = _selectedProducts.Contains(product);
                _productsListBox.Items.Add(product, selected);
            }
            DistributorRecordset distributors = new DistributorRecordset();
            foreach(Distributor distributor in distributors)
            {
                bool selected = _selectedDistributors.Contains(distributor);
                _distributorsListBox.Items.Add(distributor, selected);
            }
            _evaluationCheckBox.Checked = _includeEvaluationCustomers;
            // The assignments above can raise TextChanged or CheckedChanged, which enable Apply,
            // so it is disabled last to show that nothing is pending.
            _applyButton.Enabled = false;
            Show(owner);
         }

        /// <summary>
        /// Raised when the filter has changed
        /// </summary>
        public static event EventHandler FilterChanged;

        /// <summary>
        /// Indicates if there is no filter set 
        /// </summary>
        public static bool FilterClear
        {
            get 
            { 
                // True only in the state _clearButton_Click produces: every text filter null, both
                // lists empty and evaluation customers included.
                return (_lastNameFilter == null &&
                        _firstNameFilter == null &&
                        _companyFilter == null &&
                        _emailFilter == null &&
                        _stateFilter == null &&
                        _countryFilter == null &&
                        _selectedDistributors.Count == 0 &&
                        _selectedProducts.Count == 0 &&
                       _includeEvaluationCustomers);
            }
        }

        /// <summary>
        /// Clear the selection in the listbox
        /// </summary>
        private void ClearListBox(CheckedListBox listBox)
        { 
            // Each SetItemChecked raises ItemCheck, which enables Apply; the filter itself is not
            // reapplied here.
            for (int i = 0; i < listBox.Items.Count; i ++)
            {
                listBox.SetItemChecked(i, false);
            }
         }

        /// <summary>
        /// Select all the items in the listbox
        /// </summary>
        private void SelectAll(CheckedListBox listBox)
        { 
            for (int i = 0; i < listBox.Items.Count; i ++)
            {
                listBox.SetItemChecked(i, true);
            }
         }

        /// <summary>
        /// Add the "OR" filter clause
        /// </summary>
        private string AddOrFilterClause(string clause, string filter)
        {
            // A null clause means no term yet, so the first filter is returned alone: (null, "A")
            // gives "A", then ("A", "B") gives "A OR B"; no parentheses are added, so callers
            // group terms themselves.
            if (clause == null)
            {
                return filter;
            }
            return clause + " OR " + filter;
        }

        /// <summary>
        /// Add the "AND" filter clause
        /// </summary>
        private string AddAndFilterClause(string clause, string filter)
        {
            // Same rule as the OR form: (null, "A") gives "A", ("A", "B") gives "A AND B".
            if (clause == null)
            {
                return filter;
            }
            return clause + " AND " + filter;
        }

        /// <summary>
        /// Convert the users pattern into an SQL LIKE clause
        /// </summary>
        private string AddTextFilterClause(string clause, string field, string pattern)
        {
            // A null pattern leaves the clause unchanged.
            if (pattern == null)
            {
                return clause;
            }
            // Quotes are doubled so the text stays inside the SQL string literal, and '*' becomes
            // LicenseDatabase.WildCard; for field LastName, the pattern O'Br* becomes LastName
            // LIKE 'O''Br' followed by the wildcard. A pattern without '*' matches only the whole
            // value.
            pattern = pattern.Replace("'", "''");
            pattern = pattern.Replace("*", LicenseDatabase.WildCard);
            string filter = field + " LIKE " + "'" + pattern + "'";
            return AddAndFilterClause(clause, filter);
        }

        /// <summary>
        /// Apply the filter to the customer list
        /// </summary>
        private void ApplyFilter()
        {
            // Without a recordset there is nowhere to apply the filter, so the stored filter is
            // left untouched.
            if (_customers == null)
            {
                return;
            }
            // Each text box is passed through StringUtilities.BlankToNull; a null result drops
            // that field from the clause.
            _lastNameFilter = StringUtilities.BlankToNull(_lastNameText.Text);
            _firstNameFilter = StringUtilities.BlankToNull(_firstNameText.Text);
            _companyFilter = StringUtilities.BlankToNull(_companyText.Text);
            _emailFilter = StringUtilities.BlankToNull(_emailText.Text);
            _stateFilter = StringUtilities.BlankToNull(_stateText.Text);
            _countryFilter = StringUtilities.BlankToNull(_countryText.Text);

            _selectedProducts.Clear();
            // When every item is checked, nothing is stored, the same as no restriction. With 3
            // products and 2 checked, those 2 are stored; with 0 checked, the loop adds nothing,
            // so the list is also empty.
            if (_productsListBox.CheckedItems.Count < _productsListBox.Items.Count)
            {
                foreach (Product product in _productsListBox.CheckedItems)
                {
                    _selectedProducts.Add(product);
                }
            }
            _selectedDistributors.Clear();
            if (_distributorsListBox.CheckedItems.Count < _distributorsListBox.Items.Count)
            { 
                foreach (Distributor distributor in _distributorsListBox.CheckedItems)
                {
                    _selectedDistributors.Add(distributor);
                }
            }

            _includeEvaluationCustomers  = _evaluationCheckBox.Checked;

        // build where clause
            string clause = null;
            // Text terms are joined with AND in this order, so a customer must match every filled
            // field.
            clause = AddTextFilterClause(clause, "LastName", _lastNameFilter);
            clause = AddTextFilterClause(clause, "FirstName", _firstNameFilter);
            clause = AddTextFilterClause(clause, "Email", _emailFilter);
            clause = AddTextFilterClause(clause, "Company", _companyFilter);
            clause = AddTextFilterClause(clause, "State", _stateFilter);
            clause = AddTextFilterClause(clause, "Country", _countryFilter);

        // handle selected products
            string productClause = null;
            // Product terms are joined with OR and parenthesised, so the evaluation test binds to
            // the whole group: IDs 1 and 2 with evaluations excluded give (Sale.Product_ID = 1 OR
            // Sale.Product_ID = 2) AND Sale.Evaluation=0.
            foreach (Product product in _selectedProducts)
            {
                string filter = String.Format("Sale.Product_ID = {0}", product.ID);
                productClause = AddOrFilterClause(productClause, filter);
            }
            if (productClause != null)
            {
                productClause = "(" + productClause + ")";
            }
            // With no products selected this leaves only Sale.Evaluation=0, so the customer needs
            // at least one non-evaluation sale.
            if (!_includeEvaluationCustomers)
            {
                productClause = AddAndFilterClause(productClause, "Sale.Evaluation=0");
            }
            if (productClause != null)
            {
                // Correlated on Customer.ID, so a single matching sale is enough. Products and
                // distributors use separate EXISTS tests, so they may be satisfied by different
                // sales.
                string filter = String.Format("EXISTS (Select * FROM Sale WHERE Sale.Customer_ID = Customer.ID AND ({0}))", productClause);
                clause = AddAndFilterClause(clause, filter);
            }

        // handle selected distributors
            string distributorClause = null;
            foreach (Distributor distributor in _selectedDistributors)
            {
                string filter = String.Format("Sale.Distributor_ID = {0}", distributor.ID);
                distributorClause = AddOrFilterClause(distributorClause, filter);
            }
            if (distributorClause != null)
            {
                string filter = String.Format("EXISTS (Select * FROM Sale WHERE Sale.Customer_ID = Customer.ID AND ({0}))", distributorClause);
                clause = AddAndFilterClause(clause, filter);
            }
                        
            // The clause is null when nothing filters.
            _customers.WhereClause = clause;
            _applyButton.Enabled = false;
            // The event is static; the sender is this dialog instance.
            if (FilterChanged != null)
                FilterChanged(this, new EventArgs());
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

        private void _applyButton_Click(object sender, System.EventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// Applies before closing. Cancel closes without applying, but anything already applied
        /// with Apply stays in force.
        /// </summary>
        private void _okButton_Click(object sender, System.EventArgs e)
        {
            ApplyFilter();
            Close();
        }

        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

		/// <summary>
		/// Edits only enable Apply; the customer list changes only when Apply, OK or Clear runs
		/// ApplyFilter.
		/// </summary>
		private void OnFormChanged()
		{
			_applyButton.Enabled = true;
		}

		private void OnTextChanged(object sender, System.EventArgs e)
		{
			OnFormChanged();
		}

		private void OnItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			OnFormChanged();
		}

		private void _evaluationCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			OnFormChanged();
		}

        /// <summary>
        /// Resets every control to the FilterClear state and applies at once, so the list is
        /// unfiltered without pressing Apply.
        /// </summary>
        private void _clearButton_Click(object sender, System.EventArgs e)
        {
            _lastNameText.Text = null;
            _firstNameText.Text = null;
            _companyText.Text = null;
            _emailText.Text = null;
            _stateText.Text = null;
            _countryText.Text = null;
            _evaluationCheckBox.Checked = true;
            ClearListBox(_productsListBox);
            ClearListBox(_distributorsListBox);
            ApplyFilter();
        }

        /// <summary>
        /// Only unchecks the items; Apply or OK is still needed for the change to take effect.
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
        /// Checking every item is stored as no product restriction when applied.
        /// </summary>
        private void _allProductsButton_Click(object sender, System.EventArgs e)
        {
            SelectAll(_productsListBox);
        }

        private void _allDistributorsButton_Click(object sender, System.EventArgs e)
        {
            SelectAll(_distributorsListBox);
        }

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomerFilterDialog));
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._applyButton = new System.Windows.Forms.Button();
            this._evaluationCheckBox = new System.Windows.Forms.CheckBox();
            this._lastNameText = new System.Windows.Forms.TextBox();
            this._lastNameLabel = new System.Windows.Forms.Label();
            this._firstNameLabel = new System.Windows.Forms.Label();
            this._firstNameText = new System.Windows.Forms.TextBox();
            this._emailLabel = new System.Windows.Forms.Label();
            this._emailText = new System.Windows.Forms.TextBox();
            this._stateLabel = new System.Windows.Forms.Label();
            this._stateText = new System.Windows.Forms.TextBox();
            this._countryLabel = new System.Windows.Forms.Label();
            this._countryText = new System.Windows.Forms.TextBox();
            this._companyLabel = new System.Windows.Forms.Label();
            this._companyText = new System.Windows.Forms.TextBox();
            this._clearButton = new System.Windows.Forms.Button();
            this._tabControl = new System.Windows.Forms.TabControl();
            this._productsTab = new System.Windows.Forms.TabPage();
            this._allProductsButton = new System.Windows.Forms.Button();
            this._clearProductsButton = new System.Windows.Forms.Button();
            this._productsListBox = new System.Windows.Forms.CheckedListBox();
            this._distributorTab = new System.Windows.Forms.TabPage();
            this._allDistributorsButton = new System.Windows.Forms.Button();
            this._clearDistributorsButton = new System.Windows.Forms.Button();
            this._distributorsListBox = new System.Windows.Forms.CheckedListBox();
            this._tabControl.SuspendLayout();
            this._productsTab.SuspendLayout();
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
            // _evaluationCheckBox
            // 
            resources.ApplyResources(this._evaluationCheckBox, "_evaluationCheckBox");
            this._evaluationCheckBox.Name = "_evaluationCheckBox";
            this._evaluationCheckBox.CheckedChanged += new System.EventHandler(this._evaluationCheckBox_CheckedChanged);
            // 
            // _lastNameText
            // 
            resources.ApplyResources(this._lastNameText, "_lastNameText");
            this._lastNameText.Name = "_lastNameText";
            this._lastNameText.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // _lastNameLabel
            // 
            resources.ApplyResources(this._lastNameLabel, "_lastNameLabel");
            this._lastNameLabel.Name = "_lastNameLabel";
            // 
            // _firstNameLabel
            // 
            resources.ApplyResources(this._firstNameLabel, "_firstNameLabel");
            this._firstNameLabel.Name = "_firstNameLabel";
            // 
            // _firstNameText
            // 
            resources.ApplyResources(this._firstNameText, "_firstNameText");
            this._firstNameText.Name = "_firstNameText";
            this._firstNameText.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // _emailLabel
            // 
            resources.ApplyResources(this._emailLabel, "_emailLabel");
            this._emailLabel.Name = "_emailLabel";
            // 
            // _emailText
            // 
            resources.ApplyResources(this._emailText, "_emailText");
            this._emailText.Name = "_emailText";
            this._emailText.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // _stateLabel
            // 
            resources.ApplyResources(this._stateLabel, "_stateLabel");
            this._stateLabel.Name = "_stateLabel";
            // 
            // _stateText
            // 
            resources.ApplyResources(this._stateText, "_stateText");
            this._stateText.Name = "_stateText";
            this._stateText.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // _countryLabel
            // 
            resources.ApplyResources(this._countryLabel, "_countryLabel");
            this._countryLabel.Name = "_countryLabel";
            // 
            // _countryText
            // 
            resources.ApplyResources(this._countryText, "_countryText");
            this._countryText.Name = "_countryText";
            this._countryText.TextChanged += new System.EventHandler(this.OnTextChanged);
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
            this._companyText.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // _clearButton
            // 
            resources.ApplyResources(this._clearButton, "_clearButton");
            this._clearButton.Name = "_clearButton";
            this._clearButton.Click += new System.EventHandler(this._clearButton_Click);
            // 
            // _tabControl
            // 
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Controls.Add(this._productsTab);
            this._tabControl.Controls.Add(this._distributorTab);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            // 
            // _productsTab
            // 
            this._productsTab.Controls.Add(this._allProductsButton);
            this._productsTab.Controls.Add(this._clearProductsButton);
            this._productsTab.Controls.Add(this._productsListBox);
            this._productsTab.Controls.Add(this._evaluationCheckBox);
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
            this._productsListBox.CheckOnClick = true;
            resources.ApplyResources(this._productsListBox, "_productsListBox");
            this._productsListBox.Name = "_productsListBox";
            this._productsListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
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
            this._distributorsListBox.CheckOnClick = true;
            resources.ApplyResources(this._distributorsListBox, "_distributorsListBox");
            this._distributorsListBox.Name = "_distributorsListBox";
            this._distributorsListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
            // 
            // CustomerFilterDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._clearButton);
            this.Controls.Add(this._companyLabel);
            this.Controls.Add(this._companyText);
            this.Controls.Add(this._countryText);
            this.Controls.Add(this._stateText);
            this.Controls.Add(this._emailText);
            this.Controls.Add(this._firstNameText);
            this.Controls.Add(this._lastNameText);
            this.Controls.Add(this._countryLabel);
            this.Controls.Add(this._stateLabel);
            this.Controls.Add(this._emailLabel);
            this.Controls.Add(this._firstNameLabel);
            this.Controls.Add(this._lastNameLabel);
            this.Controls.Add(this._applyButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._tabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomerFilterDialog";
            this._tabControl.ResumeLayout(false);
            this._productsTab.ResumeLayout(false);
            this._distributorTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
    }
}
