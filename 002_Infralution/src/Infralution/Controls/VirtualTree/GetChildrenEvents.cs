using System;
using System.Collections;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Delegate for handling GetChildren events
    /// </summary>
    public delegate void GetChildrenHandler(object sender, GetChildrenEventArgs e);

    /// <summary>
    /// Arguments for GetChildren events: the handler sets the list of child items of the row
    /// </summary>
    public class GetChildrenEventArgs : EventArgs
    {
        private Row _row;
        private IList _children;

        /// <summary>
        /// Create the arguments for the given row
        /// </summary>
        public GetChildrenEventArgs(Row row)
        {
            _row = row;
        }

        /// <summary>
        /// The row whose children are wanted
        /// </summary>
        public Row Row
        {
            get { return _row; }
        }

        /// <summary>
        /// The child items of the row (null when it has none)
        /// </summary>
        public IList Children
        {
            get { return _children; }
            set { _children = value; }
        }
    }
}
