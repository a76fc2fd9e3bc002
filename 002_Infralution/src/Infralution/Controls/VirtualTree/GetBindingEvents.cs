using System;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Delegate for handling GetBinding events
    /// </summary>
    public delegate void GetBindingHandler(object sender, GetBindingEventArgs e);

    /// <summary>
    /// Arguments for GetBinding events: the handler sets the row binding for an item
    /// </summary>
    public class GetBindingEventArgs : EventArgs
    {
        private object _item;
        private Row _row;
        private RowBinding _rowBinding;

        /// <summary>
        /// Create the arguments for the given item and row (the row may be null)
        /// </summary>
        public GetBindingEventArgs(object item, Row row)
        {
            _item = item;
            _row = row;
        }

        /// <summary>
        /// The item whose binding is wanted
        /// </summary>
        public object Item
        {
            get { return _item; }
        }

        /// <summary>
        /// The row of the item, null when only the item is known
        /// </summary>
        public Row Row
        {
            get { return _row; }
        }

        /// <summary>
        /// The binding to use for the item
        /// </summary>
        public RowBinding RowBinding
        {
            get { return _rowBinding; }
            set { _rowBinding = value; }
        }
    }
}
