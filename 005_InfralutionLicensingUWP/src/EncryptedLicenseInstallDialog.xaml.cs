using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// A dialog that allows the user to enter a license key and activate or deactivate 
    /// an encrypted license. The license provider must be set before showing this dialog
    /// </summary>
    public sealed partial class EncryptedLicenseInstallDialog : ContentDialog
    {
        // the name of the product this dialog is configured for
        private string _productName;

        // the currently installed license
        private EncryptedLicense _license;

        // the encrypted license provider this dialog is configured for
        private EncryptedLicenseProvider _licenseProvider;
        
        /// <summary>
        /// Constructor for the dialog - initialises the UI components
        /// </summary>
        public EncryptedLicenseInstallDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The encrypted license provider this dialog is configured for - must be set before showing the dialog
        /// </summary>
        public EncryptedLicenseProvider LicenseProvider
        {
            get
            {
                if (_licenseProvider == null)
                {
                    // Thrown if an install or uninstall is attempted before ShowAsync has supplied
                    // a provider.
                    throw new InvalidOperationException("LicenseProvider not Set");
                }
                return _licenseProvider;
            }
        }

        /// <summary>
        /// The name of the product this dialog is configured for - will be initialised from the license
        /// provider if not set explicitly
        /// </summary>
        public string ProductName
        {
            get 
            { 
                if ((_productName == null) && (_licenseProvider != null))
                {
                    // Filled once from the provider and cached. It stays null while neither a name
                    // nor a provider is set.
                    _productName = _licenseProvider.Parameters.ProductName;
                }
                return _productName; 
            }
            set { _productName = value; }
        }

        /// <summary>
        /// The currently installed license
        /// </summary>
        public EncryptedLicense InstalledLicense
        {
            get { return _license; }
            set { _license = value; }
        }

        /// <summary>
        /// Whether or not multiline keys are allowed.  Wide licenses in particular can be spread over more than one line
        /// if this is the case set 'AllowMultilineKeys' to true to allow the user to paste in across multiple lines or 
        /// include blank lines
        /// </summary>
        public bool AllowMultilineKeys
        {
            get { return keyText.AcceptsReturn; }
            set { keyText.AcceptsReturn = value; }
        }

        /// <summary>
        /// Show the dialog showing the license details and allowing the user to enter and validate a
        /// new license key. Returns the new license if the key is valid and successfully saved else
        /// null is returned.
        /// </summary>
        /// <param name="licenseProvider">The encrypted license provider configured for this dialog</param>
        /// <param name="installedLicense">The currently installed license</param>
        public async Task<EncryptedLicense> ShowAsync(
            EncryptedLicenseProvider licenseProvider, 
            EncryptedLicense installedLicense)
        {
            if (licenseProvider == null)
            {
                throw new ArgumentNullException("licenseProvider");
            }

            // Both fields must be set before the dialog opens because ContentDialog_Loaded reads
            // them.
            _licenseProvider = licenseProvider;
            InstalledLicense = installedLicense;

            await this.ShowAsync();
            // Returns the passed-in license on cancel, the newly installed license after a valid
            // key, and null after an uninstall.
            return _license;
        }

        /// <summary>
        /// Show the dialog showing the license details and allowing the user to enter and validate a
        /// new license key. Returns the new license if the key is valid and successfully saved else
        /// null is returned.
        /// </summary>
        /// <param name="licenseProvider">The encrypted license provider configured for this dialog</param>
        /// <param name="installedLicense">The currently installed license</param>
        /// <param name="productName">The name of the product this dialog is configured for</param>
        public async Task<EncryptedLicense> ShowAsync(
            EncryptedLicenseProvider licenseProvider, 
            EncryptedLicense installedLicense,
            string productName)
        {
            // Set before the provider is assigned so that an explicit name wins over the lazy
            // default in the getter.
            ProductName = productName;
            return await ShowAsync(licenseProvider, installedLicense);
        }


        /// <summary>
        /// Called when we are loaded - we do our initialisation here as ShowAsyn can be called from a background
        /// thread in which case the LicenseProvider and UI components would not be initialised at the point
        /// it is called
        /// </summary>
        private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips setup when the dialog was shown without a provider, leaving the XAML defaults
            // in place.
            if (_licenseProvider != null)
            {
                // Formats the "{0}" placeholder from the XAML with the product name. After the
                // first load the label no longer holds the placeholder, so a later load leaves the
                // text as it is. A null ProductName leaves the placeholder empty.
                messageLabel.Text = String.Format(messageLabel.Text, ProductName);
                // Uninstall is only offered when a license is installed.
                uninstallButton.IsEnabled = (_license != null);
                if (_license != null)
                {
                    // Setting the text raises keyText_TextChanged, which enables OK for a
                    // non-blank installed key.
                    keyText.Text = _license.LicenseKey;
                }
            }
        }

        /// <summary>
        /// Install the specified license key
        /// </summary>
        private async Task<bool> InstallLicenseKeyAsync(string key)
        {
            // validate the license key
            EncryptedLicense license = LicenseProvider.ValidateLicenseKey(key);
            // An invalid key leaves the current license untouched and the dialog open so the user
            // can correct it.
            if (license == null)
            {
                String message = String.Format(LicenseResources.InvalidKeyMsg, key);
                await LicenseUtilities.ShowErrorAsync(LicenseResources.InvalidKeyTitle, message);
            }
            else
            {
                // save the license
                await LicenseProvider.InstallLicenseAsync(license);
                // Only replaced after the install completes, so a failed install keeps the
                // previous license.
                _license = license;
            }
            return (license != null);
        }

        /// <summary>
        /// Handle user clicking on ok button
        /// </summary>
        private async void okButton_Click(object sender, RoutedEventArgs e)
        {
            bool success = await InstallLicenseKeyAsync(keyText.Text);
            if (success)
            {  
                this.Hide();
            }
        }
           
        /// <summary>
        /// Handle user clicking 'Cancel' button
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }


        /// <summary>
        /// Handle user clicking 'Uninstall' button - prompt the user to confirm uninstall before
        /// removing the license and closing the dialog
        /// </summary>
        private async void uninstallButton_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog uninstallConfirm = new MessageDialog(
                LicenseResources.ConfirmUninstallMsg,
                LicenseResources.ConfirmUninstallTitle);
            uninstallConfirm.Commands.Add(new UICommand(LicenseResources.YesTxt) { Id = true });
            uninstallConfirm.Commands.Add(new UICommand(LicenseResources.NoTxt) { Id = false });

            IUICommand result = await uninstallConfirm.ShowAsync();
            // Id holds a boxed bool, so Equals compares by value. Any other outcome keeps the
            // license.
            if (result.Id.Equals(true))
            {
                await LicenseProvider.UninstallLicenseAsync();
                _license = null;
                Hide();
            }
        }
        
        /// <summary>
        /// Handle text changed in the key text box - only enable install if there is a key specified
        /// </summary>
        private void keyText_TextChanged(object sender, TextChangedEventArgs e)
        {
            String key = keyText.Text;
            // A blank or whitespace-only key keeps OK disabled. OK also starts disabled in the
            // XAML.
            okButton.IsEnabled = (key != null) && (key.Trim().Length > 0);
        }
    }
}
