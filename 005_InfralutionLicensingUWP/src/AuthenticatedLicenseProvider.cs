using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using System.Runtime.ExceptionServices;
using Windows.System.RemoteDesktop;
using Windows.Networking.Connectivity;
using Windows.UI.Xaml;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// Provides licensing using licenses that are authenticated with a license authentication server
    /// </summary>
    public class AuthenticatedLicenseProvider
    {
        #region Fields

        /// <summary>
        /// the parameters for this license provider
        /// </summary>
        private AuthenticatedLicenseParameters _parameters;
        /// <summary>
        /// the isolated storage file for this license provider
        /// </summary>
        private string _licenseFile;
        /// <summary>
        /// whether this is a floating license provider
        /// </summary>
        private bool _floatingLicenseProvider;
        /// <summary>
        /// the task (if any) for background reauthentication
        /// </summary>
        private Task _reauthenticationTask;
        /// <summary>
        /// the event to signal to stop background reauthentication
        /// </summary>
        private EventWaitHandle _stopReauthenticationEvent;
        /// <summary>
        /// the event to signal to stop background authentication checking
        /// </summary>
        private EventWaitHandle _stopAuthenticationCheckEvent;
        
        #endregion 

        #region Constructors and Destructors

        /// <summary>
        /// create a new instance of a license provider with the specified parameters
        /// </summary>
        /// <param name="parameters">the license parameters</param>
        /// <param name="licenseFile">the isolated storage file in which to store the license</param>
        /// <param name="floatingLicenseProvider">if set to <c>true</c> [floating license provider].</param>
        /// <exception cref="System.ArgumentNullException">if <paramref name="parameters"/> is not specified</exception>
        public AuthenticatedLicenseProvider(AuthenticatedLicenseParameters parameters, string licenseFile, bool floatingLicenseProvider)
        {
            // validate the parameters
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            _parameters = parameters;
            _licenseFile = licenseFile;
            _floatingLicenseProvider = floatingLicenseProvider;
        }

        /// <summary>
        /// create a new instance of a license provider with the specified parameters
        /// </summary>
        /// <param name="parameters">the license parameters</param>
        /// <param name="licenseFile">the isolated storage file in which to store the license</param>
        /// <exception cref="System.ArgumentNullException">if <paramref name="parameters"/> is not specified</exception>
        public AuthenticatedLicenseProvider(AuthenticatedLicenseParameters parameters, string licenseFile)
            : this(parameters, licenseFile, false)
        {
        }

        /// <summary>
        /// create a new instance of a license provider with the specified parameters
        /// </summary>
        /// <param name="xmlParameters">the license parameters as an XML string</param>
        /// <param name="licenseFile">the isolated storage file in which to store the license</param>
        /// <param name="floatingLicenseProvider">if set to <c>true</c> [floating license provider].</param>
        public AuthenticatedLicenseProvider(string xmlParameters, string licenseFile, bool floatingLicenseProvider)
        {
            // validate the parameters
            AuthenticatedLicenseParameters parameters = new AuthenticatedLicenseParameters();
            // ReadFromString parses the XML into the parameter set, and any parse error propagates
            // from this constructor.
            parameters.ReadFromString(xmlParameters);

            _parameters = parameters;
            _licenseFile = licenseFile;
            _floatingLicenseProvider = floatingLicenseProvider;
        }

        /// <summary>
        /// create a new instance of a license provider with the specified parameters
        /// </summary>
        /// <param name="xmlParameters">the license parameters as an XML string</param>
        /// <param name="licenseFile">the isolated storage file in which to store the license</param>
        public AuthenticatedLicenseProvider(string xmlParameters, string licenseFile)
            : this(xmlParameters, licenseFile, false)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// whether this is a floating license provider
        /// </summary>
        public bool FloatingLicenseProvider
        {
            get
            {
                return _floatingLicenseProvider;
            }
        }

        /// <summary>
        /// the license parameters in use
        /// </summary>
        public AuthenticatedLicenseParameters Parameters
        {
            get
            {
                return _parameters;
            }
        }

        #endregion

        #region Deprecated Authentication Methods

        /// <summary>
        /// Creates and returns an unauthenticated license object with the <see cref="AuthenticatedLicense.ComputerID"/>
        /// and <see cref="AuthenticatedLicense.ApplicationData"/> properties populated. You can use this method to
        /// create a new unauthenticated license in case you have not turned on <see cref="AuthenticatedLicenseParameters.ManageLicenses"/>
        /// or need to manage existing licenses.
        /// </summary>
        public virtual AuthenticatedLicense CreateUnauthenticatedLicense(string authenticationKey)
        {
            // The license has no signature until the server signs it, so ValidateLicense reports
            // it as Unauthenticated.
            return new AuthenticatedLicense(Parameters.ProductName, authenticationKey, GetComputerID(), GetApplicationData());
        }

        /// <summary>
        /// Authenticates (activates) the specified key with the license server and returns the result
        /// </summary>
        /// <param name="authenticationKey">the authentication key associated with the current license request</param>
        /// <param name="computerID">the ID of the computer that is being authenticated</param>
        /// <param name="applicationData">the application specific data</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the authentication data, of authentication fails null is returned</returns>
        public virtual async Task<AuthenticatedLicense> AuthenticateKeyOnComputerWithDataAsync(string authenticationKey, string computerID, string applicationData)
        {
            AuthenticatedLicense license = null;
            AuthenticationService authService = new AuthenticationService();
            string licenseXml = await authService.AuthenticateAsync(_parameters, computerID, authenticationKey, applicationData);
            // A null response means the server did not authenticate the key, and null is returned.
            if (licenseXml != null)
            {
                // The license read here is not validated, so its status is whatever the new object
                // starts with. AuthenticateKeyWithDataAsync validates it afterwards.
                license = await ReadLicenseFromStringAsync(licenseXml);
            }
            return license;
        }

        /// <summary>
        /// Authenticates (activates) the specified key with the license server and returns the result
        /// </summary>
        /// <param name="authenticationKey">the authentication key associated with the current license request</param>
        /// <param name="computerID">the ID of the computer that is being authenticated</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the authentication data, of authentication fails null is returned</returns>
        public virtual async Task<AuthenticatedLicense> AuthenticateKeyOnComputerAsync(string authenticationKey, string computerID)
        {
            return await AuthenticateKeyOnComputerWithDataAsync(authenticationKey, computerID, null);
        }

        /// <summary>
        /// Authenticates (activates) the specified key with the license server and returns the result
        /// </summary>
        /// <param name="authenticationKey">the authentication key associated with the current license request</param>
        /// <param name="applicationData">the application specific data</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the authentication data, of authentication fails null is returned</returns>
        public virtual async Task<AuthenticatedLicense> AuthenticateKeyWithDataAsync(string authenticationKey, string applicationData)
        {
            AuthenticatedLicense license = await AuthenticateKeyOnComputerWithDataAsync(authenticationKey, GetComputerID(), applicationData);
            if (license != null)
            {
                // Validation sets the license status, and the license is returned whatever that
                // status is. Callers must check IsValid or Status themselves.
                ValidateLicense(license);
            }
            return license;
        }

        /// <summary>
        /// Authenticates (activates) the specified key with the license server and returns the result
        /// </summary>
        /// <param name="authenticationKey">the authentication key associated with the current license request</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the authentication data, of authentication fails null is returned</returns>
        public virtual async Task<AuthenticatedLicense> AuthenticateKeyAsync(string authenticationKey)
        {
            return await AuthenticateKeyWithDataAsync(authenticationKey, GetApplicationData());
        }

        /// <summary>
        /// Atomically performs the equivalent of <see cref="AuthenticateKeyAsync"/> followed by
        /// <see cref="InstallLicenseAsync"/> using a mutex to ensure that only one application may
        /// perform the authentication and installation operations at once. This makes these two operations
        /// atomic ensuring that if two instance of the same appplication start up simultaneously that the 
        /// active count is not incremented twice.
        /// </summary>
        /// <param name="authenticationKey">the authentication key associated with the current license request</param>
        /// <param name="applicationData">the application specific data</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the authentication data, of authentication fails null is returned</returns>
        /// <remarks>
        /// A valid license is stored to the license file specified in the constructor.
        /// </remarks>
        public async Task<AuthenticatedLicense> AtomicAuthenticateAndInstallKeyWithDataAsync(string authenticationKey, string applicationData)
        {
            AuthenticatedLicense license = null;
            await Task.Run(() =>
            {
                // The mutex is acquired and released inside Task.Run so that the same worker
                // thread owns it throughout. The async calls are blocked on instead of awaited for
                // that reason. This keeps authentication and installation atomic across processes
                // that use the same product name.
                using (Mutex mutex = CreateLicenseMutex())
                {
                    if (!mutex.WaitOne(TimeSpan.FromSeconds(60)))
                    {
                        throw new TimeoutException("Unable to acquire Mutex");
                    }
                    try
                    {
                        // Result and Wait wrap failures in an AggregateException. That exception
                        // then reaches the caller of this method through the awaited Task.Run.
                        license = AuthenticateKeyWithDataAsync(authenticationKey, applicationData).Result;
                        if (IsValid(license))
                        {
                            // Only a license that IsValid accepts is written to disk. A refused or
                            // invalid result is still returned so the caller can inspect its
                            // status.
                            InstallLicenseAsync(license).Wait();
                        }
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            });
            return license;
        }

        /// <summary>
        /// Atomically performs the equivalent of <see cref="AuthenticateKeyAsync"/> followed by
        /// <see cref="InstallLicenseAsync"/> using a mutex to ensure that only one application may
        /// perform the authentication and installation operations at once. This makes these two operations
        /// atomic ensuring that if two instance of the same appplication start up simultaneously that the 
        /// active count is not incremented twice.
        /// </summary>
        /// <param name="authenticationKey">the authentication key associated with the current license request</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the authentication data, of authentication fails null is returned</returns>
        /// <remarks>
        /// A valid license is stored to the license file specified in the constructor.
        /// </remarks>
        public async Task<AuthenticatedLicense> AtomicAuthenticateAndInstallKeyAsync(string authenticationKey)
        {
            return await AtomicAuthenticateAndInstallKeyWithDataAsync(authenticationKey, GetApplicationData());
        }

        /// <summary>
        /// Atomically performs the equivalent of <see cref="ReauthenticateWithDataAsync"/>
        /// followed by <see cref="InstallLicenseAsync"/> using a mutex to ensure that only one application may
        /// perform the authentication and installation operations at once. This makes these two operations
        /// atomic ensuring that if two instance of the same appplication start up simultaneously that the 
        /// active count is not incremented twice.
        /// </summary>
        /// <param name="license">the expired license requiring reauthentication</param>
        /// <param name="applicationData">the application specific data</param>
        /// <param name="allowReactivation">whether the license should be reactivated if it has expired</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the authentication data, of authentication fails null is returned</returns>
        /// <remarks>
        /// The new license is stored to the license file specified in the constructor.
        /// </remarks>
        /// <version>1.3.0</version>
        public async Task<AuthenticatedLicense> AtomicReauthenticateAndInstallLicenseWithDataAsync(AuthenticatedLicense license, string applicationData, bool allowReactivation)
        {
            await Task.Run(() =>
            {
                using (Mutex mutex = CreateLicenseMutex())
                {
                    if (!mutex.WaitOne(TimeSpan.FromSeconds(60)))
                    {
                        throw new TimeoutException("Unable to acquire Mutex");
                    }
                    try
                    {
                        if (license == null)
                        {
                            // A null license means the installed license file is used. It is read
                            // without validation, because validation follows immediately while the
                            // mutex is held.
                            license = GetLicenseAsync(false, false).Result;
                        }
                        if (license != null)
                        {
                            ValidateLicense(license);
                            // Only Valid and Expired licenses are sent for reauthentication. Any
                            // other status, such as a wrong computer or a bad signature, is
                            // reported as an AuthenticatedLicenseException carrying the status
                            // text.
                            if (license.Status == AuthenticatedLicenseStatus.Valid || license.Status == AuthenticatedLicenseStatus.Expired)
                            {
                                // A null result from the server leaves the installed file
                                // untouched, and null is returned.
                                license = ReauthenticateWithDataAsync(license, applicationData, allowReactivation).Result;
                                if (license != null)
                                {
                                    InstallLicenseAsync(license).Wait();
                                }
                            }
                            else
                            {
                                throw new AuthenticatedLicenseException(GetLicenseStatusText(license));
                            }
                        }
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            });
            return license;
        }

        /// <summary>
        /// Atomically performs the equivalent of <see cref="ReauthenticateAsync(AuthenticatedLicense,bool)"/>
        /// followed by <see cref="InstallLicenseAsync"/> using a mutex to ensure that only one application may
        /// perform the authentication and installation operations at once. This makes these two operations
        /// atomic ensuring that if two instance of the same appplication start up simultaneously that the 
        /// active count is not incremented twice.
        /// </summary>
        /// <param name="license">the expired license requiring reauthentication</param>
        /// <param name="allowReactivation">whether the license should be reactivated if it has expired</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the authentication data, of authentication fails null is returned</returns>
        /// <remarks>
        /// The new license is stored to the license file specified in the constructor.
        /// </remarks>
        /// <version>1.3.0</version>
        public async Task<AuthenticatedLicense> AtomicReauthenticateAndInstallLicenseAsync(AuthenticatedLicense license, bool allowReactivation)
        {
            return await AtomicReauthenticateAndInstallLicenseWithDataAsync(license, GetApplicationData(), allowReactivation);
        }


        /// <summary>
        /// Atomically performs the equivalent of <see cref="ReauthenticateWithDataAsync"/>
        /// followed by <see cref="InstallLicenseAsync"/> using a mutex to ensure that only one application may
        /// perform the authentication and installation operations at once. This makes these two operations
        /// atomic ensuring that if two instance of the same appplication start up simultaneously that the 
        /// active count is not incremented twice.
        /// </summary>
        /// <param name="applicationData">the application specific data</param>
        /// <returns>a new <see cref="AuthenticatedLicense"/> object containing the reauthentication data, if reauthentication fails null is returned</returns>
        /// <remarks>
        /// If no license exists then null is returned.  The new license is also stored to
        /// the license file specified in the constructor
        /// </remarks>
        public async Task<AuthenticatedLicense> AtomicReauthenticateAndInstallLicenseWithDataAsync(string applicationData)
        {
            return await AtomicReauthenticateAndInstallLicenseWithDataAsync(null, applicationData, false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks with the authentication server whether the specified license is still authenticated
        /// </summary>
        /// <param name="license">the license to check</param>
        /// <returns>true if the license is authenticated</returns>
        public virtual async Task<bool> IsAuthenticatedAsync(AuthenticatedLicense license)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            AuthenticationService authService = new AuthenticationService();
            // Only the key and computer ID are sent. The result depends on the server alone, not
            // on the local signature or expiry.
            return await authService.IsAuthenticatedAsync(_parameters, license.LicenseKey, license.ComputerID);
        }

        /// <summary>
        /// Returns true if the specified license is valid i.e. it has been authenticated and has not expired
        /// </summary>
        /// <param name="license">the license to check</param>
        public virtual bool IsValid(AuthenticatedLicense license)
        {
            if (license == null)
            {
                return false;
            }
            // This floating check comes before the status test, so a non-floating license is
            // rejected here even when its status is Valid.
            if (FloatingLicenseProvider && !license.IsFloatingLicense)
            {
                return false;
            }
            // An Expired license still counts as valid unless DisableExpiredLicenses is set. A
            // floating provider accepts only floating licenses, whatever their status.
            return (license.Status == AuthenticatedLicenseStatus.Valid ||
               (license.Status == AuthenticatedLicenseStatus.Expired && !_parameters.DisableExpiredLicenses)); 
        }

        /// <summary>
        /// Event raised when background reauthentication of the license fails
        /// </summary>
        public event BackgroundReauthenticationFailedHandler BackgroundReauthenticationFailed;

        /// <summary>
        /// Start a background task to reauthenticate the license on a regular basis
        /// </summary>
        /// <param name="reauthenticationInterval">the interval between reauthentication attempts</param>
        /// <param name="retryInterval">the interval between retry attempts in case of failure</param>
        public void StartBackgroundReauthentication(TimeSpan reauthenticationInterval, TimeSpan retryInterval)
        {
            // Only one background reauthentication task may run at a time. A second start before
            // StopBackgroundReauthenticationAsync throws.
            if (_reauthenticationTask != null)
            {
                throw new InvalidOperationException("Background reauthentication already in progress");
            }

            if (_stopReauthenticationEvent == null)
            {
                // The event is manual-reset, so once it is set it stays set. Any wait that starts
                // later then returns at once.
                _stopReauthenticationEvent = new EventWaitHandle(initialState: false, mode: EventResetMode.ManualReset);
            }
            // a stop of an earlier task left the event set: reset, so that this task runs until it is stopped
            _stopReauthenticationEvent.Reset();

            _reauthenticationTask = Task.Run(() => { BackgroundReauthenticationTask(reauthenticationInterval, retryInterval); });
        }

        /// <summary>
        /// Start a background task to reauthenticate the license on a regular basis
        /// </summary>
        public void StartBackgroundReauthentication()
        {
            // By default the license is reauthenticated once a day, and a failed attempt is
            // retried after five minutes.
            StartBackgroundReauthentication(TimeSpan.FromDays(1), TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// Stops any current background reauthenticiation task
        /// </summary>
        public async Task StopBackgroundReauthenticationAsync()
        {
            if (_reauthenticationTask != null)
            {
                // signal the task to stop and wiat for it to complete
                _stopReauthenticationEvent.Set();
                // Awaiting the task ensures the loop has fully exited before the field is cleared.
                // It also surfaces any exception the task threw.
                await _reauthenticationTask;

                // Clearing the field allows StartBackgroundReauthentication to be called again.
                _reauthenticationTask = null;
            }
        }

        /// <summary>
        /// Event raised when there is a problem with the authentication check and you have
        /// registered an event handler wiht <see cref="StartBackgroundAuthenticationCheck(AuthenticatedLicense)"/>
        /// </summary>
        public event EventHandler BackgroundAuthenticationCheckFailed;

        /// <summary>
        /// Start a task to periodically check the license is valid with the authentication server
        /// </summary>
        /// <param name="license">The license to check</param>
        /// <param name="retryInterval">The interval to wait between retry attempts (in seconds)</param>
        /// <param name="checkOnceOnly">whether to only call the license server once and then exit the background task</param>
        /// <remarks>
        /// This method should be called immediately after <see cref="AtomicAuthenticateAndInstallKeyAsync(string)"/>
        /// or <see cref="GetLicenseAsync(bool)"/> has been called and the status of the license is known to be <see cref="AuthenticatedLicenseStatus.Valid"/>
        /// </remarks>
        public void StartBackgroundAuthenticationCheck(AuthenticatedLicense license, int retryInterval, bool checkOnceOnly)
        {
            // The check is started only for a license whose status is currently Valid. Any other
            // license returns silently without starting a task.
            if (license == null || license.Status != AuthenticatedLicenseStatus.Valid)
            {
                return;
            }

            if (_stopAuthenticationCheckEvent == null)
            {
                // The stop event is created only once and is shared by every check task this
                // provider starts.
                _stopAuthenticationCheckEvent = new EventWaitHandle(initialState: false, mode: EventResetMode.ManualReset);
            }
            // a stop of earlier checks left the event set: reset, so that this check retries until it is stopped
            _stopAuthenticationCheckEvent.Reset();

            // The task is not tracked, so each call starts another independent check loop. All of
            // them are stopped together by StopBackgroundAuthenticationCheck.
            Task.Run(() => { AuthenticationCheckTask(license, retryInterval, checkOnceOnly); });
        }

        /// <summary>
        /// Start a task to periodically check the license is valid with the authentication server
        /// </summary>
        /// <param name="license">The license to check</param>
        /// <remarks>
        /// This method should be called immediately after <see cref="AtomicAuthenticateAndInstallKeyAsync(string)"/>
        /// or <see cref="GetLicenseAsync(bool)"/> has been called and the status of the license is known to be <see cref="AuthenticatedLicenseStatus.Valid"/>
        /// </remarks>
        public void StartBackgroundAuthenticationCheck(AuthenticatedLicense license)
        {
            // The default check retries every 300 seconds until the server is reached once, then
            // stops.
            StartBackgroundAuthenticationCheck(license, 300, true);
        }

        /// <summary>
        /// Stops any current background authentication check
        /// </summary>
        /// <version>5.6</version>
        public void StopBackgroundAuthenticationCheck()
        {
            if (_stopAuthenticationCheckEvent != null)
            {
                // signal the task to stop 
                _stopAuthenticationCheckEvent.Set();
            }
        }

        /// <summary>
        /// Reauthenticates the specified license with the Authentication Server and returns the updated licesne
        /// </summary>
        /// <param name="license">the license to reauthenticate</param>
        /// <param name="applicationData">the application specific data</param>
        /// <param name="allowReactivation">whether the license should be reactivated if it has expired</param>
        /// <returns>An updated license containing the new expiry date, or null if authentication fails</returns>
        /// <version>1.4.0</version>
        public virtual async Task<AuthenticatedLicense> ReauthenticateWithDataAsync(AuthenticatedLicense license, string applicationData, bool allowReactivation)
        {
            AuthenticatedLicense reauthenticatedLicense = null;
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            AuthenticationService authService = new AuthenticationService();
            // The stored authentication count is sent along with the reauthentication request.
            string licenseXml = await authService.ReauthenticateAsync(_parameters, license.ComputerID, license.LicenseKey, applicationData, allowReactivation, license.AuthenticationCount);
            if (licenseXml != null)
            {
                reauthenticatedLicense = await ReadLicenseFromStringAsync(licenseXml);
                // The new license is validated right away so its status reflects this computer and
                // the current time.
                ValidateLicense(reauthenticatedLicense);
            }
            return reauthenticatedLicense;
        }

        /// <summary>
        /// Reauthenticates the specified license with the Authentication Server and returns the updated licesne
        /// </summary>
        /// <param name="license">the license to reauthenticate</param>
        /// <param name="allowReactivation">whether the license should be reactivated if it has expired</param>
        /// <returns>An updated license containing the new expiry date, or null if authentication fails</returns>
        /// <version>1.4</version>
        public async Task<AuthenticatedLicense> ReauthenticateAsync(AuthenticatedLicense license, bool allowReactivation)
        {
            return await ReauthenticateWithDataAsync(license, GetApplicationData(), allowReactivation);
        }

        /// <summary>
        /// Reauthenticates the specified license with the Authentication Server and returns the updated licesne
        /// </summary>
        /// <param name="license">the license to reauthenticate</param>
        /// <returns>An updated license containing the new expiry date, or null if authentication fails</returns>
        public async Task<AuthenticatedLicense> ReauthenticateAsync(AuthenticatedLicense license)
        {
            return await ReauthenticateWithDataAsync(license, GetApplicationData(), false);
        }

        /// <summary>
        /// Gets the product information associated with the specified key
        /// </summary>
        /// <param name="authenticationKey">the authentication key</param>
        public virtual async Task<string> GetProductInfoAsync(string authenticationKey)
        {
            AuthenticationService authenticationService = new AuthenticationService();
            return await authenticationService.GetProductInfoAsync(_parameters, authenticationKey);
        }

        /// <summary>
        /// Returns the authentication data associated with the specified key
        /// </summary>
        /// <param name="authenticationKey">the authentication key</param>
        public virtual async Task<string> GetAuthenticationDataAsync(string authenticationKey)
        {
            AuthenticationService authenticationService = new AuthenticationService();
            return await authenticationService.GetAuthenticationDataAsync(_parameters, authenticationKey);
        }

        /// <summary>
        /// Validates the license key and signature and if valid creates the encrypted license object
        /// </summary>
        /// <param name="license">the license to verify</param>
        /// <returns>The result of the validation i.e. <see cref="AuthenticatedLicenseStatus.Valid"/> for a valid license</returns>
        public virtual AuthenticatedLicenseStatus ValidateLicense(AuthenticatedLicense license)
        {

            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            // by default the license object is always set to unvalidated here as it 
            // may have been reused
            license.Status = AuthenticatedLicenseStatus.Unvalidated;

            // verify that we have the correct license
            if ((license.ProductName != _parameters.ProductName) && (license.ProductName != null))
            {
                license.Status = AuthenticatedLicenseStatus.InvalidProduct;
                return license.Status;
            }

            // check that there is a license
            if (string.IsNullOrEmpty(license.Signature))
            {
                license.Status = AuthenticatedLicenseStatus.Unauthenticated;
                return license.Status;
            }

            // decode the license
            EncryptedLicenseProvider encryptedProvider = GetEncryptedLicenseProvider();
            EncryptedLicense encryptedLicense = encryptedProvider.ValidateLicenseKey(license.EncryptedLicenseKey);
            if (encryptedLicense == null)
            {
                license.Status = AuthenticatedLicenseStatus.InvalidKey;
                return license.Status;
            }

            // make sure the encrypted license is set on the authenticated license
            license.SetEncryptedLicense(encryptedLicense);            

            // now check the signature to ensure the data has not been tampered with
            if (!license.VerifySignature(_parameters))
            {
                license.Status = AuthenticatedLicenseStatus.InvalidSignature;
                return license.Status;
            }

            // verify we have is for for this computer
            if (!IsThisComputer(license.ComputerID))
            {
                license.Status = AuthenticatedLicenseStatus.InvalidComputer;
                return license.Status;
            }

            // check if we are running under terminal services and if this is not allowed
            bool blockTerminalServices = Parameters.BlockTerminalServices;
            if (license.BlockTerminalServices != null)
            {
                blockTerminalServices = license.BlockTerminalServices.Value;
            }
            if (blockTerminalServices && IsTerminalServicesClient())
            {
                license.Status = AuthenticatedLicenseStatus.TerminalServicesNotAllowed;
                return license.Status;
            }

            // A license with no ExpiryDate never expires. The comparison uses UTC because
            // ReadLicenseAsync converts every stored date to universal time.
            if (license.ExpiryDate != null)
            {
                // check if we have expired
                if (license.ExpiryDate.Value < DateTime.UtcNow)
                {
                    license.Status = AuthenticatedLicenseStatus.Expired;
                    return license.Status;
                }
            }

            license.Status = AuthenticatedLicenseStatus.Valid;
            return license.Status;
        }

        /// <summary>
        /// Gets the current <see cref="AuthenticatedLicense"/> object by reading an existing license
        /// from the license file specified in the constructor
        /// </summary>
        /// <param name="validateLicense">whether to validate the license</param>
        /// <param name="reauthenticateExpiredLicenses">whether to reauthenticate expired licenses</param>
        /// <returns>The license read from the license file, or null if there is none</returns>
        /// <remarks>
        /// If the license is validated and is not valid then an error message describing the status is displayed.
        /// A reauthenticated license is stored back to the license file.
        /// </remarks>
        /// <version>3.0</version>
        public virtual async Task<AuthenticatedLicense> GetLicenseAsync(bool validateLicense, bool reauthenticateExpiredLicenses)
        {
            // first determine where to read or write the license from
            string licenseFile = GetLicenseFilePath();

            // try to read an existing license first
            AuthenticatedLicense license = await ReadLicenseAsync(licenseFile);

            // With validateLicense false, the license is returned exactly as read, with whatever
            // status the object holds. No dialog is shown in that case.
            if ((license != null) && validateLicense)
            {
                ValidateLicense(license);
                // Check if we should reauthenticate an expired license
                if (license.Status == AuthenticatedLicenseStatus.Expired && reauthenticateExpiredLicenses)
                {
                    try
                    {
                        // reauthenticate and then reinstall the license
                        license = await ReauthenticateAsync(license, false);
                        if (IsValid(license))
                        {
                            // Only a license that passes IsValid replaces the file on disk.
                            await InstallLicenseAsync(license);
                        }
                    }
                    catch
                    {
                        // ignore errors as may be network connectivity etc
                    }
                }
                
                if (license != null)
                {
                    // This dialog appears for every invalid result, including an Expired license
                    // when DisableExpiredLicenses is set.
                    if (!IsValid(license))
                    {
                        await ShowInvalidStatusMessageAsync(license);
                    }
                }
            }
            return license;
        }

        /// <summary>
        /// Gets the current <see cref="AuthenticatedLicense"/> object by reading an existing license
        /// from the license file specified in the constructor
        /// </summary>
        /// <param name="returnValidLicensesOnly">Whether to return only valid licenses and parameters</param>
        [Obsolete("New applications should call GetLicense() or GetLicense(bool,bool) and check the status of the returned license")]
        public virtual async Task<AuthenticatedLicense> GetLicenseAsync(bool returnValidLicensesOnly)
        {
            AuthenticatedLicense license = await GetLicenseAsync(returnValidLicensesOnly, false);
            // A null license fails IsValid, so asking for valid licenses only returns null when no
            // file exists or the read failed.
            if (returnValidLicensesOnly && !IsValid(license))
            {
                license = null;
            }
            return license;
        }

        /// <summary>
        /// Gets the current <see cref="AuthenticatedLicense"/> object by reading an existing license
        /// from the license file specified in the constructor
        /// </summary>
        /// <remarks>
        /// This method is equivalent to calling <see cref="GetLicenseAsync(bool,bool)"/> with license validation
        /// and reauthentication of expired licenses turned on
        /// </remarks>
        public virtual async Task<AuthenticatedLicense> GetLicenseAsync()
        {
            return await GetLicenseAsync(true, true);
        }

        /// <summary>
        /// Install the license to isolated storage so that is will be valid the next time the
        /// application is started.
        /// </summary>
        /// <param name="license">the license to install</param>
        public virtual async Task InstallLicenseAsync(AuthenticatedLicense license)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            string licenseFilePath = GetLicenseFilePath();
            try
            {
                string licenseDir = Path.GetDirectoryName(licenseFilePath);
                // The directory is created first because WriteLicenseAsync(string, ...) looks up
                // the folder by path and needs it to exist.
                if (!Directory.Exists(licenseDir))
                {
                    Directory.CreateDirectory(licenseDir);
                }
                await WriteLicenseAsync(licenseFilePath, license);
            }
            catch (Exception e)
            {
                // Without HandleIOExceptions, the original exception propagates unchanged. With
                // it, the failure becomes an error dialog and the method completes normally.
                if (!LicenseUtilities.HandleIOExceptions) {
                    throw;
                }
                string errorMsg = string.Format(LicenseResources.WriteErrorMsg, e.Message, licenseFilePath);
                // we report nice errors here as there will be an exception via IsolatedStorage
                // otherwise e.g. Invalid Path (ERROR_INVALID_NAME - 0x7b)
                await   ShowErrorAsync(LicenseResources.WriteErrorTitle, errorMsg);
            }
        }

        /// <summary>
        /// De-authenticate the license on the server so that it is no longer considered active. This may be used
        /// in the case that an application wants to relinquish a floating license to allow someone else to re-use
        /// it or if you are uninstalling a single user license and want to make the license key available for 
        /// re-use
        /// </summary>
        /// <param name="license">the license to deauthenticate</param>
        public virtual async Task DeauthenticateLicenseAsync(AuthenticatedLicense license)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            AuthenticationService authenticationService = new AuthenticationService();
            await authenticationService.DeauthenticateAsync(_parameters, license.ComputerID, license.LicenseKey);
        }
        
        /// <summary>
        /// uninstall the local license file
        /// </summary>
        public virtual async Task UninstallLicenseAsync()
        {
            await LicenseUtilities.UninstallLicenseFileAsync(GetLicenseFilePath());
        }

        /// <summary>
        /// Read a license from a Xml Reader
        /// </summary>
        /// <param name="reader">the reader</param>
        /// <returns>The license that was read from the license file</returns>
        /// <remarks>
        /// When reading the Custom Data field the InnerXml of the first element present is returned as
        /// a string.  Any additional elements present are discarded (either Xml based or text based).
        /// </remarks>
        public virtual async Task<AuthenticatedLicense> ReadLicenseAsync(XmlReader reader)
        {
            AuthenticatedLicense license = null;
            try
            {
                // now read the file contents
                license = new AuthenticatedLicense();

                // The root element must be AuthenticatedLicense. Any other root throws, and with
                // HandleIOExceptions set that becomes an error message and a null result.
                reader.ReadStartElement("AuthenticatedLicense");
                // Each case must consume its whole element, either by reading the content or by
                // skipping it. Otherwise this loop would see the same start element again.
                while (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "ProductName":
                            license.ProductName = reader.ReadElementContentAsString();
                            break;

                        case "EncryptedLicenseKey":
                            license.EncryptedLicenseKey = reader.ReadElementContentAsString();
                            break;

                        case "ComputerID":
                            license.ComputerID = reader.ReadElementContentAsString();
                            break;

                        case "AuthenticationData":
                            license.AuthenticationData = ReadTextData(reader);
                            break;

                        case "ApplicationData":
                            license.ApplicationData = ReadTextData(reader);
                            break;

                        case "FirstAuthenticationDate":
                            // Dates are parsed with the invariant culture and converted to UTC.
                            // This matches the "u" format used by WriteLicense and the UTC
                            // comparisons in ValidateLicense.
                            license.FirstAuthenticationDate = DateTime.Parse(reader.ReadElementContentAsString(), CultureInfo.InvariantCulture).ToUniversalTime();
                            break;

                        case "LastAuthenticationDate":
                            license.LastAuthenticationDate = DateTime.Parse(reader.ReadElementContentAsString(), CultureInfo.InvariantCulture).ToUniversalTime();
                            break;

                        case "ExpiryDate":
                            license.ExpiryDate = DateTime.Parse(reader.ReadElementContentAsString(), CultureInfo.InvariantCulture).ToUniversalTime();
                            break;

                        case "AuthenticationCount":
                            license.AuthenticationCount = reader.ReadElementContentAsInt();
                            break;

                        case "NumFloatingLicenses":
                            license.NumFloatingLicenses = reader.ReadElementContentAsInt();
                            break;

                        case "BlockTerminalServices":
                            // bool.Parse accepts "True" and "False" regardless of case, which
                            // matches bool.ToString in WriteLicense. Any other text throws and
                            // fails the whole read.
                            license.BlockTerminalServices = bool.Parse(reader.ReadElementContentAsString());
                            break;

                        case "Signature":
                            license.Signature = reader.ReadElementContentAsString();
                            break;

                        // Skipping unknown elements lets newer license files, with extra fields,
                        // still be read.
                        default:
                            // ignore unknown tags for forward compatibility
                            reader.Skip();
                            break;
                    }
                }
                reader.ReadEndElement();
            }
            catch (Exception e)
            {
                if (!LicenseUtilities.HandleIOExceptions) {
                    throw;
                }
                // this can happen if the user manually updates the file or the file is from an old version
                string errorMsg = string.Format(LicenseResources.ReadXmlErrorMsg, e.Message);
                // we show the error here as deserialization errors will only cause the trial dialog to be shown
                await ShowErrorAsync(LicenseResources.ReadErrorTitle, errorMsg);
                // The error is shown and null is returned. A license file that cannot be parsed is
                // then handled the same as having no license.
                return null;
            }
            return license;
        }

        /// <summary>
        /// Read a license from a license file
        /// </summary>
        /// <param name="licenseFile">the license file to read the license from</param>
        /// <returns>The license on file if it could be read, null otherwise</returns>
        /// <remarks>
        /// When reading the Custom Data field the InnerXml of the first element present is returned as
        /// a string.  Any additional elements present are discarded (either Xml based or text based).
        /// </remarks>
        public virtual async Task<AuthenticatedLicense> ReadLicenseAsync(StorageFile licenseFile)
        {
            try
            {
                using (IRandomAccessStream readStream = await licenseFile.OpenAsync(FileAccessMode.Read))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Async is required because the file stream is read through the async
                    // XmlReader APIs.
                    settings.Async = true;    // Ensure we use only Async APIs
                    using (XmlReader reader = XmlReader.Create(readStream.AsStreamForRead(), settings))
                    {
                        return await ReadLicenseAsync(reader);
                    }
                }
            }
            catch (Exception e)
            {
                if (!LicenseUtilities.HandleIOExceptions)
                {
                    throw;
                }
                // this can happen if the user manually updates the file or the file is from an old version
                string errorMsg = string.Format(LicenseResources.ReadErrorMsg, e.Message, licenseFile.Path);
                // we show the error here as deserialization errors will only cause the trial dialog to be shown
                await ShowErrorAsync(LicenseResources.ReadErrorTitle, errorMsg);
            }
            return null;
        }

        /// <summary>
        /// Read a license from a license file
        /// </summary>
        /// <param name="licenseFilePath">the license file path to read the license from</param>
        /// <returns>The license on file if the license file exists, null otherwise</returns>
        /// <remarks>
        /// When reading the Custom Data field the InnerXml of the first element present is returned as
        /// a string.  Any additional elements present are discarded (either Xml based or text based).
        /// </remarks>
        public virtual async Task<AuthenticatedLicense> ReadLicenseAsync(string licenseFilePath)
        {
            // A missing file gives null with no message. Only a file that exists but cannot be
            // read produces an error dialog.
            if (File.Exists(licenseFilePath))
            {
                return await ReadLicenseAsync(await StorageFile.GetFileFromPathAsync(licenseFilePath));
            }
            return null;
        }

        /// <summary>
        /// Read a license from an XML string
        /// </summary>
        /// <param name="licenseXml">the Xml to deserialize</param>
        /// <returns>The license that was read from the Xml or null if there was an error</returns>
        public virtual async Task<AuthenticatedLicense> ReadLicenseFromStringAsync(string licenseXml)
        {
            // Parse errors in this string are handled by ReadLicenseAsync(XmlReader). They produce
            // a message and null only when HandleIOExceptions is set.
            using (StringReader stream = new StringReader(licenseXml))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                return await ReadLicenseAsync(reader);
            }
        }

        /// <summary>
        /// Writes the license to a an XML writer
        /// </summary>
        /// <param name="writer">the Xml writer</param>
        /// <param name="license">the license to write</param>
        /// <remarks>
        /// When writing the Custom Data field the DatawidthInnerXml is written to the file so either
        /// Xml based or text based serialization may be used for this field.
        /// </remarks>
        public virtual void WriteLicense(XmlWriter writer, AuthenticatedLicense license)
        {
            writer.WriteStartElement("AuthenticatedLicense");

            writer.WriteElementString("ProductName", license.ProductName);
            // The element is named EncryptedLicenseKey but is filled from LicenseKey.
            // ReadLicenseAsync reads it back into EncryptedLicenseKey.
            writer.WriteElementString("EncryptedLicenseKey", license.LicenseKey);
            writer.WriteElementString("ComputerID", license.ComputerID);
            // Null or empty optional fields are left out of the file entirely, so reading the file
            // back leaves those properties unset.
            if (!string.IsNullOrEmpty(license.AuthenticationData))
            {
                WriteTextData(writer, "AuthenticationData", license.AuthenticationData);
            }
            if (!string.IsNullOrEmpty(license.ApplicationData))
            {
                WriteTextData(writer, "ApplicationData", license.ApplicationData);
            }

            if (license.FirstAuthenticationDate != null)
            {
                // The "u" format writes a universal sortable time ending in Z, which
                // ReadLicenseAsync parses back with DateTime.Parse.
                writer.WriteElementString("FirstAuthenticationDate", license.FirstAuthenticationDate.Value.ToString("u"));
            }

            if (license.LastAuthenticationDate != null)
            {
                writer.WriteElementString("LastAuthenticationDate", license.LastAuthenticationDate.Value.ToString("u"));
            }

            if (license.ExpiryDate != null)
            {
                writer.WriteElementString("ExpiryDate", license.ExpiryDate.Value.ToString("u"));
            }

            if (license.AuthenticationCount != null)
            {
                writer.WriteElementString("AuthenticationCount", license.AuthenticationCount.Value.ToString());
            }

            if (license.NumFloatingLicenses != null)
            {
                writer.WriteElementString("NumFloatingLicenses", license.NumFloatingLicenses.Value.ToString());
            }

            if (license.BlockTerminalServices != null)
            {
                writer.WriteElementString("BlockTerminalServices", license.BlockTerminalServices.Value.ToString());
            }

            // A license written without a signature reads back as Unauthenticated in
            // ValidateLicense.
            if (!string.IsNullOrEmpty(license.Signature))
            {
                writer.WriteElementString("Signature", license.Signature);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the license to a license file
        /// </summary>
        /// <param name="licenseFile">the license file path to write the license to</param>
        /// <param name="license">the license to write</param>
        public virtual async Task WriteLicenseAsync(StorageFile licenseFile, AuthenticatedLicense license)
        {
            try
            {
                using (IRandomAccessStream writeStream = await licenseFile.OpenAsync(FileAccessMode.ReadWrite))
                {
                    // discard any previous content so a shorter license leaves no trailing data
                    writeStream.Size = 0;
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = System.Text.Encoding.UTF8;
                    settings.Async = true; // use async write methods
                    using (XmlWriter writer = XmlWriter.Create(writeStream.AsStreamForWrite(), settings))
                    {
                        WriteLicense(writer, license);
                        // The writer is flushed asynchronously before it is disposed. The writer
                        // was created with Async set, so flushing asynchronously here avoids
                        // relying on a synchronous flush at disposal.
                        await writer.FlushAsync();
                    }
                }
            }
            catch (Exception e)
            {
                if (!LicenseUtilities.HandleIOExceptions)
                {
                    throw;
                }
                string errorMsg = string.Format(LicenseResources.WriteErrorMsg, e.Message, licenseFile.Path);
                await ShowErrorAsync(LicenseResources.WriteErrorTitle, errorMsg);
            }
        }

        /// <summary>
        /// Writes the license to a license file
        /// </summary>
        /// <param name="licenseFilePath">the license file path to write the license to</param>
        /// <param name="license">the license to write</param>
        public virtual async Task WriteLicenseAsync(string licenseFilePath, AuthenticatedLicense license)
        {
            StorageFile file;
            // The file is created in its existing folder if it is missing. The folder itself must
            // already exist, and InstallLicenseAsync ensures that.
            if (!File.Exists(licenseFilePath))
            {
                StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(Path.GetDirectoryName(licenseFilePath));
                file = await folder.CreateFileAsync(Path.GetFileName(licenseFilePath));
            }
            else
            {
                file = await Windows.Storage.StorageFile.GetFileFromPathAsync(licenseFilePath);
            }
            await WriteLicenseAsync(file, license);
        }

        /// <summary>
        /// Writes the license to a string
        /// </summary>
        /// <param name="license">the license to write</param>
        public virtual string WriteLicenseToString(AuthenticatedLicense license)
        {
            StringWriter stringWriter = new StringWriter();
            // The writer must be disposed before ToString is called, so that its output has been
            // flushed into the StringWriter.
            using (XmlWriter writer = XmlWriter.Create(stringWriter))
            {
                WriteLicense(writer, license);
            }
            return stringWriter.ToString();
        }

        /// <summary>
        /// the ID of the computer that we are running on
        /// </summary>
        public virtual string GetComputerID()
        {
            // The first host name of type DomainName serves as the computer ID. A machine with no
            // such host name gets "Unknown", so all such machines share that ID.
            return Windows.Networking.Connectivity.NetworkInformation.GetHostNames().FirstOrDefault(name => name.Type == Windows.Networking.HostNameType.DomainName)?.DisplayName ?? "Unknown";
        }

        /// <summary>
        /// determines if the computer id is for this computer
        /// </summary>
        /// <param name="computerID">the ID of the computer to compare</param>
        /// <returns>true if the ID matches this computer</returns>
        public virtual bool IsThisComputer(string computerID)
        {
            // The comparison ignores case. If an override of GetComputerID returns null, only a
            // null computer ID matches.
            return GetComputerID()?.Equals(computerID, StringComparison.OrdinalIgnoreCase) ?? computerID == null;           
        }

        /// <summary>
        /// any application specific data that should be sent to the Authentication Server when authenticating or reauthenticating a license
        /// </summary>
        public virtual string GetApplicationData()
        {
            // By default no application data is sent. Override this to attach data to
            // authentication and reauthentication requests.
            return null;
        }

        /// <summary>
        /// Displays an error dialog with the details of why the license was not valid
        /// </summary>
        /// <param name="license">the license which is not valid</param>
        /// <version>3.0</version>
        public virtual async Task ShowInvalidStatusMessageAsync(AuthenticatedLicense license)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            string title = LicenseResources.InvalidLicenseTitle;
            switch (license.Status)
            {
                case AuthenticatedLicenseStatus.TerminalServicesNotAllowed:
                    await ShowErrorAsync(title, LicenseResources.TerminalServicesNotAllowedMsg);
                    break;
                case AuthenticatedLicenseStatus.Unauthenticated:
                    await ShowErrorAsync(title, LicenseResources.UnauthenticatedLicenseMsg);
                    break;
                case AuthenticatedLicenseStatus.Expired:
                    // An Expired status is set only when ExpiryDate has a value, so Value is
                    // present for licenses that ValidateLicense has checked.
                    await ShowErrorAsync(title, string.Format(LicenseResources.LicenseExpiredMsg, license.ExpiryDate.Value.ToLocalTime()));
                    break;
                case AuthenticatedLicenseStatus.InvalidSignature:
                    await ShowErrorAsync(title, LicenseResources.InvalidSignatureMsg);
                    break;
                case AuthenticatedLicenseStatus.InvalidKey:
                    await ShowErrorAsync(title, string.Format(LicenseResources.InvalidKeyMsg, license.LicenseKey));
                    break;
                case AuthenticatedLicenseStatus.InvalidProduct:
                    await ShowErrorAsync(title, string.Format(LicenseResources.InvalidProductMsg, _parameters.ProductName, license.ProductName));
                    break;
                case AuthenticatedLicenseStatus.InvalidComputer:
                    await ShowErrorAsync(title, string.Format(LicenseResources.InvalidComputerMsg, license.ComputerID, GetComputerID()));
                    break;
                default:
                    // Statuses without their own message, such as Valid, show a dialog only for a
                    // non-floating license under a floating provider.
                    if (FloatingLicenseProvider && !license.IsFloatingLicense)
                    {
                        await ShowErrorAsync(title, LicenseResources.FloatingLicenseErrorTxt);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns some text describing the current status of the license
        /// </summary>
        /// <param name="license">the license to get the status of</param>
        public virtual string GetLicenseStatusText(AuthenticatedLicense license)
        {
            if (license == null)
            {
                return LicenseResources.StatusNoneTxt;
            }
            switch (license.Status)
            {
                case AuthenticatedLicenseStatus.InvalidComputer:
                    return LicenseResources.StatusInvalidComputerTxt;

                case AuthenticatedLicenseStatus.Unauthenticated:
                    return LicenseResources.StatusUnauthenticatedTxt;

                case AuthenticatedLicenseStatus.Expired:
                    return GetExpiredStatusText(license);

                case AuthenticatedLicenseStatus.InvalidSignature:
                    return LicenseResources.StatusInvalidSignatureTxt;

                case AuthenticatedLicenseStatus.InvalidKey:
                    return LicenseResources.StatusInvalidKeyTxt;

                case AuthenticatedLicenseStatus.InvalidProduct:
                    return LicenseResources.StatusInvalidProductTxt;

                case AuthenticatedLicenseStatus.Valid:
                    return GetValidStatusText(license);
            }

            // This covers statuses with no text of their own, such as Unvalidated and
            // TerminalServicesNotAllowed.
            return "Unknown";
        }

        /// <summary>
        /// create the encrypted license provider to be used by this license provider.  By default
        /// this method returns an EncrytedLicenseProvider with the same configuration
        /// as this one, overrride to provide a custom EncryptedLicenseProvider for
        /// this license provider
        /// </summary>
        public virtual EncryptedLicenseProvider GetEncryptedLicenseProvider()
        {
            // The provider is created anew on every call, with the same parameters and license
            // file as this provider.
            return new EncryptedLicenseProvider(_parameters, _licenseFile);
        }
        #endregion // Public Methods

        #region Protected Methods

        /// <summary>
        /// get the path to the license file
        /// </summary>
        protected virtual string GetLicenseFilePath()
        {
            // A null or empty license file name falls back to License.lic. The file always lives
            // in the app's local folder.
            string licenseFile = (string.IsNullOrEmpty(_licenseFile)) ? "License.lic" : _licenseFile;
            return Path.Combine(ApplicationData.Current.LocalFolder.Path, licenseFile);
        }

        /// <summary>
        /// write a piece of string data - if the data starts with a '<' it is
        /// treaded as XML, else a string element 'is created
        /// </summary>
        /// <param name="writer">the writer to write to</param>
        /// <param name="elementName">the name of the element to create</param>
        /// <param name="data">the custom data to write</param>
        protected virtual void WriteTextData(XmlWriter writer, string elementName, string data)
        {
            // Only data whose very first character is '<' is treated as XML. Leading whitespace
            // makes the whole value an escaped text element.
            if (data.StartsWith("<"))   // no whitespace characters allowed first - '<'
            {             
                //Input is valid XML
                //writing it as is will cause issues when serializing since we are
                //generating an XML document and manually writing the elements, when
                //we write in Xml it tries to nest documents and moves it up a level elsewhere
                //this means we need to create a secondary XML document with the content
                //and a new root and flag that it is already XML and then serialize that
                XmlDocument xml = new XmlDocument();
                // For example, data "<a>1</a>" for element ApplicationData becomes
                // <ApplicationData xml="True"><a>1</a></ApplicationData>. ReadTextData recognises
                // the xml attribute and returns the inner markup again. LoadXml throws if the
                // wrapped data is not well-formed XML.
                string xmlData = string.Format("<{0} xml=\"{2}\">{1}</{0}>", elementName, data, bool.TrueString);
                xml.LoadXml(xmlData);
                xml.WriteTo(writer);
            }
            else
            {
                writer.WriteElementString(elementName, data);
            }
        }

        /// <summary>
        /// read a piece of string data - returns the reader.InnerXml if Xml
        /// escaped, otherwise the content of the element as a string
        /// </summary>
        protected virtual string ReadTextData(XmlReader reader)
        {
            string data = null;
            // The attribute must equal bool.TrueString exactly, which is "True". Any other value,
            // or no attribute, reads the element as plain text.
            if (reader.GetAttribute("xml") == bool.TrueString)
            {
                // undo docapsulating in the Xml above
                data = reader.ReadInnerXml().Trim();
            }
            else
            {
                // This advances the reader past the element, which the read loop in
                // ReadLicenseAsync relies on.
                data = reader.ReadElementContentAsString();
            }
            return data;
        }
        #endregion // Protected Methods

        #region Private Methods

        /// <summary>
        /// get a string representing the status when the license is valid
        /// </summary>
        /// <param name="license">the license</param>
        /// <returns>license status string</returns>
        protected virtual string GetValidStatusText(AuthenticatedLicense license)
        {
            string status = null;
            if (FloatingLicenseProvider)
            {
                if (license.IsFloatingLicense)
                {
                    status = string.Format(LicenseResources.StatusValidFloatingTxt, license.NumFloatingLicenses.Value);
                }
                else
                {
                    status = LicenseResources.FloatingLicenseErrorTxt;
                }
            }
            else
            {
                status = LicenseResources.StatusValidTxt;
            }

            if (license.ExpiryDate != null)
            {
                DateTime localExpiry = license.ExpiryDate.Value.ToLocalTime();
                status += string.Format(LicenseResources.ExpiresTxt, localExpiry);
            }
            return status;
        }

        /// <summary>
        /// get a string representing the status when the license is expired
        /// </summary>
        /// <param name="license">the license</param>
        /// <returns>license status string</returns>
        protected virtual string GetExpiredStatusText(AuthenticatedLicense license)
        {
            // This is called only for the Expired status, which implies that ExpiryDate has a
            // value.
            DateTime localExpiry = license.ExpiryDate.Value.ToLocalTime();
            return string.Format(LicenseResources.StatusExpiredTxt, localExpiry);
        }

        /// <summary>
        /// show an error message
        /// </summary>
        protected virtual async Task ShowErrorAsync(string title, string message)
        {
            // The title is used as a format string, with the product name as argument {0}.
            await LicenseUtilities.ShowErrorAsync(string.Format(title, _parameters.ProductName), message);
        }

        /// <summary>
        /// Return whether this assembly is running under terminal services
        /// </summary>
        protected virtual bool IsTerminalServicesClient()
        {
            return InteractiveSession.IsRemote;
        }

        /// <summary>
        /// called when background reauthentication fails
        /// </summary>
        /// <param name="e">the reason for failure</param>
        protected virtual void OnBackgroundReauthenticationFailed(AuthenticatedLicenseException e)
        {
            // When a handler is attached, the handler alone decides what happens. The license is
            // neither uninstalled nor the application closed here.
            if (BackgroundReauthenticationFailed != null)
            {
                // if an event handler is attached then call this
                BackgroundReauthenticationFailed(this, new BackgroundReauthenticationFailedEventArgs(e));
            }
            else
            {
                // else by default uninstall the license and close the application
                UninstallLicenseAsync().Wait();
                // With no handler, the license is removed before the message, and the application
                // exits after it. The blocking waits keep these steps in that order.
                ShowErrorAsync(LicenseResources.AuthenticationErrorTitle, e.Message).Wait();
                // Shutdown the Current application
                Application.Current.Exit();
            }
        }

        /// <summary>
        /// create a mutex to use for locking licensing activity
        /// </summary>
        private Mutex CreateLicenseMutex()
        {
            // The mutex name is the product name, so every process using the same ProductName
            // shares this lock.
            string mutexName = Parameters.ProductName;
            // The mutex is not initially owned, so every caller must acquire it with WaitOne
            // before doing any work.
            return new Mutex(false, mutexName);
        }

        /// <summary>
        /// Atomically authenticates the current license or take reauthenticates non
        /// expired ones and returns the time remaining before the next reauthentication
        /// should take place if reauthentiction is successfull
        /// </summary>
        /// <param name="reauthenticationInterval">the interval between reauthentication attempts</param>
        /// <returns>the time before the next reauthentication check if successfull</returns>
        private TimeSpan AtomicBackgroundReauthenticate(TimeSpan reauthenticationInterval)
        {
            // The work runs synchronously on one thread because a Mutex is owned by the thread
            // that acquired it. ReleaseMutex must run on that same thread, which an await could
            // change. That is why the async calls inside are blocked on with Result and Wait.
            using (Mutex mutex = CreateLicenseMutex())
            {
                // If another process or thread holds the product mutex for more than 60 seconds,
                // this call gives up with a TimeoutException. The background loop treats that as a
                // transient failure and retries.
                if (!mutex.WaitOne(TimeSpan.FromSeconds(60)))
                {
                    throw new TimeoutException("Unable to acquire Mutex");
                }
                try
                {
                    // take ownership of any license we find here
                    AuthenticatedLicense license = GetLicenseAsync(validateLicense:false, reauthenticateExpiredLicenses:false).Result;
                    if (license != null)
                    {
                        ValidateLicense(license);

                        // we only ever do a background reauthentication if the license is valid and then there is no need to
                        // take ownership of an invalid license as it is expired and no-one else can be using it
                        // we have to be careful here as we don't know what the application provider is doing - may have ignored
                        // the status and retrurned the license, call ReauthenticateLicense etc
                        if (license.Status == AuthenticatedLicenseStatus.Valid || license.Status == AuthenticatedLicenseStatus.Expired)
                        {
                            // An interval of zero or less, or a license with no
                            // LastAuthenticationDate, skips the early return and always
                            // reauthenticates. Expired licenses also always reauthenticate.
                            if (license.Status == AuthenticatedLicenseStatus.Valid && reauthenticationInterval.Ticks > 0 && 
                                license.LastAuthenticationDate != null)
                            {
                                // we do not reauthenticate if the time since last authentication is less than the interval
                                // this is necessary as the application code might for example be holding the license for a long time
                                // and trying to update it before it exits
                                TimeSpan nowInterval = license.LastAuthenticationDate.Value + reauthenticationInterval - DateTime.UtcNow;
                                if (nowInterval.Ticks > 0)
                                {
                                    return nowInterval;
                                }
                            }
                            // Reauthentication here never allows reactivation. A null result means
                            // the server refused, and the file on disk is then left unchanged.
                            license = ReauthenticateAsync(license).Result;
                            if (license != null)
                            {
                                InstallLicenseAsync(license).Wait();
                            }
                        }
                        else
                        {
                            // this should never happen as we ignore background reauthentication if the licenese is not valid
                            throw new AuthenticatedLicenseException(GetLicenseStatusText(license));
                        }
                    }

                }
                finally
                {
                    // This release is reached only after WaitOne succeeded, because the timeout
                    // path throws before the try block.
                    mutex.ReleaseMutex();
                }
            }
            // This is reached after a reauthentication attempt, or when no license file exists. In
            // both cases the next attempt is scheduled a full interval later.
            return reauthenticationInterval;
        }

        /// <summary>
        /// Task that is called to perform background reauthentication
        /// </summary>
        /// <param name="reauthenticationInterval">the interval between reauthentication attempts</param>
        /// <param name="retryInterval">the interval between retry attempts in case of failure</param>
        private void BackgroundReauthenticationTask(TimeSpan reauthenticationInterval, TimeSpan retryInterval)
        {
            TimeSpan nextInterval = reauthenticationInterval;
            while (true)
            {
                try
                {
                    nextInterval = AtomicBackgroundReauthenticate(reauthenticationInterval);
                    // limit the time to wait before the next reauthentication attempt
                    if (nextInterval.TotalMilliseconds > int.MaxValue)
                    {
                        // This caps the value at int.MaxValue milliseconds (about 24.8 days):
                        // WaitOne(TimeSpan) rejects timeouts whose milliseconds exceed int.MaxValue.
                        nextInterval = TimeSpan.FromMilliseconds(int.MaxValue);
                    }
                }
                catch (AuthenticatedLicenseException e)
                {
                    OnBackgroundReauthenticationFailed(e);
                    break;
                }
                catch (Exception e)
                {
                    // The inner work is reached through Task.Result and Task.Wait, so an
                    // AuthenticatedLicenseException from it arrives wrapped in an
                    // AggregateException. Only the inner exception is checked. A license failure
                    // of this kind ends the loop, while any other error is treated as transient
                    // and retried.
                    if (e.InnerException is AuthenticatedLicenseException)
                    {
                        OnBackgroundReauthenticationFailed(e.InnerException as AuthenticatedLicenseException);
                        break;
                    }
                    if (retryInterval.Ticks > 0)
                    {
                        // WaitOne returns false when the retry interval runs out without a stop
                        // signal, so the loop retries at once. It returns true when a stop was
                        // requested; the code then falls through to the wait below. Because the
                        // event is manual-reset and stays set, that second wait also returns true
                        // at once and the loop exits.
                        if (!_stopReauthenticationEvent.WaitOne(retryInterval))
                        {
                            // failure occurred but we are still running, attempt reauthentication again
                            continue;
                        }
                    }
                    // otherwise fall through to wait for the next interval or stop if signaled
                }

                // thread is stopped when we are signaled
                if (nextInterval.Ticks <= 0 || _stopReauthenticationEvent.WaitOne(nextInterval))
                {
                    break;
                }
            }
        }

        // salt used for the authentication check request
        // need this to protect against dictionary attacks
        private static byte[] _salt = new byte[] {
                0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00
            };
        /// <summary>
        /// task to perform periodic license authentication checking 
        /// </summary>
        /// <param name="license">the license to check</param>
        /// <param name="retryInterval">the interval to wait in seconds when retrying if we cannot contact the authentication server</param>
        /// <param name="checkOnceOnly">whether to check once only and quit or to retry periodically</param>
        private void AuthenticationCheckTask(AuthenticatedLicense license, int retryInterval, bool checkOnceOnly)
        {
            // A retry interval of 0 means a single check with no repeat. Otherwise the loop waits
            // retryInterval seconds between attempts.
            bool repeat = retryInterval != 0;
            do
            {
                try
                {
                    // A false result from the server means the license is no longer authenticated.
                    // An exception, for example with no network, goes to the catch below and is
                    // retried.
                    if (!IsAuthenticatedAsync(license).Result)
                    {
                        UninstallLicenseAsync().Wait();
                        if (BackgroundAuthenticationCheckFailed == null)
                        {
                            // shutdown the current application
                            Application.Current.Exit();

                            // Show Error Message
                            ShowErrorAsync(LicenseResources.AuthenticationErrorTitle, LicenseResources.UnauthenticatedLicenseMsg).Wait();
                        }
                        else
                        {
                            BackgroundAuthenticationCheckFailed(this, new EventArgs());
                        }
                        // After a failed check the license has already been uninstalled, so the
                        // loop stops whichever reaction ran.
                        repeat = false;
                    }
                    else
                    {
                        // A successful check ends the loop only in check-once mode. Otherwise the
                        // license is checked again after each wait.
                        if (checkOnceOnly)
                        {
                            repeat = false;
                        }
                    }
                }
                catch
                {
                    // catch all exceptions to ensure the background thread does not die
                    // most likely errors are due to network outages etc so we can't do much
                    // about it and do not want to blow up the application
                }
            }
            while (repeat && !_stopAuthenticationCheckEvent.WaitOne(retryInterval * 1000));
        }

        #endregion
    }
}
