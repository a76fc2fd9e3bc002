/*
 * A modal dialog that lists every distributor from a new DistributorRecordset in a
 * single-selection VirtualListBox. The caller gets back the selected Distributor. OK, Cancel or a
 * double-click on an item closes it.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;

using Infralution.Common;
using Infralution.VirtualData;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using Infralution.Licensing;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The dialog used to select a distributor
    /// </summary>
    public class DistributorSelectDialog : Infralution.Controls.BaseForm
    {

        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private Infralution.Controls.VirtualListBox _listBox;
        private System.Windows.Forms.Label _label;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public DistributorSelectDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Binds a fresh recordset on each call, then returns the list's selection after the dialog
        /// closes, whichever button closed it; the result is null if no item is selected.
        /// </summary>
        public Distributor ShowDialog()
        {
            _listBox.DataSource = new DistributorRecordset();
            base.ShowDialog();
            return _listBox.SelectedItem as Distributor;
        }

        public Distributor SelectedDistributor
        {
            get { return _listBox.SelectedItem as Distributor; }
        }

        /// <summary>
        /// Double-clicking accepts just like OK, but only when an item is selected, so a
        /// double-click on empty space leaves the dialog open.
        /// </summary>
        private void _listBox_DoubleClick(object sender, EventArgs e)
        {
            if (_listBox.SelectedItem != null)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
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

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DistributorSelectDialog));
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._listBox = new Infralution.Controls.VirtualListBox();
            this._label = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._listBox)).BeginInit();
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
            // _listBox
            // 
            this._listBox.AllowMultiSelect = false;
            resources.ApplyResources(this._listBox, "_listBox");
            this._listBox.Name = "_listBox";
            this._listBox.DoubleClick += new System.EventHandler(this._listBox_DoubleClick);
            // 
            // _label
            // 
            resources.ApplyResources(this._label, "_label");
            this._label.Name = "_label";
            // 
            // DistributorSelectDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._label);
            this.Controls.Add(this._listBox);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DistributorSelectDialog";
            ((System.ComponentModel.ISupportInitialize)(this._listBox)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
    }
}
