using System.Xml;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The user's general settings for the License Tracker, saved in the user settings file after
    /// the column settings of each tab
    /// </summary>
    public class Settings
    {
        private static Settings _instance = new Settings();
        private bool _showSalesTotals;
        private bool _maintainStateOnSort;

        /// <summary>
        /// The settings of the current user
        /// </summary>
        public static Settings Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Should the sales and revenue totals be shown in the status bar
        /// </summary>
        public bool ShowSalesTotals
        {
            get { return _showSalesTotals; }
            set { _showSalesTotals = value; }
        }

        /// <summary>
        /// Should the trees keep their expanded and selected rows when they are sorted
        /// </summary>
        public bool MaintainStateOnSort
        {
            get { return _maintainStateOnSort; }
            set { _maintainStateOnSort = value; }
        }

        /// <summary>
        /// Load the settings from the Settings element at the reader's position, if there is one
        /// </summary>
        /// <param name="reader">The reader positioned after the tab settings</param>
        public static void Load(XmlReader reader)
        {
            if (reader.IsStartElement("Settings"))
            {
                Settings settings = new Settings();
                settings.ShowSalesTotals = reader.GetAttribute("ShowSalesTotals") == "true";
                settings.MaintainStateOnSort = reader.GetAttribute("MaintainStateOnSort") == "true";
                reader.Skip();
                _instance = settings;
            }
        }

        /// <summary>
        /// Save the settings as a Settings element
        /// </summary>
        /// <param name="writer">The writer of the user settings file</param>
        public static void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Settings");
            writer.WriteAttributeString("ShowSalesTotals", XmlConvert.ToString(_instance.ShowSalesTotals));
            writer.WriteAttributeString("MaintainStateOnSort", XmlConvert.ToString(_instance.MaintainStateOnSort));
            writer.WriteEndElement();
        }
    }
}
