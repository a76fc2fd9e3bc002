namespace Infralution.LicenseTracker
{
    partial class ForwardMailSelectDialog
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
                #pragma warning disable 0618
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForwardMailSelectDialog));
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding1 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding2 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding3 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            Infralution.Controls.VirtualTree.ObjectCellBinding objectCellBinding4 = new Infralution.Controls.VirtualTree.ObjectCellBinding();
            this.colMain = new Infralution.Controls.VirtualTree.Column();
            this._virtualTree = new Infralution.Controls.VirtualTree.VirtualTree();
            this.rowBindingNamespace = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingMAPIFolder = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingRootFolder = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this.rowBindingMailItem = new Infralution.Controls.VirtualTree.ObjectRowBinding();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._promptLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).BeginInit();
            this.SuspendLayout();
            // 
            // colMain
            // 
            this.colMain.AutoSizePolicy = Infralution.Controls.VirtualTree.ColumnAutoSizePolicy.FillBlank;
            resources.ApplyResources(this.colMain, "colMain");
            this.colMain.DataField = "__MAIN__";
            this.colMain.Movable = false;
            this.colMain.Name = "colMain";
            // 
            // _virtualTree
            // 
            resources.ApplyResources(this._virtualTree, "_virtualTree");
            this._virtualTree.Columns.Add(this.colMain);
            this._virtualTree.Name = "_virtualTree";
            this._virtualTree.RowBindings.Add(this.rowBindingNamespace);
            this._virtualTree.RowBindings.Add(this.rowBindingMAPIFolder);
            this._virtualTree.RowBindings.Add(this.rowBindingRootFolder);
            this._virtualTree.RowBindings.Add(this.rowBindingMailItem);
            this._virtualTree.SelectionMode = Infralution.Controls.VirtualTree.SelectionMode.One;
            this._virtualTree.ShowColumnHeaders = false;
            this._virtualTree.ShowRootRow = false;
            this._virtualTree.GetBinding += new Infralution.Controls.VirtualTree.GetBindingHandler(this._virtualTree_GetBinding);
            this._virtualTree.GetCellData += new Infralution.Controls.VirtualTree.GetCellDataHandler(this._virtualTree_GetCellData);
            this._virtualTree.GetChildren += new Infralution.Controls.VirtualTree.GetChildrenHandler(this._virtualTree_GetChildren);
            this._virtualTree.SelectionChanged += new System.EventHandler(this._virtualTree_SelectionChanged);
            this._virtualTree.CellDoubleClick += new System.EventHandler(this._virtualTree_CellDoubleClick);
            // 
            // rowBindingNamespace
            // 
            objectCellBinding1.Column = this.colMain;
            resources.ApplyResources(objectCellBinding1, "objectCellBinding1");
            this.rowBindingNamespace.CellBindings.Add(objectCellBinding1);
            this.rowBindingNamespace.Name = "rowBindingNamespace";
            this.rowBindingNamespace.TypeName = "Microsoft.Office.Interop.Outlook.NameSpaceClass";
            // 
            // rowBindingMAPIFolder
            // 
            objectCellBinding2.Column = this.colMain;
            objectCellBinding2.Field = "Name";
            this.rowBindingMAPIFolder.CellBindings.Add(objectCellBinding2);
            this.rowBindingMAPIFolder.ChildPolicy = Infralution.Controls.VirtualTree.RowChildPolicy.Unknown;
            resources.ApplyResources(this.rowBindingMAPIFolder, "rowBindingMAPIFolder");
            this.rowBindingMAPIFolder.Name = "rowBindingMAPIFolder";
            this.rowBindingMAPIFolder.TypeName = "Microsoft.Office.Interop.Outlook.MAPIFolder";
            // 
            // rowBindingRootFolder
            // 
            objectCellBinding3.Column = this.colMain;
            this.rowBindingRootFolder.CellBindings.Add(objectCellBinding3);
            resources.ApplyResources(this.rowBindingRootFolder, "rowBindingRootFolder");
            this.rowBindingRootFolder.Name = "rowBindingRootFolder";
            this.rowBindingRootFolder.TypeName = "Microsoft.Office.Interop.Outlook.MAPIFolder";
            // 
            // rowBindingMailItem
            // 
            objectCellBinding4.Column = this.colMain;
            this.rowBindingMailItem.CellBindings.Add(objectCellBinding4);
            resources.ApplyResources(this.rowBindingMailItem, "rowBindingMailItem");
            this.rowBindingMailItem.Name = "rowBindingMailItem";
            this.rowBindingMailItem.TypeName = "Microsoft.Office.Interop.Outlook.MailItemClass";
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
            // _promptLabel
            // 
            resources.ApplyResources(this._promptLabel, "_promptLabel");
            this._promptLabel.Name = "_promptLabel";
            // 
            // ForwardMailSelectDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._promptLabel);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._virtualTree);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ForwardMailSelectDialog";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this._virtualTree)).EndInit();
            this.ResumeLayout(false);

        }
                #pragma warning restore 0618

        #endregion

        private Infralution.Controls.VirtualTree.VirtualTree _virtualTree;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingMAPIFolder;
        private Infralution.Controls.VirtualTree.Column colMain;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingNamespace;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingRootFolder;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Label _promptLabel;
        private Infralution.Controls.VirtualTree.ObjectRowBinding rowBindingMailItem;
    }
}
