//
// STAND-IN: the Jet/Access engine (OLE DB provider Microsoft.Jet.OLEDB.4.0) cannot be had here, so
// this small engine on SQLite (Mono.Data.Sqlite) replaces it.  "Data Source=<path>" is a SQLite file
// at that path.  It runs the Jet SQL that the suite sends, translating only what SQLite lacks, and
// returns the CLR types Jet returns.  Its faces are System.Data.OleDb (stubs/Jet/OleDb) and ADODB
// (stubs/ADODB).  A SQL Server provider (SQLOLEDB) fails as with an unreachable server.
//
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Jet
{
    /// <summary>
    /// An error reported by the engine
    /// </summary>
    public class JetException : DbException
    {
        /// <summary>
        /// Create an error with the given message
        /// </summary>
        public JetException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// A connection to a Jet database (a SQLite file)
    /// </summary>
    public class JetConnection : DbConnection
    {
        private string _connectionString = "";
        private string _dataSource = "";
        private SqliteConnection _sqlite;
        private SqliteTransaction _transaction;

        static JetConnection()
        {
            JetFunctions.Register();
        }

        /// <summary>
        /// Create a closed connection with the given connection string
        /// </summary>
        public JetConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// The connection string: Provider=Microsoft.Jet.OLEDB.4.0;Data Source=path
        /// </summary>
        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value ?? ""; }
        }

        /// <summary>
        /// The SQLite connection underneath (open only)
        /// </summary>
        public SqliteConnection Sqlite
        {
            get { return _sqlite; }
        }

        /// <summary>The database name (Jet has none)</summary>
        public override string Database
        {
            get { return ""; }
        }

        /// <summary>The path of the database file</summary>
        public override string DataSource
        {
            get { return _dataSource; }
        }

        /// <summary>The version of the engine</summary>
        public override string ServerVersion
        {
            get { return "04.00.0000"; }
        }

        /// <summary>Open or closed</summary>
        public override ConnectionState State
        {
            get { return (_sqlite == null) ? ConnectionState.Closed : ConnectionState.Open; }
        }

        /// <summary>
        /// Return the value of a key of a connection string ("" when absent)
        /// </summary>
        public static string GetKey(string connectionString, string key)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && string.Equals(part.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(eq + 1).Trim().Trim('"');
                }
            }
            return "";
        }

        /// <summary>
        /// Open the database file named by Data Source
        /// </summary>
        public override void Open()
        {
            string provider = GetKey(_connectionString, "Provider");
            if (provider.StartsWith("SQLOLEDB", StringComparison.OrdinalIgnoreCase) || provider.StartsWith("SQLNCLI", StringComparison.OrdinalIgnoreCase))
            {
                throw new JetException("[DBNETLIB][ConnectionOpen (Connect()).]SQL Server does not exist or access denied.");
            }
            if (!provider.StartsWith("Microsoft.Jet.OLEDB", StringComparison.OrdinalIgnoreCase) && !provider.StartsWith("Microsoft.ACE.OLEDB", StringComparison.OrdinalIgnoreCase))
            {
                throw new JetException(string.Format("The '{0}' provider is not registered on the local machine.", provider));
            }
            string path = GetKey(_connectionString, "Data Source");
            if (Path.DirectorySeparatorChar == '/')
            {
                path = path.Replace('\\', '/');
            }
            if (!File.Exists(path))
            {
                throw new JetException(string.Format("Could not find file '{0}'.", path));
            }
            _dataSource = path;
            SqliteConnection sqlite = new SqliteConnection("Data Source=" + path);
            sqlite.Open();
            _sqlite = sqlite;
            ExecuteSqlite("PRAGMA foreign_keys = ON");
        }

        /// <summary>
        /// Close the connection
        /// </summary>
        public override void Close()
        {
            if (_sqlite != null)
            {
                _sqlite.Close();
                _sqlite = null;
                _transaction = null;
            }
        }

        /// <summary>
        /// Close the connection when disposed
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Jet has one database per file
        /// </summary>
        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Start a transaction
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            _transaction = Sqlite.BeginTransaction();
            return new JetTransaction(this, _transaction);
        }

        /// <summary>
        /// Called when a transaction ends
        /// </summary>
        internal void EndTransaction()
        {
            _transaction = null;
        }

        /// <summary>
        /// Create a command on this connection
        /// </summary>
        protected override DbCommand CreateDbCommand()
        {
            JetCommand command = new JetCommand();
            command.Connection = this;
            return command;
        }

        /// <summary>
        /// Return schema information: "Tables" lists the tables and views (TABLE_NAME, TABLE_TYPE)
        /// </summary>
        public override DataTable GetSchema(string collectionName)
        {
            if (!string.Equals(collectionName, "Tables", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The requested collection is not defined: " + collectionName);
            }
            DataTable table = new DataTable("Tables");
            table.Columns.Add("TABLE_CATALOG", typeof(string));
            table.Columns.Add("TABLE_SCHEMA", typeof(string));
            table.Columns.Add("TABLE_NAME", typeof(string));
            table.Columns.Add("TABLE_TYPE", typeof(string));
            using (SqliteCommand cmd = new SqliteCommand("SELECT name, type FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' ORDER BY name", Sqlite))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    table.Rows.Add(DBNull.Value, DBNull.Value, reader.GetString(0), reader.GetString(1).ToUpperInvariant());
                }
            }
            return table;
        }

        /// <summary>
        /// Run SQLite SQL on the connection
        /// </summary>
        internal int ExecuteSqlite(string sql)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, Sqlite, _transaction))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Prepare a Jet statement for SQLite: returns the SQLite command to run, or null when the
        /// statement was a change of table that SQLite cannot make in place and has been made here
        /// </summary>
        /// <param name="jetSql">The Jet statement</param>
        /// <param name="values">The parameter values, by position</param>
        internal SqliteCommand Prepare(string jetSql, IList<object> values)
        {
            if (_sqlite == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            int count;
            string sql = JetSql.TranslateTokens(jetSql, out count).Trim();
            if (values.Count < count)
            {
                throw new JetException("No value given for one or more required parameters.");
            }
            sql = TranslateStatement(sql);
            if (sql == null)
            {
                return null;
            }
            SqliteCommand cmd = new SqliteCommand(sql, Sqlite, _transaction);
            for (int i = 0; i < count; i++)
            {
                cmd.Parameters.Add(new SqliteParameter("@j" + i, ToSqlite(values[i])));
            }
            JetFunctions.Current = this;
            return cmd;
        }

        /// <summary>
        /// Convert a parameter value to the form the engine stores: dates as OLE Automation
        /// numbers, booleans as -1/0, enums as numbers
        /// </summary>
        internal static object ToSqlite(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is DateTime) return ((DateTime)value).ToOADate();
            if (value is bool) return (bool)value ? -1 : 0;
            if (value is Enum) return Convert.ToInt64(value);
            if (value is decimal) return (double)(decimal)value;
            return value;
        }

        private static readonly Regex _createTable = new Regex(@"^CREATE\s+TABLE\b", RegexOptions.IgnoreCase);
        private static readonly Regex _alterTable = new Regex(@"^ALTER\s+TABLE\s+(\[[^\]]+\]|\w+)\s+(ADD|DROP|ALTER)\s+(?:(COLUMN|CONSTRAINT)\s+)?(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex _dropIndex = new Regex(@"^DROP\s+INDEX\s+(\[[^\]]+\]|\w+)\s+ON\s+.*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Translate the data definition statements SQLite takes in another form
        /// </summary>
        private string TranslateStatement(string sql)
        {
            if (_createTable.IsMatch(sql))
            {
                string head;
                List<string> items = JetSql.SplitCreateTable(sql, out head);
                return JetSql.JoinCreateTable(head, items);
            }
            Match m = _dropIndex.Match(sql);
            if (m.Success)
            {
                return "DROP INDEX " + m.Groups[1].Value;
            }
            m = _alterTable.Match(sql);
            if (!m.Success)
            {
                return sql;
            }
            string table = m.Groups[1].Value.Trim('[', ']');
            string action = m.Groups[2].Value.ToUpperInvariant();
            string kind = m.Groups[3].Value.ToUpperInvariant();
            string rest = m.Groups[4].Value.Trim();
            bool constraint = (kind == "CONSTRAINT") || (kind == "" && JetSql.IsConstraint(rest));
            if (action == "ADD" && !constraint)
            {
                return string.Format("ALTER TABLE [{0}] ADD COLUMN {1}", table, JetSql.ColumnDefinition(rest));
            }
            if (action == "DROP" && !constraint)
            {
                return string.Format("ALTER TABLE [{0}] DROP COLUMN {1}", table, rest);
            }
            // SQLite cannot add or drop constraints or change a column in place, so the table is
            // made again with the change
            string name = JetSql.ItemName(rest);
            RebuildTable(table, items =>
            {
                if (action == "ADD")
                {
                    items.Add((kind == "CONSTRAINT" ? "CONSTRAINT " : "") + rest);
                    return;
                }
                int index = items.FindIndex(item => (constraint == JetSql.IsConstraint(item)) && string.Equals(JetSql.ItemName(item), name, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    throw new JetException(string.Format("'{0}' is not a {1} of table '{2}'.", name, constraint ? "constraint" : "column", table));
                }
                if (action == "DROP")
                {
                    items.RemoveAt(index);
                }
                else
                {
                    items[index] = rest;
                }
            });
            return null;
        }

        /// <summary>
        /// Make a table again with its definition changed, keeping its rows, indexes and triggers
        /// </summary>
        /// <param name="table">The table</param>
        /// <param name="change">Changes the items (columns and constraints) of its definition</param>
        private void RebuildTable(string table, Action<List<string>> change)
        {
            string createSql = null;
            List<string> extras = new List<string>();
            using (SqliteCommand cmd = new SqliteCommand("SELECT type, sql FROM sqlite_master WHERE tbl_name = @t COLLATE NOCASE AND sql IS NOT NULL", Sqlite, _transaction))
            {
                cmd.Parameters.Add(new SqliteParameter("@t", table));
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (reader.GetString(0) == "table") createSql = reader.GetString(1);
                        else extras.Add(reader.GetString(1));
                    }
                }
            }
            if (createSql == null)
            {
                throw new JetException(string.Format("Could not find table '{0}'.", table));
            }
            string head;
            List<string> items = JetSql.SplitCreateTable(createSql, out head);
            List<string> oldColumns = items.FindAll(item => !JetSql.IsConstraint(item)).ConvertAll(JetSql.ItemName);
            change(items);
            List<string> common = items.FindAll(item => !JetSql.IsConstraint(item)).ConvertAll(JetSql.ItemName);
            common.RemoveAll(column => !oldColumns.Exists(old => string.Equals(old, column, StringComparison.OrdinalIgnoreCase)));
            string columns = "[" + string.Join("], [", common.ToArray()) + "]";
            ExecuteSqlite("PRAGMA foreign_keys = OFF");
            ExecuteSqlite("SAVEPOINT jet_rebuild");
            try
            {
                ExecuteSqlite(JetSql.JoinCreateTable("CREATE TABLE [jet_rebuild]", items));
                ExecuteSqlite(string.Format("INSERT INTO [jet_rebuild] ({0}) SELECT {0} FROM [{1}]", columns, table));
                ExecuteSqlite(string.Format("DROP TABLE [{0}]", table));
                ExecuteSqlite(string.Format("ALTER TABLE [jet_rebuild] RENAME TO [{0}]", table));
                foreach (string extra in extras)
                {
                    try
                    {
                        ExecuteSqlite(extra);
                    }
                    catch (SqliteException)
                    {
                        // an index or trigger on a column that is gone goes with it
                    }
                }
                ExecuteSqlite("RELEASE jet_rebuild");
            }
            catch
            {
                ExecuteSqlite("ROLLBACK TO jet_rebuild");
                ExecuteSqlite("RELEASE jet_rebuild");
                throw;
            }
            finally
            {
                ExecuteSqlite("PRAGMA foreign_keys = ON");
            }
        }
    }

    /// <summary>
    /// A transaction on a Jet connection
    /// </summary>
    public class JetTransaction : DbTransaction
    {
        private readonly JetConnection _connection;
        private readonly SqliteTransaction _transaction;

        internal JetTransaction(JetConnection connection, SqliteTransaction transaction)
        {
            _connection = connection;
            _transaction = transaction;
        }

        /// <summary>The connection of the transaction</summary>
        protected override DbConnection DbConnection
        {
            get { return _connection; }
        }

        /// <summary>The isolation level</summary>
        public override IsolationLevel IsolationLevel
        {
            get { return IsolationLevel.ReadCommitted; }
        }

        /// <summary>Commit the transaction</summary>
        public override void Commit()
        {
            _transaction.Commit();
            _connection.EndTransaction();
        }

        /// <summary>Roll the transaction back</summary>
        public override void Rollback()
        {
            _transaction.Rollback();
            _connection.EndTransaction();
        }
    }
}
