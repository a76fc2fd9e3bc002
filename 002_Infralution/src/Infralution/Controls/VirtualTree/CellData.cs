namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// The data shown in a cell, filled in by the row binding or the GetCellData event
    /// </summary>
    public class CellData
    {
        private object _value;

        /// <summary>
        /// The value shown in the cell (null shows a blank cell)
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// The value an editor starts from, when it differs from the value shown
        /// </summary>
        internal object EditValue;

        /// <summary>
        /// True when EditValue was set
        /// </summary>
        internal bool HasEditValue;

        /// <summary>
        /// The editor for the cell (null = read only)
        /// </summary>
        internal CellEditor Editor;

        /// <summary>
        /// Format string applied to the value shown
        /// </summary>
        internal string Format;

        /// <summary>
        /// The style of the cell binding, if any
        /// </summary>
        internal Style Style;
    }
}
