/*
 * Shows a dialog in which the user enters an authentication key, or loads a license file, to
 * authenticate it online through an AuthenticatedLicenseProvider, install it, save it to a file,
 * or uninstall it. ShowAsync stores the provider and the current license in fields and then awaits
 * the base dialog. While the dialog is open, the button handlers run async operations that may
 * replace _license, and ShowAsync returns the final value. Each long operation is wrapped in
 * StartStatusOperation and StopStatusOperation, which disable the controls, show a wait cursor and
 * run a timer that makes the status flash. Closing is refused while that timer exists. After each
 * operation, UpdateLicenseInfo and UpdateLicenseInstallButtonState refresh the controls from
 * _license and the key text.
 */
using System;
using System.ComponentModel;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using System.Threading.Tasks;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// UWP component for installing a license and viewing license info.
    /// </summary>
    public sealed partial class AuthenticatedLicenseInstallDialog : ContentDialog
    {
        // constants
        private const int _timerInterval = 1000;  // interval between status updates (mill seconds)
  
        // fields    
        private string _productName;
        /// <summary>
        /// The license that is displayed and that ShowAsync returns; it is replaced by install,
        /// load and reauthentication, and it is null after an uninstall or a failed
        /// reauthentication.
        /// </summary>
        private AuthenticatedLicense _license;
        private AuthenticatedLicenseProvider _licenseProvider;
        /// <summary>
        /// Non-null only while a status operation is running; ContentDialog_Closing relies on this
        /// to block closing during that time.
        /// </summary>
        private DispatcherTimer _statusTimer;
        /// <summary>
        /// The operation text that UpdateStatusText alternates with the wait text.
        /// </summary>
        private string _statusText;

        /// <summary>
        /// Create a LicenseInstallDialog
        /// </summary>
        public AuthenticatedLicenseInstallDialog()
        {
            InitializeComponent(); 
        }

        /// <summary>
        /// Return the AuthenticatedLicenseProvider
        /// </summary>
        public AuthenticatedLicenseProvider LicenseProvider
        {
            get 
            {
                // Throws until ShowAsync has supplied a provider, so every handler that uses this
                // property depends on the dialog having been opened through ShowAsync.
                if (_licenseProvider == null)
                {
                    throw new InvalidOperationException("LicenseProvider not Set");
                }
                return _licenseProvider; 
            }
        }

        /// <summary>
        /// Set / Get the product name to display in the UI - if not set the license provider
        /// parameters will be used to detect the product name
        /// </summary>
        public string ProductName
        {
            get 
            {
                // The provider's product name is cached in _productName on first read, so later
                // reads return that value without going back to the provider.
                if (_productName == null && _licenseProvider != null)
                {
                    _productName = _licenseProvider.Parameters.ProductName;
                }
                return _productName; 
            }
            set { _productName = value; }
        }

        /// <summary>
        /// Set / Get the current installed license
        /// </summary>
        public AuthenticatedLicense InstalledLicense
        {
            get { return _license; }
            set { _license = value; }
        }

        /// <summary>
        /// Set / Get whether the dialog allows multiline responses in the textbox
        /// </summary>
        public bool AllowMultilineKeys
        {
            // Passes through to the key TextBox, so it can only be used after InitializeComponent
            // has created keyText.
            get { return keyText.AcceptsReturn; }
            set { keyText.AcceptsReturn = value; }
        }

        /// <summary>
        /// Show the dialog asynchronously - this call returns when the operation is complete
        /// and the dialog is closed - the returned license may be checked to see if a
        /// License was installed
        /// </summary>
        /// <param name="licenseProvider">the licence provider to use for the license installation</param>
        /// <param name="installedLicense">the currently installed license</param>
        public async Task<AuthenticatedLicense> ShowAsync(AuthenticatedLicenseProvider licenseProvider, AuthenticatedLicense installedLicense)
        {
            if (licenseProvider == null)
                throw new ArgumentNullException("licenseProvider");

            // Set before the dialog is shown so that ContentDialog_Loaded finds a provider and
            // fills in the message and license info.
            _licenseProvider = licenseProvider;
            InstalledLicense = installedLicense;

            // This calls the base ContentDialog.ShowAsync rather than this overload. _license
            // may be replaced by the handlers while the dialog is open, and that value is
            // returned.
            await this.ShowAsync();

            return _license;
        }

        /// <summary>
        /// Show the dialog asynchronously with a custom product name - this call returns 
        /// when the operation is complete and the dialog is closed - the returned license 
        /// may be checked to see if a License was installed
        /// </summary>
        /// <param name="licenseProvider">the licence provider to use for the license installation</param>
        /// <param name="installedLicense">the currently installed license</param>
        /// <param name="productName">the product name to display in the dialog - if not specified
        /// the product name is detected from the <c>ProductName</c> property</param>
        public async Task<AuthenticatedLicense> ShowAsync(AuthenticatedLicenseProvider licenseProvider, AuthenticatedLicense installedLicense, string productName)
        {
            // Assigned even when null; a null value makes the getter fall back to the provider's
            // product name, and it clears any name set earlier.
            ProductName = productName;
            return await ShowAsync(licenseProvider, installedLicense);
        }

        #region event handlers
        private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (_licenseProvider != null)
            {
                // The label's initial text is used as a composite format string, with ProductName
                // inserted as argument {0}.
                messageLabel.Text = string.Format(messageLabel.Text, ProductName);
                // Skipped when no provider is set, because UpdateLicenseInfo reads
                // LicenseProvider, which would throw.
                UpdateLicenseInfo();
            }
        }

        private async Task ReauthenticateLicenseAsync()
        {
            // Reauthenticates _license online. A null result means the allowed authentications are
            // used up. An AuthenticatedLicenseException clears the license. Any other exception
            // leaves _license unchanged, because the assignment never happens.
            StartStatusOperation(LicenseResources.AuthenticatingTxt);
            AuthenticatedLicenseException exception = null;
            try
            {
                _license = await LicenseProvider.ReauthenticateAsync(_license, true);
                if (_license == null)
                {
                    await LicenseUtilities.ShowErrorAsync(LicenseResources.AuthenticationErrorTitle,
                        LicenseResources.AuthenticationsExceededMsg);
                }
            }
            catch (AuthenticatedLicenseException ex)
            {
                exception = ex;
            }
            catch (Exception)
            {
            }

            if (exception != null)
            {
               await LicenseUtilities.ShowErrorAsync(LicenseResources.AuthenticationErrorTitle, exception.Message);
               // Cleared so that the uninstall branch below runs and the stored license matches
               // the failure.
               _license = null;
            }
            StopStatusOperation();
            // Whatever the outcome, the persisted state is made to match _license: it is installed
            // when non-null and uninstalled otherwise.
            if (_license != null)
            {
                await LicenseProvider.InstallLicenseAsync(_license);
            }
            else
            {
                await LicenseProvider.UninstallLicenseAsync();
            }
            // Clearing the key disables the install button through the explicit refresh that
            // follows.
            keyText.Text = null;
            UpdateLicenseInfo();
            UpdateLicenseInstallButtonState();
        }

        private void UpdateStatusText()
        {
            // Each timer tick swaps between the wait text and the operation text. With a 1000 ms
            // interval the status shows the operation text at 0 s, the wait text at 1 s, the
            // operation text at 2 s, and so on, until the operation stops.
            if (statusText.Text == LicenseResources.WaitTxt)
            {
                statusText.Text = _statusText;
            }
            else
            {
                statusText.Text = LicenseResources.WaitTxt;
            }
            statusText.SelectAll();
        }

        private void _statusTimer_Tick(object sender, object e)
        {
            UpdateStatusText();
        }

        private void SetUIEnable(bool value)
        {
            // Every control, including close, is disabled so that no second operation can start
            // while one is running.
            keyText.IsReadOnly = ! value;
            loadButton.IsEnabled = value;
            saveButton.IsEnabled = value;
            installButton.IsEnabled = value;
            uninstallButton.IsEnabled = value;
            closeButton.IsEnabled = value;
        }

        private void StartStatusOperation(string text)
        {
            _statusText = text;
            statusText.Text = _statusText;
            SetUIEnable(false);
            Window.Current.CoreWindow.PointerCursor = new Windows.UI.Core.CoreCursor(Windows.UI.Core.CoreCursorType.Wait, 1);
            // A new timer is created for each operation; StopStatusOperation stops it and sets the
            // field back to null.
            _statusTimer = new DispatcherTimer();
            _statusTimer.Interval = TimeSpan.FromMilliseconds(_timerInterval);
            _statusTimer.Tick += _statusTimer_Tick;
            _statusTimer.Start();
        }

        private void StopStatusOperation()
        {
            // Enables every button, including install and save, whatever their proper state;
            // callers follow with UpdateLicenseInfo and UpdateLicenseInstallButtonState to correct
            // this. A second call only re-enables the controls, because the cursor is restored
            // only while a timer exists.
            SetUIEnable(true);
            if (_statusTimer != null)
            {
                _statusTimer.Stop();
                _statusTimer = null;
                Window.Current.CoreWindow.PointerCursor = new Windows.UI.Core.CoreCursor(Windows.UI.Core.CoreCursorType.Arrow, 1);
            }
        }

        private async Task SaveLicenseAsync(AuthenticatedLicense license)
        {
            FileSavePicker picker = new FileSavePicker();
            picker.DefaultFileExtension = ".lic";
            picker.CommitButtonText = LicenseResources.SaveLicenseTitle;
            picker.SuggestedFileName = "License.lic";
            picker.FileTypeChoices.Add(LicenseResources.LicenseFilesText, new System.Collections.Generic.List<string>{".lic"} );
            // Returns null when the user cancels the picker, in which case nothing is written.
            StorageFile file = await picker.PickSaveFileAsync();
            if (file != null)
            {
                await LicenseProvider.WriteLicenseAsync(file, license);
            }
        }

        private async Task LoadLicense()
        {
            FileOpenPicker picker = new FileOpenPicker();
            picker.CommitButtonText = LicenseResources.LoadLicenseTitle;
            picker.FileTypeFilter.Add("*.lic");
            StorageFile file = await picker.PickSingleFileAsync();
            if (file != null)
            {
                // The key is cleared first so that the install button is disabled while a file
                // license is being processed.
                keyText.Text = null;
                UpdateLicenseInstallButtonState();
                AuthenticatedLicense license = await LicenseProvider.ReadLicenseAsync(file.Path);
                if (license != null)
                {
                    // ValidateLicense sets the license's Status. Only a Valid license becomes
                    // _license and is reauthenticated, which also installs it. Otherwise a message
                    // is shown and _license keeps its previous value.
                    LicenseProvider.ValidateLicense(license);
                    if (license.Status == AuthenticatedLicenseStatus.Valid)
                    {
                        _license = license;
                        await ReauthenticateLicenseAsync();
                    }
                    else
                    {
                        await LicenseProvider.ShowInvalidStatusMessageAsync(license);
                    }
                }
            }
        }

        /// <summary>
        /// Authenticates a key online and installs the resulting license. On a non-license
        /// exception the user may save an unauthenticated license file instead. The IsValid check
        /// of the new license runs before the null check, so IsValid must accept null.
        /// </summary>
        private async Task InstallLicenseAsync(string authenticationKey)
        {
            StartStatusOperation(LicenseResources.AuthenticatingTxt);
            AuthenticatedLicenseException exception = null;
            AuthenticatedLicense license = null;
            try
            {
                // A null result means the key was not accepted; this is reported below.
                license = await LicenseProvider.AuthenticateKeyAsync(authenticationKey);

                // if we have an existing valid license and the new one has a different serial no we deauthenticate the existing license
                if (LicenseProvider.IsValid(license) && LicenseProvider.IsValid(_license) && license.SerialNo != _license.SerialNo)
                {
                    try
                    {
                        // Failures here are ignored so that the new license is still installed.
                        await LicenseProvider.DeauthenticateLicenseAsync(_license);
                    }
                    catch
                    {
                        // ignore - the license may have been replaced or deleted
                    }
                }

                if (license == null)
                {
                    string msg = string.Format(LicenseResources.InvalidAuthenticationKeyMsg, keyText.Text);
                    await LicenseUtilities.ShowErrorAsync(LicenseResources.InvalidAuthenticationKeyTitle, msg);
                }
                else if (LicenseProvider.IsValid(license))
                {
                    // The license is installed before _license is assigned, so a failed install
                    // leaves the previous license in the field.
                    await LicenseProvider.InstallLicenseAsync(license);
                    _license = license;
                    keyText.Text = "";
                }
                else
                {
                    await LicenseProvider.ShowInvalidStatusMessageAsync(license);
                }
            }
            catch (AuthenticatedLicenseException ex)
            {
                exception = ex;
            }
            catch (Exception ex)
            {
                // catch all other exceptions
                StopStatusOperation();
                string url = LicenseProvider.Parameters.AuthenticationServerURL;
                // Derives the file page address from the service address. For example,
                // ".../AuthenticationService.asmx" becomes ".../AuthenticateFile.aspx"; an address
                // without that name is left unchanged.
                url = url.Replace("AuthenticationService.asmx", "AuthenticateFile.aspx");
                string msg;
                // Communication failures get a connection message. Other exceptions include their
                // own message, truncated for the dialog.
                if (ex is System.ServiceModel.CommunicationException)
                {
                    msg = string.Format(LicenseResources.ConnectionErrorMsg, url);
                }
                else
                {
                    msg = string.Format(LicenseResources.AuthenticationErrorMsg, ex.Message, url);
                    msg = LicenseUtilities.TruncateMessageBoxText(msg);
                }
                MessageDialog dialog = new MessageDialog(msg, LicenseResources.AuthenticationErrorTitle);
                dialog.Commands.Add(new UICommand(LicenseResources.YesTxt, null, true));
                dialog.Commands.Add(new UICommand(LicenseResources.NoTxt, null, false));
                IUICommand result = await dialog.ShowAsync();
                // The command ids are true for Yes and false for No. On Yes, an unauthenticated
                // license is built from the key text and offered for saving; it is not installed,
                // and _license does not change.
                if (true.Equals(result.Id))
                {
                    license = LicenseProvider.CreateUnauthenticatedLicense(keyText.Text);
                    await SaveLicenseAsync(license);
                }
            }
            // The license exception is reported after the try, while the status operation is still
            // showing.
            if (exception != null)
            {
                await LicenseUtilities.ShowErrorAsync(LicenseResources.AuthenticationErrorTitle, exception.Message);
            }
            StopStatusOperation();
            UpdateLicenseInfo();
            UpdateLicenseInstallButtonState();
        }

        private async Task UninstallLicenseAsync()
        {
            // Requires a non-null _license, which holds because UpdateLicenseInfo enables the
            // uninstall button only when a license exists. Only a Valid license is deauthenticated
            // online; others are only removed locally.
            if (_license.Status == AuthenticatedLicenseStatus.Valid)
            {
                StartStatusOperation(LicenseResources.DeauthenticatingTxt);
                try
                {
                    await LicenseProvider.DeauthenticateLicenseAsync(_license);
                }
                catch (DeauthenticationsExceededException)
                {
                    // Exceeding the allowed deauthentications is reported, and then the license is
                    // still uninstalled locally below.
                    await LicenseUtilities.ShowErrorAsync(LicenseResources.DeauthenticationErrorTitle,
                        LicenseResources.DeauthenticationsExceededMsg);
                }
                catch (Exception ex)
                {
                    // catch all other exceptions
                    string msg;
                    if (ex is System.ServiceModel.CommunicationException)
                    {
                        msg = LicenseResources.DeauthenticationConnectionErrorMsg;
                    }
                    else
                    {
                        msg = string.Format(LicenseResources.DeauthenticationErrorMsg, ex.Message);
                        msg = LicenseUtilities.TruncateMessageBoxText(msg);
                    }
                    MessageDialog exceptionDialog = new MessageDialog(msg, LicenseResources.AuthenticationErrorTitle);
                    exceptionDialog.Commands.Add(new UICommand(LicenseResources.YesTxt, null, true));
                    exceptionDialog.Commands.Add(new UICommand(LicenseResources.NoTxt, null, false));
                    // Three outcomes: Yes (id true) retries by calling this method again, No (id
                    // false) falls through to a local uninstall without deauthentication, and
                    // Cancel (id null) keeps the license and returns.
                    exceptionDialog.Commands.Add(new UICommand(LicenseResources.CancelTxt, null, null));

                    IUICommand result = await exceptionDialog.ShowAsync();
                    if (result.Id == null)
                    {
                        StopStatusOperation();
                        UpdateLicenseInfo();
                        return;
                    }
                    if (true.Equals(result.Id))
                    {
                        // The timer is stopped before the retry so that the retry's
                        // StartStatusOperation begins a fresh operation.
                        StopStatusOperation();
                        await UninstallLicenseAsync();
                        return;
                    }
                }
                StopStatusOperation();
            }
            // Reached after successful deauthentication, an exceeded limit, a No answer, or a
            // license that was not Valid.
            await LicenseProvider.UninstallLicenseAsync();
            _license = null;
            keyText.Text = "";
            UpdateLicenseInfo();
            UpdateLicenseInstallButtonState();
        }
        private void UpdateLicenseInfo()
        {
            // Save and uninstall are available only when there is a license. With no license, the
            // computer id comes from the provider for this machine; otherwise it is the id
            // recorded in the license.
            saveButton.IsEnabled = (_license != null);
            uninstallButton.IsEnabled = (_license != null);
            // The provider produces the status text for a null license as well.
            statusText.Text = LicenseProvider.GetLicenseStatusText(_license);
            if (_license == null)
            {
                computerText.Text = LicenseProvider.GetComputerID();
            }
            else
            {
                computerText.Text = _license.ComputerID;
            }
        }
        private void UpdateLicenseInstallButtonState()
        {
            // Install is enabled only when the key has a non-whitespace character; for example, "
            // " trims to length 0 and leaves the button disabled.
            installButton.IsEnabled = (keyText.Text != null && keyText.Text.Trim().Length > 0);
        }

        private void keyText_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateLicenseInstallButtonState();
        }

        private async void installButton_Click(object sender, RoutedEventArgs e)
        {
            await InstallLicenseAsync(keyText.Text);
        }

        private void ContentDialog_Closing(ContentDialog sender, ContentDialogClosingEventArgs args)
        {
            // Refuses every close request while a status operation is running, which is exactly
            // when _statusTimer is non-null.
            args.Cancel = _statusTimer != null;
        }

        private async void loadButton_Click(object sender, RoutedEventArgs e)
        {
            await LoadLicense();
        }

        private async void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves the current license; the save button is enabled only when _license is
            // non-null.
            await SaveLicenseAsync(_license);
        }

        private async void uninstallButton_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog dialog = new MessageDialog(LicenseResources.ConfirmUninstallMsg, LicenseResources.ConfirmUninstallTitle);
            dialog.Commands.Add(new UICommand(LicenseResources.YesTxt, null, true));
            dialog.Commands.Add(new UICommand(LicenseResources.NoTxt, null, false));
            IUICommand result = await dialog.ShowAsync();
            // Only Yes (id true) proceeds; No leaves the key and the license untouched.
            if (true.Equals(result.Id))
            {
                keyText.Text = "";
                UpdateLicenseInstallButtonState();
                await UninstallLicenseAsync();
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Hide raises ContentDialog_Closing, so closing is still refused if an operation is
            // running.
            Hide();
        }
        #endregion
    }
}
