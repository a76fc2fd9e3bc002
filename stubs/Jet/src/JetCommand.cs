//
// STAND-IN: part of the Jet/Access engine stand-in on SQLite (see JetConnection.cs).  A command:
// its Jet SQL is translated when it runs, its parameters bind by position as Jet binds them.
//
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Jet
{
    /// <summary>
    /// A Jet SQL command
    /// </summary>
    public class JetCommand : DbCommand
    {
        private JetConnection _connection;
        private DbTransaction _transaction;
        // holds the parameter collection; the statement itself runs in a command made at execution
        private readonly SqliteCommand _parameterHolder = new SqliteCommand();

        /// <summary>The Jet SQL text</summary>
        public override string CommandText { get; set; }

        /// <summary>Time-out in seconds (not used)</summary>
        public override int CommandTimeout { get; set; }

        /// <summary>Only text commands are supported</summary>
        public override CommandType CommandType { get; set; } = CommandType.Text;

        /// <summary>Not used</summary>
        public override bool DesignTimeVisible { get; set; }

        /// <summary>Not used</summary>
        public override UpdateRowSource UpdatedRowSource { get; set; }

        /// <summary>The connection of the command</summary>
        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (JetConnection)value; }
        }

        /// <summary>The parameters, bound by position</summary>
        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameterHolder.Parameters; }
        }

        /// <summary>The transaction (the connection's own is used in any case)</summary>
        protected override DbTransaction DbTransaction
        {
            get { return _transaction; }
            set { _transaction = value; }
        }

        /// <summary>Nothing to cancel</summary>
        public override void Cancel()
        {
        }

        /// <summary>Create a parameter</summary>
        protected override DbParameter CreateDbParameter()
        {
            return new SqliteParameter();
        }

        /// <summary>Nothing to prepare</summary>
        public override void Prepare()
        {
        }

        private SqliteCommand PrepareSqlite()
        {
            if (_connection == null)
            {
                throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            }
            List<object> values = new List<object>();
            foreach (DbParameter parameter in Parameters)
            {
                values.Add(parameter.Value);
            }
            return Run(() => _connection.Prepare(CommandText, values));
        }

        /// <summary>Run a statement that returns no rows</summary>
        public override int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = PrepareSqlite())
            {
                return (cmd == null) ? 0 : Run(cmd.ExecuteNonQuery);
            }
        }

        /// <summary>Return the first column of the first row, or null</summary>
        public override object ExecuteScalar()
        {
            using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        /// <summary>Run a query</summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand cmd = PrepareSqlite();
            if (cmd == null)
            {
                return new JetDataReader(null, null);
            }
            return new JetDataReader(Run(() => cmd.ExecuteReader(behavior)), cmd);
        }

        /// <summary>
        /// Run a SQLite call, reporting its errors as the engine's
        /// </summary>
        internal static T Run<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (SqliteException e)
            {
                throw new JetException(e.Message, e);
            }
        }
    }
}
