/*
 * A user control that shows license keys in a virtual tree, where each key row can expand into its
 * authentication rows. The recordset is created lazily in OnVisibleChanged the first time the
 * control becomes visible while the license database is open. Until then, LicenseKeys and Items
 * both return null. Three row bindings map the recordset, each license key and each authentication
 * onto one shared set of columns, and the key binding's GetChildren handler builds the
 * authentication rows. Cell edits pass through _virtualTree_SetCellValue, which writes via the
 * row's own binding and refreshes the recordset after product or distributor changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Licensing;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
	/// <summary>
	/// A view onto the license keys database that incorporates all functions available
    /// from program (may be hosted in an explorer window or a tab on an edit window)
	/// </summary>
	/// <remarks>
    /// <para>A view defines how records are shown and also what operations are available on
    ///       the records shown (through the buttons on the toolbar).</para>
    /// <para>The records shown are determined by the underlying data source - each different
    ///       database will return a different set of records for the same view.</para>
    /// <para>The attributes shown are determined by the underlying data source fields - 
    ///       a view will just show whatever attributes are present.</para>
	/// </remarks>
    public class LicenseKeyView : System.Windows.Forms.UserControl, ITabView 
    {
        #region Data members

        /// <summary>
        /// The columns are shared by every row type, so colMain shows Key on license key rows and
        /// Computer on authentication rows, and some columns stay empty for one of the two types.
        /// </summary>
        private Infralution.Controls.VirtualTree.VirtualTree _virtualTree;
        private Infralution.Controls.VirtualTree.Column colDateIssued;
        private Infralution.Controls.VirtualTree.Column colProductInfo;
        private Infralution.Controls.VirtualTree.Column colSerialNo; 
        private Infralution.Controls.VirtualTree.Column colSaleDate;
        private Infralution.Controls.VirtualTree.Column colComments;
        private Infralution.Controls.VirtualTree.Column colMain;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingLicenseKey;
        private Infralution.Controls.VirtualTree.Column colProduct;
        private Infralution.Controls.VirtualTree.Column colDistributor;
        private Infralution.Controls.VirtualTree.Column colCustomer;
        private Infralution.Controls.VirtualTree.CellEditor _textEditor;
        private System.Windows.Forms.TextBox _textEditorControl;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingLicenseKeys;
        private Infralution.Controls.VirtualTree.Column colIPAddress;
        private Infralution.Controls.VirtualTree.Column colAuthenticationDate;

        private System.ComponentModel.IContainer components;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingAuthentication;
        private Infralution.Controls.VirtualTree.Column colMaxAuthentications;
        /// <summary>
        /// This editor edits Distributor_ID through the drop-down's SelectedDistributorID, while
        /// the cell displays DistributorName through the binding's FormatField.
        /// </summary>
        private Infralution.Controls.VirtualTree.CellEditor _distributorEditor;
        private DistributorDropDownList _distributorDropDownList;

        /// <summary>
        /// Stays null until the control is first shown with a database open, and it is never
        /// replaced after that because OnVisibleChanged only assigns it while it is null.
        /// </summary>
        private LicenseKeyRecordset _licenseKeys = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
		public LicenseKeyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets a reference to the underlying license keys recordset
        /// </summary>
        public LicenseKeyRecordset LicenseKeys
        {
            get {return _licenseKeys;}
        }


        /// <summary>
        /// Clean up any resources being used.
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseKeyView));
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding1 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding2 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding3 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding4 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding5 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding6 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding7 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding8 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding9 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding10 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding11 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding12 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding13 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            this.colMain = new Infralution.Controls.VirtualTree.Column();
            this.colProduct = new Infralution.Controls.VirtualTree.Column();
            this.colDistributor = new Infralution.Controls.VirtualTree.Column();
            this._distributorEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._distributorDropDownList = new Infralution.LicenseTracker.DistributorDropDownList();
            this.colCustomer = new Infralution.Controls.VirtualTree.Column();
            this.colDateIssued = new Infralution.Controls.VirtualTree.Column();
            this.colComments = new Infralution.Controls.VirtualTree.Column();
            this._textEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._textEditorControl = new System.Windows.Forms.TextBox();
            this.colSerialNo = new Infralution.Controls.VirtualTree.Column();
            this.colSaleDate = new Infralution.Controls.VirtualTree.Column();
            this.colProductInfo = new Infralution.Controls.VirtualTree.Column();
            this.colMaxAuthentications = new Infralution.Controls.VirtualTree.Column();
            this.colIPAddress = new Infralution.Controls.VirtualTree.Column();
            this.colAuthenticationDate = new Infralution.Controls.VirtualTree.Column();
            this._virtualTree = new Infralution.Controls.VirtualTree.VirtualTree();
            this.rowBindingLicenseKeys = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingLicenseKey = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingAuthentication = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).BeginInit();
            this.SuspendLayout();
            // 
            // colMain
            // 
            resources.ApplyResources(this.colMain, "colMain");
            this.colMain.CellStyle.WordWrap = ((bool)(resources.GetObject("colMain.CellStyle.WordWrap")));
            this.colMain.DataField = "Key";
            this.colMain.Movable = false;
            this.colMain.Name = "colMain";
            // 
            // colProduct
            // 
            resources.ApplyResources(this.colProduct, "colProduct");
            this.colProduct.ContextSensitive = true;
            this.colProduct.DataField = "ProductName";
            this.colProduct.Name = "colProduct";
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
            // colCustomer
            // 
            resources.ApplyResources(this.colCustomer, "colCustomer");
            this.colCustomer.ContextSensitive = true;
            this.colCustomer.DataField = "CustomerName";
            this.colCustomer.Name = "colCustomer";
            // 
            // colDateIssued
            // 
            resources.ApplyResources(this.colDateIssued, "colDateIssued");
            this.colDateIssued.ContextSensitive = true;
            this.colDateIssued.DataField = "DateIssued";
            this.colDateIssued.Name = "colDateIssued";
            // 
            // colComments
            // 
            resources.ApplyResources(this.colComments, "colComments");
            this.colComments.CellEditor = this._textEditor;
            this.colComments.ContextSensitive = true;
            this.colComments.DataField = "Comments";
            this.colComments.Name = "colComments";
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
            // colSerialNo
            // 
            resources.ApplyResources(this.colSerialNo, "colSerialNo");
            this.colSerialNo.CellStyle.HorzAlignment = ((System.Drawing.StringAlignment)(resources.GetObject("colSerialNo.CellStyle.HorzAlignment")));
            this.colSerialNo.ContextSensitive = true;
            this.colSerialNo.Name = "colSerialNo";
            // 
            // colSaleDate
            // 
            resources.ApplyResources(this.colSaleDate, "colSaleDate");
            this.colSaleDate.ContextSensitive = true;
            this.colSaleDate.DataField = "Date";
            this.colSaleDate.Name = "colSaleDate";
            // 
            // colProductInfo
            // 
            resources.ApplyResources(this.colProductInfo, "colProductInfo");
            this.colProductInfo.ContextSensitive = true;
            this.colProductInfo.DataField = "ProductInfo";
            this.colProductInfo.Name = "colProductInfo";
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
            this._virtualTree.Columns.Add(this.colProduct);
            this._virtualTree.Columns.Add(this.colDistributor);
            this._virtualTree.Columns.Add(this.colDateIssued);
            this._virtualTree.Columns.Add(this.colSerialNo);
            this._virtualTree.Columns.Add(this.colProductInfo);
            this._virtualTree.Columns.Add(this.colMaxAuthentications);
            this._virtualTree.Columns.Add(this.colComments);
            this._virtualTree.Columns.Add(this.colSaleDate);
            this._virtualTree.Columns.Add(this.colCustomer);
            this._virtualTree.Columns.Add(this.colIPAddress);
            this._virtualTree.Columns.Add(this.colAuthenticationDate);
            this._virtualTree.Cursor = System.Windows.Forms.Cursors.Default;
            this._virtualTree.Editors.Add(this._textEditor);
            this._virtualTree.Editors.Add(this._distributorEditor);
            this._virtualTree.EnableDragSelect = true;
            this._virtualTree.EnableRowHeaderDragSelect = true;
            this._virtualTree.ExpandOnDoubleClick = false;
            this._virtualTree.MainColumn = this.colMain;
            this._virtualTree.Name = "_virtualTree";
            this._virtualTree.RowBindings.Add(this.rowBindingLicenseKeys);
            this._virtualTree.RowBindings.Add(this.rowBindingLicenseKey);
            this._virtualTree.RowBindings.Add(this.rowBindingAuthentication);
            this._virtualTree.RowOddStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this._virtualTree.RowStyle.AlphaBlend = ((byte)(200));
            this._virtualTree.ShowRootRow = false;
            this._virtualTree.ShowRowHeaders = true;
            this._virtualTree.SortColumn = this.colProduct;
            this._virtualTree.SetCellValue += new Infralution.Controls.VirtualTree.SetCellValueHandler(this._virtualTree_SetCellValue);
            // 
            // rowBindingLicenseKeys
            // 
            this.rowBindingLicenseKeys.ChildProperty = "this";
            this.rowBindingLicenseKeys.Name = "rowBindingLicenseKeys";
            this.rowBindingLicenseKeys.TypeName = "Infralution.LicenseTracker.LicenseKeyRecordset";
            // 
            // rowBindingLicenseKey
            // 
            resources.ApplyResources(this.rowBindingLicenseKey, "rowBindingLicenseKey");
            objectCellBinding1.Column = this.colMain;
            objectCellBinding1.Field = "Key";
            objectCellBinding2.Column = this.colProduct;
            objectCellBinding2.Field = "ProductName";
            objectCellBinding3.Column = this.colDistributor;
            objectCellBinding3.Editor = this._distributorEditor;
            objectCellBinding3.Field = "Distributor_ID";
            objectCellBinding3.FormatField = "DistributorName";
            objectCellBinding4.Column = this.colCustomer;
            objectCellBinding4.Field = "CustomerName";
            objectCellBinding5.Column = this.colDateIssued;
            objectCellBinding5.Field = "DateIssued";
            objectCellBinding6.Column = this.colComments;
            objectCellBinding6.Field = "Comments";
            objectCellBinding7.Column = this.colSerialNo;
            objectCellBinding7.Field = "SerialNo";
            objectCellBinding8.Column = this.colSaleDate;
            objectCellBinding8.Field = "SaleDate";
            resources.ApplyResources(objectCellBinding8, "objectCellBinding8");
            objectCellBinding9.Column = this.colProductInfo;
            objectCellBinding9.Field = "ProductInfo";
            objectCellBinding10.Column = this.colMaxAuthentications;
            objectCellBinding10.Field = "MaxAuthenticationsText";
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding1);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding2);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding3);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding4);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding5);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding6);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding7);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding8);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding9);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding10);
            this.rowBindingLicenseKey.Name = "rowBindingLicenseKey";
            this.rowBindingLicenseKey.TypedListName = "LicenseKey";
            this.rowBindingLicenseKey.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingLicenseKey_GetChildren);
            // 
            // rowBindingAuthentication
            // 
            resources.ApplyResources(this.rowBindingAuthentication, "rowBindingAuthentication");
            objectCellBinding11.Column = this.colMain;
            objectCellBinding11.Field = "Computer";
            objectCellBinding12.Column = this.colIPAddress;
            objectCellBinding12.Field = "IPAddress";
            objectCellBinding13.Column = this.colAuthenticationDate;
            objectCellBinding13.Field = "AuthenticationDate";
            resources.ApplyResources(objectCellBinding13, "objectCellBinding13");
            this.rowBindingAuthentication.CellBindings.Add(objectCellBinding11);
            this.rowBindingAuthentication.CellBindings.Add(objectCellBinding12);
            this.rowBindingAuthentication.CellBindings.Add(objectCellBinding13);
            this.rowBindingAuthentication.Name = "rowBindingAuthentication";
            this.rowBindingAuthentication.TypedListName = "Authentication";
            // 
            // LicenseKeyView
            // 
            this.Controls.Add(this._virtualTree);
            this.Name = "LicenseKeyView";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region event handlers

        #region virtual tree
        private void _virtualTree_SetCellValue(object sender, Infralution.Controls.VirtualTree.SetCellValueEventArgs e)
        {
            // A row may hold a license key or an authentication, so the binding that matches this
            // particular row is looked up rather than assumed.
            Infralution.Controls.VirtualTree.RowBinding binding = _virtualTree.GetBindingForRow(e.Row);
            binding.SetCellValue(e.Row, e.Column, e.OldValue, e.NewValue);

            // if this changes a product or distributor we may need to refresh the recordset to update the
            // record's display format
            if ((e.Column == colProduct) || (e.Column == colDistributor))
            {
                // The distributor cell stores an ID but displays a name taken from another field,
                // so the recordset is refreshed to reread the displayed values after the write.
                VirtualRecord record = e.Row.Item as VirtualRecord;
                record.VirtualRecordset.Refresh();
            }    
        }

        private void rowBindingLicenseKey_GetChildren(object sender, Infralution.Controls.VirtualTree.GetChildrenEventArgs e)
        {
            LicenseKey licenseKey = e.Row.Item as LicenseKey;
            // A new AuthenticationRecordset for this key is built on each call, so the child rows
            // are read fresh whenever the tree asks for them.
            e.Children = new AuthenticationRecordset(licenseKey);
        }
        #endregion

        #region control
        /// <summary>
        /// Set up the license keys recordset displayed in the tree the first time we become
        /// visible while a database is open.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // if we are becoming visible and there is a database open
            // then setup the view on the LicenseKeys
            if (this.Visible && (_licenseKeys == null) && LicenseDatabase.IsOpen)
            {
                // Because of the null check, this runs at most once, and hiding and reshowing the
                // control keeps the same recordset.
                _licenseKeys = new LicenseKeyRecordset(true);
                _virtualTree.DataSource = _licenseKeys;  
            }
            // The base call comes after the DataSource is set, so VisibleChanged subscribers see a
            // tree that is already bound.
            base.OnVisibleChanged (e);
        }
        #endregion

        #endregion

        #region properties
        /// <summary>
        /// Gets a reference to the tree so the the user interface can set the appearance and
        /// behaviour.
        /// </summary>
        public Infralution.Controls.VirtualTree.VirtualTree Tree
        {
            get {return _virtualTree;}
        }

        /// <summary>
        /// Gets a reference to the licenses underlying this view
        /// </summary>
        public VirtualRecordset Items 
        {
            // Returns the same object as LicenseKeys, typed as a VirtualRecordset, and is null
            // before the first load.
            get { return _licenseKeys; }
        }
        #endregion
    }
}
