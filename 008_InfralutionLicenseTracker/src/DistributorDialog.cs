/*
 * A modal editor for one distributor that runs inside a database transaction.
 * ShowDialog(Distributor) opens the transaction, puts the distributor into edit mode and fills the
 * fields from it. The Add, Change and Remove buttons write the distributor's product rows at once,
 * inside that transaction. OnClosing then either saves the distributor and commits, or cancels the
 * edit and rolls back. Every handler does nothing unless the distributor overload was used to show
 * the dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Common;
using Infralution.Controls;
using Infralution.LicenseTracker.Properties;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Dialog for editing the details of a distributor: its name, comments, the XML definitions
    /// of the importers for its sales and evaluations, and the products it sells under its own
    /// references.
    /// </summary>
    public class DistributorDialog : BaseForm
    {
        #region Member Variables

        private Label _nameLabel;
        private TextBox _nameText;
        private Label _commentsLabel;
        private TextBox _commentsText;
        private Label _saleImporterLabel;
        private TextBox _saleImporterText;
        private Label _evaluationImporterLabel;
        private TextBox _evaluationImporterText;
        private Label _productsLabel;
        private VirtualListBox _productListBox;
        private Label _productLabel;
        private VirtualDropDownList _productDropDown;
        private Label _referenceLabel;
        private TextBox _referenceText;
        private Button _addProductButton;
        private Button _changeProductButton;
        private Button _removeProductButton;
        private Button _okButton;
        private Button _cancelButton;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// This is set only by ShowDialog(Distributor); while it is null, OnClosing and every
        /// button handler return at once.
        /// </summary>
        private Distributor _distributor;
        /// <summary>
        /// This stays null while the distributor is new, until the first Add saves it and binds the
        /// list box to its rows.
        /// </summary>
        private DistributorProductRecordset _products;

        #endregion

        /// <summary>
        /// Create a new dialog
        /// </summary>
        public DistributorDialog()
        {
            InitializeComponent();
        }

        #region Public Interface

        /// <summary>
        /// Show the dialog to edit the given distributor. OK saves the changes.
        /// </summary>
        public void ShowDialog(Distributor distributor)
        {
            _distributor = distributor;
            // OnClosing ends this transaction: the products added, changed or removed here are
            // saved with the distributor on OK and dropped otherwise
            LicenseDatabase.BeginTransaction();
            // Edit is paired with either Update(true) in UpdateDistributor or CancelUpdate in
            // OnClosing, so every way out of the dialog ends the edit.
            _distributor.Edit();
            _nameText.Text = _distributor.Name;
            // The comments are read through the indexer rather than a property; a null value
            // leaves the text box empty, because a TextBox shows null as an empty string.
            _commentsText.Text = (string)_distributor["Comments"];
            _saleImporterText.Text = _distributor.SaleImporterDefinition;
            _evaluationImporterText.Text = _distributor.EvaluationImporterDefinition;
            // any product, the variants that only import sales included
            _productDropDown.DataSource = new ProductRecordset();
            // a new distributor has no ID to link products to until Add saves it
            if (!_distributor.IsNew)
            {
                _products = new DistributorProductRecordset(_distributor);
                _productListBox.DataSource = _products;
            }
            UpdateProductButtons();
            ShowDialog();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Save the values entered to the distributor
        /// </summary>
        private void UpdateDistributor()
        {
            // A name made only of spaces counts as blank; the exception's message comes from this
            // dialog's own resources, and OnClosing or the Add handler catches it and shows it.
            if (_nameText.Text.Trim().Length == 0)
            {
                throw new ArgumentException(new ComponentResourceManager(typeof(DistributorDialog)).GetString("NullNameMsg"));
            }
            _distributor.Name = _nameText.Text.Trim();
            _distributor["Comments"] = StringUtilities.BlankToNull(_commentsText.Text);
            _distributor.SaleImporterDefinition = StringUtilities.BlankToNull(_saleImporterText.Text);
            _distributor.EvaluationImporterDefinition = StringUtilities.BlankToNull(_evaluationImporterText.Text);
            // a definition that cannot be read is refused here rather than at import
            Importer.Load(_distributor.SaleImporterDefinition, _distributor);
            Importer.Load(_distributor.EvaluationImporterDefinition, _distributor);
            // The distributor is written last, after both importer checks, so a definition that
            // cannot be read throws before anything is saved.
            _distributor.Update(true);
        }

        /// <summary>
        /// Save the product and reference entered as a product of the distributor
        /// </summary>
        private void UpdateProduct(DistributorProduct item)
        {
            // The cast needs a product chosen in the drop-down; Add is enabled only when one is.
            item.Product_ID = ((Product)_productDropDown.SelectedItem).ID;
            item.Reference = StringUtilities.BlankToNull(_referenceText.Text);
            // Each product row is written as soon as its button is pressed, not when OK is
            // pressed.
            item.Update(true);
        }

        /// <summary>
        /// Change and Remove need a selected product of the distributor, Add a product to pick
        /// </summary>
        private void UpdateProductButtons()
        {
            // The list box is single-select, so SelectedItem is the one row that Change and Remove
            // act on.
            bool selected = _productListBox.SelectedItem != null;
            _changeProductButton.Enabled = selected;
            _removeProductButton.Enabled = selected;
            _addProductButton.Enabled = _productDropDown.SelectedItem != null;
        }

        /// <summary>
        /// Save the changes on OK, discard them otherwise
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_distributor == null) return;
            if (DialogResult == DialogResult.OK)
            {
                try
                {
                    // The distributor is saved before the commit; if either step throws, the
                    // commit does not happen and the transaction stays open, so the user can
                    // correct the fields and press OK again, or cancel to roll back.
                    UpdateDistributor();
                    LicenseDatabase.CommitTransaction();
                }
                catch (Exception ex)
                {
                    MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.DataErrorMsg, ex.Message);
                    // Cancelling the close keeps the dialog open with the values already entered.
                    e.Cancel = true;
                }
            }
            else
            {
                // The pending edit on the object is cancelled before the database changes are
                // rolled back, so both the object and the stored rows return to their earlier
                // state.
                _distributor.CancelUpdate();
                LicenseDatabase.RollbackTransaction();
            }
            base.OnClosing(e);
        }

        private void _productListBox_SelectedItemsChanged(object sender, EventArgs e)
        {
            if (_distributor == null) return;
            DistributorProduct item = _productListBox.SelectedItem as DistributorProduct;
            if (item != null)
            {
                // Loads the selected row's product and reference into the editor fields, so that
                // Change starts from the row's current values.
                _productDropDown.SelectedItem = Product.GetProduct(item.Product_ID);
                _referenceText.Text = item.Reference;
            }
            UpdateProductButtons();
        }

        private void _addProductButton_Click(object sender, EventArgs e)
        {
            if (_distributor == null) return;
            try
            {
                // a new distributor is saved first, so that its products can be linked to its ID
                if (_distributor.IsNew)
                {
                    // If the name is blank or an importer definition is bad, this throws, the
                    // catch below shows the error, and no product row is added.
                    UpdateDistributor();
                    _products = new DistributorProductRecordset(_distributor);
                    _productListBox.DataSource = _products;
                }
                DistributorProduct item = _products.AddNew();
                // The distributor's ID is read only after the save above, so a new distributor
                // already has one here.
                item["Distributor_ID"] = _distributor.ID;
                UpdateProduct(item);
                // Selects the new row, so that Change and Remove act on it next.
                _productListBox.SelectedItem = item;
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.DataErrorMsg, ex.Message);
            }
        }

        private void _changeProductButton_Click(object sender, EventArgs e)
        {
            if (_distributor == null) return;
            DistributorProduct item = (DistributorProduct)_productListBox.SelectedItem;
            // A row loaded from the list is put into edit mode before UpdateProduct calls
            // Update(true) on it; rows made by AddNew go straight to UpdateProduct.
            item.Edit();
            UpdateProduct(item);
        }

        private void _removeProductButton_Click(object sender, EventArgs e)
        {
            if (_distributor == null) return;
            ((DistributorProduct)_productListBox.SelectedItem).Delete(false);
        }

        #endregion

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DistributorDialog));
            this._nameLabel = new System.Windows.Forms.Label();
            this._nameText = new System.Windows.Forms.TextBox();
            this._commentsLabel = new System.Windows.Forms.Label();
            this._commentsText = new System.Windows.Forms.TextBox();
            this._saleImporterLabel = new System.Windows.Forms.Label();
            this._saleImporterText = new System.Windows.Forms.TextBox();
            this._evaluationImporterLabel = new System.Windows.Forms.Label();
            this._evaluationImporterText = new System.Windows.Forms.TextBox();
            this._productsLabel = new System.Windows.Forms.Label();
            this._productListBox = new Infralution.Controls.VirtualListBox();
            this._productLabel = new System.Windows.Forms.Label();
            this._productDropDown = new Infralution.Controls.VirtualDropDownList();
            this._referenceLabel = new System.Windows.Forms.Label();
            this._referenceText = new System.Windows.Forms.TextBox();
            this._addProductButton = new System.Windows.Forms.Button();
            this._changeProductButton = new System.Windows.Forms.Button();
            this._removeProductButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            resources.ApplyResources(this._nameLabel, "_nameLabel");
            this._nameLabel.Name = "_nameLabel";
            resources.ApplyResources(this._nameText, "_nameText");
            this._nameText.Name = "_nameText";
            resources.ApplyResources(this._commentsLabel, "_commentsLabel");
            this._commentsLabel.Name = "_commentsLabel";
            this._commentsText.AcceptsReturn = true;
            resources.ApplyResources(this._commentsText, "_commentsText");
            this._commentsText.Name = "_commentsText";
            resources.ApplyResources(this._saleImporterLabel, "_saleImporterLabel");
            this._saleImporterLabel.Name = "_saleImporterLabel";
            this._saleImporterText.AcceptsReturn = true;
            resources.ApplyResources(this._saleImporterText, "_saleImporterText");
            this._saleImporterText.Name = "_saleImporterText";
            resources.ApplyResources(this._evaluationImporterLabel, "_evaluationImporterLabel");
            this._evaluationImporterLabel.Name = "_evaluationImporterLabel";
            this._evaluationImporterText.AcceptsReturn = true;
            resources.ApplyResources(this._evaluationImporterText, "_evaluationImporterText");
            this._evaluationImporterText.Name = "_evaluationImporterText";
            resources.ApplyResources(this._productsLabel, "_productsLabel");
            this._productsLabel.Name = "_productsLabel";
            resources.ApplyResources(this._productListBox, "_productListBox");
            this._productListBox.AllowMultiSelect = false;
            this._productListBox.Name = "_productListBox";
            this._productListBox.SelectedItemsChanged += new System.EventHandler(this._productListBox_SelectedItemsChanged);
            resources.ApplyResources(this._productLabel, "_productLabel");
            this._productLabel.Name = "_productLabel";
            resources.ApplyResources(this._productDropDown, "_productDropDown");
            this._productDropDown.Name = "_productDropDown";
            resources.ApplyResources(this._referenceLabel, "_referenceLabel");
            this._referenceLabel.Name = "_referenceLabel";
            resources.ApplyResources(this._referenceText, "_referenceText");
            this._referenceText.Name = "_referenceText";
            resources.ApplyResources(this._addProductButton, "_addProductButton");
            this._addProductButton.Name = "_addProductButton";
            this._addProductButton.Click += new System.EventHandler(this._addProductButton_Click);
            resources.ApplyResources(this._changeProductButton, "_changeProductButton");
            this._changeProductButton.Name = "_changeProductButton";
            this._changeProductButton.Click += new System.EventHandler(this._changeProductButton_Click);
            resources.ApplyResources(this._removeProductButton, "_removeProductButton");
            this._removeProductButton.Name = "_removeProductButton";
            this._removeProductButton.Click += new System.EventHandler(this._removeProductButton_Click);
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // DistributorDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._nameLabel);
            this.Controls.Add(this._nameText);
            this.Controls.Add(this._commentsLabel);
            this.Controls.Add(this._commentsText);
            this.Controls.Add(this._saleImporterLabel);
            this.Controls.Add(this._saleImporterText);
            this.Controls.Add(this._evaluationImporterLabel);
            this.Controls.Add(this._evaluationImporterText);
            this.Controls.Add(this._productsLabel);
            this.Controls.Add(this._productListBox);
            this.Controls.Add(this._productLabel);
            this.Controls.Add(this._productDropDown);
            this.Controls.Add(this._referenceLabel);
            this.Controls.Add(this._referenceText);
            this.Controls.Add(this._addProductButton);
            this.Controls.Add(this._changeProductButton);
            this.Controls.Add(this._removeProductButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DistributorDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
