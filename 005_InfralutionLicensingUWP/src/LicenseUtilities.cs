using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using Windows.UI.Popups;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// Utility functions of the UWP licensing library: error messages, the license file and the
    /// encryption of the requests to the authentication server
    /// </summary>
    /// <remarks>
    /// A request carries the session key (base64 of the server's RSA PKCS#1 v1.5 encryption of the TripleDES
    /// key followed by its IV) and the arguments as the TripleDES encryption of the UTF-8 text
    /// &lt;Args&gt;&lt;name&gt;value&lt;/name&gt;...&lt;/Args&gt;; the server answers with the TripleDES
    /// encryption of UTF-8 text (see the licensing library's AuthenticationService).
    /// </remarks>
    public static class LicenseUtilities
    {
        /// <summary>
        /// The longest message shown in a message box
        /// </summary>
        private const int MaxMessageBoxText = 1000;

        /// <summary>
        /// If true (the default) errors reading and writing license files are shown to the user rather than thrown
        /// </summary>
        public static bool HandleIOExceptions { get; set; } = true;

        /// <summary>
        /// Show an error message
        /// </summary>
        public static async Task ShowErrorAsync(string title, string message)
        {
            await new MessageDialog(message, title).ShowAsync();
        }

        /// <summary>
        /// Delete a license file (if it exists)
        /// </summary>
        public static async Task UninstallLicenseFileAsync(string licenseFile)
        {
            try
            {
                File.Delete(licenseFile);
            }
            catch (Exception e)
            {
                if (!HandleIOExceptions) throw;
                await ShowErrorAsync(LicenseResources.UninstallErrorTitle, string.Format(LicenseResources.UninstallErrorMsg, e.Message, licenseFile));
            }
        }

        /// <summary>
        /// Return text cut to the length a message box shows
        /// </summary>
        public static string TruncateMessageBoxText(string text)
        {
            return (text.Length <= MaxMessageBoxText) ? text : text.Substring(0, MaxMessageBoxText) + "...";
        }

        /// <summary>
        /// Encrypt the arguments of a request (the values are written with the invariant culture)
        /// </summary>
        public static byte[] EncryptValues(CryptographicKey key, IBuffer iv, Hashtable values)
        {
            XElement args = new XElement("Args", values.Keys.Cast<string>().Select(name =>
                new XElement(name, Convert.ToString(values[name], CultureInfo.InvariantCulture))));
            byte[] data = Encoding.UTF8.GetBytes(args.ToString(SaveOptions.DisableFormatting));
            byte[] encrypted;
            CryptographicBuffer.CopyToByteArray(CryptographicEngine.Encrypt(key, CryptographicBuffer.CreateFromByteArray(data), iv), out encrypted);
            return encrypted;
        }

        /// <summary>
        /// Return the session key of a request: the key and IV encrypted with the server's public key
        /// </summary>
        public static string EncryptKeys(RSA serverRsa, IBuffer key, IBuffer iv)
        {
            byte[] keyBytes, ivBytes;
            CryptographicBuffer.CopyToByteArray(key, out keyBytes);
            CryptographicBuffer.CopyToByteArray(iv, out ivBytes);
            return Convert.ToBase64String(serverRsa.Encrypt(keyBytes.Concat(ivBytes).ToArray(), RSAEncryptionPadding.Pkcs1));
        }

        /// <summary>
        /// Decrypt the text of an answer
        /// </summary>
        public static string DecryptText(CryptographicKey key, IBuffer iv, byte[] data)
        {
            byte[] text;
            CryptographicBuffer.CopyToByteArray(CryptographicEngine.Decrypt(key, CryptographicBuffer.CreateFromByteArray(data), iv), out text);
            return Encoding.UTF8.GetString(text);
        }
    }
}
