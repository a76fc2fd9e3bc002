using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;

namespace Infralution.VirtualData
{
    /// <summary>
    /// A bindable list of the records that a query returns.
    /// </summary>
    /// <remarks>
    /// The rows are read when they are first needed, with the <see cref="WhereClause"/>,
    /// <see cref="GroupByClause"/> and <see cref="SortField"/> applied. Changing one of these, or
    /// calling <see cref="Refresh()"/>, drops the rows and raises <see cref="ListChanged"/> (unless
    /// change notification is suspended), so that bound controls read them again.
    /// </remarks>
    public class VirtualRecordset : IBindingList, ITypedList
    {
        private VirtualConnection _connection;
        private string _tableName;
        private string _primaryKey;
        private string _query;
        private string _whereClause;
        private string _groupByClause;
        private string _sortField;
        private string _defaultSortField;
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _sortDirection;
        private List<string> _fieldNames;
        private string _fixedClause;
        private object[] _fixedValues = new object[0];
        private List<VirtualRecord> _records;
        private int _suspendCount;

        /// <summary>
        /// Raised when the records of the list change
        /// </summary>
        public event ListChangedEventHandler ListChanged;

        /// <summary>
        /// Create a recordset
        /// </summary>
        /// <param name="connection">The connection to read and write the records through</param>
        /// <param name="tableName">The table the records are written to</param>
        /// <param name="primaryKey">The primary key field of the table, or null for read-only records</param>
        /// <param name="query">The query without WHERE, GROUP BY and ORDER BY clauses</param>
        public VirtualRecordset(VirtualConnection connection, string tableName, string primaryKey, string query)
        {
            _connection = connection;
            _tableName = tableName;
            _primaryKey = primaryKey;
            _query = query;
            connection.Register(this);
        }

        #region Public Properties

        /// <summary>
        /// The connection the records are read and written through
        /// </summary>
        public VirtualConnection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// The table the records are written to
        /// </summary>
        public string TableName
        {
            get { return _tableName; }
        }

        /// <summary>
        /// The name of the primary key field
        /// </summary>
        public string PrimaryKey
        {
            get { return _primaryKey; }
        }

        /// <summary>
        /// The condition (the SQL after WHERE) the records must meet, or null for all records
        /// </summary>
        public string WhereClause
        {
            get { return _whereClause; }
            set
            {
                _whereClause = value;
                Refresh();
            }
        }

        /// <summary>
        /// The SQL after GROUP BY, or null
        /// </summary>
        public string GroupByClause
        {
            get { return _groupByClause; }
            set
            {
                _groupByClause = value;
                Refresh();
            }
        }

        /// <summary>
        /// The SQL after ORDER BY, or null
        /// </summary>
        public string SortField
        {
            get { return _sortField; }
            set
            {
                _sortField = value;
                _sortProperty = null;
                Refresh();
            }
        }

        /// <summary>
        /// The number of records
        /// </summary>
        public int Count
        {
            get { return Records.Count; }
        }

