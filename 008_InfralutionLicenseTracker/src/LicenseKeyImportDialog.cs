/*
 * A modal Windows Forms dialog for importing a batch of license keys, one per line, for a chosen
 * product and distributor with a shared issue date. BindData fills the two drop-downs and sets the
 * date, so the parameterless constructor leaves them empty. On OK, ImportKeys trims each line,
 * checks it against the base product's license provider and parameters, then checks its length.
 * Each key that passes becomes a LicenseKey record, and the base product's LastSerialNo is raised
 * to the highest serial seen. Any failure asks the user whether to skip that key or stop the
 * import.
 */
using System;
using System.Windows.Forms;
using Infralution.Common;
using Infralution.Controls;
using Infralution.Licensing;
using System.ComponentModel;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// A modal dialog for importing License Keys
    /// </summary>
    public class LicenseKeyImportDialog : BaseForm
    {

        #region Private Member Variables - Controls

        private System.Windows.Forms.Label _productLabel;
        private System.Windows.Forms.Label _distributorLabel;
        private VirtualDropDownList _productDropDown;
        private VirtualDropDownList _distributorDropDown;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        /// <summary>
        /// Holds the keys, one per line; AcceptsReturn is set so that Enter adds a new line instead
        /// of pressing the OK button, which is the AcceptButton.
        /// </summary>
        private TextBox _keysText;
        private Label _keysLabel;
        private Label _explanationLabel;
        private Label _dateLabel;
        private DateTimePicker _datePicker;
        private System.ComponentModel.Container components = null;

        #endregion // Private Member Variables - Controls

        #region Constructors

        /// <summary>
        /// Initializes an uninitialized instance of this class - this is not
        /// suitable for databinding - use parametrized constructor or call
        /// BindData() afterwards.
        /// </summary>
        public LicenseKeyImportDialog()
        {
            // Only builds the controls, so the drop-downs have no data source and the date picker
            // keeps its default value.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor that controls if this instance should do
        /// data-binding during construction
        /// </summary>
        /// <param name="bindData"></param>
        public LicenseKeyImportDialog(bool bindData)
        {
            InitializeComponent();
            if (bindData)
            {
                BindData();
            }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Load the distributor and product data
        /// </summary>
        private void BindData()
        {
            _distributorDropDown.DisplayMember = "Name";
            // The distributor list shows every row of DistributorRecordset, while the product list
            // is limited to LicencedProducts.
            _distributorDropDown.DataSource = new DistributorRecordset();

            _productDropDown.DisplayMember = "Name";
            _productDropDown.DataSource = ProductRecordset.LicencedProducts();

            // Every key imported in one run gets this issue date unless the user changes it.
            _datePicker.Value = DateTime.Now;
        }

        /// <summary>
        /// Report an error for a key  - returns true if user says to stop importing
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool ImportError(String msg, String key)
        {
            // msg is a format string that gets the key as {0}.
            // Returns true only for No, so Yes means skip this key and carry on.
            return MessageBox.Show(String.Format(msg, key), Properties.Resources.ImportKeyErrorTitle, 
                                   MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No;
        }

        /// <summary>
        /// Import the keys specified
        /// </summary>
        private void ImportKeys()
        {
            DateTime dateIssued = _datePicker.Value;
            // Lines splits the text at line breaks, so each line is treated as one candidate key.
            String[] keyText    = _keysText.Lines;
            Distributor distributor = _distributorDropDown.SelectedItem as Distributor;
            Product product = _productDropDown.SelectedItem as Product;
            // If either selection is missing, nothing is imported, and the click handler still
            // closes the dialog.
            if (distributor == null || product == null)
                return;
            // Keys are validated with the base product's provider and parameters, but each record
            // stores the ID of the product that was actually selected.
            Product baseProduct = product.BaseProduct;
            LicenseKeyRecordset licenseKeys = new LicenseKeyRecordset(false);
            LicenseProvider licenseProvider = baseProduct.GetLicenseProvider();
            EncryptedLicenseParameters parameters = baseProduct.GetLicenseParameters();

            // do all the updates together
            licenseKeys.SuspendChangeNotification();

            // import the keys
            foreach (String line in keyText)
            {
                String key = line.Trim();
                // Blank or whitespace-only lines are skipped without any prompt.
                if (key.Length == 0) continue; 

                // A null result means the key does not decode for the base product.
                EncryptedLicense license = LicenseKey.ValidateLicenseKey(licenseProvider, parameters, key);
                if (license == null)
                {
                    if (ImportError(Properties.Resources.InvalidImportKeyMsg, key))
                        break;
                    continue;
                }
                // The length check runs only for keys that have already validated, so a key that
                // is both invalid and too long gets only the invalid-key message.
                if (key.Length > LicenseDatabase.MaxLicenseKeyLength)
                {
                    if (ImportError(Properties.Resources.KeyTooLongMsg, key))
                        break;
                    continue;
                }

                // Any exception from adding or updating the record is reported with the
                // duplicate-key message, whatever its cause.
                try
                {
                    LicenseKey licenseKey = licenseKeys.AddNew();
                    licenseKey.Product_ID = product.ID;
                    licenseKey.Distributor_ID = distributor.ID;
                    licenseKey.Key = key;
                    licenseKey.ProductInfo = license.ProductInfo;
                    licenseKey.SerialNo = license.SerialNo;
                    licenseKey.DateIssued = dateIssued;
                    licenseKey.Update(false);
                    // Keeps the highest serial seen. For example, with LastSerialNo 10, importing
                    // serials 7 and 12 leaves it at 12.
                    if (licenseKey.SerialNo > baseProduct.LastSerialNo)
                    {
                        baseProduct.LastSerialNo = licenseKey.SerialNo;
                    }
                } 
                catch
                {
                    // If the user answers Yes, the loop simply moves on to the next line.
                    if (ImportError(Properties.Resources.DuplicateImportKeyMsg, key))
                        break;
                }
            }

            // must resume change notification or we will get dirty data !!
            licenseKeys.ResumeChangeNotification();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// OK button has been clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _okButton_Click(object sender, System.EventArgs e)
        {
            // Runs the whole import, including any error prompts, before the dialog closes; the
            // button's DialogResult is OK in either case.
            ImportKeys();
            Close();
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The designer components are disposed only when called with disposing true, not from
            // the finalizer path.
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseKeyImportDialog));
            _cancelButton = new System.Windows.Forms.Button();
            _okButton = new System.Windows.Forms.Button();
            _productLabel = new System.Windows.Forms.Label();
            _distributorLabel = new System.Windows.Forms.Label();
            _productDropDown = new VirtualDropDownList();
            _distributorDropDown = new VirtualDropDownList();
            _keysText = new TextBox();
            _keysLabel = new Label();
            _explanationLabel = new Label();
            _dateLabel = new Label();
            _datePicker = new DateTimePicker();
            this.SuspendLayout();
            // 
            // _cancelButton
            // 
            resources.ApplyResources(_cancelButton, "_cancelButton");
            _cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            _cancelButton.Name = "_cancelButton";
            // 
            // _okButton
            // 
            resources.ApplyResources(_okButton, "_okButton");
            _okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            _okButton.Name = "_okButton";
            _okButton.Click += new System.EventHandler(_okButton_Click);
            // 
            // _productLabel
            // 
            resources.ApplyResources(_productLabel, "_productLabel");
            _productLabel.Name = "_productLabel";
            // 
            // _distributorLabel
            // 
            resources.ApplyResources(_distributorLabel, "_distributorLabel");
            _distributorLabel.Name = "_distributorLabel";
            // 
            // _productDropDown
            // 
            resources.ApplyResources(_productDropDown, "_productDropDown");
            _productDropDown.DisplayMember = "Name";
            _productDropDown.Name = "_productDropDown";
            // 
            // _distributorDropDown
            // 
            resources.ApplyResources(_distributorDropDown, "_distributorDropDown");
            _distributorDropDown.Name = "_distributorDropDown";
            // 
            // _keysText
            //
            _keysText.AcceptsReturn = true;
            resources.ApplyResources(_keysText, "_keysText");
            _keysText.Name = "_keysText";
            // 
            // _keysLabel
            // 
            resources.ApplyResources(_keysLabel, "_keysLabel");
            _keysLabel.Name = "_keysLabel";
            // 
            // _explanationLabel
            // 
            resources.ApplyResources(_explanationLabel, "_explanationLabel");
            _explanationLabel.Name = "_explanationLabel";
            // 
            // _dateLabel
            // 
            resources.ApplyResources(_dateLabel, "_dateLabel");
            _dateLabel.Name = "_dateLabel";
            // 
            // _datePicker
            // 
            _datePicker.Format = DateTimePickerFormat.Short;
            resources.ApplyResources(_datePicker, "_datePicker");
            _datePicker.Name = "_datePicker";
            // 
            // LicenseKeyImportDialog
            // 
            this.AcceptButton = _okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = _cancelButton;
            this.Controls.Add(_datePicker);
            this.Controls.Add(_dateLabel);
            this.Controls.Add(_explanationLabel);
            this.Controls.Add(_keysLabel);
            this.Controls.Add(_keysText);
            this.Controls.Add(_distributorDropDown);
            this.Controls.Add(_productDropDown);
            this.Controls.Add(_distributorLabel);
            this.Controls.Add(_productLabel);
            this.Controls.Add(_cancelButton);
            this.Controls.Add(_okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseKeyImportDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
   }
}
