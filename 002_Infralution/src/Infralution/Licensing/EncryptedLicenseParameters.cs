using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Infralution.Licensing
{
    /// <summary>
    /// The parameters used to generate and validate encrypted license keys for a product
    /// </summary>
    /// <remarks>
    /// The parameters are read from and written to XML (&lt;EncryptedLicenseParameters&gt;).  The
    /// generation parameters (the private part of the RSA key) are only written when asked for, so
    /// the runtime text can be pasted into an application.  Elements this class does not know are
    /// kept and written back.
    /// </remarks>
    public class EncryptedLicenseParameters
    {
        private string _rsaKeyXml;
        private List<XElement> _otherElements = new List<XElement>();

        /// <summary>
        /// Create a new parameter set with the default settings
        /// </summary>
        public EncryptedLicenseParameters()
        {
            SetDefaults();
        }

        /// <summary>
        /// The name of the product the keys are for
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// The password that keys for the product are encrypted with
        /// </summary>
        public string ProductPassword { get; set; }

        /// <summary>
        /// The number of check bytes in a key (7 to 31) - longer keys are harder to forge
        /// </summary>
        public int KeyStrength { get; set; }

        /// <summary>
        /// If true serial numbers are limited to 65535, which gives shorter keys
        /// </summary>
        public bool ShortSerialNo { get; set; }

        /// <summary>
        /// The text encoding of the keys
        /// </summary>
        internal TextEncoding TextEncoding { get; set; }

        /// <summary>
        /// If true the product info is covered by the checksum of the key, so a key whose product
        /// info has been altered is rejected
        /// </summary>
        public bool ChecksumProductInfo { get; set; }

        /// <summary>
        /// The largest serial number a key can carry
        /// </summary>
        public int MaxSerialNo
        {
            get { return ShortSerialNo ? ushort.MaxValue : int.MaxValue; }
        }

        /// <summary>
        /// Signatures of the parameters - kept and written back as read
        /// </summary>
        internal string DesignSignature { get; set; }

        /// <summary>
        /// Signatures of the parameters - kept and written back as read
        /// </summary>
        internal string RuntimeSignature { get; set; }

        /// <summary>
        /// The RSA key of the product as XML (created when first needed)
        /// </summary>
        internal string RSAKeyXml
        {
            get
            {
                if (_rsaKeyXml == null)
                {
                    _rsaKeyXml = LicenseUtilities.WriteConfigurationKey(LicenseUtilities.CreateRSACryptoServiceProvider(), true);
                }
                return _rsaKeyXml;
            }
        }

        /// <summary>
        /// Read the parameters from an XML reader positioned on the parameters element.  The reader
        /// is left after the end of the element.
        /// </summary>
        public virtual void Read(XmlReader reader)
        {
            reader.MoveToContent();
            ReadElement((XElement)XNode.ReadFrom(reader));
        }

        /// <summary>
        /// Read the parameters from an XML string into this instance
        /// </summary>
        public void ReadFromString(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                Read(reader);
            }
        }

        /// <summary>
        /// Write the parameters element
        /// </summary>
        /// <param name="writer">The writer to write to (it is not closed)</param>
        /// <param name="includeGenerationParameters">Include the private key used to generate keys</param>
        public virtual void Write(XmlWriter writer, bool includeGenerationParameters)
        {
            ToElement(includeGenerationParameters).WriteTo(writer);
        }

        /// <summary>
        /// Return the parameters as an XML string
        /// </summary>
        /// <param name="includeGenerationParameters">Include the private key used to generate keys</param>
        public string WriteToString(bool includeGenerationParameters)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                Write(writer, includeGenerationParameters);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Set the values of a new parameter set
        /// </summary>
        internal virtual void SetDefaults()
        {
            ProductName = null;
            ProductPassword = null;
            KeyStrength = 7;
            ShortSerialNo = true;
            TextEncoding = TextEncoding.Base32;
            ChecksumProductInfo = false;
            DesignSignature = null;
            RuntimeSignature = null;
            _rsaKeyXml = null;
            _otherElements.Clear();
        }

        /// <summary>
        /// Read the values from an &lt;EncryptedLicenseParameters&gt; element
        /// </summary>
        internal void ReadElement(XElement element)
        {
            SetDefaults();
            foreach (XElement e in element.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "ProductName": ProductName = e.Value; break;
                    case "ProductPassword": ProductPassword = e.Value; break;
                    case "RSAKeyValue": _rsaKeyXml = e.ToString(SaveOptions.DisableFormatting); break;
                    case "DesignSignature": DesignSignature = e.Value.Trim(); break;
                    case "RuntimeSignature": RuntimeSignature = e.Value.Trim(); break;
                    case "KeyStrength": KeyStrength = int.Parse(e.Value.Trim()); break;
                    case "ShortSerialNo": ShortSerialNo = bool.Parse(e.Value.Trim()); break;
                    case "TextEncoding": TextEncoding = (TextEncoding)Enum.Parse(typeof(TextEncoding), e.Value.Trim(), true); break;
                    case "ChecksumProductInfo": ChecksumProductInfo = bool.Parse(e.Value.Trim()); break;
                    default: _otherElements.Add(e); break;
                }
            }
        }

        /// <summary>
        /// Return the &lt;EncryptedLicenseParameters&gt; element for these parameters
        /// </summary>
        internal XElement ToElement(bool includeGenerationParameters)
        {
            XElement element = new XElement("EncryptedLicenseParameters",
                new XElement("ProductName", ProductName ?? ""),
                new XElement("ProductPassword", ProductPassword ?? ""),
                KeyElement("RSAKeyValue", RSAKeyXml, includeGenerationParameters));
            if (DesignSignature != null) element.Add(new XElement("DesignSignature", DesignSignature));
            if (RuntimeSignature != null) element.Add(new XElement("RuntimeSignature", RuntimeSignature));
            element.Add(new XElement("KeyStrength", KeyStrength),
                new XElement("ShortSerialNo", ShortSerialNo.ToString()),
                new XElement("TextEncoding", TextEncoding),
                new XElement("ChecksumProductInfo", ChecksumProductInfo.ToString()),
                _otherElements);
            return element;
        }

        /// <summary>
        /// Return an RSA key as an element of the given name, with or without its private part
        /// </summary>
        internal static XElement KeyElement(string name, string keyXml, bool includePrivate)
        {
            XElement key = XElement.Parse(keyXml);
            key.Name = name;
            if (!includePrivate)
            {
                key.Elements().Where(e => e.Name != "Modulus" && e.Name != "Exponent").Remove();
            }
            return key;
        }

        /// <summary>
        /// Return an RSA provider for a key held as XML (with any element name)
        /// </summary>
        internal static RSACryptoServiceProvider CreateProvider(string keyXml)
        {
            XElement key = XElement.Parse(keyXml);
            key.Name = "RSAKeyValue";
            foreach (XElement e in key.Elements())
            {
                e.Value = e.Value.Trim();
            }
            return LicenseUtilities.ReadConfigurationKey(key.ToString(SaveOptions.DisableFormatting));
        }
    }
}
