using System;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// A license for a key authenticated on a computer by the authentication server, with the data the
    /// server gives with it and the status found by <see cref="AuthenticatedLicenseProvider.ValidateLicense"/>
    /// </summary>
    /// <remarks>
    /// The server signs the product name, the key, the computer ID and the expiry date (see the licensing
    /// library's AuthenticatedLicense); the other data is not signed.
    /// </remarks>
    public class AuthenticatedLicense : Infralution.Licensing.AuthenticatedLicense
    {
        private EncryptedLicense _encryptedLicense;

        /// <summary>
        /// Create an empty license (to read one into)
        /// </summary>
        public AuthenticatedLicense()
            : base(null, null, null)
        {
        }

        /// <summary>
        /// Create an unauthenticated license for a key on a computer
        /// </summary>
        public AuthenticatedLicense(string productName, string authenticationKey, string computerID, string applicationData)
            : base(productName, authenticationKey, computerID)
        {
            ApplicationData = applicationData;
        }

        /// <summary>
        /// The license key (the same as <see cref="Infralution.Licensing.AuthenticatedLicense.LicenseKey"/>)
        /// </summary>
        public string EncryptedLicenseKey
        {
            get { return _licenseKey; }
            set { _licenseKey = value; }
        }

        /// <summary>
        /// The data the server holds for the key
        /// </summary>
        public string AuthenticationData { get; set; }

        /// <summary>
        /// The data of the application sent with the authentication
        /// </summary>
        public string ApplicationData { get; set; }

        /// <summary>
        /// The date (UTC) the key was first authenticated
        /// </summary>
        public DateTime? FirstAuthenticationDate { get; set; }

        /// <summary>
        /// The date (UTC) the key was last authenticated
        /// </summary>
        public DateTime? LastAuthenticationDate { get; set; }

        /// <summary>
        /// The number of times the key has been authenticated on the computer
        /// </summary>
        public int? AuthenticationCount { get; set; }

        /// <summary>
        /// The number of users of a floating license (null if the license is not floating)
        /// </summary>
        public int? NumFloatingLicenses { get; set; }

        /// <summary>
        /// If set, whether the license is not valid in a remote desktop session
        /// </summary>
        public bool? BlockTerminalServices { get; set; }

        /// <summary>
        /// The status found when the license was last validated
        /// </summary>
        public AuthenticatedLicenseStatus Status { get; set; }

        /// <summary>
        /// True for a floating license
        /// </summary>
        public bool IsFloatingLicense
        {
            get { return NumFloatingLicenses.HasValue; }
        }

        /// <summary>
        /// The serial number of the key (once the license has been validated)
        /// </summary>
        public int SerialNo
        {
            get { return _encryptedLicense.SerialNo; }
        }

        /// <summary>
        /// Set the license given by the key, found when validating it
        /// </summary>
        internal void SetEncryptedLicense(EncryptedLicense license)
        {
            _encryptedLicense = license;
        }
    }
}
