using System.Collections;
using System.Collections.Generic;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// A row of a VirtualTree, showing one item; its children are read when they are first needed
    /// </summary>
    public class Row
    {
        private VirtualTree _tree;
        private object _item;
        private Row _parent;
        private IList _list;
        private int _level;
        private bool _expanded;
        private List<Row> _children;

        internal Row(VirtualTree tree, object item, Row parent, IList list)
        {
            _tree = tree;
            _item = item;
            _parent = parent;
            _list = list;
            _level = (parent == null) ? 0 : parent._level + 1;
        }

        /// <summary>
        /// The item shown by the row
        /// </summary>
        public object Item
        {
            get { return _item; }
        }

        /// <summary>
        /// The parent row (null for the root row)
        /// </summary>
        internal Row ParentRow
        {
            get { return _parent; }
        }

        /// <summary>
        /// The depth of the row: 0 for the root row
        /// </summary>
        internal int Level
        {
            get { return _level; }
        }

        /// <summary>
        /// Whether the children of the row are shown
        /// </summary>
        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                if (_expanded != value)
                {
                    _expanded = value;
                    _tree.OnExpandedChanged(this);
                }
            }
        }

        /// <summary>
        /// Show the children of the row
        /// </summary>
        public void Expand()
        {
            Expanded = true;
        }

        /// <summary>
        /// The list that the item of the row came from
        /// </summary>
        internal IList List
        {
            get { return _list; }
        }

        /// <summary>
        /// True once the children have been read
        /// </summary>
        internal bool ChildrenLoaded
        {
            get { return _children != null; }
        }

        /// <summary>
        /// The child rows, read from the tree the first time
        /// </summary>
        internal List<Row> Children
        {
            get
            {
                if (_children == null)
                {
                    _children = _tree.CreateChildRows(this, _tree.GetChildList(this));
                }
                return _children;
            }
        }

        /// <summary>
        /// Whether the row shows an expand button
        /// </summary>
        internal bool HasChildren
        {
            get
            {
                RowChildPolicy policy = _tree.GetChildPolicy(this);
                if (policy == RowChildPolicy.Always) return true;
                if (_children == null && policy != RowChildPolicy.Normal) return true;
                return Children.Count > 0;
            }
        }

        /// <summary>
        /// Set the expanded state without telling the tree
        /// </summary>
        internal void SetExpanded(bool value)
        {
            _expanded = value;
        }
    }
}
