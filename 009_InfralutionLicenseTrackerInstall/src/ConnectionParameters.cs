using System.Data.Common;

namespace Infralution.LicenseTracker.Installer
{
    /// <summary>
    /// The parameters of an OLE DB connection string, looked up by name regardless of case
    /// </summary>
    public class ConnectionParameters
    {
        private DbConnectionStringBuilder _parameters = new DbConnectionStringBuilder();

        /// <summary>
        /// Read the parameters of a connection string
        /// </summary>
        /// <param name="connectionString">the connection string ("Provider=...;Data Source=...")</param>
        public ConnectionParameters(string connectionString)
        {
            _parameters.ConnectionString = connectionString;
        }

        /// <summary>
        /// Gets the value of a parameter, or an empty string if the connection string has none
        /// </summary>
        /// <param name="name">the name of the parameter</param>
        public string this[string name]
        {
            get
            {
                object value;
                return _parameters.TryGetValue(name, out value) ? value.ToString() : "";
            }
        }
    }
}
