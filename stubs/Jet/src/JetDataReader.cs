//
// STAND-IN: part of the Jet/Access engine stand-in on SQLite (see JetConnection.cs).  Reads rows
// and gives each value the CLR type Jet gives it, by the declared type of its column: Int32 for
// integers (Jet has no 64-bit integers, so also COUNT and @@IDENTITY), Boolean for BIT, Decimal for
// MONEY, DateTime for DATETIME (kept as OLE Automation numbers), Int16, Byte, Double and String;
// MIN and MAX of a column give the type of that column.
// Columns of the same name from several tables are named "Table.Column", as Jet names them.
//
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Jet
{
    /// <summary>
    /// Reads the rows of a Jet query
    /// </summary>
    public class JetDataReader : DbDataReader
    {
        private static readonly Regex _minMax = new Regex(@"^(?:MIN|MAX)\(\s*\[?(\w+)\]?\s*\)$", RegexOptions.IgnoreCase);

        private readonly SqliteDataReader _reader;
        private readonly SqliteCommand _command;
        private string[] _names;
        private Type[] _types;

        /// <summary>
        /// Create a reader over a SQLite reader (null for a statement without rows) of a command
        /// </summary>
        public JetDataReader(SqliteDataReader reader, SqliteCommand command)
        {
            _reader = reader;
            _command = command;
        }

        /// <summary>
        /// The CLR type Jet gives a declared column type (null for an expression)
        /// </summary>
        public static Type TypeOf(string declaredType)
        {
            string type = (declaredType ?? "").ToUpperInvariant();
            int paren = type.IndexOf('(');
            if (paren >= 0) type = type.Substring(0, paren);
            switch (type.Trim())
            {
                case "": return null;
                case "BIT": case "LOGICAL": case "YESNO": case "BOOLEAN": return typeof(bool);
                case "MONEY": case "CURRENCY": case "DECIMAL": case "NUMERIC": return typeof(decimal);
                case "TINYINT": case "BYTE": return typeof(byte);
                case "SMALLINT": case "SHORT": return typeof(short);
                case "INT": case "INTEGER": case "LONG": case "COUNTER": return typeof(int);
                case "REAL": case "FLOAT": case "DOUBLE": return typeof(double);
                case "DATETIME": case "DATE": case "TIME": return typeof(DateTime);
                default: return typeof(string);
            }
        }

        /// <summary>
        /// The CLR type of a column named MIN(column) or MAX(column): that of the column, which SQLite
        /// does not declare for the result (null for another expression)
        /// </summary>
        private Type TypeOfMinMax(string name)
        {
            Match match = _minMax.Match(name);
            if (!match.Success) return null;
            using (SqliteCommand cmd = new SqliteCommand("SELECT p.type FROM sqlite_master m, pragma_table_info(m.name) p " +
                "WHERE m.type = 'table' AND p.name = ? COLLATE NOCASE", _command.Connection, _command.Transaction))
            {
                cmd.Parameters.Add(new SqliteParameter { Value = match.Groups[1].Value });
                return TypeOf(cmd.ExecuteScalar() as string);
            }
        }

        private void Describe()
        {
            if (_names != null) return;
            int count = FieldCount;
            _names = new string[count];
            _types = new Type[count];
            bool duplicates = false;
            for (int i = 0; i < count; i++)
            {
                _names[i] = _reader.GetName(i);
                _types[i] = TypeOf(_reader.GetDataTypeName(i)) ?? TypeOfMinMax(_names[i]);
                duplicates |= Array.FindIndex(_names, 0, i, n => string.Equals(n, _names[i], StringComparison.OrdinalIgnoreCase)) >= 0;
            }
            if (duplicates)
            {
                DataTable schema = _reader.GetSchemaTable();
                string[] names = (string[])_names.Clone();
                for (int i = 0; i < count; i++)
                {
                    string table = schema.Rows[i]["BaseTableName"] as string;
                    if (!string.IsNullOrEmpty(table) && Array.FindAll(names, n => string.Equals(n, names[i], StringComparison.OrdinalIgnoreCase)).Length > 1)
                    {
                        _names[i] = table + "." + names[i];
                    }
                }
            }
        }

        /// <summary>The value of a column as Jet gives it</summary>
        public override object GetValue(int ordinal)
        {
            Describe();
            if (_reader.IsDBNull(ordinal))
            {
                return DBNull.Value;
            }
            Type type = _types[ordinal];
            if (type == typeof(DateTime))
            {
                try
                {
                    return DateTime.FromOADate(_reader.GetDouble(ordinal));
                }
                catch (InvalidCastException)
                {
                    return JetFunctions.ToDateTime(_reader.GetString(ordinal));
                }
            }
            object value;
            try
            {
                value = _reader.GetValue(ordinal);
            }
            catch (OverflowException)
            {
                // Jet stores true as -1, which a Byte column keeps as 255
                long raw = _reader.GetInt64(ordinal);
                value = (type == typeof(byte)) ? (object)unchecked((byte)raw) : raw;
            }
            if (type == null)
            {
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                {
                    return (int)(long)value;
                }
                return value;
            }
            if (value.GetType() != type && value is IConvertible)
            {
                try
                {
                    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
                {
                    // a value of another kind than its column's is kept as it is
                }
            }
            return value;
        }

        /// <summary>The name of a column</summary>
        public override string GetName(int ordinal)
        {
            Describe();
            return _names[ordinal];
        }

        /// <summary>The position of a named column (case-insensitive)</summary>
        public override int GetOrdinal(string name)
        {
            Describe();
            int index = Array.FindIndex(_names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                throw new IndexOutOfRangeException(name);
            }
            return index;
        }

        /// <summary>The CLR type of a column</summary>
        public override Type GetFieldType(int ordinal)
        {
            Describe();
            Type type = _types[ordinal] ?? _reader.GetFieldType(ordinal);
            return (type == typeof(long)) ? typeof(int) : type;
        }

        /// <summary>The declared type of a column</summary>
        public override string GetDataTypeName(int ordinal)
        {
            return _reader.GetDataTypeName(ordinal);
        }

        /// <summary>The schema of the columns, with the names and types of this reader</summary>
        public override DataTable GetSchemaTable()
        {
            DataTable schema = _reader.GetSchemaTable();
            for (int i = 0; i < FieldCount; i++)
            {
                schema.Rows[i]["ColumnName"] = GetName(i);
                schema.Rows[i]["DataType"] = GetFieldType(i);
            }
            return schema;
        }

        /// <summary>The value of a column by position</summary>
        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        /// <summary>The value of a column by name</summary>
        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        /// <summary>Number of columns</summary>
        public override int FieldCount
        {
            get { return (_reader == null) ? 0 : _reader.FieldCount; }
        }

        /// <summary>Move to the next row</summary>
        public override bool Read()
        {
            return (_reader != null) && JetCommand.Run(_reader.Read);
        }

        /// <summary>Move to the next result</summary>
        public override bool NextResult()
        {
            _names = null;
            return (_reader != null) && _reader.NextResult();
        }

        /// <summary>Close the reader</summary>
        public override void Close()
        {
            if (_reader != null) _reader.Close();
        }

        /// <summary>True if the value is NULL</summary>
        public override bool IsDBNull(int ordinal)
        {
            return _reader.IsDBNull(ordinal);
        }

        /// <summary>Copy the values of the row</summary>
        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        /// <summary>Enumerate the rows</summary>
        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        /// <summary>Nesting depth</summary>
        public override int Depth
        {
            get { return 0; }
        }

        /// <summary>True if the query gave rows</summary>
        public override bool HasRows
        {
            get { return (_reader != null) && _reader.HasRows; }
        }

        /// <summary>True once closed</summary>
        public override bool IsClosed
        {
            get { return (_reader == null) || _reader.IsClosed; }
        }

        /// <summary>Rows changed by the statement</summary>
        public override int RecordsAffected
        {
            get { return (_reader == null) ? 0 : _reader.RecordsAffected; }
        }

        /// <summary>Typed read</summary>
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override Guid GetGuid(int ordinal) { return _reader.GetGuid(ordinal); }
        /// <summary>Typed read</summary>
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        /// <summary>Typed read</summary>
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }
        /// <summary>Typed read</summary>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        /// <summary>Typed read</summary>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
    }
}
