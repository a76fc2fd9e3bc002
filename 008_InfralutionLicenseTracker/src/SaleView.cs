/*
 * A user control that lists sales in a virtual tree: sale and evaluation rows at the top, license
 * keys under each, and authentication records under each key. The recordset is loaded lazily the
 * first time the control becomes visible while the license database is open. Rows are shown
 * through handlers on the tree: GetBinding picks a row binding for each item, the GetChildren
 * handlers build child recordsets when a row needs them, and SetCellValue commits edits and
 * refreshes the data when a lookup column changes. Sales and Items return that one recordset,
 * which is null until the first load.
 */
using System;
using System.Drawing;
using Infralution.Controls;
using System.Windows.Forms;
using System.ComponentModel;
using Infralution.VirtualData;
using Infralution.Controls.VirtualTree;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// View for sales
    /// </summary>
    public class SaleView : UserControl, ITabView
    {
        #region Constructor
        
        /// <summary>
        /// Constructor for the SaleView
        /// </summary>
        public SaleView()
        {
            // required for Windows Form Designer supprt
            InitializeComponent();            
        }

        #endregion

        #region Public Properties        

        /// <summary>
        /// Provides access to the sales summary information 
        /// </summary>
        public SaleRecordset Sales
        {
            // Null until OnVisibleChanged has loaded the data.
            get { return _sales; }
        }

        #endregion

        #region InitializeComponent        
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaleView));
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding1 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding3 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding4 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding5 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding6 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding7 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding9 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding10 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding11 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding12 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding13 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding16 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding17 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding18 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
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
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding32 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding33 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding35 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding36 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding37 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding38 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding39 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding34 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding40 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding41 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            this.colMain = new Infralution.Controls.VirtualTree.Column();
            this.colDistributor = new Infralution.Controls.VirtualTree.Column();
            this._distributorEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._distributorDropDownList = new Infralution.LicenseTracker.DistributorDropDownList();
            this.colProduct = new Infralution.Controls.VirtualTree.Column();
            this._productEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._productDropDownList = new Infralution.LicenseTracker.ProductDropDownList();
            this.colCustomer = new Infralution.Controls.VirtualTree.Column();
            this._customerEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._customerDropDownList = new Infralution.LicenseTracker.CustomerDropDownList();
            this.colReference = new Infralution.Controls.VirtualTree.Column();
            this._textEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._textEditorControl = new System.Windows.Forms.TextBox();
            this.colComments = new Infralution.Controls.VirtualTree.Column();
            this.colQuantity = new Infralution.Controls.VirtualTree.Column();
            this._quantityEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._quantityEditorControl = new System.Windows.Forms.NumericUpDown();
            this.colUpgrade = new Infralution.Controls.VirtualTree.Column();
            this._checkBoxEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._checkBoxEditorControl = new System.Windows.Forms.CheckBox();
            this.colPrice = new Infralution.Controls.VirtualTree.Column();
            this._moneyEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._moneyEditorControl = new System.Windows.Forms.NumericUpDown();
            this.colCustomerFirstName = new Infralution.Controls.VirtualTree.Column();
            this.colCustomerLastName = new Infralution.Controls.VirtualTree.Column();
            this.colCustomerEmail = new Infralution.Controls.VirtualTree.Column();
            this.colCustomerCountry = new Infralution.Controls.VirtualTree.Column();
            this.colCustomerCompany = new Infralution.Controls.VirtualTree.Column();
            this.colSerialNo = new Infralution.Controls.VirtualTree.Column();
            this.colProductInfo = new Infralution.Controls.VirtualTree.Column();
            this.colDateIssued = new Infralution.Controls.VirtualTree.Column();
            this.colMaxAuthentications = new Infralution.Controls.VirtualTree.Column();
            this.colIPAddress = new Infralution.Controls.VirtualTree.Column();
            this.colAuthenticationDate = new Infralution.Controls.VirtualTree.Column();
            this._virtualTree = new Infralution.Controls.VirtualTree.VirtualTree();
            this.rowBindingSales = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingSale = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingLicenseKey = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingEvaluation = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingAuthentication = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            ((System.ComponentModel.ISupportInitialize)(this._quantityEditorControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._moneyEditorControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).BeginInit();
            this.SuspendLayout();
            // 
            // colMain
            // 
            this.colMain.AutoSizePolicy = Infralution.Controls.VirtualTree.ColumnAutoSizePolicy.AgressiveUpto;
            resources.ApplyResources(this.colMain, "colMain");
            this.colMain.CellStyle.WordWrap = ((bool)(resources.GetObject("colMain.CellStyle.WordWrap")));
            this.colMain.DataField = "Date";
            this.colMain.Movable = false;
            this.colMain.Name = "colMain";
            // 
            // colDistributor
            // 
            resources.ApplyResources(this.colDistributor, "colDistributor");
            this.colDistributor.ContextSensitive = true;
            this.colDistributor.DataField = "DistributorName";
            this.colDistributor.Name = "colDistributor";
            // 
            // _distributorEditor
            // 
            this._distributorEditor.Control = this._distributorDropDownList;
            this._distributorEditor.ValuePropertyName = "SelectedDistributorID";
            // 
            // _distributorDropDownList
            // 
            resources.ApplyResources(this._distributorDropDownList, "_distributorDropDownList");
            this._distributorDropDownList.Name = "_distributorDropDownList";
            this._distributorDropDownList.SelectedDistributorID = 0;
            // 
            // colProduct
            // 
            resources.ApplyResources(this.colProduct, "colProduct");
            this.colProduct.ContextSensitive = true;
            this.colProduct.DataField = "ProductName";
            this.colProduct.Name = "colProduct";
            // 
            // _productEditor
            // 
            this._productEditor.Control = this._productDropDownList;
            this._productEditor.ValuePropertyName = "SelectedProductID";
            // 
            // _productDropDownList
            // 
            resources.ApplyResources(this._productDropDownList, "_productDropDownList");
            this._productDropDownList.Name = "_productDropDownList";
            this._productDropDownList.SelectedProductID = 0;
            // 
            // colCustomer
            // 
            resources.ApplyResources(this.colCustomer, "colCustomer");
            this.colCustomer.ContextSensitive = true;
            this.colCustomer.DataField = "CustomerName";
            this.colCustomer.Name = "colCustomer";
            // 
            // _customerEditor
            // 
            this._customerEditor.Control = this._customerDropDownList;
            this._customerEditor.ValuePropertyName = "SelectedCustomerID";
            // 
            // _customerDropDownList
            // 
            resources.ApplyResources(this._customerDropDownList, "_customerDropDownList");
            this._customerDropDownList.Name = "_customerDropDownList";
            this._customerDropDownList.SelectedCustomerID = 0;
            // 
            // colReference
            // 
            resources.ApplyResources(this.colReference, "colReference");
            this.colReference.ContextSensitive = true;
            this.colReference.DataField = "Reference";
            this.colReference.Name = "colReference";
            // 
            // _textEditor
            // 
            this._textEditor.Control = this._textEditorControl;
            // 
            // _textEditorControl
            // 
            resources.ApplyResources(this._textEditorControl, "_textEditorControl");
            this._textEditorControl.Name = "_textEditorControl";
            // 
            // colComments
            // 
            resources.ApplyResources(this.colComments, "colComments");
            this.colComments.ContextSensitive = true;
            this.colComments.DataField = "Comments";
            this.colComments.Name = "colComments";
            // 
            // colQuantity
            // 
            resources.ApplyResources(this.colQuantity, "colQuantity");
            this.colQuantity.ContextSensitive = true;
            this.colQuantity.Name = "colQuantity";
            // 
            // _quantityEditor
            // 
            this._quantityEditor.Control = this._quantityEditorControl;
            // 
            // _quantityEditorControl
            // 
            resources.ApplyResources(this._quantityEditorControl, "_quantityEditorControl");
            this._quantityEditorControl.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._quantityEditorControl.Name = "_quantityEditorControl";

            // 
            // colUpgrade
            // 
            resources.ApplyResources(this.colUpgrade, "colUpgrade");
            this.colUpgrade.CellStyle.HorzAlignment = ((System.Drawing.StringAlignment)(resources.GetObject("colUpgrade.CellStyle.HorzAlignment")));
            this.colUpgrade.ContextSensitive = true;
            this.colUpgrade.Name = "colUpgrade";
            // 
            // _checkBoxEditor
            // 
            this._checkBoxEditor.CellAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this._checkBoxEditor.Control = this._checkBoxEditorControl;
            this._checkBoxEditor.DisplayMode = Infralution.Controls.VirtualTree.CellEditorDisplayMode.Static;
            this._checkBoxEditor.UseCellHeight = false;
            this._checkBoxEditor.UseCellWidth = false;
            this._checkBoxEditor.UsesLeftRightKeys = false;
            this._checkBoxEditor.UsesUpDownKeys = false;
            // 
            // _checkBoxEditorControl
            // 
            resources.ApplyResources(this._checkBoxEditorControl, "_checkBoxEditorControl");
            this._checkBoxEditorControl.Name = "_checkBoxEditorControl";
            // 
            // colPrice
            // 
            resources.ApplyResources(this.colPrice, "colPrice");
            this.colPrice.ContextSensitive = true;
            this.colPrice.Name = "colPrice";
            // 
            // _moneyEditor
            // 
            this._moneyEditor.Control = this._moneyEditorControl;
            // 
            // _moneyEditorControl
            // 
            this._moneyEditorControl.DecimalPlaces = 2;
            resources.ApplyResources(this._moneyEditorControl, "_moneyEditorControl");
            this._moneyEditorControl.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this._moneyEditorControl.Name = "_moneyEditorControl";



            // 
            // colCustomerFirstName
            // 
            resources.ApplyResources(this.colCustomerFirstName, "colCustomerFirstName");
            this.colCustomerFirstName.ContextSensitive = true;
            this.colCustomerFirstName.Name = "colCustomerFirstName";
            // 
            // colCustomerLastName
            // 
            resources.ApplyResources(this.colCustomerLastName, "colCustomerLastName");
            this.colCustomerLastName.ContextSensitive = true;
            this.colCustomerLastName.Name = "colCustomerLastName";
            // 
            // colCustomerEmail
            // 
            resources.ApplyResources(this.colCustomerEmail, "colCustomerEmail");
            this.colCustomerEmail.ContextSensitive = true;
            this.colCustomerEmail.Name = "colCustomerEmail";
            // 
            // colCustomerCountry
            // 
            resources.ApplyResources(this.colCustomerCountry, "colCustomerCountry");
            this.colCustomerCountry.ContextSensitive = true;
            this.colCustomerCountry.Name = "colCustomerCountry";
            // 
            // colCustomerCompany
            // 
            resources.ApplyResources(this.colCustomerCompany, "colCustomerCompany");
            this.colCustomerCompany.ContextSensitive = true;
            this.colCustomerCompany.Name = "colCustomerCompany";
            // 
            // colSerialNo
            // 
            resources.ApplyResources(this.colSerialNo, "colSerialNo");
            this.colSerialNo.ContextSensitive = true;
            this.colSerialNo.DataField = "SerialNo";
            this.colSerialNo.Name = "colSerialNo";
            // 
            // colProductInfo
            // 
            resources.ApplyResources(this.colProductInfo, "colProductInfo");
            this.colProductInfo.ContextSensitive = true;
            this.colProductInfo.DataField = "ProductInfo";
            this.colProductInfo.Name = "colProductInfo";
            // 
            // colDateIssued
            // 
            resources.ApplyResources(this.colDateIssued, "colDateIssued");
            this.colDateIssued.ContextSensitive = true;
            this.colDateIssued.DataField = "DateIssued";
            this.colDateIssued.Name = "colDateIssued";
            // 
            // colMaxAuthentications
            // 
            resources.ApplyResources(this.colMaxAuthentications, "colMaxAuthentications");
            this.colMaxAuthentications.ContextSensitive = true;
            this.colMaxAuthentications.Name = "colMaxAuthentications";
            // 
            // colIPAddress
            // 
            resources.ApplyResources(this.colIPAddress, "colIPAddress");
            this.colIPAddress.ContextSensitive = true;
            this.colIPAddress.Name = "colIPAddress";
            // 
            // colAuthenticationDate
            // 
            resources.ApplyResources(this.colAuthenticationDate, "colAuthenticationDate");
            this.colAuthenticationDate.ContextSensitive = true;
            this.colAuthenticationDate.Name = "colAuthenticationDate";
            // 
            // _virtualTree
            // 
            resources.ApplyResources(this._virtualTree, "_virtualTree");
            this._virtualTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._virtualTree.Columns.Add(this.colMain);
            this._virtualTree.Columns.Add(this.colSerialNo);
            this._virtualTree.Columns.Add(this.colProductInfo);
            this._virtualTree.Columns.Add(this.colDateIssued);
            this._virtualTree.Columns.Add(this.colMaxAuthentications);
            this._virtualTree.Columns.Add(this.colCustomer);
            this._virtualTree.Columns.Add(this.colProduct);
            this._virtualTree.Columns.Add(this.colUpgrade);
            this._virtualTree.Columns.Add(this.colPrice);
            this._virtualTree.Columns.Add(this.colQuantity);
            this._virtualTree.Columns.Add(this.colDistributor);
            this._virtualTree.Columns.Add(this.colReference);
            this._virtualTree.Columns.Add(this.colComments);
            this._virtualTree.Columns.Add(this.colCustomerLastName);
            this._virtualTree.Columns.Add(this.colCustomerFirstName);
            this._virtualTree.Columns.Add(this.colCustomerEmail);
            this._virtualTree.Columns.Add(this.colCustomerCountry);
            this._virtualTree.Columns.Add(this.colCustomerCompany);
            this._virtualTree.Columns.Add(this.colIPAddress);
            this._virtualTree.Columns.Add(this.colAuthenticationDate);
            this._virtualTree.Cursor = System.Windows.Forms.Cursors.Default;
            this._virtualTree.Editors.Add(this._textEditor);
            this._virtualTree.Editors.Add(this._checkBoxEditor);
            this._virtualTree.Editors.Add(this._moneyEditor);
            this._virtualTree.Editors.Add(this._quantityEditor);
            this._virtualTree.Editors.Add(this._productEditor);
            this._virtualTree.Editors.Add(this._distributorEditor);
            this._virtualTree.Editors.Add(this._customerEditor);
            this._virtualTree.EnableDragSelect = true;
            this._virtualTree.EnableRowHeaderDragSelect = true;
            this._virtualTree.ExpandOnDoubleClick = false;
            this._virtualTree.Name = "_virtualTree";
            this._virtualTree.RowBindings.Add(this.rowBindingSales);
            this._virtualTree.RowBindings.Add(this.rowBindingSale);
            this._virtualTree.RowBindings.Add(this.rowBindingLicenseKey);
            this._virtualTree.RowBindings.Add(this.rowBindingEvaluation);
            this._virtualTree.RowBindings.Add(this.rowBindingAuthentication);
            this._virtualTree.RowOddStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this._virtualTree.RowStyle.AlphaBlend = ((byte)(200));
            this._virtualTree.ShowRootRow = false;
            this._virtualTree.ShowRowHeaders = true;
            this._virtualTree.SortColumn = this.colMain;
            this._virtualTree.SetCellValue += new Infralution.Controls.VirtualTree.SetCellValueHandler(this._virtualTree_SetCellValue);
            this._virtualTree.GetBinding += new Infralution.Controls.VirtualTree.GetBindingHandler(this._virtualTree_GetBinding);
            // 
            // rowBindingSales
            // 
            this.rowBindingSales.ChildProperty = "this";
            this.rowBindingSales.Name = "rowBindingSales";
            this.rowBindingSales.TypeName = "Infralution.LicenseTracker.SaleRecordset";
            // 
            // rowBindingSale
            // 
            resources.ApplyResources(this.rowBindingSale, "rowBindingSale");
            objectCellBinding1.Column = this.colMain;
            objectCellBinding1.Field = "Date";
            resources.ApplyResources(objectCellBinding1, "objectCellBinding1");
            objectCellBinding3.Column = this.colDistributor;
            objectCellBinding3.Editor = this._distributorEditor;
            objectCellBinding3.Field = "Distributor_ID";
            objectCellBinding3.FormatField = "DistributorName";
            objectCellBinding4.Column = this.colProduct;
            objectCellBinding4.Editor = this._productEditor;
            objectCellBinding4.Field = "Product_ID";
            objectCellBinding4.FormatField = "ProductName";
            objectCellBinding5.Column = this.colCustomer;
            objectCellBinding5.Editor = this._customerEditor;
            objectCellBinding5.Field = "Customer_ID";
            objectCellBinding5.FormatField = "CustomerName";
            objectCellBinding6.Column = this.colReference;
            objectCellBinding6.Editor = this._textEditor;
            objectCellBinding6.Field = "Reference";
            objectCellBinding7.Column = this.colComments;
            objectCellBinding7.Editor = this._textEditor;
            objectCellBinding7.Field = "Comments";
            objectCellBinding9.Column = this.colQuantity;
            objectCellBinding9.Editor = this._quantityEditor;
            objectCellBinding9.Field = "Quantity";
            objectCellBinding10.Column = this.colUpgrade;
            objectCellBinding10.Editor = this._checkBoxEditor;
            objectCellBinding10.Field = "IsUpgrade";
            objectCellBinding11.Column = this.colPrice;
            objectCellBinding11.Editor = this._moneyEditor;
            objectCellBinding11.Field = "Price";
            resources.ApplyResources(objectCellBinding11, "objectCellBinding9");
            objectCellBinding11.Style.HorzAlignment = ((System.Drawing.StringAlignment)(resources.GetObject("resource.HorzAlignment")));
            objectCellBinding12.Column = this.colCustomerFirstName;
            objectCellBinding12.Field = "CustomerFirstName";
            objectCellBinding13.Column = this.colCustomerLastName;
            objectCellBinding13.Field = "CustomerLastName";
            objectCellBinding16.Column = this.colCustomerEmail;
            objectCellBinding16.Field = "CustomerEmail";
            objectCellBinding17.Column = this.colCustomerCountry;
            objectCellBinding17.Field = "CustomerCountry";
            objectCellBinding18.Column = this.colCustomerCompany;
            objectCellBinding18.Field = "CustomerCompany";
            this.rowBindingSale.CellBindings.Add(objectCellBinding1);
            this.rowBindingSale.CellBindings.Add(objectCellBinding3);
            this.rowBindingSale.CellBindings.Add(objectCellBinding4);
            this.rowBindingSale.CellBindings.Add(objectCellBinding5);
            this.rowBindingSale.CellBindings.Add(objectCellBinding6);
            this.rowBindingSale.CellBindings.Add(objectCellBinding7);
            this.rowBindingSale.CellBindings.Add(objectCellBinding9);
            this.rowBindingSale.CellBindings.Add(objectCellBinding10);
            this.rowBindingSale.CellBindings.Add(objectCellBinding11);
            this.rowBindingSale.CellBindings.Add(objectCellBinding12);
            this.rowBindingSale.CellBindings.Add(objectCellBinding13);
            this.rowBindingSale.CellBindings.Add(objectCellBinding16);
            this.rowBindingSale.CellBindings.Add(objectCellBinding17);
            this.rowBindingSale.CellBindings.Add(objectCellBinding18);
            this.rowBindingSale.ChildPolicy = Infralution.Controls.VirtualTree.RowChildPolicy.CompleteDeferred;
            this.rowBindingSale.Name = "rowBindingSale";
            this.rowBindingSale.TypedListName = "Sale";
            this.rowBindingSale.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingSale_GetChildren);
            // 
            // rowBindingLicenseKey
            // 
            resources.ApplyResources(this.rowBindingLicenseKey, "rowBindingLicenseKey");
            objectCellBinding21.Column = this.colMain;
            objectCellBinding21.Field = "Key";
            objectCellBinding22.Column = this.colSerialNo;
            objectCellBinding22.Field = "SerialNo";
            objectCellBinding23.Column = this.colProductInfo;
            objectCellBinding23.Field = "ProductInfo";
            objectCellBinding24.Column = this.colDateIssued;
            objectCellBinding24.Field = "DateIssued";
            resources.ApplyResources(objectCellBinding24, "objectCellBinding18");
            objectCellBinding25.Column = this.colComments;
            objectCellBinding25.Editor = this._textEditor;
            objectCellBinding25.Field = "Comments";
            objectCellBinding26.Column = this.colMaxAuthentications;
            objectCellBinding26.Field = "MaxAuthenticationsText";
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding21);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding22);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding23);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding24);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding25);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding26);
            this.rowBindingLicenseKey.Name = "rowBindingLicenseKey";
            this.rowBindingLicenseKey.TypedListName = "LicenseKey";
            this.rowBindingLicenseKey.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingLicenseKey_GetChildren);
            // 
            // rowBindingEvaluation
            // 
            resources.ApplyResources(this.rowBindingEvaluation, "rowBindingEvaluation");
            objectCellBinding27.Column = this.colMain;
            objectCellBinding27.Field = "Date";
            resources.ApplyResources(objectCellBinding27, "objectCellBinding21");
            objectCellBinding28.Column = this.colDistributor;
            objectCellBinding28.Editor = this._distributorEditor;
            objectCellBinding28.Field = "Distributor_ID";
            objectCellBinding28.FormatField = "DistributorName";
            objectCellBinding29.Column = this.colProduct;
            objectCellBinding29.Editor = this._productEditor;
            objectCellBinding29.Field = "Product_ID";
            objectCellBinding29.FormatField = "ProductName";
            objectCellBinding30.Column = this.colCustomer;
            objectCellBinding30.Editor = this._customerEditor;
            objectCellBinding30.Field = "Customer_ID";
            objectCellBinding30.FormatField = "CustomerName";
            objectCellBinding32.Column = this.colReference;
            objectCellBinding32.Editor = this._textEditor;
            objectCellBinding32.Field = "Reference";
            objectCellBinding33.Column = this.colComments;
            objectCellBinding33.Editor = this._textEditor;
            objectCellBinding33.Field = "Comments";
            objectCellBinding35.Column = this.colCustomerLastName;
            objectCellBinding35.Field = "CustomerLastName";
            objectCellBinding36.Column = this.colCustomerFirstName;
            objectCellBinding36.Field = "CustomerFirstName";
            objectCellBinding37.Column = this.colCustomerEmail;
            objectCellBinding37.Field = "CustomerEmail";
            objectCellBinding38.Column = this.colCustomerCountry;
            objectCellBinding38.Field = "CustomerCountry";
            objectCellBinding39.Column = this.colCustomerCompany;
            objectCellBinding39.Field = "CustomerCompany";
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding27);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding28);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding29);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding30);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding32);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding33);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding35);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding36);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding37);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding38);
            this.rowBindingEvaluation.CellBindings.Add(objectCellBinding39);
            this.rowBindingEvaluation.ChildPolicy = Infralution.Controls.VirtualTree.RowChildPolicy.CompleteDeferred;
            this.rowBindingEvaluation.Name = "rowBindingEvaluation";
            this.rowBindingEvaluation.TypedListName = "Sale";
            this.rowBindingEvaluation.TypeName = "Infralution.LicenseTracker.Sale";
            this.rowBindingEvaluation.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingSale_GetChildren);
            // 
            // rowBindingAuthentication
            // 
            resources.ApplyResources(this.rowBindingAuthentication, "rowBindingAuthentication");
            objectCellBinding34.Column = this.colMain;
            objectCellBinding34.Field = "Computer";
            objectCellBinding40.Column = this.colIPAddress;
            objectCellBinding40.Field = "IPAddress";
            objectCellBinding41.Column = this.colAuthenticationDate;
            objectCellBinding41.Field = "AuthenticationDate";
            resources.ApplyResources(objectCellBinding41, "objectCellBinding34");
            this.rowBindingAuthentication.CellBindings.Add(objectCellBinding34);
            this.rowBindingAuthentication.CellBindings.Add(objectCellBinding40);
            this.rowBindingAuthentication.CellBindings.Add(objectCellBinding41);
            this.rowBindingAuthentication.Name = "rowBindingAuthentication";
            this.rowBindingAuthentication.TypedListName = "Authentication";
            // 
            // SaleView
            // 
            this.Controls.Add(this._virtualTree);
            this.Name = "SaleView";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this._quantityEditorControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._moneyEditorControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components is created in InitializeComponent and is released only on an explicit
            // Dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Return license key records for a sale
        /// </summary>
        private void rowBindingSale_GetChildren(object sender, GetChildrenEventArgs e)
        {
            // Both rowBindingSale and rowBindingEvaluation use this handler, so evaluation rows
            // expand into license keys the same way sales do.
            e.Children = new LicenseKeyRecordset(e.Row.Item as Sale);
        }

        /// <summary>
        /// Return authentication records for a  license key records
        /// </summary>
        private void rowBindingLicenseKey_GetChildren(object sender, GetChildrenEventArgs e)
        {
            // Authentication rows have no GetChildren handler, so they form the bottom level of
            // the tree.
            e.Children = new AuthenticationRecordset(e.Row.Item as LicenseKey);
        }

        #endregion

        #region Overiden methods

        /// <summary>
        /// Lazy initialisation of the data
        /// </summary>     
        protected override void OnVisibleChanged(EventArgs e)
        {
            // The null check stops a second load. If the database is closed when the control is
            // shown, nothing loads, and the next visibility change tries again.
            if (this.Visible && _sales == null && LicenseDatabase.IsOpen)
            {
                _sales = new SaleRecordset(true);
                // The root binds through rowBindingSales, whose ChildProperty "this" lists the
                // recordset's own items as top-level rows; ShowRootRow false hides the root row
                // itself.
                _virtualTree.DataSource = _sales;
            }
            base.OnVisibleChanged(e);
        }


        /// <summary>
        /// Update the customer field when we update the data
        /// </summary>
        private void _virtualTree_SetCellValue(object sender, SetCellValueEventArgs e)
        {
            // commit the changes to the row
            RowBinding binding = _virtualTree.GetBindingForRow(e.Row);
            // This handler takes over the commit, so the row's binding must write the value
            // itself; without this call the edit would be lost.
            binding.SetCellValue(e.Row, e.Column, e.OldValue, e.NewValue);            
            // update the customer details
            if (e.Column == colCustomer || e.Column == colProduct || e.Column == colDistributor)
            {
                // These cells store an ID but display a name from their FormatField, and the
                // customer detail columns come from the record too. For example, picking a new
                // customer sets Customer_ID, and the refresh makes CustomerName, CustomerEmail and
                // the other customer columns show the new values.
                VirtualRecord rec = e.Row.Item as VirtualRecord;
                rec.VirtualRecordset.Refresh();
            }
        }

        /// <summary>
        /// Determine the binding for each row
        /// </summary>
        private void _virtualTree_GetBinding(object sender, GetBindingEventArgs e)
        {
            // Sale items choose a binding by their Evaluation flag; both of those bindings use the
            // typed list name "Sale".
            if (e.Item is Sale)
            {
                Sale sale = e.Item as Sale;
                // Evaluations use the evaluation binding, which has no quantity, upgrade or price
                // cells. Everything else, a new sale too, uses the full sale binding.
                if (sale.Evaluation) 
                {
                    e.RowBinding = rowBindingEvaluation;
                }
                else 
                {
                    e.RowBinding = rowBindingSale;
                }
            }
            else if (e.Row != null) 
            {
                // Any other item with a row, such as a license key or an authentication, gets
                // whatever binding the tree resolves for that row; with no row, no binding is set
                // here.
                e.RowBinding = _virtualTree.GetRowBinding(e.Row);
            }
        }
        #endregion

        #region ITabView Members

        /// <summary>
        /// The virtual tree control in this view
        /// </summary>
        public VirtualTree Tree
        {
            get { return _virtualTree; }
        }

        /// <summary>
        /// Access the items in this view
        /// </summary>
        public VirtualRecordset Items
        {
            // Same object as Sales, so it is also null before the first load.
            get { return _sales; }
        }

        #endregion
        #region Private Variables

        private VirtualTree _virtualTree;
        private Infralution.Controls.VirtualTree.Column colComments;
        private Infralution.Controls.VirtualTree.Column colReference;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingSale;
        private Infralution.Controls.VirtualTree.Column colProduct;
        private Infralution.Controls.VirtualTree.Column colDistributor;
        private Infralution.Controls.VirtualTree.Column colCustomer;
        /// <summary>
        /// ColMain shows Date for sales and evaluations, Key for license keys and Computer for
        /// authentications, and it is the tree's sort column.
        /// </summary>
        private Infralution.Controls.VirtualTree.Column colMain;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingLicenseKey;
        private Infralution.Controls.VirtualTree.Column colSerialNo;
        private Infralution.Controls.VirtualTree.Column colProductInfo;
        private Infralution.Controls.VirtualTree.Column colDateIssued;
        private Infralution.Controls.VirtualTree.CellEditor _textEditor;
        private System.Windows.Forms.TextBox _textEditorControl;
        private Infralution.Controls.VirtualTree.Column colQuantity;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingSales;
        private Infralution.Controls.VirtualTree.Column colUpgrade;
        private Infralution.Controls.VirtualTree.Column colPrice;
        private Infralution.Controls.VirtualTree.CellEditor _checkBoxEditor;
        private System.Windows.Forms.CheckBox _checkBoxEditorControl;
        private Infralution.Controls.VirtualTree.CellEditor _moneyEditor;
        /// <summary>
        /// Edits prices with two decimal places, up to a Maximum of 1000000.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _moneyEditorControl;
        private Infralution.Controls.VirtualTree.CellEditor _quantityEditor;
        /// <summary>
        /// Quantity edits are capped by a Maximum of 10000.
        /// </summary>
        private System.Windows.Forms.NumericUpDown _quantityEditorControl;
        private Infralution.Controls.VirtualTree.CellEditor _productEditor;
        private Infralution.LicenseTracker.ProductDropDownList _productDropDownList;
        private Infralution.Controls.VirtualTree.CellEditor _distributorEditor;
        private Infralution.LicenseTracker.DistributorDropDownList _distributorDropDownList;
        private Infralution.Controls.VirtualTree.CellEditor _customerEditor;
        private Infralution.LicenseTracker.CustomerDropDownList _customerDropDownList;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Infralution.Controls.VirtualTree.Column colCustomerLastName;
        private Infralution.Controls.VirtualTree.Column colCustomerFirstName;
        private Infralution.Controls.VirtualTree.Column colCustomerEmail;
        private Infralution.Controls.VirtualTree.Column colCustomerCountry;
        private Infralution.Controls.VirtualTree.Column colCustomerCompany;
        private Infralution.Controls.VirtualTree.Column colIPAddress;
        private Infralution.Controls.VirtualTree.Column colAuthenticationDate;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingAuthentication;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingEvaluation;
        private Infralution.Controls.VirtualTree.Column colMaxAuthentications;
        /// <summary>
        /// Assigned only in OnVisibleChanged and then used as the tree's data source.
        /// </summary>
        private SaleRecordset _sales;
        
        #endregion

    }

}
