using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

namespace Infralution.Licensing.UWP
{
    /// <summary>
    /// The parameters of a product whose licenses are authenticated by an authentication server, as
    /// the licensing library reads them (&lt;AuthenticatedLicenseParameters&gt;), with the settings that
    /// the license provider of a UWP app checks
    /// </summary>
    public class AuthenticatedLicenseParameters : Infralution.Licensing.AuthenticatedLicenseParameters
    {
        /// <summary>
        /// If true an expired license is not valid
        /// </summary>
        public bool DisableExpiredLicenses { get; private set; }

        /// <summary>
        /// If true a license is not valid in a remote desktop session (unless the license itself says otherwise)
        /// </summary>
        public bool BlockTerminalServices { get; private set; }

        /// <summary>
        /// The public RSA key of the authentication server, which the session keys of requests are encrypted with
        /// </summary>
        public RSA ServerRSAProvider
        {
            get { return CreateProvider(ServerRSAKeyXml); }
        }

        /// <summary>
        /// Read the parameters from an XML reader positioned on the &lt;AuthenticatedLicenseParameters&gt;
        /// element.  The reader is left after the end of the element.
        /// </summary>
        public override void Read(XmlReader reader)
        {
            reader.MoveToContent();
            XElement element = (XElement)XNode.ReadFrom(reader);
            base.Read(element.CreateReader());
            DisableExpiredLicenses = (bool?)element.Element("DisableExpiredLicenses") ?? false;
            BlockTerminalServices = (bool?)element.Element("BlockTerminalServices") ?? false;
        }
    }
}
