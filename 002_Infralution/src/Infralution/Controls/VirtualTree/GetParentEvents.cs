using System;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Delegate for handling GetParent events
    /// </summary>
    public delegate void GetParentHandler(object sender, GetParentEventArgs e);

    /// <summary>
    /// Arguments for GetParent events: the handler sets the parent item of an item
    /// </summary>
    public class GetParentEventArgs : EventArgs
    {
        private object _item;
        private object _parent;

        /// <summary>
        /// Create the arguments for the given item
        /// </summary>
        public GetParentEventArgs(object item)
        {
            _item = item;
        }

        /// <summary>
        /// The item whose parent is wanted
        /// </summary>
        public object Item
        {
            get { return _item; }
        }

        /// <summary>
        /// The parent item (null when not known)
        /// </summary>
        public object Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
    }
}
