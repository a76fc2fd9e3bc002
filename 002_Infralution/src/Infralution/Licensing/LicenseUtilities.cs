using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml;

namespace Infralution.Licensing
{
    /// <summary>
    /// Utility functions of the licensing library, and the license of the suite itself
    /// </summary>
    public static class LicenseUtilities
    {
        /// <summary>
        /// The parameters of the suite's own licenses: they hold the public server key only, so
        /// licenses for the suite can be checked here but not made
        /// </summary>
        private const string ILS_PARAMETERS =
            "<AuthenticatedLicenseParameters>" +
            "<EncryptedLicenseParameters><ProductName>ILS</ProductName></EncryptedLicenseParameters>" +
            "<AuthenticationServerURL>http://localhost:2142/AuthenticationService.asmx</AuthenticationServerURL>" +
            "<ServerRSAKeyValue>" +
            "<Modulus>3fMmSt/mUsNRxvNXSRGYTUV//qyuFWO00qSWh1sBDeLlOGnKx5FR53f59qXMllacmEY0Q1h8Uksdck6S9gun2Z6m" +
            "WMI6P1qbommweRb/rX0tR/pG5EamoUNGIxKnh82jOAfcn0RC6hEkUWuRXBI/r7C0guAKzGnF3ezsxJTpZH0=</Modulus>" +
            "<Exponent>AQAB</Exponent>" +
            "</ServerRSAKeyValue>" +
            "</AuthenticatedLicenseParameters>";

        private static AuthenticatedLicense _ilsLicense;

        /// <summary>
        /// The installed license of the suite if it is valid on this computer, otherwise null
        /// </summary>
        public static AuthenticatedLicense ILSLicense
        {
            get
            {
                // only a valid license is kept, so a license installed later is found
                if (_ilsLicense == null)
                {
                    AuthenticatedLicense license = new AuthenticatedLicenseProvider().ReadLicense(ILSLicenseFile);
                    if (AuthenticatedLicenseProvider.IsValid(license, ILSParameters))
                    {
                        _ilsLicense = license;
                    }
                }
                return _ilsLicense;
            }
        }

        /// <summary>
        /// The license parameters of the suite
        /// </summary>
        internal static AuthenticatedLicenseParameters ILSParameters
        {
            get { return (AuthenticatedLicenseParameters)ReadLicenseParameters(ILS_PARAMETERS); }
        }

        /// <summary>
        /// The file holding the license of the suite
        /// </summary>
        internal static string ILSLicenseFile
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                    @"\Infralution\Licenses\" + "ILS4.lic";
            }
        }

        /// <summary>
        /// The ID of this computer, which authenticated licenses are bound to
        /// </summary>
        internal static string ComputerID
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// Read license parameters from an XML reader
        /// </summary>
        /// <returns><see cref="AuthenticatedLicenseParameters"/> for an &lt;AuthenticatedLicenseParameters&gt;
        /// element, otherwise <see cref="EncryptedLicenseParameters"/></returns>
        public static EncryptedLicenseParameters ReadLicenseParameters(XmlReader reader)
        {
            reader.MoveToContent();
            EncryptedLicenseParameters parameters = (reader.LocalName == "AuthenticatedLicenseParameters")
                ? new AuthenticatedLicenseParameters()
                : new EncryptedLicenseParameters();
            parameters.Read(reader);
            return parameters;
        }

        /// <summary>
        /// Read license parameters from an XML string
        /// </summary>
        public static EncryptedLicenseParameters ReadLicenseParameters(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                return ReadLicenseParameters(reader);
            }
        }

        /// <summary>
        /// Return license parameters XML as a Visual Basic string expression
        /// </summary>
        public static string FormatVBParameters(string xml)
        {
            return string.Join(" & _" + Environment.NewLine,
                SplitLines(xml).Select(line => "\"" + line.Replace("\"", "\"\"") + "\""));
        }

        /// <summary>
        /// Return license parameters XML as a C# string expression
        /// </summary>
        public static string FormatCSParameters(string xml)
        {
            return string.Join(" +" + Environment.NewLine,
                SplitLines(xml).Select(line => "\"" + line.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
        }

        /// <summary>
        /// Split XML into lines of at most 72 characters for string literals
        /// </summary>
        private static List<string> SplitLines(string xml)
        {
            List<string> lines = new List<string>();
            string line = "";
            foreach (Match token in Regex.Matches(xml, "<[^>]*>|[^<]+"))
            {
                string text = token.Value;
                if (text.Trim().Length == 0) continue;
                for (int start = 0; start < text.Length; start += 64)
                {
                    string piece = text.Substring(start, Math.Min(64, text.Length - start));
                    if (line.Length + piece.Length > 72)
                    {
                        lines.Add(line);
                        line = "";
                    }
                    line += piece;
                }
            }
            lines.Add(line);
            return lines;
        }

        /// <summary>
        /// Create an RSA key with a new key pair, held in memory only
        /// </summary>
        public static RSACryptoServiceProvider CreateRSACryptoServiceProvider()
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);
            rsa.PersistKeyInCsp = false;
            return rsa;
        }

        /// <summary>
        /// Return an RSA key as configuration key text
        /// </summary>
        /// <param name="rsa">The key</param>
        /// <param name="includePrivateParameters">Include the private part of the key</param>
        public static string WriteConfigurationKey(RSACryptoServiceProvider rsa, bool includePrivateParameters)
        {
            return rsa.ToXmlString(includePrivateParameters);
        }

        /// <summary>
        /// Read an RSA key from configuration key text (with or without its private part)
        /// </summary>
        public static RSACryptoServiceProvider ReadConfigurationKey(string key)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.PersistKeyInCsp = false;
            rsa.FromXmlString(key);
            return rsa;
        }
    }
}
