/*
 * Runs the UWP licensing library end to end against the shared authentication server fixture. An
 * AuthenticatedLicenseProvider authenticates, installs, reauthenticates and deauthenticates keys,
 * and runs the background checks. The tests also drive the install dialogs through their private
 * controls. Each test instance gets a provider with a random license file name in the app's local
 * folder, and Dispose uninstalls that license, so no state carries between tests. Keys come from
 * the fixture by serial number, and each test uses a serial of its own, so authentication counts
 * on the server do not collide.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Storage;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace Infralution.Licensing.UWP.Tests
{
    /// <summary>
    /// The jobs of the UWP licensing library, through its provider and dialogs, with the
    /// authentication server stand-in; each test installs its licenses in a license file of its own
    /// </summary>
    public class UWPLicensingTests : IClassFixture<AuthenticationServerFixture>, IDisposable
    {
        /// <summary>
        /// One fixture instance is shared by every test in the class.
        /// </summary>
        private AuthenticationServerFixture _server;
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance has a distinct
        /// file name.
        /// </summary>
        private string _licenseFile = Guid.NewGuid().ToString("N") + ".lic";
        private AuthenticatedLicenseProvider _provider;

        public UWPLicensingTests(AuthenticationServerFixture server)
        {
            _server = server;
            _provider = new AuthenticatedLicenseProvider(server.Parameters, _licenseFile);
        }

        public void Dispose()
        {
            // Blocks on the uninstall because Dispose cannot await.
            _provider.UninstallLicenseAsync().Wait();
        }

        private string LicenseFilePath
        {
            get { return Path.Combine(ApplicationData.Current.LocalFolder.Path, _licenseFile); }
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // SpinUntil polls the condition until it is true or 30 seconds pass. A false result
            // fails the test.
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(30)));
        }

        private static T Control<T>(object dialog, string name)
        {
            // Reads a private instance field by name. A wrong name makes GetField return null, and
            // the call then throws NullReferenceException.
            return (T)dialog.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
        }

        private static void Press(object dialog, string button)
        {
            // Invoking through the automation peer raises the button's Click, as a user's press
            // would.
            new ButtonAutomationPeer(Control<Button>(dialog, button)).Invoke();
        }

        [Fact]
        public void AProviderConfiguredWithTheAppsParametersXmlValidatesTheProductsKeys()
        {
            // the parameters an app holds have no private keys; the server settings come with them
            XElement xml = XElement.Parse(_server.Parameters.WriteToString(false, false));
            // Only the new provider disables expired licenses. The class's own provider lacks this
            // setting, which is why it still accepts the expired license two lines below.
            xml.Add(new XElement("DisableExpiredLicenses", "True"));
            AuthenticatedLicenseProvider provider = new AuthenticatedLicenseProvider(xml.ToString(), null);
            // A key from the fixture validates with the app-side parameters and keeps its serial
            // number, 7.
            Assert.Equal(7, provider.GetEncryptedLicenseProvider().ValidateLicenseKey(_server.Key(7)).SerialNo);
            EncryptedLicenseParameters other = new EncryptedLicenseParameters { ProductName = "UWP Product", ProductPassword = "OTHER" };
            // A key generated for another product with another password does not validate and
            // gives null.
            Assert.Null(provider.GetEncryptedLicenseProvider().ValidateLicenseKey(new EncryptedLicenseProvider(other, null).GenerateKey(other, null, 7)));
            Assert.False(provider.IsValid(new AuthenticatedLicense { Status = AuthenticatedLicenseStatus.Expired }));
            Assert.True(_provider.IsValid(new AuthenticatedLicense { Status = AuthenticatedLicenseStatus.Expired }));
        }

        [Fact]
        public async Task TheInstalledLicenseIsValidUnlessItIsForAnotherComputerOrAltered()
        {
            // The file name is new to this test, so nothing is installed yet.
            Assert.Null(await _provider.GetLicenseAsync());
            await _provider.InstallLicenseAsync(await _provider.AuthenticateKeyAsync(_server.Key(1)));
            AuthenticatedLicense license = await _provider.GetLicenseAsync();
            Assert.Equal(AuthenticatedLicenseStatus.Valid, license.Status);

            // Changes the computer ID inside the file. Because the signature no longer matches the
            // content, the status is InvalidSignature rather than InvalidComputer.
            File.WriteAllText(LicenseFilePath, File.ReadAllText(LicenseFilePath).Replace(license.ComputerID + "<", "ANOTHER<"));
            Assert.Equal(AuthenticatedLicenseStatus.InvalidSignature, (await _provider.GetLicenseAsync()).Status);

            // A license authenticated for another computer keeps a good signature, but its ID
            // differs from this computer's.
            await _provider.InstallLicenseAsync(await _provider.AuthenticateKeyOnComputerAsync(_server.Key(2), "ANOTHER"));
            Assert.Equal(AuthenticatedLicenseStatus.InvalidComputer, (await _provider.GetLicenseAsync()).Status);
        }

        [Fact]
        public async Task AKeyIsAuthenticatedOnAsManyComputersAsItsLimitAllows()
        {
            AuthenticatedLicense license = await _provider.AuthenticateKeyAsync(_server.Key(3));
            Assert.Equal(AuthenticatedLicenseStatus.Valid, license.Status);
            Assert.Equal(_provider.GetComputerID(), license.ComputerID);
            Assert.Equal(1, license.AuthenticationCount);
            // The key allows one computer, which the first authentication used, so a second
            // computer is refused with an exception.
            await Assert.ThrowsAsync<AuthenticationsExceededException>(() => _provider.AuthenticateKeyOnComputerAsync(_server.Key(3), "ANOTHER"));
            // a key the product's parameters do not validate is refused
            Assert.Null(await _provider.AuthenticateKeyAsync(_server.Key(3).Substring(2)));
        }

        [Fact]
        public async Task AtomicAuthenticationInstallsAValidLicense()
        {
            AuthenticatedLicense license = await _provider.AtomicAuthenticateAndInstallKeyAsync(_server.Key(4));
            Assert.Equal(AuthenticatedLicenseStatus.Valid, license.Status);
            Assert.Equal(license.LicenseKey, (await _provider.GetLicenseAsync()).LicenseKey);
        }

        [Fact]
        public async Task ReauthenticationRenewsTheLicenseUntilItIsRevoked()
        {
            AuthenticatedLicense license = await _provider.AuthenticateKeyAsync(_server.Key(5));
            // Every authentication is counted: 1 after the first authentication, 2 after this
            // renewal.
            AuthenticatedLicense renewed = await _provider.ReauthenticateAsync(license);
            Assert.Equal(AuthenticatedLicenseStatus.Valid, renewed.Status);
            Assert.Equal(2, renewed.AuthenticationCount);
            await _provider.DeauthenticateLicenseAsync(renewed);
            // Once deauthenticated, the license counts as revoked and a plain reauthentication
            // throws.
            await Assert.ThrowsAsync<LicenseRevokedException>(() => _provider.ReauthenticateAsync(renewed));
            // reactivation authenticates it again
            Assert.Equal(AuthenticatedLicenseStatus.Valid, (await _provider.ReauthenticateAsync(renewed, true)).Status);
        }

        [Fact]
        public async Task TheServerSaysWhetherALicenseIsAuthenticated()
        {
            AuthenticatedLicense license = await _provider.AuthenticateKeyAsync(_server.Key(6));
            Assert.True(await _provider.IsAuthenticatedAsync(license));
            // The same key paired with another computer ID is not authenticated.
            Assert.False(await _provider.IsAuthenticatedAsync(new AuthenticatedLicense("UWP Product", license.LicenseKey, "ANOTHER", null)));
        }

        [Fact]
        public async Task ARestartedBackgroundCheckUninstallsALicenseThatIsDeauthenticated()
        {
            AuthenticatedLicense license = await _provider.AtomicAuthenticateAndInstallKeyAsync(_server.Key(8));
            ManualResetEventSlim failed = new ManualResetEventSlim();
            _provider.BackgroundAuthenticationCheckFailed += (sender, e) => failed.Set();
            // The check is started, stopped and started again, so the test covers a restarted
            // check.
            _provider.StartBackgroundAuthenticationCheck(license, 1, false);
            _provider.StopBackgroundAuthenticationCheck();
            _provider.StartBackgroundAuthenticationCheck(license, 1, false);
            // Waits before deauthenticating, so the deauthentication happens while the restarted
            // check is running.
            Thread.Sleep(1500);
            await _provider.DeauthenticateLicenseAsync(license);
            Assert.True(failed.Wait(TimeSpan.FromSeconds(30)));
            _provider.StopBackgroundAuthenticationCheck();
            // The failed check uninstalled the license, so its file is gone.
            Assert.False(File.Exists(LicenseFilePath));
        }

        [Fact]
        public async Task ARestartedBackgroundReauthenticationRenewsTheInstalledLicenseUntilItIsRevoked()
        {
            AuthenticatedLicense license = await _provider.AtomicAuthenticateAndInstallKeyAsync(_server.Key(9));
            BackgroundReauthenticationFailedEventArgs failure = null;
            ManualResetEventSlim failed = new ManualResetEventSlim();
            _provider.BackgroundReauthenticationFailed += (sender, e) => { failure = e; failed.Set(); };
            _provider.StartBackgroundReauthentication(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            await _provider.StopBackgroundReauthenticationAsync();
            // The count after stopping is the baseline that the restarted reauthentication must
            // exceed.
            int count = (await _provider.GetLicenseAsync(false, false)).AuthenticationCount.Value;
            _provider.StartBackgroundReauthentication(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            // Polls the installed license until its count rises. Before a license can be read, ?.
            // gives null, and null > count is false, so the wait continues.
            WaitUntil(() => _provider.GetLicenseAsync(false, false).Result?.AuthenticationCount > count);
            await _provider.DeauthenticateLicenseAsync(license);
            Assert.True(failed.Wait(TimeSpan.FromSeconds(30)));
            // The failure event carries the revocation as its exception.
            Assert.IsType<LicenseRevokedException>(failure.Exception);
            await _provider.StopBackgroundReauthenticationAsync();
        }

        [Fact]
        public async Task DeauthenticationGivesTheAuthenticationBack()
        {
            AuthenticatedLicense license = await _provider.AuthenticateKeyAsync(_server.Key(10));
            AuthenticationService service = new AuthenticationService();
            // The key allows one authentication and has used it, so 0 remain. Deauthentication
            // gives it back, leaving 1.
            Assert.Equal(0, await service.RemainingAuthenticationsAsync(_provider.Parameters, license.LicenseKey));
            await _provider.DeauthenticateLicenseAsync(license);
            Assert.False(await _provider.IsAuthenticatedAsync(license));
            Assert.Equal(1, await service.RemainingAuthenticationsAsync(_provider.Parameters, license.LicenseKey));
        }

        [Fact]
        public async Task LicensesAreInstalledExportedImportedAndUninstalled()
        {
            AuthenticatedLicense license = _provider.CreateUnauthenticatedLicense(_server.Key(11));
            license.ApplicationData = "<settings><edition>Pro</edition></settings>";
            // 500 characters make the first file longer than the one written over it.
            license.AuthenticationData = new string('x', 500);
            await _provider.InstallLicenseAsync(license);
            // a shorter license written over it leaves nothing of the longer one
            license.AuthenticationData = "short";
            await _provider.InstallLicenseAsync(license);
            AuthenticatedLicense installed = await _provider.GetLicenseAsync(false, false);
            // Comparing the serialized forms shows that the rewritten file holds exactly the short
            // license.
            Assert.Equal(_provider.WriteLicenseToString(license), _provider.WriteLicenseToString(installed));
            Assert.Equal(license.ApplicationData, installed.ApplicationData);

            // Exports to a temporary path outside the local folder, then reads it back.
            string exported = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lic");
            await _provider.WriteLicenseAsync(exported, installed);
            AuthenticatedLicense imported = await _provider.ReadLicenseAsync(exported);
            File.Delete(exported);
            Assert.Equal(_provider.WriteLicenseToString(license), _provider.WriteLicenseToString(imported));
            // Reading from a string gives back the same key that was written to it.
            Assert.Equal(license.LicenseKey, (await _provider.ReadLicenseFromStringAsync(_provider.WriteLicenseToString(license))).LicenseKey);

            await _provider.UninstallLicenseAsync();
            Assert.Null(await _provider.GetLicenseAsync());
        }

        [Fact]
        public async Task TheServerGivesTheProductInfoAndDataOfAKey()
        {
            string key = _server.Key(12, "Pro");
            Assert.Equal("Pro", await _provider.GetProductInfoAsync(key));
            Assert.Null(await _provider.GetAuthenticationDataAsync(key));
            // The key has never been authenticated, so its single authentication is still
            // available.
            Assert.Equal(1, await new AuthenticationService().RemainingAuthenticationsAsync(_provider.Parameters, key));
        }

        [Fact]
        public void AnOfflineActivationRequestIsAnUnauthenticatedLicenseForThisComputer()
        {
            AuthenticatedLicense license = _provider.CreateUnauthenticatedLicense(_server.Key(13));
            Assert.Equal(_provider.GetComputerID(), license.ComputerID);
            Assert.Equal(AuthenticatedLicenseStatus.Unauthenticated, _provider.ValidateLicense(license));
            // An unauthenticated license is written without a Signature element.
            Assert.DoesNotContain("Signature", _provider.WriteLicenseToString(license));
        }

        [Fact]
        public async Task TheStatusTextsComeFromTheLibrarysResources()
        {
            Assert.Equal("No license installed", _provider.GetLicenseStatusText(null));
            AuthenticatedLicense license = _provider.CreateUnauthenticatedLicense(_server.Key(14));
            _provider.ValidateLicense(license);
            Assert.Equal("Not authenticated", _provider.GetLicenseStatusText(license));
            Assert.Equal("Valid", _provider.GetLicenseStatusText(await _provider.AuthenticateKeyAsync(_server.Key(14))));
            // Every static string in LicenseResources must be non-empty. GetValue(null) works
            // because the properties are static.
            Assert.All(typeof(LicenseResources).GetProperties(), p => Assert.NotEmpty((string)p.GetValue(null)));
        }

        [Fact]
        public void EvaluationUsageIsCountedOncePerDayIfAsked()
        {
            // A fresh file name in isolated storage, so earlier runs leave no usage behind.
            string file = Guid.NewGuid().ToString("N") + ".eval";
            try
            {
                // Opened twice with true on the same day, the count stays at 1. Opened again with
                // false, it rises to 2.
                using (IsolatedStorageEvaluationMonitor monitor = new IsolatedStorageEvaluationMonitor(file, true, false))
                {
                    Assert.Equal(1, monitor.UsageCount);
                }
                using (IsolatedStorageEvaluationMonitor monitor = new IsolatedStorageEvaluationMonitor(file, true, false))
                {
                    Assert.Equal(1, monitor.UsageCount);
                }
                using (IsolatedStorageEvaluationMonitor monitor = new IsolatedStorageEvaluationMonitor(file, false, false))
                {
                    Assert.Equal(2, monitor.UsageCount);
                    // The first use is recorded as today's UTC date.
                    Assert.Equal(DateTime.UtcNow.Date, monitor.FirstUseDate.Date);
                }
            }
            finally
            {
                IsolatedStorageFile.GetUserStoreForApplication().DeleteFile(file);
            }
        }

        [Fact]
        public async Task TheAuthenticatedLicenseDialogInstallsAndUninstallsALicense()
        {
            AuthenticatedLicenseInstallDialog dialog = new AuthenticatedLicenseInstallDialog();
            Task<AuthenticatedLicense> shown = dialog.ShowAsync(_provider, null);
            // The prompt names the product given by the provider's parameters.
            Assert.Equal("Enter the authentication key for UWP Product and click Install.", Control<TextBlock>(dialog, "messageLabel").Text);
            Control<TextBox>(dialog, "keyText").Text = _server.Key(15);
            Press(dialog, "installButton");
            // Installing runs asynchronously, so the test waits until the status box shows Valid.
            WaitUntil(() => Control<TextBox>(dialog, "statusText").Text == "Valid");
            Press(dialog, "closeButton");
            // Closing completes ShowAsync with the installed license.
            AuthenticatedLicense license = await shown;
            Assert.Equal(AuthenticatedLicenseStatus.Valid, (await _provider.GetLicenseAsync()).Status);

            dialog = new AuthenticatedLicenseInstallDialog();
            shown = dialog.ShowAsync(_provider, license);
            // the uninstall is confirmed (the message box's first answer) and the key deauthenticated
            Press(dialog, "uninstallButton");
            // The uninstall also runs asynchronously. The status box reports the outcome once it
            // finishes.
            WaitUntil(() => Control<TextBox>(dialog, "statusText").Text == "No license installed");
            Press(dialog, "closeButton");
            // After an uninstall, the dialog returns null.
            Assert.Null(await shown);
            Assert.False(await _provider.IsAuthenticatedAsync(license));
            Assert.Null(await _provider.GetLicenseAsync());
        }

        [Fact]
        public async Task TheEncryptedLicenseDialogInstallsOnlyAValidKey()
        {
            EncryptedLicenseParameters parameters = new EncryptedLicenseParameters { ProductName = "UWP Encrypted Product", ProductPassword = "TEST" };
            EncryptedLicenseProvider provider = new EncryptedLicenseProvider(parameters, _licenseFile);
            string key = provider.GenerateKey(parameters, null, 16);
            EncryptedLicenseInstallDialog dialog = new EncryptedLicenseInstallDialog();
            Task<EncryptedLicense> shown = dialog.ShowAsync(provider, null);
            // The key is cut by two characters, so OK leaves the dialog open and the task
            // incomplete.
            Control<TextBox>(dialog, "keyText").Text = key.Substring(2);
            Press(dialog, "okButton");
            Assert.False(shown.IsCompleted);
            Control<TextBox>(dialog, "keyText").Text = key;
            Press(dialog, "okButton");
            Assert.Equal(16, (await shown).SerialNo);
            // The encrypted provider writes the bare key text as the file content, at the same
            // local path.
            Assert.Equal(key, File.ReadAllText(LicenseFilePath));

            dialog = new EncryptedLicenseInstallDialog();
            shown = dialog.ShowAsync(provider, provider.ValidateLicenseKey(key));
            // Opened with an existing license, the dialog shows that license's key.
            Assert.Equal(key, Control<TextBox>(dialog, "keyText").Text);
            Press(dialog, "uninstallButton");
            Assert.Null(await shown);
            // Uninstalling deletes the license file.
            Assert.False(File.Exists(LicenseFilePath));
        }
    }
}
