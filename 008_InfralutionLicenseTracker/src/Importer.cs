using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Office.Interop.Outlook;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Base class of the importers that read sales or evaluations from files for a distributor.
    /// </summary>
    /// <remarks>
    /// An importer's definition is kept as XML in the distributor's record: the root element names
    /// the importer class (e.g. CsvSalesImporter) and its child elements set the importer's
    /// properties.
    /// </remarks>
    public abstract class Importer
    {
        #region Member Variables

        private string _emailSubject;
        private string _emailFolder;
        private Distributor _distributor;

        #endregion

        #region Public Interface

        /// <summary>
        /// Read an importer from its XML definition
        /// </summary>
        /// <param name="definition">The XML definition</param>
        /// <param name="distributor">The distributor whose sales are imported</param>
        /// <returns>The importer, or null if the definition is empty</returns>
        public static Importer Load(string definition, Distributor distributor)
        {
            if (string.IsNullOrEmpty(definition)) return null;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(new StringReader(definition), settings))
            {
                reader.MoveToContent();
                Type type = typeof(Importer).Assembly.GetType(typeof(Importer).Namespace + "." + reader.LocalName);
                if (type == null || !typeof(Importer).IsAssignableFrom(type))
                {
                    throw new XmlException("Unknown importer: " + reader.LocalName);
                }
                Importer importer = (Importer)new XmlSerializer(type).Deserialize(reader);
                importer._distributor = distributor;
                return importer;
            }
        }

        /// <summary>
        /// The distributor whose sales are imported
        /// </summary>
        [XmlIgnore]
        public Distributor Distributor
        {
            get { return _distributor; }
        }

        /// <summary>
        /// The subject of the emails whose attachments this importer imports from Outlook. An
        /// importer without one takes no part in the Outlook import.
        /// </summary>
        public string EmailSubject
        {
            get { return _emailSubject; }
            set { _emailSubject = value; }
        }

        /// <summary>
        /// The path of the Outlook folder holding the emails (e.g. \Mailbox\Inbox\Sales), or null
        /// for the default inbox
        /// </summary>
        public string EmailFolder
        {
            get { return _emailFolder; }
            set { _emailFolder = value; }
        }

        /// <summary>
        /// Return true if the given email is one this importer imports: its subject contains the
        /// EmailSubject (in any case)
        /// </summary>
        public virtual bool Matches(MailItem item)
        {
            string subject = item.Subject;
            return !string.IsNullOrEmpty(_emailSubject) && subject != null &&
                   subject.IndexOf(_emailSubject, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Import the sales in the given file
        /// </summary>
        /// <param name="fileName">The file to import</param>
        /// <param name="progressForm">Shows the progress and allows cancelling</param>
        public abstract void Import(string fileName, SaleImportProgressForm progressForm);

        #endregion
    }
}
