/*
 * Shows the distributors as a two-level tree, in which each distributor row expands into rows that
 * give a product's name and the distributor's reference for it. The tree's data source is set only
 * in OnVisibleChanged, the first time the control becomes visible while a database is open, so the
 * tree stays empty before then. Product rows are built on demand by the GetChildren handler. Tree
 * and Items are exposed through ITabView so the host can style the tree and reach the data.
 */
using System;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A view onto the distributors in the database, each with the products it sells under its
    /// own references (the key generation records)
    /// </summary>
    public class DistributorView : System.Windows.Forms.UserControl, ITabView
    {
        #region Data members

        private Infralution.Controls.VirtualTree.VirtualTree _virtualTree;
        private Infralution.Controls.VirtualTree.Column colMain;
        private Infralution.Controls.VirtualTree.Column colReference;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingDistributors;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingDistributor;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingDistributorProduct;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Stays null until the view is first shown while a database is open, so Items returns
        /// null before then.
        /// </summary>
        private DistributorRecordset _distributors = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DistributorView()
        {
            InitializeComponent();
        }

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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DistributorView));
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding1 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding2 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding3 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            this.colMain = new Infralution.Controls.VirtualTree.Column();
            this.colReference = new Infralution.Controls.VirtualTree.Column();
            this._virtualTree = new Infralution.Controls.VirtualTree.VirtualTree();
            this.rowBindingDistributors = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingDistributor = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingDistributorProduct = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).BeginInit();
            this.SuspendLayout();
            // 
            // colMain
            // 
            resources.ApplyResources(this.colMain, "colMain");
            this.colMain.DataField = "Name";
            this.colMain.Movable = false;
            this.colMain.Name = "colMain";
            // 
            // colReference
            // 
            resources.ApplyResources(this.colReference, "colReference");
            this.colReference.ContextSensitive = true;
            this.colReference.Name = "colReference";
            // 
            // _virtualTree
            // 
            resources.ApplyResources(this._virtualTree, "_virtualTree");
            this._virtualTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._virtualTree.Columns.Add(this.colMain);
            this._virtualTree.Columns.Add(this.colReference);
            this._virtualTree.Cursor = System.Windows.Forms.Cursors.Default;
            this._virtualTree.EnableDragSelect = true;
            this._virtualTree.EnableRowHeaderDragSelect = true;
            this._virtualTree.ExpandOnDoubleClick = false;
            this._virtualTree.MainColumn = this.colMain;
            this._virtualTree.Name = "_virtualTree";
            this._virtualTree.RowBindings.Add(this.rowBindingDistributors);
            this._virtualTree.RowBindings.Add(this.rowBindingDistributor);
            this._virtualTree.RowBindings.Add(this.rowBindingDistributorProduct);
            this._virtualTree.RowOddStyle.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this._virtualTree.RowStyle.AlphaBlend = ((byte)(200));
            this._virtualTree.ShowRootRow = false;
            this._virtualTree.ShowRowHeaders = true;
            this._virtualTree.SortColumn = this.colMain;
            // 
            // rowBindingDistributors
            // 
            this.rowBindingDistributors.ChildProperty = "this";
            this.rowBindingDistributors.Name = "rowBindingDistributors";
            this.rowBindingDistributors.TypeName = "Infralution.LicenseTracker.DistributorRecordset";
            // 
            // rowBindingDistributor
            // 
            objectCellBinding1.Column = this.colMain;
            objectCellBinding1.Field = "Name";
            this.rowBindingDistributor.CellBindings.Add(objectCellBinding1);
            this.rowBindingDistributor.Name = "rowBindingDistributor";
            this.rowBindingDistributor.TypedListName = "Distributor";
            this.rowBindingDistributor.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this.rowBindingDistributor_GetChildren);
            // 
            // rowBindingDistributorProduct
            // 
            objectCellBinding2.Column = this.colMain;
            objectCellBinding2.Field = "ProductName";
            objectCellBinding3.Column = this.colReference;
            objectCellBinding3.Field = "Reference";
            this.rowBindingDistributorProduct.CellBindings.Add(objectCellBinding2);
            this.rowBindingDistributorProduct.CellBindings.Add(objectCellBinding3);
            this.rowBindingDistributorProduct.Name = "rowBindingDistributorProduct";
            this.rowBindingDistributorProduct.TypedListName = "DistributorProduct";
            // 
            // DistributorView
            // 
            this.Controls.Add(this._virtualTree);
            this.Name = "DistributorView";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Each distributor row expands to the products it sells under its own references
        /// </summary>
        private void rowBindingDistributor_GetChildren(object sender, Infralution.Controls.VirtualTree.GetChildrenEventArgs e)
        {
            // Each request for a distributor's children builds a fresh recordset, filtered to that
            // distributor's ID and sorted by product name.
            e.Children = new DistributorProductRecordset(e.Row.Item as Distributor);
        }

        /// <summary>
        /// Set up the distributors recordset displayed in the tree the first time we become
        /// visible while a database is open.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // The null check makes setup happen once, so later hide and show cycles keep the same
            // recordset; if no database is open yet, setup waits for a later visible change.
            if (this.Visible && (_distributors == null) && LicenseDatabase.IsOpen)
            {
                _distributors = new DistributorRecordset();
                _virtualTree.DataSource = _distributors;
            }
            // Binding comes before the base call, which raises VisibleChanged, so handlers of that
            // event find the tree already bound.
            base.OnVisibleChanged(e);
        }

        #endregion

        #region ITabView Members

        /// <summary>
        /// Gets a reference to the tree so the the user interface can set the appearance and
        /// behaviour.
        /// </summary>
        public VirtualTree Tree
        {
            get { return _virtualTree; }
        }

        /// <summary>
        /// Gets a reference to the distributors underlying this view
        /// </summary>
        public VirtualRecordset Items
        {
            get { return _distributors; }
        }

        #endregion
    }
}
