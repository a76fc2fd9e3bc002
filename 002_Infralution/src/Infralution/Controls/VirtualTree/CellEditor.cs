using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Edits the cells of a column or cell binding with a Windows Forms control placed over the cell
    /// </summary>
    public class CellEditor : Component
    {
        private Control _control;
        private string _valuePropertyName;
        private ContentAlignment _cellAlignment = ContentAlignment.MiddleLeft;
        private CellEditorDisplayMode _displayMode = CellEditorDisplayMode.OnEdit;
        private bool _useCellHeight = true;
        private bool _useCellWidth = true;
        private bool _usesLeftRightKeys = true;
        private bool _usesUpDownKeys = true;

        /// <summary>
        /// The control that edits the value
        /// </summary>
        public Control Control
        {
            get { return _control; }
            set { _control = value; }
        }

        /// <summary>
        /// The property of the control holding the value (null = Checked, Value or Text by control type)
        /// </summary>
        public string ValuePropertyName
        {
            get { return _valuePropertyName; }
            set { _valuePropertyName = value; }
        }

        /// <summary>
        /// Where the control sits in the cell when it keeps its own size
        /// </summary>
        public ContentAlignment CellAlignment
        {
            get { return _cellAlignment; }
            set { _cellAlignment = value; }
        }

        /// <summary>
        /// When the control is shown in the cells
        /// </summary>
        public CellEditorDisplayMode DisplayMode
        {
            get { return _displayMode; }
            set { _displayMode = value; }
        }

        /// <summary>
        /// Whether the control takes the height of the cell
        /// </summary>
        public bool UseCellHeight
        {
            get { return _useCellHeight; }
            set { _useCellHeight = value; }
        }

        /// <summary>
        /// Whether the control takes the width of the cell
        /// </summary>
        public bool UseCellWidth
        {
            get { return _useCellWidth; }
            set { _useCellWidth = value; }
        }

        /// <summary>
        /// Whether the control uses the left and right arrow keys (else they move in the tree)
        /// </summary>
        public bool UsesLeftRightKeys
        {
            get { return _usesLeftRightKeys; }
            set { _usesLeftRightKeys = value; }
        }

        /// <summary>
        /// Whether the control uses the up and down arrow keys (else they move in the tree)
        /// </summary>
        public bool UsesUpDownKeys
        {
            get { return _usesUpDownKeys; }
            set { _usesUpDownKeys = value; }
        }

        /// <summary>
        /// The descriptor of the value property of the control
        /// </summary>
        private PropertyDescriptor ValueProperty
        {
            get
            {
                string name = _valuePropertyName;
                if (string.IsNullOrEmpty(name))
                {
                    if (_control is CheckBox)
                        name = "Checked";
                    else if (_control is NumericUpDown || _control is DateTimePicker)
                        name = "Value";
                    else
                        name = "Text";
                }
                return TypeDescriptor.GetProperties(_control)[name];
            }
        }

        /// <summary>
        /// Read the value the user entered
        /// </summary>
        internal object GetValue()
        {
            return ValueProperty.GetValue(_control);
        }

        /// <summary>
        /// Put the value of the cell into the control, converted to the type of its value property
        /// </summary>
        internal void SetValue(object value)
        {
            PropertyDescriptor property = ValueProperty;
            Type type = property.PropertyType;
            if (value == null || value is DBNull)
            {
                value = (type == typeof(string)) ? "" : null;
            }
            else if (!type.IsInstanceOfType(value))
            {
                value = (type == typeof(string)) ? value.ToString() : Convert.ChangeType(value, type);
            }
            NumericUpDown upDown = _control as NumericUpDown;
            if (upDown != null)
            {
                decimal number = (value == null) ? upDown.Minimum : (decimal)value;
                value = Math.Min(upDown.Maximum, Math.Max(upDown.Minimum, number));
            }
            if (value != null || !type.IsValueType)
            {
                property.SetValue(_control, value);
            }
        }
    }
}
