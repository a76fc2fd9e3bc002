using System;
using System.Configuration;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using Infralution.VirtualData;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// The License Tracker database: its connection, the settings for building queries and the
    /// transaction that spans the records written together.
    /// </summary>
    /// <remarks>
    /// The settings come from the application configuration as the installer writes them
    /// (ConnectionString, DateFormat, WildCard and MaxLicenseKeyLength).
    /// </remarks>
    public static class LicenseDatabase
    {
        /// <summary>
        /// The schema version this program works with
        /// </summary>
        public const string SchemaVersion = "6.2";

        private static DbConnection _connection;
        private static VirtualConnection _virtualConnection;
        private static VirtualConnection _reportConnection;
        private static string _dateFormat;
        private static string _wildCard;
        private static int _maxLicenseKeyLength;

        /// <summary>
        /// Open the database named by the application configuration
        /// </summary>
        public static void Open()
        {
            string connectionString = AppSetting("ConnectionString", "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}");
            Open(string.Format(connectionString, DefaultDatabasePath),
                 AppSetting("DateFormat", "#{0:MM/dd/yyyy HH:mm:ss}#"),
                 AppSetting("WildCard", "%"),
                 int.Parse(AppSetting("MaxLicenseKeyLength", "255")));
        }

        /// <summary>
        /// Open the given database and check its schema
        /// </summary>
        /// <param name="connectionString">The OLE DB connection string</param>
        /// <param name="dateFormat">The format of date literals in queries</param>
        /// <param name="wildCard">The wild card of LIKE patterns</param>
        /// <param name="maxLicenseKeyLength">The maximum length of a license key</param>
        public static void Open(string connectionString, string dateFormat, string wildCard, int maxLicenseKeyLength)
        {
            Close();
            DbConnection connection = new OleDbConnection(connectionString);
            connection.Open();
            try
            {
                CheckSchema(new VirtualConnection(connection));
            }
            catch
            {
                connection.Close();
                throw;
            }
            _connection = connection;
            _virtualConnection = new VirtualConnection(connection);
            _reportConnection = new VirtualConnection(connection);
            _dateFormat = dateFormat;
            _wildCard = wildCard;
            _maxLicenseKeyLength = maxLicenseKeyLength;
        }

        /// <summary>
        /// Close the database
        /// </summary>
        public static void Close()
        {
            if (_connection != null)
            {
                _connection.Close();
                _connection = null;
                _virtualConnection = null;
                _reportConnection = null;
            }
        }

        /// <summary>
        /// True if the database is open
        /// </summary>
        public static bool IsOpen
        {
            get { return _connection != null; }
        }

        /// <summary>
        /// The default location of an Access database: beside the program if there is one,
        /// otherwise in the common application data folder
        /// </summary>
        public static string DefaultDatabasePath
        {
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License.mdb");
                if (!File.Exists(path))
                {
                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    path = Path.Combine(dir, @"Infralution\ILS\License.mdb");
                }
                return path;
            }
        }

        /// <summary>
        /// The connection that the recordsets of the views and dialogs use
        /// </summary>
        public static VirtualConnection VirtualConnection
        {
            get { return _virtualConnection; }
        }

        /// <summary>
        /// The connection that reports use, so that refreshing the views does not re-query them
        /// </summary>
        public static VirtualConnection ReportConnection
        {
            get { return _reportConnection; }
        }

        /// <summary>
        /// The wild card character of LIKE patterns
        /// </summary>
        public static string WildCard
        {
            get { return _wildCard; }
        }

        /// <summary>
        /// The maximum length of a license key
        /// </summary>
        public static int MaxLicenseKeyLength
        {
            get { return _maxLicenseKeyLength; }
        }

        /// <summary>
        /// Return the literal for the given date to use in a query
        /// </summary>
        public static string DateQueryString(DateTime date)
        {
            return string.Format(CultureInfo.InvariantCulture, _dateFormat, date);
        }

        /// <summary>
        /// Begin a transaction that every following write to the database joins
        /// </summary>
        public static void BeginTransaction()
        {
            _virtualConnection.BeginTransaction();
        }

        /// <summary>
        /// Commit the current transaction
        /// </summary>
        public static void CommitTransaction()
        {
            _virtualConnection.CommitTransaction();
        }

        /// <summary>
        /// Roll back the current transaction
        /// </summary>
        public static void RollbackTransaction()
        {
            _virtualConnection.RollbackTransaction();
        }

        /// <summary>
        /// Execute a statement on the database
        /// </summary>
        /// <param name="sql">The SQL text, with a ? for each value</param>
        /// <param name="values">The values of the parameters</param>
        internal static int Execute(string sql, params object[] values)
        {
            return _virtualConnection.Execute(sql, values);
        }

        /// <summary>
        /// Check that the database is a License Tracker database of this version
        /// </summary>
        private static void CheckSchema(VirtualConnection connection)
        {
            VirtualRecordset system = new VirtualRecordset(connection, "System", null, "SELECT * FROM [System]");
            string schema = (system.Count == 0) ? null : system[0]["Schema"] as string;
            string kind = (system.Count == 0) ? null : system[0]["SchemaKind"] as string;
            if (kind != "LicenseTracker" || schema == null || !schema.StartsWith(SchemaVersion))
            {
                throw new InvalidDataException(string.Format(
                    "The database is not a License Tracker database of version {0} (found {1} {2})",
                    SchemaVersion, kind, schema));
            }
        }

        /// <summary>
        /// Return an application setting, or the installer's default when it is not set
        /// </summary>
        private static string AppSetting(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
