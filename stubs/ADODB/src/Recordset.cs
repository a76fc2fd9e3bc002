//
// STAND-IN: part of the ADO stand-in (see Connection.cs): recordsets, read whole when opened (so
// RecordCount is the real count), updatable when they come from one table.
//
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Jet;

namespace ADODB
{
    /// <summary>
    /// The rows of a query
    /// </summary>
    public interface Recordset
    {
        /// <summary>True when past the last row</summary>
        bool EOF { get; }
        /// <summary>The fields of the current row</summary>
        Fields Fields { get; }
        /// <summary>The number of rows</summary>
        int RecordCount { get; }
        /// <summary>Move to the next row</summary>
        void MoveNext();
        /// <summary>Close the recordset</summary>
        void Close();
        /// <summary>Run a query on a connection</summary>
        void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options);
        /// <summary>Start a new row, stored by Update</summary>
        void AddNew(object FieldList, object Values);
        /// <summary>Store the new or changed row</summary>
        void Update(object Fields, object Values);
    }

    /// <summary>
    /// The rows of a query
    /// </summary>
    public class RecordsetClass : Recordset
    {
        private static readonly Regex _singleTable = new Regex(@"^\s*SELECT\s+(?!DISTINCT\b)(.*?\s+FROM\s+(\[[^\]]+\]|\w+))(?!.*\b(JOIN|GROUP|UNION)\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private ConnectionClass _connection;
        // the table the rows come from, when they can be updated
        private string _table;
        internal readonly List<string> Names = new List<string>();
        internal readonly List<string> DeclaredTypes = new List<string>();
        private readonly List<object[]> _rows = new List<object[]>();
        private readonly List<object> _rowIds = new List<object>();
        private int _position;
        private Dictionary<int, object> _changes;
        private bool _adding;

        /// <summary>Run a query on a connection</summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
        {
            ConnectionClass connection = (ConnectionClass)ActiveConnection;
            string sql = (string)Source;
            Match m = _singleTable.Match(sql);
            string table = null;
            if (m.Success)
            {
                table = m.Groups[2].Value.Trim('[', ']');
                sql = "SELECT rowid AS [jet_rowid], " + sql.Substring(m.Groups[1].Index);
            }
            using (DbCommand cmd = connection.JetConnection.CreateCommand())
            {
                cmd.CommandText = sql;
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    Load(connection, table, reader);
                }
            }
        }

        /// <summary>
        /// Read the rows of a reader; with a table, its first column is the rowid of each row
        /// </summary>
        internal void Load(ConnectionClass connection, string table, DbDataReader reader)
        {
            _connection = connection;
            _table = table;
            int first = (table == null) ? 0 : 1;
            for (int i = first; i < reader.FieldCount; i++)
            {
                Names.Add(reader.GetName(i));
                DeclaredTypes.Add(reader.GetDataTypeName(i));
            }
            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                _rowIds.Add(values[0]);
                object[] row = new object[Names.Count];
                Array.Copy(values, first, row, 0, row.Length);
                _rows.Add(row);
            }
        }

        /// <summary>True when past the last row</summary>
        public bool EOF
        {
            get { return _position >= _rows.Count; }
        }

        /// <summary>The fields of the current row</summary>
        public Fields Fields
        {
            get { return new FieldsClass(this); }
        }

        /// <summary>The number of rows</summary>
        public int RecordCount
        {
            get { return _rows.Count; }
        }

        /// <summary>Move to the next row</summary>
        public void MoveNext()
        {
            CheckCurrent();
            _position++;
        }

        /// <summary>Close the recordset</summary>
        public void Close()
        {
            _rows.Clear();
            _rowIds.Clear();
        }

        private void CheckCurrent()
        {
            if (EOF)
            {
                throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
            }
        }

        /// <summary>The value of a field of the current row</summary>
        internal object GetValue(int index)
        {
            CheckCurrent();
            object value;
            if (_changes != null && _changes.TryGetValue(index, out value))
            {
                return value ?? DBNull.Value;
            }
            return _rows[_position][index];
        }

        /// <summary>Change a field of the current row (stored by Update)</summary>
        internal void SetValue(int index, object value)
        {
            CheckCurrent();
            if (_table == null)
            {
                throw new InvalidOperationException("Current Recordset does not support updating.");
            }
            if (_changes == null)
            {
                _changes = new Dictionary<int, object>();
            }
            _changes[index] = value;
        }

        /// <summary>Start a new row, stored by Update</summary>
        public void AddNew(object FieldList, object Values)
        {
            object[] row = new object[Names.Count];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = DBNull.Value;
            }
            _rows.Add(row);
            _rowIds.Add(null);
            _position = _rows.Count - 1;
            _changes = new Dictionary<int, object>();
            _adding = true;
        }

        /// <summary>Store the new or changed row, then read it back (with its ID and defaults)</summary>
        public void Update(object Fields, object Values)
        {
            if (_changes == null)
            {
                return;
            }
            StringBuilder sql = new StringBuilder();
            List<object> values = new List<object>();
            foreach (KeyValuePair<int, object> change in _changes)
            {
                sql.Append(sql.Length == 0 ? "" : ", ").AppendFormat(_adding ? "[{0}]" : "[{0}] = ?", Names[change.Key]);
                values.Add(change.Value);
            }
            object dummy;
            if (_adding)
            {
                string columns = sql.ToString();
                string marks = string.Join(", ", values.ConvertAll(v => "?").ToArray());
                _connection.Run(values.Count == 0 ? string.Format("INSERT INTO [{0}] DEFAULT VALUES", _table)
                    : string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", _table, columns, marks), values, out dummy);
                _rowIds[_position] = ((RecordsetClass)_connection.Run("SELECT last_insert_rowid()", new object[0], out dummy))._rows[0][0];
            }
            else if (values.Count > 0)
            {
                values.Add(_rowIds[_position]);
                _connection.Run(string.Format("UPDATE [{0}] SET {1} WHERE rowid = ?", _table, sql), values, out dummy);
            }
            RecordsetClass stored = (RecordsetClass)_connection.Run(string.Format("SELECT * FROM [{0}] WHERE rowid = ?", _table), new object[] { _rowIds[_position] }, out dummy);
            _rows[_position] = stored._rows[0];
            _changes = null;
            _adding = false;
        }
    }

    /// <summary>
    /// The fields of the current row of a recordset
    /// </summary>
    public interface Fields : IEnumerable
    {
        /// <summary>A field by name (case-insensitive) or position</summary>
        Field this[object Index] { get; }
        /// <summary>The number of fields</summary>
        int Count { get; }
    }

    /// <summary>
    /// The fields of the current row of a recordset
    /// </summary>
    internal class FieldsClass : Fields
    {
        private readonly RecordsetClass _records;

        internal FieldsClass(RecordsetClass records)
        {
            _records = records;
        }

        public Field this[object Index]
        {
            get
            {
                string name = Index as string;
                int index = (name == null) ? Convert.ToInt32(Index) : _records.Names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                if (index < 0 || index >= _records.Names.Count)
                {
                    throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
                }
                return new FieldClass(_records, index);
            }
        }

        public int Count
        {
            get { return _records.Names.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return new FieldClass(_records, i);
            }
        }
    }

    /// <summary>
    /// A field of the current row of a recordset
    /// </summary>
    public interface Field
    {
        /// <summary>The value: DBNull for NULL, else of the column's CLR type</summary>
        object Value { get; set; }
        /// <summary>The column name</summary>
        string Name { get; }
        /// <summary>The column type</summary>
        DataTypeEnum Type { get; }
        /// <summary>The declared size</summary>
        int DefinedSize { get; }
        /// <summary>The size of the value</summary>
        int ActualSize { get; }
    }

    /// <summary>
    /// A field of the current row of a recordset
    /// </summary>
    internal class FieldClass : Field
    {
        private readonly RecordsetClass _records;
        private readonly int _index;

        internal FieldClass(RecordsetClass records, int index)
        {
            _records = records;
            _index = index;
        }

        public object Value
        {
            get { return _records.GetValue(_index); }
            set { _records.SetValue(_index, value); }
        }

        public string Name
        {
            get { return _records.Names[_index]; }
        }

        public DataTypeEnum Type
        {
            get
            {
                Type type = JetDataReader.TypeOf(_records.DeclaredTypes[_index]);
                if (type == typeof(int)) return DataTypeEnum.adInteger;
                if (type == typeof(short)) return DataTypeEnum.adSmallInt;
                if (type == typeof(byte)) return DataTypeEnum.adUnsignedTinyInt;
                if (type == typeof(bool)) return DataTypeEnum.adBoolean;
                if (type == typeof(decimal)) return DataTypeEnum.adCurrency;
                if (type == typeof(double)) return DataTypeEnum.adDouble;
                if (type == typeof(DateTime)) return DataTypeEnum.adDate;
                return (DeclaredSize > 0) ? DataTypeEnum.adVarWChar : DataTypeEnum.adLongVarWChar;
            }
        }

        // the size in a declared type such as NVARCHAR(50), else 0
        private int DeclaredSize
        {
            get
            {
                Match m = Regex.Match(_records.DeclaredTypes[_index] ?? "", @"\(\s*(\d+)");
                return m.Success ? int.Parse(m.Groups[1].Value) : 0;
            }
        }

        public int DefinedSize
        {
            get
            {
                switch (Type)
                {
                    case DataTypeEnum.adInteger: return 4;
                    case DataTypeEnum.adSmallInt: return 2;
                    case DataTypeEnum.adUnsignedTinyInt: return 1;
                    case DataTypeEnum.adBoolean: return 2;
                    case DataTypeEnum.adVarWChar: return DeclaredSize;
                    case DataTypeEnum.adLongVarWChar: return 536870910;
                    default: return 8;
                }
            }
        }

        public int ActualSize
        {
            get
            {
                object value = Value;
                if (value is DBNull) return 0;
                return (value is string) ? ((string)value).Length : DefinedSize;
            }
        }
    }
}
