using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Infralution.Licensing
{
    /// <summary>
    /// The parameters of a product whose licenses are authenticated by an authentication server
    /// </summary>
    /// <remarks>
    /// The XML element &lt;AuthenticatedLicenseParameters&gt; holds the encrypted license
    /// parameters of the keys, then the server settings.  The server RSA key signs the licenses
    /// the server issues; its public part is all an application needs to check them.
    /// </remarks>
    public class AuthenticatedLicenseParameters : EncryptedLicenseParameters
    {
        private string _serverRsaKeyXml;
        private List<XElement> _otherServerElements = new List<XElement>();

        /// <summary>
        /// The password that authorizes changes to the licenses held by the server
        /// </summary>
        public string AuthenticationPassword { get; set; }

        /// <summary>
        /// The URL of the authentication web service
        /// </summary>
        public string AuthenticationServerURL { get; set; }

        /// <summary>
        /// The number of computers a key may be authenticated on
        /// </summary>
        public int MaxAuthentications { get; set; }

        /// <summary>
        /// The RSA key of the authentication server as XML (created when first needed)
        /// </summary>
        internal string ServerRSAKeyXml
        {
            get
            {
                if (_serverRsaKeyXml == null)
                {
                    _serverRsaKeyXml = LicenseUtilities.WriteConfigurationKey(LicenseUtilities.CreateRSACryptoServiceProvider(), true);
                }
                return _serverRsaKeyXml;
            }
        }

        /// <summary>
        /// Read the parameters from an XML reader positioned on the &lt;AuthenticatedLicenseParameters&gt;
        /// element.  The reader is left after the end of the element.
        /// </summary>
        public override void Read(XmlReader reader)
        {
            reader.MoveToContent();
            XElement element = (XElement)XNode.ReadFrom(reader);
            SetDefaults();
            XElement encrypted = element.Element("EncryptedLicenseParameters");
            if (encrypted != null)
            {
                ReadElement(encrypted);
            }
            foreach (XElement e in element.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "EncryptedLicenseParameters": break;
                    case "AuthenticationPassword": AuthenticationPassword = e.Value; break;
                    case "AuthenticationServerURL": AuthenticationServerURL = e.Value.Trim(); break;
                    case "MaxAuthentications": MaxAuthentications = int.Parse(e.Value.Trim()); break;
                    case "ServerRSAKeyValue": _serverRsaKeyXml = e.ToString(SaveOptions.DisableFormatting); break;
                    default: _otherServerElements.Add(e); break;
                }
            }
        }

        /// <summary>
        /// Write the parameters element
        /// </summary>
        /// <param name="writer">The writer to write to (it is not closed)</param>
        /// <param name="includeGenerationParameters">Include the private keys and the server settings</param>
        public override void Write(XmlWriter writer, bool includeGenerationParameters)
        {
            ToElement(includeGenerationParameters, includeGenerationParameters).WriteTo(writer);
        }

        /// <summary>
        /// Return the parameters as an XML string
        /// </summary>
        /// <param name="includeGenerationParameters">Include the private key used to generate keys</param>
        /// <param name="includeServerParameters">Include what only the authentication server needs: the
        /// authentication password, the private part of the server key and the authentication limit</param>
        public string WriteToString(bool includeGenerationParameters, bool includeServerParameters)
        {
            return ToElement(includeGenerationParameters, includeServerParameters).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Add (or replace) the settings of this product in an authentication server settings file
        /// </summary>
        /// <param name="settingsFile">The file holding the settings of each product the server serves</param>
        /// <remarks>
        /// The file holds an &lt;AuthenticationServerSettings&gt; element with the full parameters of each
        /// product; it is created if it does not exist or is empty.
        /// </remarks>
        public void ConfigureServerSettings(string settingsFile)
        {
            XElement root = (File.Exists(settingsFile) && new FileInfo(settingsFile).Length > 0)
                ? XElement.Load(settingsFile)
                : new XElement("AuthenticationServerSettings");
            foreach (XElement product in root.Elements("AuthenticatedLicenseParameters"))
            {
                XElement encrypted = product.Element("EncryptedLicenseParameters");
                if (encrypted != null && (string)encrypted.Element("ProductName") == ProductName)
                {
                    product.Remove();
                    break;
                }
            }
            root.Add(ToElement(true, true));
            root.Save(settingsFile);
        }

        /// <summary>
        /// Set the values of a new parameter set
        /// </summary>
        internal override void SetDefaults()
        {
            base.SetDefaults();
            AuthenticationPassword = null;
            AuthenticationServerURL = null;
            MaxAuthentications = 1;
            _serverRsaKeyXml = null;
            _otherServerElements.Clear();
        }

        /// <summary>
        /// Return the &lt;AuthenticatedLicenseParameters&gt; element for these parameters
        /// </summary>
        private XElement ToElement(bool includeGenerationParameters, bool includeServerParameters)
        {
            XElement element = new XElement("AuthenticatedLicenseParameters", ToElement(includeGenerationParameters));
            if (includeServerParameters)
            {
                element.Add(new XElement("AuthenticationPassword", AuthenticationPassword ?? ""),
                    new XElement("MaxAuthentications", MaxAuthentications));
            }
            element.Add(_otherServerElements,
                new XElement("AuthenticationServerURL", AuthenticationServerURL ?? ""),
                KeyElement("ServerRSAKeyValue", ServerRSAKeyXml, includeServerParameters));
            return element;
        }
    }
}
