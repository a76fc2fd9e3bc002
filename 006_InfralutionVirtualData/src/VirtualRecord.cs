using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Infralution.VirtualData
{
    /// <summary>
    /// A record of a <see cref="VirtualRecordset"/>.
    /// </summary>
    /// <remarks>
    /// Outside an edit, setting a field writes it to the database at once. After <see cref="Edit"/>,
    /// or for a new record, the values are kept until <see cref="Update"/> writes them or
    /// <see cref="CancelUpdate"/> discards them. Reading a field of a record whose row has been
    /// deleted throws <see cref="InvalidRecord"/>. Two records are equal when they are rows of the
    /// same table with the same primary key.
    /// </remarks>
    public class VirtualRecord
    {
        private VirtualRecordset _recordset;
        private Dictionary<string, object> _values;
        private Dictionary<string, object> _changes;
        private bool _isNew;
        private bool _deleted;
        private int _checkedWriteCount;

        #region Public Interface

        /// <summary>
        /// The recordset this record belongs to
        /// </summary>
        public VirtualRecordset VirtualRecordset
        {
            get { return _recordset; }
        }

        /// <summary>
        /// True until a new record has been inserted into the table
        /// </summary>
        public bool IsNew
        {
            get { return _isNew; }
        }

        /// <summary>
        /// The index of this record in its recordset, or -1 if it is not in it
        /// </summary>
        public int RecordsetIndex
        {
            get { return _recordset.IndexOf(this); }
        }

        /// <summary>
        /// Get or set the value of a field (null for a database NULL)
        /// </summary>
        /// <param name="field">The name of the field</param>
        /// <exception cref="InvalidRecord">The row of the record has been deleted</exception>
        public object this[string field]
        {
            get
            {
                CheckValid();
                object value;
                if (_changes != null && _changes.TryGetValue(field, out value))
                {
                    return value;
                }
                _values.TryGetValue(field, out value);
                return value;
            }
            set
            {
                if (_changes != null)
                {
                    _changes[field] = value;
                }
                else
                {
                    Write(string.Format("UPDATE [{0}] SET [{1}] = ? WHERE [{2}] = ?", TableName, field, _recordset.PrimaryKey),
                          value, KeyValue);
                    _values[field] = value;
                }
            }
        }

        /// <summary>
        /// Begin an edit: field values are kept until <see cref="Update"/>
        /// </summary>
        public void Edit()
        {
            CheckValid();
            if (_changes == null)
            {
                _changes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Write the edited values: insert a new record, or update an edited one
        /// </summary>
        /// <param name="refreshRecord">If true the values of the record are read again afterwards</param>
        public void Update(bool refreshRecord)
        {
            if (_isNew)
            {
                Insert();
            }
            else if (_changes != null)
            {
                if (_changes.Count > 0)
                {
                    StringBuilder sql = new StringBuilder();
                    List<object> values = new List<object>();
                    foreach (KeyValuePair<string, object> change in _changes)
                    {
                        sql.Append(sql.Length == 0 ? "" : ", ").AppendFormat("[{0}] = ?", change.Key);
                        values.Add(change.Value);
                    }
                    values.Add(KeyValue);
                    Write(string.Format("UPDATE [{0}] SET {1} WHERE [{2}] = ?", TableName, sql, _recordset.PrimaryKey),
                          values.ToArray());
                    Merge(_changes);
                }
                _changes = null;
                if (refreshRecord)
                {
                    Reload();
                }
                _recordset.OnRecordChanged(this);
            }
            else if (refreshRecord)
            {
                Reload();
            }
        }

        /// <summary>
        /// Discard the values set since <see cref="Edit"/>; a new record is dropped
        /// </summary>
        public void CancelUpdate()
        {
            _changes = _isNew ? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) : null;
        }

        /// <summary>
        /// Delete the row of this record from the table
        /// </summary>
        /// <param name="deleteChildren">Child rows are deleted by the database's cascades whatever its value</param>
        /// <remarks>A row that has already been deleted is not an error</remarks>
        public void Delete(bool deleteChildren)
        {
            if (!_isNew && !_deleted)
            {
                _recordset.Connection.Execute(string.Format("DELETE FROM [{0}] WHERE [{1}] = ?", TableName, _recordset.PrimaryKey), KeyValue);
                _deleted = true;
                _recordset.OnRecordDeleted(this);
            }
        }

        /// <summary>
        /// Records are equal if they are rows of the same table with the same primary key
        /// </summary>
        public override bool Equals(object obj)
        {
            VirtualRecord other = obj as VirtualRecord;
            if (other == null || KeyValue == null || other.KeyValue == null)
            {
                return ReferenceEquals(this, obj);
            }
            return string.Equals(TableName, other.TableName, StringComparison.OrdinalIgnoreCase) &&
                   KeysEqual(KeyValue, other.KeyValue);
        }

        /// <summary>
        /// Return a hash code consistent with <see cref="Equals"/>
        /// </summary>
        public override int GetHashCode()
        {
            return (KeyValue == null) ? base.GetHashCode() : KeyText(KeyValue).GetHashCode();
        }

        /// <summary>
        /// Return the table and key of the record
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", TableName, KeyText(KeyValue));
        }

        #endregion

        #region Internal Interface

        /// <summary>
        /// The primary key value, read without checking that the row still exists
        /// </summary>
        internal object KeyValue
        {
            get
            {
                object key = null;
                string primaryKey = _recordset.PrimaryKey;
                if (primaryKey != null && _values != null)
                {
                    _values.TryGetValue(primaryKey, out key);
                }
                return key;
            }
        }

        /// <summary>
        /// Return true if two primary key values are the same, whatever their numeric types
        /// </summary>
        internal static bool KeysEqual(object key1, object key2)
        {
            return key1 != null && key2 != null && KeyText(key1) == KeyText(key2);
        }

        /// <summary>
        /// Set up a record read from the database
        /// </summary>
        internal void Initialize(VirtualRecordset recordset, Dictionary<string, object> values)
        {
            _recordset = recordset;
            _values = values;
            _checkedWriteCount = recordset.Connection.WriteCount;
        }

        /// <summary>
        /// Set up a new record
        /// </summary>
        internal void InitializeNew(VirtualRecordset recordset)
        {
            Initialize(recordset, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
            _isNew = true;
            _changes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #region Local Methods

        private string TableName
        {
            get { return _recordset.TableName; }
        }

        private static string KeyText(object key)
        {
            return Convert.ToString(key, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Insert the new record, then read back its key and the values the database gave it
        /// </summary>
        private void Insert()
        {
            StringBuilder fields = new StringBuilder();
            StringBuilder marks = new StringBuilder();
            List<object> values = new List<object>();
            foreach (KeyValuePair<string, object> change in _changes)
            {
                fields.Append(fields.Length == 0 ? "" : ", ").AppendFormat("[{0}]", change.Key);
                marks.Append(marks.Length == 0 ? "?" : ", ?");
                values.Add(change.Value);
            }
            Write(string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", TableName, fields, marks), values.ToArray());
            Merge(_changes);
            string primaryKey = _recordset.PrimaryKey;
            if (!_values.ContainsKey(primaryKey))
            {
                // an identity key: the database made it
                _values[primaryKey] = _recordset.Connection.ExecuteScalar("SELECT @@IDENTITY");
            }
            _isNew = false;
            _changes = null;
            Reload();
            _recordset.OnRecordAdded(this);
        }

        /// <summary>
        /// Execute a write to the row of this record
        /// </summary>
        private void Write(string sql, params object[] values)
        {
            if (_deleted)
            {
                throw new InvalidRecord("The record has been deleted");
            }
            _recordset.Connection.Execute(sql, values);
            _checkedWriteCount = _recordset.Connection.WriteCount;
        }

        /// <summary>
        /// Copy values into the record
        /// </summary>
        private void Merge(Dictionary<string, object> values)
        {
            foreach (KeyValuePair<string, object> value in values)
            {
                _values[value.Key] = value.Value;
            }
        }

        /// <summary>
        /// Read the values of the record again
        /// </summary>
        private void Reload()
        {
            Dictionary<string, object> values = _recordset.ReadValues(KeyValue);
            if (values == null)
            {
                _deleted = true;
                throw new InvalidRecord("The record has been deleted");
            }
            _values = values;
            _checkedWriteCount = _recordset.Connection.WriteCount;
        }

        /// <summary>
        /// Throw <see cref="InvalidRecord"/> if the row of this record has been deleted. The
        /// database is asked only when something has been written since the last check.
        /// </summary>
        private void CheckValid()
        {
            if (!_deleted && !_isNew && _recordset.PrimaryKey != null &&
                _checkedWriteCount != _recordset.Connection.WriteCount)
            {
                object count = _recordset.Connection.ExecuteScalar(
                    string.Format("SELECT COUNT(*) FROM [{0}] WHERE [{1}] = ?", TableName, _recordset.PrimaryKey), KeyValue);
                _deleted = Convert.ToInt32(count) == 0;
                _checkedWriteCount = _recordset.Connection.WriteCount;
            }
            if (_deleted)
            {
                throw new InvalidRecord("The record has been deleted");
            }
        }

        #endregion
    }
}
