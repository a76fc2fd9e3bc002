/*
 * Shows the license keys that have no sale yet for one distributor and product, and lets the user
 * pick some of them. ShowDialog(distributor, product) builds a filtered, key-sorted recordset,
 * binds it to the tree and blocks until the dialog closes. The caller then checks DialogResult and
 * reads SelectedLicenseKeys.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog which is shown to select available licenses for a new sale
    /// </summary>
    public class SaleLicenseKeyDialog : BaseForm
    {
        private Button _cancelButton;
        private Button _okButton;
        private Label _label;
        private System.ComponentModel.IContainer components;
        private Infralution.Controls.VirtualTree.VirtualTree _virtualTree;
        private Infralution.Controls.VirtualTree.Column colLicenseKey;
        private Infralution.Controls.VirtualTree.Column colSerialNo;
        private Infralution.Controls.VirtualTree.Column colProductInfo;
        private Infralution.Controls.VirtualTree.Column colDateIssued;
        private Infralution.Controls.VirtualTree.Column colComments;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingLicenseKeys;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingLicenseKey;
        /// <summary>
        /// Created anew on each ShowDialog call and null before the first call.
        /// </summary>
        private LicenseKeyRecordset _licenses;

        /// <summary>
        /// Constructor - create a new instance
        /// </summary>
        public SaleLicenseKeyDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Show the dialog to select license keys to allocate to a sale 
        /// </summary>
        /// <param name="distributor">the sales distributor</param>
        /// <param name="product">the product being sold</param>
        public void ShowDialog(Distributor distributor, Product product)
        {
            // The ID reads below dereference both arguments.
            System.Diagnostics.Trace.Assert(product != null && distributor != null);
            _licenses = new LicenseKeyRecordset(true);
            _licenses.SortField = "Key";
            // Keeps only keys with no sale and the given distributor and product. The IDs go
            // straight into the text, so distributor 3 and product 7 give "... Distributor_ID = 3
            // AND LicenseKey.Product_ID = 7".
            _licenses.WhereClause = string.Format(
                  "Sale.ID IS NULL AND LicenseKey.Distributor_ID = {0} AND LicenseKey.Product_ID = {1}", 
                  distributor.ID, product.ID);
            // Must come after the sort and filter are set so the loaded rows use them.
            _licenses.Refresh();
            _virtualTree.DataSource = _licenses;
            this.ShowDialog();
        }


        /// <summary>
        /// Returns the list of selected licenses
        /// </summary>
        public IList SelectedLicenseKeys
        {
            // Gives the tree's live selection, so read it after the dialog closes and only act on
            // it when DialogResult is OK, because Cancel leaves the selection as it was.
            get { return _virtualTree.SelectedItems; }
        }

        /// <summary>
        /// Close the dialog when a cell is double clicked 
        /// </summary>
        private void _virtualTree_CellDoubleClick(object sender, EventArgs e)
        {
            // Setting OK first makes a double click count the same as pressing the OK button.
            DialogResult = DialogResult.OK;
            this.Close();        
        }

        #region Windows Forms Designer generated code
        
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaleLicenseKeyDialog));
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding1 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding2 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding3 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding4 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding5 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            this.colLicenseKey = new Infralution.Controls.VirtualTree.Column();
            this.colSerialNo = new Infralution.Controls.VirtualTree.Column();
            this.colProductInfo = new Infralution.Controls.VirtualTree.Column();
            this.colDateIssued = new Infralution.Controls.VirtualTree.Column();
            this.colComments = new Infralution.Controls.VirtualTree.Column();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._label = new System.Windows.Forms.Label();
            this._virtualTree = new Infralution.Controls.VirtualTree.VirtualTree();
            this.rowBindingLicenseKeys = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingLicenseKey = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).BeginInit();
            this.SuspendLayout();
            // 
            // colLicenseKey
            // 
            resources.ApplyResources(this.colLicenseKey, "colLicenseKey");
            this.colLicenseKey.DataField = "Key";
            this.colLicenseKey.Movable = false;
            this.colLicenseKey.Name = "colLicenseKey";
            // 
            // colSerialNo
            // 
            resources.ApplyResources(this.colSerialNo, "colSerialNo");
            this.colSerialNo.DataField = "SerialNo";
            this.colSerialNo.Name = "colSerialNo";
            // 
            // colProductInfo
            // 
            resources.ApplyResources(this.colProductInfo, "colProductInfo");
            this.colProductInfo.DataField = "ProductInfo";
            this.colProductInfo.Name = "colProductInfo";
            // 
            // colDateIssued
            // 
            resources.ApplyResources(this.colDateIssued, "colDateIssued");
            this.colDateIssued.DataField = "DateIssued";
            this.colDateIssued.Name = "colDateIssued";
            // 
            // colComments
            // 
            resources.ApplyResources(this.colComments, "colComments");
            this.colComments.DataField = "Comments";
            this.colComments.Name = "colComments";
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
            // _label
            // 
            resources.ApplyResources(this._label, "_label");
            this._label.Name = "_label";
            // 
            // _virtualTree
            // 
            resources.ApplyResources(this._virtualTree, "_virtualTree");
            this._virtualTree.AutoFitColumns = true;
            this._virtualTree.Columns.Add(this.colLicenseKey);
            this._virtualTree.Columns.Add(this.colSerialNo);
            this._virtualTree.Columns.Add(this.colProductInfo);
            this._virtualTree.Columns.Add(this.colDateIssued);
            this._virtualTree.Columns.Add(this.colComments);
            this._virtualTree.Cursor = System.Windows.Forms.Cursors.Default;
            this._virtualTree.ExpandOnDoubleClick = false;
            this._virtualTree.Name = "_virtualTree";
            this._virtualTree.RowBindings.Add(this.rowBindingLicenseKeys);
            this._virtualTree.RowBindings.Add(this.rowBindingLicenseKey);
            this._virtualTree.RowOddStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this._virtualTree.RowStyle.AlphaBlend = ((byte)(200));
            this._virtualTree.ShowRootRow = false;
            this._virtualTree.SortColumn = this.colLicenseKey;
            this._virtualTree.CellDoubleClick += new System.EventHandler(this._virtualTree_CellDoubleClick);
            // 
            // rowBindingLicenseKeys
            // 
            this.rowBindingLicenseKeys.ChildProperty = "this";
            this.rowBindingLicenseKeys.Name = "rowBindingLicenseKeys";
            this.rowBindingLicenseKeys.TypeName = "Infralution.LicenseTracker.LicenseKeyRecordset";
            // 
            // rowBindingLicenseKey
            // 
            objectCellBinding1.Column = this.colLicenseKey;
            objectCellBinding1.Field = "Key";
            objectCellBinding2.Column = this.colSerialNo;
            objectCellBinding2.Field = "SerialNo";
            objectCellBinding3.Column = this.colProductInfo;
            objectCellBinding3.Field = "ProductInfo";
            objectCellBinding4.Column = this.colDateIssued;
            objectCellBinding4.Field = "DateIssued";
            resources.ApplyResources(objectCellBinding4, "objectCellBinding4");
            objectCellBinding5.Column = this.colComments;
            objectCellBinding5.Field = "Comments";
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding1);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding2);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding3);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding4);
            this.rowBindingLicenseKey.CellBindings.Add(objectCellBinding5);
            resources.ApplyResources(this.rowBindingLicenseKey, "rowBindingLicenseKey");
            this.rowBindingLicenseKey.Name = "rowBindingLicenseKey";
            this.rowBindingLicenseKey.TypedListName = "LicenseKey";
            // 
            // SaleLicenseKeyDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._label);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._virtualTree);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaleLicenseKeyDialog";
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
