/*
 * Shows products in a virtual tree grid as a hierarchy, with top-level products and their variant
 * products beneath them, and editable product columns. The data source is loaded once, the first
 * time the control becomes visible while the license database is open. Cell reads go through the
 * row's binding, except the last serial number, which only base products display. Cell writes also
 * go through the binding, and each write refreshes the edited record's whole recordset. Parent
 * lookups map a product without a parent product to the tree's root item, and the tree and
 * recordset are exposed through ITabView.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
	public class ProductView : System.Windows.Forms.UserControl, ITabView
	{
        #region Private Fields

        private System.ComponentModel.IContainer components;
        private VirtualTree _virtualTree;
        private Column colComments;
        private ObjectRowBinding rowBindingProduct;
        private Column colLastSerialNo;
        private CellEditor _textEditor;
        private TextBox _textEditorControl;
        private Column colMain;
        private ObjectRowBinding rowBindingProducts;
        private Column colProductInfo;
        private Column colIpnName;
        private Column colIpnNumber;
        private Column colIpnCost;
        private CellEditor _moneyEditor;
        private NumericUpDown _moneyUpDown;
        private Column colIpnPrerequisite;
        private Column colIpnProductInfo;
        private Column colIpnUpgrade;
        private Column colIpnPackageQuantity;
        private Column colIpnDownloadLocation;
        private Column colIpnDownloadPassword;
        private CellEditor _quantityEditor;
        private NumericUpDown _quantityUpDown;
        private CellEditor _checkBoxEditor;
        private CheckBox _checkBox;
        private Column colIpnEmailTemplate;

		#endregion

		#region Private Data
		
		/// <summary>
		/// Null until the first successful load. Being non-null is also what stops OnVisibleChanged
		/// from loading again.
		/// </summary>
		ProductRecordset _products;

		#endregion

		#region Constructor and Initialization

		public ProductView()
		{
			// This call is required by the Windows.Forms Designer
			InitializeComponent();
		}

		#region Designer generated 

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductView));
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
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding14 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            this.colMain = new Infralution.Controls.VirtualTree.Column();
            this.colLastSerialNo = new Infralution.Controls.VirtualTree.Column();
            this.colComments = new Infralution.Controls.VirtualTree.Column();
            this._textEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._textEditorControl = new System.Windows.Forms.TextBox();
            this.colProductInfo = new Infralution.Controls.VirtualTree.Column();
            this.colIpnName = new Infralution.Controls.VirtualTree.Column();
            this.colIpnNumber = new Infralution.Controls.VirtualTree.Column();
            this.colIpnCost = new Infralution.Controls.VirtualTree.Column();
            this._moneyEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._moneyUpDown = new System.Windows.Forms.NumericUpDown();
            this.colIpnPrerequisite = new Infralution.Controls.VirtualTree.Column();
            this.colIpnProductInfo = new Infralution.Controls.VirtualTree.Column();
            this.colIpnUpgrade = new Infralution.Controls.VirtualTree.Column();
            this._checkBoxEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._checkBox = new System.Windows.Forms.CheckBox();
            this.colIpnPackageQuantity = new Infralution.Controls.VirtualTree.Column();
            this._quantityEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this._quantityUpDown = new System.Windows.Forms.NumericUpDown();
            this.colIpnDownloadLocation = new Infralution.Controls.VirtualTree.Column();
            this.colIpnDownloadPassword = new Infralution.Controls.VirtualTree.Column();
            this.colIpnEmailTemplate = new Infralution.Controls.VirtualTree.Column();
            this._virtualTree = new Infralution.Controls.VirtualTree.VirtualTree();
            this.rowBindingProducts = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingProduct = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            ((System.ComponentModel.ISupportInitialize)(this._moneyUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._quantityUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).BeginInit();
            this.SuspendLayout();
            // 
            // colMain
            // 
            this.colMain.AccessibleDescription = null;
            resources.ApplyResources(this.colMain, "colMain");
            this.colMain.AutoSizePolicy = Infralution.Controls.VirtualTree.ColumnAutoSizePolicy.AutoIncrease;
            this.colMain.DataField = "__MAIN__";
            this.colMain.Movable = false;
            this.colMain.Name = "colMain";
            // 
            // colLastSerialNo
            // 
            this.colLastSerialNo.AccessibleDescription = null;
            resources.ApplyResources(this.colLastSerialNo, "colLastSerialNo");
            this.colLastSerialNo.DataField = "LastSerialNo";
            this.colLastSerialNo.Name = "colLastSerialNo";
            // 
            // colComments
            // 
            this.colComments.AccessibleDescription = null;
            resources.ApplyResources(this.colComments, "colComments");
            this.colComments.CellEditor = this._textEditor;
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
            // colProductInfo
            // 
            this.colProductInfo.AccessibleDescription = null;
            resources.ApplyResources(this.colProductInfo, "colProductInfo");
            this.colProductInfo.CellEditor = this._textEditor;
            this.colProductInfo.Name = "colProductInfo";
            // 
            // colIpnName
            // 
            this.colIpnName.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnName, "colIpnName");
            this.colIpnName.CellEditor = this._textEditor;
            this.colIpnName.Name = "colIpnName";
            // 
            // colIpnNumber
            // 
            this.colIpnNumber.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnNumber, "colIpnNumber");
            this.colIpnNumber.CellEditor = this._textEditor;
            this.colIpnNumber.Name = "colIpnNumber";
            // 
            // colIpnCost
            // 
            this.colIpnCost.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnCost, "colIpnCost");
            this.colIpnCost.CellEditor = this._moneyEditor;
            this.colIpnCost.CellStyle.HorzAlignment = ((System.Drawing.StringAlignment)(resources.GetObject("colIpnCost.CellStyle.HorzAlignment")));
            this.colIpnCost.Name = "colIpnCost";
            // 
            // _moneyEditor
            // 
            this._moneyEditor.Control = this._moneyUpDown;
            // 
            // _moneyUpDown
            // 
            this._moneyUpDown.DecimalPlaces = 2;
            resources.ApplyResources(this._moneyUpDown, "_moneyUpDown");
            this._moneyUpDown.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this._moneyUpDown.Name = "_moneyUpDown";
            // 
            // colIpnPrerequisite
            // 
            this.colIpnPrerequisite.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnPrerequisite, "colIpnPrerequisite");
            this.colIpnPrerequisite.CellEditor = this._textEditor;
            this.colIpnPrerequisite.Name = "colIpnPrerequisite";
            // 
            // colIpnProductInfo
            // 
            this.colIpnProductInfo.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnProductInfo, "colIpnProductInfo");
            this.colIpnProductInfo.CellEditor = this._textEditor;
            this.colIpnProductInfo.Name = "colIpnProductInfo";
            // 
            // colIpnUpgrade
            // 
            this.colIpnUpgrade.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnUpgrade, "colIpnUpgrade");
            this.colIpnUpgrade.CellEditor = this._checkBoxEditor;
            this.colIpnUpgrade.Name = "colIpnUpgrade";
            // 
            // _checkBoxEditor
            // 
            this._checkBoxEditor.Control = this._checkBox;
            this._checkBoxEditor.DisplayMode = Infralution.Controls.VirtualTree.CellEditorDisplayMode.Always;
            this._checkBoxEditor.UseCellHeight = false;
            this._checkBoxEditor.UseCellWidth = false;
            this._checkBoxEditor.UsesLeftRightKeys = false;
            this._checkBoxEditor.UsesUpDownKeys = false;
            // 
            // _checkBox
            // 
            resources.ApplyResources(this._checkBox, "_checkBox");
            this._checkBox.Name = "_checkBox";
            // 
            // colIpnPackageQuantity
            // 
            this.colIpnPackageQuantity.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnPackageQuantity, "colIpnPackageQuantity");
            this.colIpnPackageQuantity.CellEditor = this._quantityEditor;
            this.colIpnPackageQuantity.Name = "colIpnPackageQuantity";
            // 
            // _quantityEditor
            // 
            this._quantityEditor.Control = this._quantityUpDown;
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
            this._quantityUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // colIpnDownloadLocation
            // 
            this.colIpnDownloadLocation.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnDownloadLocation, "colIpnDownloadLocation");
            this.colIpnDownloadLocation.CellEditor = this._textEditor;
            this.colIpnDownloadLocation.Name = "colIpnDownloadLocation";
            // 
            // colIpnDownloadPassword
            // 
            this.colIpnDownloadPassword.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnDownloadPassword, "colIpnDownloadPassword");
            this.colIpnDownloadPassword.CellEditor = this._textEditor;
            this.colIpnDownloadPassword.Name = "colIpnDownloadPassword";
            // 
            // colIpnEmailTemplate
            // 
            this.colIpnEmailTemplate.AccessibleDescription = null;
            resources.ApplyResources(this.colIpnEmailTemplate, "colIpnEmailTemplate");
            this.colIpnEmailTemplate.Name = "colIpnEmailTemplate";
            // 
            // _virtualTree
            // 
            resources.ApplyResources(this._virtualTree, "_virtualTree");
            this._virtualTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._virtualTree.Columns.AddRange(new Infralution.Controls.VirtualTree.Column[] {
            this.colMain,
            this.colProductInfo,
            this.colIpnName,
            this.colIpnNumber,
            this.colIpnCost,
            this.colIpnPrerequisite,
            this.colIpnProductInfo,
            this.colIpnPackageQuantity,
            this.colIpnUpgrade,
            this.colIpnEmailTemplate,
            this.colIpnDownloadLocation,
            this.colIpnDownloadPassword,
            this.colLastSerialNo,
            this.colComments});
            this._virtualTree.Cursor = System.Windows.Forms.Cursors.Default;
            this._virtualTree.Editors.AddRange(new Infralution.Controls.VirtualTree.CellEditor[] {
            this._textEditor,
            this._moneyEditor,
            this._quantityEditor,
            this._checkBoxEditor});
            this._virtualTree.EnableDragSelect = true;
            this._virtualTree.EnableRowHeaderDragSelect = true;
            this._virtualTree.ExpandOnDoubleClick = false;
            this._virtualTree.Name = "_virtualTree";
            this._virtualTree.RowBindings.AddRange(new Infralution.Controls.VirtualTree.RowBinding[] {
            this.rowBindingProducts,
            this.rowBindingProduct});
            this._virtualTree.RowOddStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this._virtualTree.RowStyle.AlphaBlend = ((byte)(200));
            this._virtualTree.ShowRootRow = false;
            this._virtualTree.ShowRowHeaders = true;
            this._virtualTree.SortColumn = this.colMain;
            this._virtualTree.GetCellData += new Infralution.Controls.VirtualTree.GetCellDataHandler(this._virtualTree_GetCellData);
            this._virtualTree.SetCellValue += new Infralution.Controls.VirtualTree.SetCellValueHandler(this._virtualTree_SetCellValue);
            this._virtualTree.GetParent += new Infralution.Controls.VirtualTree.GetParentHandler(this._virtualTree_GetParent);
            // 
            // rowBindingProducts
            // 
            this.rowBindingProducts.ChildProperty = "this";
            this.rowBindingProducts.Name = "rowBindingProducts";
            this.rowBindingProducts.TypeName = "Infralution.LicenseTracker.ProductRecordset";
            // 
            // rowBindingProduct
            // 
            objectCellBinding1.Column = this.colMain;
            objectCellBinding1.Field = "Name";
            objectCellBinding2.Column = this.colLastSerialNo;
            objectCellBinding2.Field = "LastSerialNo";
            objectCellBinding3.Column = this.colComments;
            objectCellBinding3.Field = "Comments";
            objectCellBinding4.Column = this.colProductInfo;
            objectCellBinding4.Field = "DefaultProductInfo";
            objectCellBinding5.Column = this.colIpnName;
            objectCellBinding5.Field = "IpnItemName";
            objectCellBinding6.Column = this.colIpnNumber;
            objectCellBinding6.Field = "IpnItemNumber";
            objectCellBinding7.Column = this.colIpnCost;
            objectCellBinding7.Field = "IpnCostPerUnit";
            resources.ApplyResources(objectCellBinding7, "objectCellBinding7");
            objectCellBinding8.Column = this.colIpnPrerequisite;
            objectCellBinding8.Field = "IpnPrerequisiteItemNumber";
            objectCellBinding9.Column = this.colIpnProductInfo;
            objectCellBinding9.Field = "DefaultProductInfo";
            objectCellBinding10.Column = this.colIpnUpgrade;
            objectCellBinding10.Field = "IpnIsUpgrade";
            objectCellBinding11.Column = this.colIpnPackageQuantity;
            objectCellBinding11.Field = "IpnPackageQuantity";
            objectCellBinding12.Column = this.colIpnDownloadLocation;
            objectCellBinding12.Field = "IpnDownloadLocation";
            objectCellBinding13.Column = this.colIpnDownloadPassword;
            objectCellBinding13.Field = "IpnDownloadPassword";
            objectCellBinding14.Column = this.colIpnEmailTemplate;
            objectCellBinding14.Editor = this._textEditor;
            objectCellBinding14.Field = "IpnEmailTemplate";
            this.rowBindingProduct.CellBindings.AddRange(new Infralution.Controls.VirtualTree.CellBinding[] {
            objectCellBinding1,
            objectCellBinding2,
            objectCellBinding3,
            objectCellBinding4,
            objectCellBinding5,
            objectCellBinding6,
            objectCellBinding7,
            objectCellBinding8,
            objectCellBinding9,
            objectCellBinding10,
            objectCellBinding11,
            objectCellBinding12,
            objectCellBinding13,
            objectCellBinding14});
            this.rowBindingProduct.ChildProperty = "VariantProducts";
            resources.ApplyResources(this.rowBindingProduct, "rowBindingProduct");
            this.rowBindingProduct.Name = "rowBindingProduct";
            this.rowBindingProduct.ParentProperty = "ParentProduct";
            this.rowBindingProduct.TypedListName = "Product";
            // 
            // ProductView
            // 
            this.Controls.Add(this._virtualTree);
            this.Name = "ProductView";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this._moneyUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._quantityUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

        #region Event Handlers 

        protected override void OnVisibleChanged(EventArgs e)
        {          
            // If the database is closed, _products stays null, so every later show retries the
            // load and re-pins the main column until a load succeeds.
            if (Visible && _products == null)
            {
                colMain.Pinned = true; 
                if (LicenseDatabase.IsOpen)
                {
                    // initialize the tree data
                    _products = ProductRecordset.BaseProducts();
                    _virtualTree.DataSource = _products;
                }
            }
            base.OnVisibleChanged(e);
        }

		#endregion

		#region Virtual Data

        private void _virtualTree_SetCellValue(object sender, SetCellValueEventArgs e)
        {
            // The binding is looked up per row because the recordset root row and product rows use
            // different bindings.
            RowBinding binding = _virtualTree.GetBindingForRow(e.Row);
            binding.SetCellValue(e.Row, e.Column, e.OldValue, e.NewValue);
            // If we are changing a property of a product we need to refresh the
            // whole recordset as field values may change depending on other fields
            VirtualRecord record = e.Row.Item as VirtualRecord;
            // Rows whose item is not a VirtualRecord skip the refresh after the value is written.
            if (record != null) record.VirtualRecordset.Refresh();
        }

        private void _virtualTree_GetCellData(object sender, GetCellDataEventArgs e)
        {
            Product product = e.Row.Item as Product;
            // The column is intercepted only for product rows. Any other row falls through to its
            // binding.
            if (e.Column == colLastSerialNo && product != null)
            {
                // Variant products leave the cell value unset, so their last serial number cell
                // shows empty.
                if (product.IsBaseProduct)
                    e.CellData.Value = product.LastSerialNo;
            }
            else
            {
                RowBinding binding = _virtualTree.GetBindingForRow(e.Row);
                binding.GetCellData(e.Row, e.Column, e.CellData);
            }
        }

        /// <summary>
        /// Items that are not Product leave e.Parent unset.
        /// </summary>
        private void _virtualTree_GetParent(object sender, GetParentEventArgs e)
        {
            Product product = e.Item as Product;
            if (product != null)
            {
                e.Parent = product.ParentProduct;
                // top level lines are represented as children of the root row
                if (e.Parent == null) e.Parent = _virtualTree.RootItem;
            }
        }


        #endregion

        #region ITabView Members

        public VirtualTree Tree
        {
            get { return _virtualTree; }
        }

        /// <summary>
        /// Returns null until the view has been shown with the database open.
        /// </summary>
        public Infralution.VirtualData.VirtualRecordset Items
        {
            get { return _products; }
        }

        #endregion
    }
}
