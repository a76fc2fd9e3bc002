/*
 * Shows customers in a hierarchical grid: customer rows expand to sale or evaluation rows, those
 * to license keys, and license keys to authentication records. The constructor attaches a
 * CustomerRecordset only when the license database is open, so the tree otherwise stays empty.
 * Child rows are built on demand by GetChildren handlers, each wrapping the parent item in a new
 * recordset, while GetParent handlers resolve an item back to its parent. GetBinding picks the
 * sale or evaluation layout for every sale item from its Evaluation flag, and SetCellValue writes
 * edits through the chosen row binding.
 */
using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Summary description for CustomerView.
    /// </summary>
    public class CustomerView : System.Windows.Forms.UserControl, ITabView 
    {
        #region Controls

        private Infralution.Controls.VirtualTree.VirtualTree _virtualTree;
        private Infralution.Controls.VirtualTree.Column colMain;
        private Infralution.Controls.VirtualTree.Column colCompany;
        private Infralution.Controls.VirtualTree.Column colCountry;
        private Infralution.Controls.VirtualTree.Column colEmail;
        private Infralution.Controls.VirtualTree.Column colFax;
        private Infralution.Controls.VirtualTree.Column colFirstName;
        private Infralution.Controls.VirtualTree.Column colSalutation;
        private Infralution.Controls.VirtualTree.Column colPhone;
        private Infralution.Controls.VirtualTree.Column colState;
        private Infralution.Controls.VirtualTree.Column colStreet;
        private Infralution.Controls.VirtualTree.Column colCity;
        private Infralution.Controls.VirtualTree.Column colZIP;
        private Infralution.Controls.VirtualTree.Column colComments;
        private Infralution.Controls.VirtualTree.Column colDate;
        private Infralution.Controls.VirtualTree.Column colDistributor;
        private Infralution.Controls.VirtualTree.Column colReference;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingCustomer;
        private Infralution.Controls.VirtualTree.Column colLastName;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingSale;
        private Infralution.Controls.VirtualTree.Column colProduct;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingLicenseKey;
        private Infralution.Controls.VirtualTree.Column colSerialNo;
        private Infralution.Controls.VirtualTree.Column colProductInfo;
        private Infralution.Controls.VirtualTree.Column colDateIssued;
        private Infralution.Controls.VirtualTree.Column colQuantity;
        /// <summary>
        /// One text editor instance is shared by every plain text column and by the Reference
        /// column.
        /// </summary>
        private Infralution.Controls.VirtualTree.CellEditor _textEditor;
        private TextBox _textEditorControl;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingEvaluation;
        private CellEditor _dateEditor;
        private DateTimePicker _dateEditorControl;
        private Infralution.Controls.VirtualTree.Column colUpgrade;
        private Infralution.Controls.VirtualTree.CellEditor _checkBoxEditor;
        private CheckBox _checkBoxEditorControl;
        private Infralution.Controls.VirtualTree.CellEditor _moneyEditor;
        private NumericUpDown _moneyEditorControl;
        private Infralution.Controls.VirtualTree.Column colPrice;
        private Infralution.Controls.VirtualTree.CellEditor _quantityEditor;
        private NumericUpDown _quantityEditorControl;
        private Infralution.Controls.VirtualTree.CellEditor _productEditor;
        /// <summary>
        /// Edits Product_ID cells; the editor reads and writes the SelectedProductID property
        /// rather than the control's text.
        /// </summary>
        private ProductDropDownList _productDropDownList;
        private Infralution.Controls.VirtualTree.CellEditor _distributorEditor;
        private DistributorDropDownList _distributorDropDownList;
        /// <summary>
        /// Binds the recordset itself as the root row; ChildProperty "this" makes the recordset's
        /// own items the top-level children.
        /// </summary>
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingCustomerRecordset;
        private System.ComponentModel.IContainer components;
        private Infralution.Controls.VirtualTree.Column colIPAddress;
        private Infralution.Controls.VirtualTree.Column colAuthenticationDate;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingAuthentication;
        private Infralution.Controls.VirtualTree.Column colMaxAuthentications;
        #endregion

        /// <summary>
        /// Stays null if the database was not open at construction, in which case Customers and
        /// Items also return null.
        /// </summary>
        CustomerRecordset _customers;

        public CustomerView()
        {
            // Must run before the data source is set, because it creates _virtualTree.
            InitializeComponent();

            // grid should be empty unless database has been opened successfully
            if (LicenseDatabase.IsOpen)
            {
                // The recordset is created once here; later opening the database does not attach
                // one to this view.
                _customers = new CustomerRecordset();
                _virtualTree.DataSource = _customers;
            }
        }

        public CustomerRecordset Customers
        {
            get {return _customers;}
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the designer container is disposed explicitly; the tree and editors are child
            // components it or the control collection owns.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Forms generated code
        /// <summary>
        /// Initialize controls 
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomerView));
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding1 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding3 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding5 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding6 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding7 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding8 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding9 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding10 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding11 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding12 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding13 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding14 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding15 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding16 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding17 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding18 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding19 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding20 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding21 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding22 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding23 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding24 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding25 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding26 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding27 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding28 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding29 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding30 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding31 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding32 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding33 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding34 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding35 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding36 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding37 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding38 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding39 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding40 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding41 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            colMain = new Infralution.Controls.VirtualTree.Column();
            colLastName = new Infralution.Controls.VirtualTree.Column();
            _textEditor = new Infralution.Controls.VirtualTree.CellEditor();
            _textEditorControl = new System.Windows.Forms.TextBox();
            colFirstName = new Infralution.Controls.VirtualTree.Column();
            colSalutation = new Infralution.Controls.VirtualTree.Column();
            colEmail = new Infralution.Controls.VirtualTree.Column();
            colCompany = new Infralution.Controls.VirtualTree.Column();
            colStreet = new Infralution.Controls.VirtualTree.Column();
            colCity = new Infralution.Controls.VirtualTree.Column();
            colState = new Infralution.Controls.VirtualTree.Column();
            colZIP = new Infralution.Controls.VirtualTree.Column();
            colCountry = new Infralution.Controls.VirtualTree.Column();
            colFax = new Infralution.Controls.VirtualTree.Column();
            colPhone = new Infralution.Controls.VirtualTree.Column();
            colComments = new Infralution.Controls.VirtualTree.Column();
            colProduct = new Infralution.Controls.VirtualTree.Column();
            _productEditor = new Infralution.Controls.VirtualTree.CellEditor();
            _productDropDownList = new Infralution.LicenseTracker.ProductDropDownList();
            colDistributor = new Infralution.Controls.VirtualTree.Column();
            _distributorEditor = new Infralution.Controls.VirtualTree.CellEditor();
            _distributorDropDownList = new Infralution.LicenseTracker.DistributorDropDownList();
            colDate = new Infralution.Controls.VirtualTree.Column();
            _dateEditor = new Infralution.Controls.VirtualTree.CellEditor();
            _dateEditorControl = new System.Windows.Forms.DateTimePicker();
            colReference = new Infralution.Controls.VirtualTree.Column();
            colQuantity = new Infralution.Controls.VirtualTree.Column();
            _quantityEditor = new Infralution.Controls.VirtualTree.CellEditor();
            _quantityEditorControl = new System.Windows.Forms.NumericUpDown();
            colUpgrade = new Infralution.Controls.VirtualTree.Column();
            _checkBoxEditor = new Infralution.Controls.VirtualTree.CellEditor();
            _checkBoxEditorControl = new System.Windows.Forms.CheckBox();
            colPrice = new Infralution.Controls.VirtualTree.Column();
            _moneyEditor = new Infralution.Controls.VirtualTree.CellEditor();
            _moneyEditorControl = new System.Windows.Forms.NumericUpDown();
            colSerialNo = new Infralution.Controls.VirtualTree.Column();
            colProductInfo = new Infralution.Controls.VirtualTree.Column();
            colDateIssued = new Infralution.Controls.VirtualTree.Column();
            colMaxAuthentications = new Infralution.Controls.VirtualTree.Column();
            colIPAddress = new Infralution.Controls.VirtualTree.Column();
            colAuthenticationDate = new Infralution.Controls.VirtualTree.Column();
            _virtualTree = new Infralution.Controls.VirtualTree.VirtualTree();
            rowBindingCustomerRecordset = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            rowBindingCustomer = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            rowBindingSale = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            rowBindingLicenseKey = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            rowBindingEvaluation = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            rowBindingAuthentication = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            ((System.ComponentModel.ISupportInitialize)(_quantityEditorControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_moneyEditorControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_virtualTree)).BeginInit();
            this.SuspendLayout();
            // 
            // colMain
            // 
            colMain.AutoSizePolicy = Infralution.Controls.VirtualTree.ColumnAutoSizePolicy.EnlargeOnly;
            resources.ApplyResources(colMain, "colMain");
            colMain.CellStyle.WordWrap = ((bool)(resources.GetObject("colMain.CellStyle.WordWrap")));
            colMain.DataField = "__MAIN__";
            colMain.Movable = false;
            colMain.Name = "colMain";
            // 
            // colLastName
            // 
            resources.ApplyResources(colLastName, "colLastName");
            colLastName.CellEditor = _textEditor;
            colLastName.ContextSensitive = true;
            colLastName.DataField = "LastName";
            colLastName.Name = "colLastName";
            // 
            // _textEditor
            // 
            _textEditor.Control = _textEditorControl;
            // 
            // _textEditorControl
            // 
            resources.ApplyResources(_textEditorControl, "_textEditorControl");
            _textEditorControl.Name = "_textEditorControl";
            // 
            // colFirstName
            // 
            resources.ApplyResources(colFirstName, "colFirstName");
            colFirstName.CellEditor = _textEditor;
            colFirstName.ContextSensitive = true;
            colFirstName.DataField = "FirstName";
            colFirstName.Name = "colFirstName";
            // 
            // colSalutation
            // 
            resources.ApplyResources(colSalutation, "colSalutation");
            colSalutation.CellEditor = _textEditor;
            colSalutation.ContextSensitive = true;
            colSalutation.DataField = "Salutation";
            colSalutation.Name = "colSalutation";
            // 
            // colEmail
            // 
            resources.ApplyResources(colEmail, "colEmail");
            colEmail.CellEditor = _textEditor;
            colEmail.ContextSensitive = true;
            colEmail.DataField = "Email";
            colEmail.Name = "colEmail";
            // 
            // colCompany
            // 
            resources.ApplyResources(colCompany, "colCompany");
            colCompany.CellEditor = _textEditor;
            colCompany.ContextSensitive = true;
            colCompany.DataField = "Company";
            colCompany.Name = "colCompany";
            // 
            // colStreet
            // 
            resources.ApplyResources(colStreet, "colStreet");
            colStreet.CellEditor = _textEditor;
            colStreet.ContextSensitive = true;
            colStreet.DataField = "Street";
            colStreet.Name = "colStreet";
            // 
            // colCity
            // 
            resources.ApplyResources(colCity, "colCity");
            colCity.CellEditor = _textEditor;
            colCity.ContextSensitive = true;
            colCity.DataField = "City";
            colCity.Name = "colCity";
            // 
            // colState
            // 
            resources.ApplyResources(colState, "colState");
            colState.CellEditor = _textEditor;
            colState.ContextSensitive = true;
            colState.DataField = "State";
            colState.Name = "colState";
            // 
            // colZIP
            // 
            resources.ApplyResources(colZIP, "colZIP");
            colZIP.CellEditor = _textEditor;
            colZIP.ContextSensitive = true;
            colZIP.DataField = "ZIP";
            colZIP.Name = "colZIP";
            // 
            // colCountry
            // 
            resources.ApplyResources(colCountry, "colCountry");
            colCountry.CellEditor = _textEditor;
            colCountry.ContextSensitive = true;
            colCountry.DataField = "Country";
            colCountry.Name = "colCountry";
            // 
            // colFax
            // 
            resources.ApplyResources(colFax, "colFax");
            colFax.CellEditor = _textEditor;
            colFax.ContextSensitive = true;
            colFax.DataField = "Fax";
            colFax.Name = "colFax";
            // 
            // colPhone
            // 
            resources.ApplyResources(colPhone, "colPhone");
            colPhone.CellEditor = _textEditor;
            colPhone.ContextSensitive = true;
            colPhone.DataField = "Phone";
            colPhone.Name = "colPhone";
            // 
            // colComments
            // 
            resources.ApplyResources(colComments, "colComments");
            colComments.CellEditor = _textEditor;
            colComments.ContextSensitive = true;
            colComments.DataField = "Comments";
            colComments.Name = "colComments";
            // 
            // colProduct
            // 
            resources.ApplyResources(colProduct, "colProduct");
            colProduct.ContextSensitive = true;
            colProduct.DataField = "Product_ID";
            colProduct.Name = "colProduct";
            // 
            // _productEditor
            // 
            _productEditor.Control = _productDropDownList;
            _productEditor.ValuePropertyName = "SelectedProductID";
            // 
            // _productDropDownList
            // 
            resources.ApplyResources(_productDropDownList, "_productDropDownList");
            this._productDropDownList.Name = "_productDropDownList";
            this._productDropDownList.SelectedProductID = 0;
            // 
            // colDistributor
            // 
            resources.ApplyResources(colDistributor, "colDistributor");
            colDistributor.ContextSensitive = true;
            colDistributor.DataField = "Distributor_ID";
            colDistributor.Name = "colDistributor";
            // 
            // _distributorEditor
            // 
            _distributorEditor.Control = _distributorDropDownList;
            _distributorEditor.ValuePropertyName = "SelectedDistributorID";
            // 
            // _distributorDropDownList
            // 
            resources.ApplyResources(_distributorDropDownList, "_distributorDropDownList");
            this._distributorDropDownList.Name = "_distributorDropDownList";
            this._distributorDropDownList.SelectedDistributorID = 0;
            // 
            // colDate
            // 
            resources.ApplyResources(colDate, "colDate");
            colDate.CellEditor = _dateEditor;
            colDate.ContextSensitive = true;
            colDate.DataField = "Date";
            colDate.Name = "colDate";
            // 
            // _dateEditor
            // 
            _dateEditor.Control = _dateEditorControl;
            // 
            // _dateEditorControl
            // 
            _dateEditorControl.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(_dateEditorControl, "_dateEditorControl");
            _dateEditorControl.Name = "_dateEditorControl";
            // 
            // colReference
            // 
            resources.ApplyResources(colReference, "colReference");
            colReference.CellEditor = _textEditor;
            colReference.ContextSensitive = true;
            colReference.DataField = "Reference";
            colReference.Name = "colReference";
            // 
            // colQuantity
            // 
            resources.ApplyResources(colQuantity, "colQuantity");
            colQuantity.ContextSensitive = true;
            colQuantity.Name = "colQuantity";
            // 
            // _quantityEditor
            // 
            _quantityEditor.Control = _quantityEditorControl;
            // 
            // _quantityEditorControl
            // 
            resources.ApplyResources(_quantityEditorControl, "_quantityEditorControl");
            this._quantityEditorControl.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this._quantityEditorControl.Name = "_quantityEditorControl";
            // 
            // colUpgrade
            // 
            resources.ApplyResources(colUpgrade, "colUpgrade");
            colUpgrade.ContextSensitive = true;
            colUpgrade.Name = "colUpgrade";
            // 
            // _checkBoxEditor
            // 
            _checkBoxEditor.CellAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            _checkBoxEditor.Control = _checkBoxEditorControl;
            _checkBoxEditor.DisplayMode = Infralution.Controls.VirtualTree.CellEditorDisplayMode.Always;
            _checkBoxEditor.UseCellHeight = false;
            _checkBoxEditor.UseCellWidth = false;
            _checkBoxEditor.UsesLeftRightKeys = false;
            _checkBoxEditor.UsesUpDownKeys = false;
            // 
            // _checkBoxEditorControl
            // 
            resources.ApplyResources(_checkBoxEditorControl, "_checkBoxEditorControl");
            _checkBoxEditorControl.Name = "_checkBoxEditorControl";
            // 
            // colPrice
            // 
            resources.ApplyResources(colPrice, "colPrice");
            colPrice.CellStyle.HorzAlignment = ((System.Drawing.StringAlignment)(resources.GetObject("colPrice.CellStyle.HorzAlignment")));
            colPrice.ContextSensitive = true;
            colPrice.Name = "colPrice";
            // 
            // _moneyEditor
            // 
            _moneyEditor.Control = _moneyEditorControl;
            // 
            // _moneyEditorControl
            // 
            this._moneyEditorControl.DecimalPlaces = 2;
            resources.ApplyResources(_moneyEditorControl, "_moneyEditorControl");
            this._moneyEditorControl.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this._moneyEditorControl.Name = "_moneyEditorControl";
            // 
            // colSerialNo
            // 
            resources.ApplyResources(colSerialNo, "colSerialNo");
            colSerialNo.ContextSensitive = true;
            colSerialNo.DataField = "SerialNo";
            colSerialNo.Name = "colSerialNo";
            // 
            // colProductInfo
            // 
            resources.ApplyResources(colProductInfo, "colProductInfo");
            colProductInfo.ContextSensitive = true;
            colProductInfo.DataField = "ProductInfo";
            colProductInfo.Name = "colProductInfo";
            // 
            // colDateIssued
            // 
            resources.ApplyResources(colDateIssued, "colDateIssued");
            colDateIssued.ContextSensitive = true;
            colDateIssued.DataField = "DateIssued";
            colDateIssued.Name = "colDateIssued";
            // 
            // colMaxAuthentications
            // 
            resources.ApplyResources(colMaxAuthentications, "colMaxAuthentications");
            colMaxAuthentications.ContextSensitive = true;
            colMaxAuthentications.Name = "colMaxAuthentications";
            // 
            // colIPAddress
            // 
            resources.ApplyResources(colIPAddress, "colIPAddress");
            colIPAddress.ContextSensitive = true;
            colIPAddress.Name = "colIPAddress";
            // 
            // colAuthenticationDate
            // 
            resources.ApplyResources(colAuthenticationDate, "colAuthenticationDate");
            colAuthenticationDate.ContextSensitive = true;
            colAuthenticationDate.Name = "colAuthenticationDate";
            // 
            // _virtualTree
            // 
            resources.ApplyResources(_virtualTree, "_virtualTree");
            this._virtualTree.BackgroundImage = global::Infralution.LicenseTracker.Properties.Resources.BackgroundLogo;
            this._virtualTree.BackgroundImageMode = Infralution.Controls.ImageDrawMode.Centered;
            this._virtualTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _virtualTree.Columns.Add(colMain);
            _virtualTree.Columns.Add(colDateIssued);
            _virtualTree.Columns.Add(colLastName);
            _virtualTree.Columns.Add(colFirstName);
            _virtualTree.Columns.Add(colSalutation);
            _virtualTree.Columns.Add(colCompany);
            _virtualTree.Columns.Add(colStreet);
            _virtualTree.Columns.Add(colCity);
            _virtualTree.Columns.Add(colState);
            _virtualTree.Columns.Add(colCountry);
            _virtualTree.Columns.Add(colZIP);
            _virtualTree.Columns.Add(colEmail);
            _virtualTree.Columns.Add(colFax);
            _virtualTree.Columns.Add(colPhone);
            _virtualTree.Columns.Add(colProduct);
            _virtualTree.Columns.Add(colQuantity);
            _virtualTree.Columns.Add(colProductInfo);
            _virtualTree.Columns.Add(colSerialNo);
            _virtualTree.Columns.Add(colMaxAuthentications);
            _virtualTree.Columns.Add(colDistributor);
            _virtualTree.Columns.Add(colReference);
            _virtualTree.Columns.Add(colDate);
            _virtualTree.Columns.Add(colComments);
            _virtualTree.Columns.Add(colUpgrade);
            _virtualTree.Columns.Add(colPrice);
            _virtualTree.Columns.Add(colIPAddress);
            _virtualTree.Columns.Add(colAuthenticationDate);
            this._virtualTree.Cursor = System.Windows.Forms.Cursors.Default;
            _virtualTree.Editors.Add(_textEditor);
            _virtualTree.Editors.Add(_dateEditor);
            _virtualTree.Editors.Add(_checkBoxEditor);
            _virtualTree.Editors.Add(_moneyEditor);
            _virtualTree.Editors.Add(_quantityEditor);
            _virtualTree.Editors.Add(_productEditor);
            _virtualTree.Editors.Add(_distributorEditor);
            this._virtualTree.EnableDragSelect = true;
            this._virtualTree.EnableRowHeaderDragSelect = true;
            this._virtualTree.ExpandOnDoubleClick = false;
            this._virtualTree.MainColumn = colMain;
            this._virtualTree.Name = "_virtualTree";
            _virtualTree.RowBindings.Add(rowBindingCustomerRecordset);
            _virtualTree.RowBindings.Add(rowBindingCustomer);
            _virtualTree.RowBindings.Add(rowBindingSale);
            _virtualTree.RowBindings.Add(rowBindingLicenseKey);
            _virtualTree.RowBindings.Add(rowBindingEvaluation);
            _virtualTree.RowBindings.Add(rowBindingAuthentication);
            this._virtualTree.RowOddStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this._virtualTree.RowStyle.AlphaBlend = ((byte)(200));
            this._virtualTree.ShowRootRow = false;
            this._virtualTree.ShowRowHeaders = true;
            this._virtualTree.SortColumn = colMain;
            this._virtualTree.SetCellValue += new Infralution.Controls.VirtualTree.SetCellValueHandler(this._virtualTree_SetCellValue);
            this._virtualTree.GetBinding += new Infralution.Controls.VirtualTree.GetBindingHandler(this._virtualTree_GetBinding);
            // 
            // objectCellBinding1
            // 
            objectCellBinding1.Column = colMain;
            // 
            // rowBindingCustomerRecordset
            // 
            rowBindingCustomerRecordset.CellBindings.Add(objectCellBinding1);
            rowBindingCustomerRecordset.ChildProperty = "this";
            rowBindingCustomerRecordset.Name = "rowBindingCustomerRecordset";
            rowBindingCustomerRecordset.TypeName = "Infralution.LicenseTracker.CustomerRecordset";
            // 
            // rowBindingCustomer
            // 
            resources.ApplyResources(rowBindingCustomer, "rowBindingCustomer");
            // 
            // objectCellBinding3
            // 
            objectCellBinding3.Column = colMain;
            objectCellBinding3.Field = "FullName";
            // 
            // objectCellBinding5
            // 
            objectCellBinding5.Column = colLastName;
            objectCellBinding5.Field = "LastName";
            // 
            // objectCellBinding6
            // 
            objectCellBinding6.Column = colFirstName;
            objectCellBinding6.Field = "FirstName";
            // 
            // objectCellBinding7
            // 
            objectCellBinding7.Column = colSalutation;
            objectCellBinding7.Field = "Salutation";
            // 
            // objectCellBinding8
            // 
            objectCellBinding8.Column = colEmail;
            objectCellBinding8.Field = "Email";
            // 
            // objectCellBinding9
            // 
            objectCellBinding9.Column = colCompany;
            objectCellBinding9.Field = "Company";
            // 
            // objectCellBinding10
            // 
            objectCellBinding10.Column = colStreet;
            objectCellBinding10.Field = "Street";
            // 
            // objectCellBinding11
            // 
            objectCellBinding11.Column = colCity;
            objectCellBinding11.Field = "City";
            // 
            // objectCellBinding12
            // 
            objectCellBinding12.Column = colState;
            objectCellBinding12.Field = "State";
            // 
            // objectCellBinding13
            // 
            objectCellBinding13.Column = colZIP;
            objectCellBinding13.Field = "ZIP";
            // 
            // objectCellBinding14
            // 
            objectCellBinding14.Column = colCountry;
            objectCellBinding14.Field = "Country";
            // 
            // objectCellBinding15
            // 
            objectCellBinding15.Column = colFax;
            objectCellBinding15.Field = "Fax";
            // 
            // objectCellBinding16
            // 
            objectCellBinding16.Column = colPhone;
            objectCellBinding16.Field = "Phone";
            // 
            // objectCellBinding17
            // 
            objectCellBinding17.Column = colComments;
            objectCellBinding17.Field = "Comments";
            // 
            // rowBindingCustomer
            // 
            rowBindingCustomer.CellBindings.Add(objectCellBinding3);
            rowBindingCustomer.CellBindings.Add(objectCellBinding5);
            rowBindingCustomer.CellBindings.Add(objectCellBinding6);
            rowBindingCustomer.CellBindings.Add(objectCellBinding7);
            rowBindingCustomer.CellBindings.Add(objectCellBinding8);
            rowBindingCustomer.CellBindings.Add(objectCellBinding9);
            rowBindingCustomer.CellBindings.Add(objectCellBinding10);
            rowBindingCustomer.CellBindings.Add(objectCellBinding11);
            rowBindingCustomer.CellBindings.Add(objectCellBinding12);
            rowBindingCustomer.CellBindings.Add(objectCellBinding13);
            rowBindingCustomer.CellBindings.Add(objectCellBinding14);
            rowBindingCustomer.CellBindings.Add(objectCellBinding15);
            rowBindingCustomer.CellBindings.Add(objectCellBinding16);
            rowBindingCustomer.CellBindings.Add(objectCellBinding17);
            rowBindingCustomer.ChildPolicy = Infralution.Controls.VirtualTree.RowChildPolicy.Always;
            rowBindingCustomer.Name = "rowBindingCustomer";
            rowBindingCustomer.TypedListName = "Customer";
            rowBindingCustomer.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingCustomer_GetChildren);
            rowBindingCustomer.GetParent += new Infralution.Controls.VirtualTree.GetParentHandler(this.rowBindingCustomer_GetParent);
            // 
            // rowBindingSale
            // 
            resources.ApplyResources(rowBindingSale, "rowBindingSale");
            // 
            // objectCellBinding18
            // 
            objectCellBinding18.Column = colMain;
            objectCellBinding18.Field = "Date";
            resources.ApplyResources(objectCellBinding18, "objectCellBinding16");
            // 
            // objectCellBinding19
            // 
            objectCellBinding19.Column = colProduct;
            objectCellBinding19.Editor = _productEditor;
            objectCellBinding19.Field = "Product_ID";
            objectCellBinding19.FormatField = "ProductName";
            // 
            // objectCellBinding20
            // 
            objectCellBinding20.Column = colDistributor;
            objectCellBinding20.Editor = _distributorEditor;
            objectCellBinding20.Field = "Distributor_ID";
            objectCellBinding20.FormatField = "DistributorName";
            // 
            // objectCellBinding21
            // 
            objectCellBinding21.Column = colDate;
            objectCellBinding21.Field = "Date";
            resources.ApplyResources(objectCellBinding21, "objectCellBinding19");
            // 
            // objectCellBinding22
            // 
            objectCellBinding22.Column = colReference;
            objectCellBinding22.Field = "Reference";
            // 
            // objectCellBinding23
            // 
            objectCellBinding23.Column = colQuantity;
            objectCellBinding23.Editor = _quantityEditor;
            objectCellBinding23.Field = "Quantity";
            // 
            // objectCellBinding24
            // 
            objectCellBinding24.Column = colComments;
            objectCellBinding24.Field = "Comments";
            // 
            // objectCellBinding25
            // 
            objectCellBinding25.Column = colUpgrade;
            objectCellBinding25.Editor = _checkBoxEditor;
            objectCellBinding25.Field = "IsUpgrade";
            // 
            // objectCellBinding26
            // 
            objectCellBinding26.Column = colPrice;
            objectCellBinding26.Editor = _moneyEditor;
            objectCellBinding26.Field = "Price";
            resources.ApplyResources(objectCellBinding26, "objectCellBinding24");
            // 
            // rowBindingSale
            // 
            rowBindingSale.CellBindings.Add(objectCellBinding18);
            rowBindingSale.CellBindings.Add(objectCellBinding19);
            rowBindingSale.CellBindings.Add(objectCellBinding20);
            rowBindingSale.CellBindings.Add(objectCellBinding21);
            rowBindingSale.CellBindings.Add(objectCellBinding22);
            rowBindingSale.CellBindings.Add(objectCellBinding23);
            rowBindingSale.CellBindings.Add(objectCellBinding24);
            rowBindingSale.CellBindings.Add(objectCellBinding25);
            rowBindingSale.CellBindings.Add(objectCellBinding26);
            rowBindingSale.Name = "rowBindingSale";
            rowBindingSale.TypedListName = "Sale";
            rowBindingSale.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingSale_GetChildren);
            rowBindingSale.GetParent += new Infralution.Controls.VirtualTree.GetParentHandler(this.rowBindingSale_GetParent);
            // 
            // rowBindingLicenseKey
            // 
            resources.ApplyResources(rowBindingLicenseKey, "rowBindingLicenseKey");
            // 
            // objectCellBinding27
            // 
            objectCellBinding27.Column = colMain;
            objectCellBinding27.Field = "Key";
            // 
            // objectCellBinding28
            // 
            objectCellBinding28.Column = colSerialNo;
            objectCellBinding28.Field = "SerialNo";
            // 
            // objectCellBinding29
            // 
            objectCellBinding29.Column = colProductInfo;
            objectCellBinding29.Field = "ProductInfo";
            // 
            // objectCellBinding30
            // 
            objectCellBinding30.Column = colDateIssued;
            objectCellBinding30.Field = "DateIssued";
            resources.ApplyResources(objectCellBinding30, "objectCellBinding28");
            // 
            // objectCellBinding31
            // 
            objectCellBinding31.Column = colComments;
            objectCellBinding31.Field = "Comments";
            // 
            // objectCellBinding32
            // 
            objectCellBinding32.Column = colMaxAuthentications;
            objectCellBinding32.Field = "MaxAuthenticationsText";
            // 
            // rowBindingLicenseKey
            // 
            rowBindingLicenseKey.CellBindings.Add(objectCellBinding27);
            rowBindingLicenseKey.CellBindings.Add(objectCellBinding28);
            rowBindingLicenseKey.CellBindings.Add(objectCellBinding29);
            rowBindingLicenseKey.CellBindings.Add(objectCellBinding30);
            rowBindingLicenseKey.CellBindings.Add(objectCellBinding31);
            rowBindingLicenseKey.CellBindings.Add(objectCellBinding32);
            rowBindingLicenseKey.Name = "rowBindingLicenseKey";
            rowBindingLicenseKey.TypedListName = "LicenseKey";
            rowBindingLicenseKey.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingLicenseKey_GetChildren);
            // 
            // rowBindingEvaluation
            // 
            resources.ApplyResources(rowBindingEvaluation, "rowBindingEvaluation");
            // 
            // objectCellBinding33
            // 
            objectCellBinding33.Column = colMain;
            objectCellBinding33.Field = "Date";
            resources.ApplyResources(objectCellBinding33, "objectCellBinding31");
            // 
            // objectCellBinding34
            // 
            objectCellBinding34.Column = colProduct;
            objectCellBinding34.Editor = _productEditor;
            objectCellBinding34.Field = "Product_ID";
            objectCellBinding34.FormatField = "ProductName";
            // 
            // objectCellBinding35
            // 
            objectCellBinding35.Column = colDistributor;
            objectCellBinding35.Editor = _distributorEditor;
            objectCellBinding35.Field = "Distributor_ID";
            objectCellBinding35.FormatField = "DistributorName";
            // 
            // objectCellBinding36
            // 
            objectCellBinding36.Column = colDate;
            objectCellBinding36.Field = "Date";
            resources.ApplyResources(objectCellBinding36, "objectCellBinding34");
            // 
            // objectCellBinding37
            // 
            objectCellBinding37.Column = colReference;
            objectCellBinding37.Field = "Reference";
            // 
            // objectCellBinding38
            // 
            objectCellBinding38.Column = colComments;
            objectCellBinding38.Field = "Comments";
            // 
            // rowBindingEvaluation
            // 
            rowBindingEvaluation.CellBindings.Add(objectCellBinding33);
            rowBindingEvaluation.CellBindings.Add(objectCellBinding34);
            rowBindingEvaluation.CellBindings.Add(objectCellBinding35);
            rowBindingEvaluation.CellBindings.Add(objectCellBinding36);
            rowBindingEvaluation.CellBindings.Add(objectCellBinding37);
            rowBindingEvaluation.CellBindings.Add(objectCellBinding38);
            rowBindingEvaluation.Name = "rowBindingEvaluation";
            rowBindingEvaluation.TypedListName = "Sale";
            rowBindingEvaluation.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingSale_GetChildren);
            rowBindingEvaluation.GetParent += new Infralution.Controls.VirtualTree.GetParentHandler(this.rowBindingSale_GetParent);
            // 
            // rowBindingAuthentication
            // 
            resources.ApplyResources(rowBindingAuthentication, "rowBindingAuthentication");
            // 
            // objectCellBinding39
            // 
            objectCellBinding39.Column = colMain;
            objectCellBinding39.Field = "Computer";
            // 
            // objectCellBinding40
            // 
            objectCellBinding40.Column = colIPAddress;
            objectCellBinding40.Field = "IPAddress";
            // 
            // objectCellBinding41
            // 
            objectCellBinding41.Column = colAuthenticationDate;
            objectCellBinding41.Field = "AuthenticationDate";
            resources.ApplyResources(objectCellBinding41, "objectCellBinding39");
            // 
            // rowBindingAuthentication
            // 
            rowBindingAuthentication.CellBindings.Add(objectCellBinding39);
            rowBindingAuthentication.CellBindings.Add(objectCellBinding40);
            rowBindingAuthentication.CellBindings.Add(objectCellBinding41);
            rowBindingAuthentication.Name = "rowBindingAuthentication";
            rowBindingAuthentication.TypedListName = "Authentication";
            // 
            // CustomerView
            // 
            this.Controls.Add(this._virtualTree);
            this.Name = "CustomerView";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(_quantityEditorControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(_moneyEditorControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(_virtualTree)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Return the parent of the customer row
        /// </summary>
        private void rowBindingCustomer_GetParent(object sender, Infralution.Controls.VirtualTree.GetParentEventArgs e)
        {
            // Every customer row sits directly under the single recordset, so the tree can locate
            // a customer's row from the item alone.
            e.Parent = _customers;
        }

        /// <summary>
        /// Return the sale transaction records associated with the customer
        /// </summary>
        private void rowBindingCustomer_GetChildren(object sender, GetChildrenEventArgs e)
        {
            // A fresh SaleRecordset is built for each expansion, holding that customer's sales and
            // evaluations.
            e.Children = new SaleRecordset(e.Row.Item as Customer);
        }


        /// <summary>
        /// Return the license key  records associated with the sales
        /// </summary>
        private void rowBindingSale_GetChildren(object sender, GetChildrenEventArgs e)
        {
            // Also serves evaluation rows, because rowBindingEvaluation hooks this same handler.
            e.Children = new LicenseKeyRecordset(e.Row.Item as Sale);
        }

        /// <summary>
        /// Find the customer associated with sale row
        /// </summary>
        private void rowBindingSale_GetParent(object sender, GetParentEventArgs e)
        {
            Sale sale = e.Item as Sale;
            // The parent is looked up by Customer_ID, so the sale object need not hold a reference
            // to its customer.
            e.Parent = Customer.GetCustomer(sale.Customer_ID);
        }

        /// <summary>
        /// Return the authentication records associated with the license key
        /// </summary>
        private void rowBindingLicenseKey_GetChildren(object sender, GetChildrenEventArgs e)
        {
            // Authentication rows are leaves here; no GetChildren handler is attached to
            // rowBindingAuthentication.
            e.Children = new AuthenticationRecordset(e.Row.Item as LicenseKey);
        }


        /// <summary>
        /// Return the sale and evaluation row bindings based on the sale type
        /// </summary>
        private void _virtualTree_GetBinding(object sender, Infralution.Controls.VirtualTree.GetBindingEventArgs e)
        {
            // if its a sale use either the sale or evaluation row bindings depending
            // on the sale type.  We don't just use the typename because then all sales
            // would be assigned the sale typename even though some of these may now be 
            // evaluations when the type of the sale was changed
            if (e.Item is Sale)
            {
                // check if this is an evaluation
                if ((e.Item as Sale).Evaluation) 
                {
                    // An evaluation row shows Date, Product, Distributor, Reference and Comments
                    // only; it has no Quantity, Upgrade or Price cells.
                    e.RowBinding = rowBindingEvaluation;
                }
                else 
                {
                    // A normal sale row adds editable Quantity (0 to 1000), Upgrade check box and
                    // Price (two decimals, up to 1000000).
                    e.RowBinding = rowBindingSale;
                }
            }
            else
            {
                // for all other row types, simply get the row binding for the
                // row type name
                if (e.Row != null) 
                {
                    // When e.Row is null the binding is left as the tree supplied it.
                    e.RowBinding = _virtualTree.GetRowBinding(e.Row);
                }
            } 
        }

        /// <summary>
        /// Forward the set cell value event to the row binding
        /// </summary>
        private void _virtualTree_SetCellValue(object sender, Infralution.Controls.VirtualTree.SetCellValueEventArgs e)
        {
            // find the corresponding row binding and let it set the value for this cell
            RowBinding bind = _virtualTree.GetBindingForRow(e.Row);
            // Lets the binding chosen in GetBinding store the value, so sale and evaluation rows
            // write through their own cell bindings.
            bind.SetCellValue(e.Row, e.Column, e.OldValue, e.NewValue);

            // refresh the product information if the product or distributor name has been changed
            if (e.Column == colProduct || e.Column == colDistributor) 
            {
                // Product and distributor cells display ProductName and DistributorName through
                // FormatField, which depend on the stored ID.
                VirtualRecord record = e.Row.Item as VirtualRecord;
                // Refreshing the whole owning recordset re-reads its rows so the displayed names
                // follow the newly selected ID.
                record.VirtualRecordset.Refresh();
            }        
        }

        #region ITabView Members

        /// <summary>
        /// Return the virtual tree 
        /// </summary>
        public VirtualTree Tree
        {
            // Exposed so the containing tab can act on the tree, such as selection or printing.
            get {return _virtualTree;}
        }

        /// <summary>
        /// Return the underlying data source
        /// </summary>
        public Infralution.VirtualData.VirtualRecordset Items
        {
            // Returns the same recordset used as the tree's data source.
            get {return _customers;}
        }

        #endregion
    }
}
