/*
 * Lets the user pick a licensed product, a distributor and a count of 1 to 1000, then generates
 * that many license keys when the dialog is closed with OK. The caller opens it through
 * ShowDialog(Product, Distributor), which fills both drop-downs before showing it modally.
 * Changing the product refills the product info box from that product's default. The generation
 * runs in OnClosing, so a failure can keep the dialog open for another try.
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
    /// Dialog for generating new license keys for a product and distributor. The serial numbers
    /// continue from the product's last serial number.
    /// </summary>
    public class LicenseKeyGenerateDialog : BaseForm
    {
        #region Member Variables

        private Label _explanationLabel;
        private Label _productLabel;
        private VirtualDropDownList _productDropDown;
        private Label _distributorLabel;
        private VirtualDropDownList _distributorDropDown;
        private Label _countLabel;
        private NumericUpDown _countUpDown;
        private Label _productInfoLabel;
        private TextBox _productInfoText;
        private Button _parametersButton;
        private Button _okButton;
        private Button _cancelButton;
        private System.ComponentModel.IContainer components = null;

        #endregion

        /// <summary>
        /// Create a new dialog
        /// </summary>
        public LicenseKeyGenerateDialog()
        {
            InitializeComponent();
        }

        #region Public Interface

        /// <summary>
        /// Show the dialog, with the given product and distributor (either may be null) selected
        /// </summary>
        public void ShowDialog(Product product, Distributor distributor)
        {
            // Only licensed products are offered. A product passed in that is not in this set is
            // not selected; the first product is selected instead, and nothing is selected when
            // the set is empty.
            ProductRecordset products = ProductRecordset.LicencedProducts();
            DistributorRecordset distributors = new DistributorRecordset();
            _productDropDown.DataSource = products;
            _distributorDropDown.DataSource = distributors;
            if (product != null && products.FindUsingPrimaryKey(product.ID) >= 0)
            {
                _productDropDown.SelectedItem = product;
            }
            else if (products.Count > 0)
            {
                _productDropDown.SelectedItem = products[0];
            }
            // When no distributor is passed, the first one is selected, or null when there are
            // none; OnClosing then refuses OK until both a product and a distributor are chosen.
            _distributorDropDown.SelectedItem = (distributor != null) ? distributor : (distributors.Count > 0) ? distributors[0] : null;
            // The drop-downs are filled before this modal call because the base ShowDialog blocks
            // until the dialog closes.
            ShowDialog();
        }

        /// <summary>
        /// The product selected
        /// </summary>
        public Product Product
        {
            // Read from the drop-down on every access, so it is null when nothing is selected or
            // the selected item is not a Product.
            get { return _productDropDown.SelectedItem as Product; }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Generate the keys on OK
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing with Cancel or the window button skips generation; only the OK result leads
            // to keys being made.
            if (DialogResult == DialogResult.OK)
            {
                Distributor distributor = _distributorDropDown.SelectedItem as Distributor;
                if (Product == null || distributor == null)
                {
                    MessageBoxEx.ShowError(Resources.ErrorTitle, new ComponentResourceManager(typeof(LicenseKeyGenerateDialog)).GetString("NoSelectionMsg"));
                    // Setting Cancel keeps the dialog open so the user can complete the selection.
                    e.Cancel = true;
                    return;
                }
                LicenseKeyProgressForm progress = new LicenseKeyProgressForm();
                progress.Show(this);
                // Refresh paints the progress form now, because GenerateKeys runs on this thread
                // and nothing else repaints until it returns.
                progress.Refresh();
                try
                {
                    // The count comes from the up-down, whose range of 1 to 1000 fits the int
                    // cast; the product info text goes through StringUtilities.BlankToNull before
                    // being passed on.
                    LicenseKey.GenerateKeys(distributor, Product, null, null, (int)_countUpDown.Value,
                                            StringUtilities.BlankToNull(_productInfoText.Text));
                }
                catch (Exception ex)
                {
                    MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.DataErrorMsg, ex.Message);
                    // On failure the dialog stays open with its values intact, so the user can
                    // retry.
                    e.Cancel = true;
                }
                finally
                {
                    // Runs on success and failure alike, so the progress form is closed after
                    // every generation attempt.
                    progress.Close();
                }
            }
            base.OnClosing(e);
        }

        private void _productDropDown_SelectedItemChanged(object sender, EventArgs e)
        {
            if (Product != null)
            {
                // Each product change overwrites whatever was typed with the new product's
                // default; when the selection becomes null, the text is left as it was.
                _productInfoText.Text = Product.DefaultProductInfo;
            }
        }

        private void _parametersButton_Click(object sender, EventArgs e)
        {
            if (Product == null) return;
            LicenseKeyParametersDialog dialog = new LicenseKeyParametersDialog();
            // Shows the parameters of the selected product's base product, written out as a
            // string; nothing from that dialog is used afterwards.
            dialog.ShowDialog(Product.BaseProduct.GetLicenseParameters().WriteToString(false));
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseKeyGenerateDialog));
            this._explanationLabel = new System.Windows.Forms.Label();
            this._productLabel = new System.Windows.Forms.Label();
            this._productDropDown = new Infralution.Controls.VirtualDropDownList();
            this._distributorLabel = new System.Windows.Forms.Label();
            this._distributorDropDown = new Infralution.Controls.VirtualDropDownList();
            this._countLabel = new System.Windows.Forms.Label();
            this._countUpDown = new System.Windows.Forms.NumericUpDown();
            this._productInfoLabel = new System.Windows.Forms.Label();
            this._productInfoText = new System.Windows.Forms.TextBox();
            this._parametersButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._countUpDown)).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources(this._explanationLabel, "_explanationLabel");
            this._explanationLabel.Name = "_explanationLabel";
            resources.ApplyResources(this._productLabel, "_productLabel");
            this._productLabel.Name = "_productLabel";
            this._productDropDown.DisplayMember = "Name";
            resources.ApplyResources(this._productDropDown, "_productDropDown");
            this._productDropDown.Name = "_productDropDown";
            this._productDropDown.SelectedItemChanged += new System.EventHandler(this._productDropDown_SelectedItemChanged);
            resources.ApplyResources(this._distributorLabel, "_distributorLabel");
            this._distributorLabel.Name = "_distributorLabel";
            this._distributorDropDown.DisplayMember = "Name";
            resources.ApplyResources(this._distributorDropDown, "_distributorDropDown");
            this._distributorDropDown.Name = "_distributorDropDown";
            resources.ApplyResources(this._countLabel, "_countLabel");
            this._countLabel.Name = "_countLabel";
            resources.ApplyResources(this._countUpDown, "_countUpDown");
            this._countUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this._countUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this._countUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this._countUpDown.Name = "_countUpDown";
            resources.ApplyResources(this._productInfoLabel, "_productInfoLabel");
            this._productInfoLabel.Name = "_productInfoLabel";
            resources.ApplyResources(this._productInfoText, "_productInfoText");
            this._productInfoText.Name = "_productInfoText";
            resources.ApplyResources(this._parametersButton, "_parametersButton");
            this._parametersButton.Name = "_parametersButton";
            this._parametersButton.Click += new System.EventHandler(this._parametersButton_Click);
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // LicenseKeyGenerateDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._explanationLabel);
            this.Controls.Add(this._productLabel);
            this.Controls.Add(this._productDropDown);
            this.Controls.Add(this._distributorLabel);
            this.Controls.Add(this._distributorDropDown);
            this.Controls.Add(this._countLabel);
            this.Controls.Add(this._countUpDown);
            this.Controls.Add(this._productInfoLabel);
            this.Controls.Add(this._productInfoText);
            this.Controls.Add(this._parametersButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseKeyGenerateDialog";
            ((System.ComponentModel.ISupportInitialize)(this._countUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
