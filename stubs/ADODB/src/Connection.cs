//
// STAND-IN: ADO ("Microsoft ActiveX Data Objects", COM) cannot be had here, so this small managed
// replacement offers the members the suite calls, on the Jet engine stand-in (stubs/Jet): a
// Jet connection string opens a SQLite file, the Jet SQL runs through that engine's translation.
// Its objects are not COM objects.
//
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Jet;

namespace ADODB
{
    /// <summary>
    /// A connection to a database
    /// </summary>
    public interface Connection
    {
        /// <summary>Open the database of the connection string</summary>
        void Open(string ConnectionString, string UserID, string Password, int Options);
        /// <summary>Close the connection</summary>
        void Close();
        /// <summary>Run a statement; a query returns its rows</summary>
        Recordset Execute(string CommandText, out object RecordsAffected, int Options);
        /// <summary>Return schema information</summary>
        Recordset OpenSchema(SchemaEnum Schema, object Restrictions = null, object SchemaID = null);
    }

    /// <summary>
    /// A connection to a database
    /// </summary>
    public class ConnectionClass : Connection
    {
        private JetConnection _connection;

        /// <summary>The engine's connection (open only)</summary>
        internal JetConnection JetConnection
        {
            get
            {
                if (_connection == null)
                {
                    throw new InvalidOperationException("Operation is not allowed when the object is closed.");
                }
                return _connection;
            }
        }

        /// <summary>Open the database of the connection string</summary>
        public void Open(string ConnectionString, string UserID, string Password, int Options)
        {
            JetConnection connection = new JetConnection(ConnectionString);
            connection.Open();
            _connection = connection;
        }

        /// <summary>Close the connection</summary>
        public void Close()
        {
            JetConnection.Close();
            _connection = null;
        }

        /// <summary>Run a statement; a query returns its rows</summary>
        public Recordset Execute(string CommandText, out object RecordsAffected, int Options)
        {
            return Run(CommandText, new object[0], out RecordsAffected);
        }

        /// <summary>
        /// Run a statement with parameter values bound by position
        /// </summary>
        internal Recordset Run(string commandText, IList<object> values, out object recordsAffected)
        {
            using (DbCommand cmd = JetConnection.CreateCommand())
            {
                cmd.CommandText = commandText;
                foreach (object value in values)
                {
                    DbParameter parameter = cmd.CreateParameter();
                    parameter.Value = value ?? DBNull.Value;
                    cmd.Parameters.Add(parameter);
                }
                RecordsetClass records = new RecordsetClass();
                if (commandText.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                {
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        records.Load(this, null, reader);
                    }
                    recordsAffected = -1;
                }
                else
                {
                    recordsAffected = cmd.ExecuteNonQuery();
                }
                return records;
            }
        }

        /// <summary>Return schema information: adSchemaTables gives TABLE_NAME and TABLE_TYPE</summary>
        public Recordset OpenSchema(SchemaEnum Schema, object Restrictions = null, object SchemaID = null)
        {
            RecordsetClass records = new RecordsetClass();
            using (DataTableReader reader = JetConnection.GetSchema("Tables").CreateDataReader())
            {
                records.Load(this, null, reader);
            }
            return records;
        }
    }
}
