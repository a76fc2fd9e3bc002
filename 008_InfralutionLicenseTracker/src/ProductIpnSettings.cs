using System;
using System.Globalization;
using System.Xml;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The settings of a product that the IPN server reads (ipn.settings)
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// The fields written to the IPN settings, as the server's data library reads them
        /// </summary>
        private static readonly string[] IpnSettingsFields =
        {
            "ID", "Name", "LicenseType", "LicenseParameters", "Parent_ID", "IpnItemName", "IpnItemNumber", "IpnCurrency",
            "IpnCostPerUnit", "DefaultProductInfo", "DefaultAuthenticationData", "IpnCustomGenerator", "IpnIsUpgrade",
            "IpnPackageQuantity", "IpnEmailTemplate", "IpnDownloadLocation", "IpnDownloadPassword", "IpnPrerequisiteItemNumber",
            "KeyMaxAuthentications", "KeyMaxDeauthentications", "KeyNumFloatingLicenses", "KeyBlockTerminalServices",
            "KeyDetectClonedComputers", "ExpiryDays", "SetExpiryDateOnAuthentication", "Comments"
        };

        /// <summary>
        /// Add (or replace) this product in the settings of the IPN server
        /// </summary>
        /// <param name="settings">The settings: a &lt;Configure&gt; element holding a &lt;Product&gt;
        /// element for each product</param>
        public void ConfigureIpnSettings(XmlDocument settings)
        {
            XmlElement root = settings.DocumentElement;
            XmlElement element = settings.CreateElement("Product");
            foreach (string field in IpnSettingsFields)
            {
                object value = this[field];
                if (value == null || (value is string && ((string)value).Length == 0)) continue;
                if (field == "LicenseParameters")
                {
                    XmlDocument parameters = new XmlDocument();
                    parameters.LoadXml((string)value);
                    element.AppendChild(settings.ImportNode(parameters.DocumentElement, true));
                    continue;
                }
                string text;
                if (field == "LicenseType")
                {
                    text = ((LicenseType)Convert.ToInt32(value)).ToString();
                }
                else if (value is bool || field == "KeyBlockTerminalServices" || field == "KeyDetectClonedComputers")
                {
                    // the two key options are nullable TINYINT columns
                    text = Convert.ToBoolean(value).ToString();
                }
                else
                {
                    text = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                element.AppendChild(settings.CreateElement(field)).InnerText = text;
            }
            foreach (XmlElement product in root.SelectNodes("Product"))
            {
                if (product.SelectSingleNode("ID").InnerText == ID.ToString())
                {
                    root.ReplaceChild(element, product);
                    return;
                }
            }
            root.AppendChild(element);
        }
    }
}
