using System;
using System.Text;
using System.Windows.Forms;
using Infralution.Licensing;

namespace Infralution.LicenseKeyGenerator
{
    /// <summary>
    /// Form to generate license keys
    /// </summary>
    public partial class LicenseKeyForm : Form
    {
        EncryptedLicenseParameters _parameters;

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseKeyForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Show the dialog
        /// </summary>
        /// <param name="parameters"></param>
        public void ShowDialog(EncryptedLicenseParameters parameters)
        {
            bool isILS = (LicenseUtilities.ILSLicense != null);
            // Must be set before UpdateMaxSerialNo below, which reads it.
            _parameters = parameters;
            _serialNoUpDown.Enabled = isILS;
            // Without an ILS licence the serial number cannot be changed and each batch is limited
            // to two keys.
            if (!isILS)
            {
                _numUpDown.Maximum = 2;
            }
            UpdateMaxSerialNo();
            base.ShowDialog();
        }

        /// <summary>
        /// Update the maximum serial number to be consistent with
        /// serial numbers + number of keys to be generated <= max.
        /// </summary>
        private void UpdateMaxSerialNo()
        {
            int maxSerial = _parameters.ShortSerialNo ? ushort.MaxValue : int.MaxValue;
            // Keeps the last serial (serial + count - 1) within the limit; e.g. with short serials,
            // 65535 - 2 gives a maximum start of 65533, so the keys use 65533 and 65534. This also
            // keeps serial + count in the loop from overflowing int.
            _serialNoUpDown.Maximum = maxSerial - _numUpDown.Value;
        }

        /// <summary>
        /// Generate the license keys
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _generateButton_Click(object sender, EventArgs e)
        {
            // check we have been properly initialised 
            if (_parameters == null)
            {
                return;
            }

            // generate the keys
            this.Cursor = Cursors.WaitCursor;
            try
            {
                int serial = (int)_serialNoUpDown.Value;
                int count = (int)_numUpDown.Value;
                string productInfo = _productInfo.Text;
                StringBuilder sb = new StringBuilder();
                EncryptedLicenseProvider encryptedProvider = new EncryptedLicenseProvider();
                AuthenticatedLicenseProvider authenticatedProvider = new AuthenticatedLicenseProvider();
                // Each key gets its own consecutive serial, and each is written on its own line.
                for (int i = serial; i < serial + count; i++)
                {
                    string key = null;
                    // Authenticated parameters are a kind of encrypted parameters, so they are
                    // tested first to pick the more specific provider.
                    if (_parameters is AuthenticatedLicenseParameters)
                    {
                        key = authenticatedProvider.GenerateKey(_parameters as AuthenticatedLicenseParameters,
                                                                productInfo, i);
                    }
                    else
                    {
                        key = encryptedProvider.GenerateKey(_parameters, productInfo, i);
                    }
                    sb.AppendLine(key);
                }
                _keysText.Text = sb.ToString();
            }
            finally
            {
                this.Cursor = Cursors.Default; // ensure we always pop back to the defualt
            }
        }

        /// <summary>
        /// Copy the keys to the clipboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _copyButton_Click(object sender, EventArgs e)
        {
            Clipboard.SetDataObject(_keysText.Text);
        }

        /// <summary>
        /// Make sure the max serial number is consistent with this
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _numUpDown_ValueChanged(object sender, EventArgs e)
        {
            // This event can fire before ShowDialog supplies the parameters, and UpdateMaxSerialNo
            // dereferences them.
            if (_parameters == null)
            {
                return;
            }
            UpdateMaxSerialNo();
        }
    }
}
