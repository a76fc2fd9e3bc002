using System;
using System.ComponentModel;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Binds a column to a property of the items
    /// </summary>
    public class ObjectCellBinding : CellBinding
    {
        private string _field;
        private string _formatField;
        private string _format;

        /// <summary>
        /// The property of the item shown and edited in the cell (null = the item itself)
        /// </summary>
        public string Field
        {
            get { return _field; }
            set { _field = value; }
        }

        /// <summary>
        /// The property of the item shown in place of Field, which is still the one edited
        /// </summary>
        public string FormatField
        {
            get { return _formatField; }
            set { _formatField = value; }
        }

        /// <summary>
        /// Format string for the value shown (as in String.Format, e.g. "d" or "c")
        /// </summary>
        [Localizable(true)]
        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        /// <summary>
        /// Read a property of an item (the item itself when the name is null)
        /// </summary>
        private static object GetProperty(object item, string name)
        {
            if (name == null || item == null) return item;
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[name];
            return (property == null) ? null : property.GetValue(item);
        }

        internal override void GetCellData(object item, CellData cellData)
        {
            object value = GetProperty(item, _field);
            cellData.EditValue = value;
            cellData.HasEditValue = true;
            cellData.Value = (_formatField == null) ? value : GetProperty(item, _formatField);
            cellData.Format = _format;
        }

        internal override void SetValue(object item, object value)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[_field];
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                TypeConverter converter = property.Converter;
                if (value is string && converter != null && converter.CanConvertFrom(typeof(string)))
                    value = converter.ConvertFromString((string)value);
                else
                    value = Convert.ChangeType(value, type);
            }
            property.SetValue(item, value);
        }
    }
}