        /// <summary>
        /// Return the record at the given index
        /// </summary>
        public VirtualRecord this[int index]
        {
            get { return Records[index]; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Return the index of the record with the given primary key
        /// </summary>
        /// <param name="key">The key value, or a record whose key is used</param>
        /// <returns>The index of the record or -1 if it is not in the recordset</returns>
        public int FindUsingPrimaryKey(object key)
        {
            VirtualRecord record = key as VirtualRecord;
            if (record != null)
            {
                key = record.KeyValue;
            }
            List<VirtualRecord> records = Records;
            for (int i = 0; i < records.Count; i++)
            {
                if (VirtualRecord.KeysEqual(records[i].KeyValue, key))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Drop the records so that they are read again, and notify clients
        /// </summary>
        public void Refresh()
        {
            _records = null;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Drop the records so that they are read again, and notify clients
        /// </summary>
        /// <param name="sync">The records are read again when next needed, whatever its value</param>
        public void Refresh(bool sync)
        {
            Refresh();
        }

        /// <summary>
        /// Suspend change notification until a matching call to <see cref="ResumeChangeNotification(bool)"/>
        /// </summary>
        /// <remarks>Calls are counted: notification resumes after as many resumes as suspends</remarks>
        public void SuspendChangeNotification()
        {
            _suspendCount++;
        }

        /// <summary>
        /// Resume change notification and refresh the records
        /// </summary>
        public void ResumeChangeNotification()
        {
            ResumeChangeNotification(true);
        }

        /// <summary>
        /// Resume change notification
        /// </summary>
        /// <param name="refresh">If true the records are refreshed once notification has resumed</param>
        public void ResumeChangeNotification(bool refresh)
        {
            if (_suspendCount > 0)
            {
                _suspendCount--;
            }
            if (_suspendCount == 0 && refresh)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Return an enumerator over the records
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return Records.GetEnumerator();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Create an empty record of the type this recordset holds
        /// </summary>
        protected virtual VirtualRecord CreateRecord()
        {
            return new VirtualRecord();
        }

        /// <summary>
        /// Create a new record that is inserted into the table by <see cref="VirtualRecord.Update"/>
        /// </summary>
        protected VirtualRecord NewRecord()
        {
            VirtualRecord record = CreateRecord();
            record.InitializeNew(this);
            return record;
        }

        /// <summary>
        /// Set a condition that every record of this recordset meets, in addition to the
        /// <see cref="WhereClause"/>
        /// </summary>
        /// <param name="clause">The condition, with a ? for each value</param>
        /// <param name="values">The values of the condition</param>
        protected void SetFixedFilter(string clause, params object[] values)
        {
            _fixedClause = clause;
            _fixedValues = values;
            Refresh();
        }

        /// <summary>
        /// Raise the <see cref="ListChanged"/> event unless notification is suspended
        /// </summary>
        protected virtual void OnListChanged(ListChangedEventArgs e)
        {
            if (_suspendCount == 0 && ListChanged != null)
            {
                ListChanged(this, e);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Read the current values of the record with the given key
        /// </summary>
        /// <returns>The field values, or null if the row no longer exists</returns>
        internal Dictionary<string, object> ReadValues(object key)
        {
            string sql = string.Format("{0} WHERE [{1}].[{2}] = ?", _query, _tableName, _primaryKey);
            using (DbCommand cmd = _connection.CreateCommand(sql, key))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                return reader.Read() ? ReadRow(reader) : null;
            }
        }

        /// <summary>
        /// Called when a new record has been inserted into the table
        /// </summary>
        internal void OnRecordAdded(VirtualRecord record)
        {
            if (_records != null && _suspendCount == 0)
            {
                _records.Add(record);
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, _records.Count - 1));
            }
        }

        /// <summary>
        /// Called when a record of this recordset has been written
        /// </summary>
        internal void OnRecordChanged(VirtualRecord record)
        {
            int index = IndexOf(record);
            if (index >= 0)
            {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
            }
        }

        /// <summary>
        /// Called when a record of this recordset has been deleted
        /// </summary>
        internal void OnRecordDeleted(VirtualRecord record)
        {
            // while notification is suspended the list stays as its clients last saw it
            int index = IndexOf(record);
            if (index >= 0 && _suspendCount == 0)
            {
                _records.RemoveAt(index);
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
        }

        /// <summary>
        /// Return the index of a record in the records read so far, or -1
        /// </summary>
        internal int IndexOf(VirtualRecord record)
        {
            return (_records == null) ? -1 : _records.IndexOf(record);
        }

        #endregion

        #region Local Methods

        /// <summary>
        /// The records, read from the database when first needed
        /// </summary>
        private List<VirtualRecord> Records
        {
            get
            {
                if (_records == null)
                {
                    _records = Load();
                }
                return _records;
            }
        }

        /// <summary>
        /// Run the query and read its records
        /// </summary>
        private List<VirtualRecord> Load()
        {
            string sql = _query;
            if (_fixedClause != null && _whereClause != null)
            {
                sql += " WHERE (" + _fixedClause + ") AND (" + _whereClause + ")";
            }
            else if (_fixedClause != null || _whereClause != null)
            {
                sql += " WHERE " + (_fixedClause ?? _whereClause);
            }
            if (_groupByClause != null)
            {
                sql += " GROUP BY " + _groupByClause;
            }
            if (_sortField != null)
            {
                sql += " ORDER BY " + _sortField;
            }
            List<VirtualRecord> records = new List<VirtualRecord>();
            using (DbCommand cmd = _connection.CreateCommand(sql, _fixedValues))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                _fieldNames = new List<string>();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    _fieldNames.Add(reader.GetName(i));
                }
                while (reader.Read())
                {
                    VirtualRecord record = CreateRecord();
                    record.Initialize(this, ReadRow(reader));
                    records.Add(record);
                }
            }
            return records;
        }

        /// <summary>
        /// Read the fields of the current row of a reader
        /// </summary>
        private static Dictionary<string, object> ReadRow(DbDataReader reader)
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // the first of two fields with the same name wins (the table's own in a join)
                string name = reader.GetName(i);
                if (!values.ContainsKey(name))
                {
                    object value = reader.GetValue(i);
                    values[name] = Convert.IsDBNull(value) ? null : value;
                }
            }
            return values;
        }

        #endregion

        #region IBindingList Members

        bool IBindingList.AllowNew
        {
            get { return false; }
        }

        bool IBindingList.AllowEdit
        {
            get { return _primaryKey != null; }
        }

        bool IBindingList.AllowRemove
        {
            get { return _primaryKey != null; }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return true; }
        }

        bool IBindingList.IsSorted
        {
            get { return _sortProperty != null; }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { return _sortProperty; }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { return _sortDirection; }
        }

        object IBindingList.AddNew()
        {
            throw new NotSupportedException();
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        /// <summary>
        /// Sort the records in the database by the field the property reads
        /// </summary>
        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            if (_sortProperty == null)
            {
                _defaultSortField = _sortField;
            }
            SortField = "[" + property.Name + "]" + ((direction == ListSortDirection.Descending) ? " DESC" : "");
            _sortProperty = property;
            _sortDirection = direction;
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        /// <summary>
        /// Restore the sort the recordset had before <see cref="IBindingList.ApplySort"/>
        /// </summary>
        void IBindingList.RemoveSort()
        {
            if (_sortProperty != null)
            {
                SortField = _defaultSortField;
            }
        }

        #endregion

        #region IList Members

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        bool IList.IsFixedSize
        {
            get { return true; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object value)
        {
            return ((IList)this).IndexOf(value) >= 0;
        }

        int IList.IndexOf(object value)
        {
            VirtualRecord record = value as VirtualRecord;
            return (record == null) ? -1 : Records.IndexOf(record);
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICollection Members

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)Records).CopyTo(array, index);
        }

        #endregion

        #region ITypedList Members

        /// <summary>
        /// Return the properties of the records of this recordset that are fields of its query
        /// (so that it can be sorted by them)
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            List<VirtualRecord> records = Records; // reads the field names
            PropertyDescriptorCollection properties = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(CreateRecord().GetType()))
            {
                if (_fieldNames.Exists(name => string.Equals(name, property.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    properties.Add(property);
                }
            }
            return properties;
        }

        /// <summary>
        /// Return the name of the list: the table name
        /// </summary>
        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return _tableName;
        }

        #endregion
    }
}
