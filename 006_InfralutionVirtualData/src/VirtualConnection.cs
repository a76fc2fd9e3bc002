using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Infralution.VirtualData
{
    /// <summary>
    /// A connection to a database through which <see cref="VirtualRecordset"/>s read and write their
    /// records.
    /// </summary>
    /// <remarks>
    /// The connection holds the current transaction, which every command made through it joins, and
    /// keeps track of the recordsets created on it so that they can all be refreshed together.
    /// </remarks>
    public class VirtualConnection
    {
        private DbConnection _connection;
        private DbTransaction _transaction;
        private List<WeakReference> _recordsets = new List<WeakReference>();
        private int _writeCount;

        /// <summary>
        /// Create a virtual connection over an open database connection
        /// </summary>
        /// <param name="connection">The database connection</param>
        public VirtualConnection(DbConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// The number of writes made through this connection. Records use it to tell whether their
        /// row may have been deleted since they last checked.
        /// </summary>
        public int WriteCount
        {
            get { return _writeCount; }
        }

        /// <summary>
        /// Begin a transaction that every following command on this connection joins
        /// </summary>
        public void BeginTransaction()
        {
            _transaction = _connection.BeginTransaction();
        }

        /// <summary>
        /// Commit the current transaction
        /// </summary>
        public void CommitTransaction()
        {
            _transaction.Commit();
            _transaction = null;
        }

        /// <summary>
        /// Roll back the current transaction
        /// </summary>
        public void RollbackTransaction()
        {
            _transaction.Rollback();
            _transaction = null;
            // rows written in the transaction are gone again
            _writeCount++;
        }

        /// <summary>
        /// Create a command in the current transaction
        /// </summary>
        /// <param name="sql">The SQL text, with a ? for each value</param>
        /// <param name="values">The values of the parameters, in the order of the ? marks</param>
        /// <returns>The new command</returns>
        public DbCommand CreateCommand(string sql, params object[] values)
        {
            DbCommand cmd = _connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = _transaction;
            foreach (object value in values)
            {
                DbParameter param = cmd.CreateParameter();
                param.Direction = ParameterDirection.Input;
                param.Value = (value == null) ? DBNull.Value : value;
                cmd.Parameters.Add(param);
            }
            return cmd;
        }

        /// <summary>
        /// Execute a statement that writes to the database
        /// </summary>
        /// <param name="sql">The SQL text, with a ? for each value</param>
        /// <param name="values">The values of the parameters</param>
        /// <returns>The number of rows affected</returns>
        public int Execute(string sql, params object[] values)
        {
            using (DbCommand cmd = CreateCommand(sql, values))
            {
                _writeCount++;
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Execute a query and return the first column of its first row
        /// </summary>
        /// <param name="sql">The SQL text, with a ? for each value</param>
        /// <param name="values">The values of the parameters</param>
        /// <returns>The value, or null if there is none</returns>
        public object ExecuteScalar(string sql, params object[] values)
        {
            using (DbCommand cmd = CreateCommand(sql, values))
            {
                object result = cmd.ExecuteScalar();
                return Convert.IsDBNull(result) ? null : result;
            }
        }

        /// <summary>
        /// Re-query every recordset created on this connection and notify their clients
        /// </summary>
        /// <param name="sync">Passed on to <see cref="VirtualRecordset.Refresh(bool)"/></param>
        public void RefreshRecordsets(bool sync)
        {
            foreach (VirtualRecordset recordset in LiveRecordsets())
            {
                recordset.Refresh(sync);
            }
        }

        /// <summary>
        /// Add a recordset to those refreshed by <see cref="RefreshRecordsets"/>
        /// </summary>
        internal void Register(VirtualRecordset recordset)
        {
            LiveRecordsets();
            _recordsets.Add(new WeakReference(recordset));
        }

        /// <summary>
        /// Return the recordsets still in use, dropping those that have been collected
        /// </summary>
        private List<VirtualRecordset> LiveRecordsets()
        {
            List<VirtualRecordset> result = new List<VirtualRecordset>();
            _recordsets.RemoveAll(delegate(WeakReference reference)
            {
                VirtualRecordset recordset = reference.Target as VirtualRecordset;
                if (recordset != null)
                {
                    result.Add(recordset);
                }
                return recordset == null;
            });
            return result;
        }
    }
}
