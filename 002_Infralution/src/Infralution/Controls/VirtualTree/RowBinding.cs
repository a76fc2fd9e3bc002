using System.Collections;
using System.ComponentModel;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Defines how the rows of a kind of item get their children, parent and cell data
    /// </summary>
    public abstract class RowBinding : Component
    {
        private string _name;
        private RowChildPolicy _childPolicy = RowChildPolicy.Normal;
        private CellBindingList _cellBindings = new CellBindingList();

        /// <summary>
        /// Raised to get the children of a row of this binding
        /// </summary>
        public event GetChildrenHandler GetChildren;

        /// <summary>
        /// Raised to get the parent of an item of this binding
        /// </summary>
        public event GetParentHandler GetParent;

        /// <summary>
        /// The name of the binding
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// How the rows decide whether they show an expand button
        /// </summary>
        public RowChildPolicy ChildPolicy
        {
            get { return _childPolicy; }
            set { _childPolicy = value; }
        }

        /// <summary>
        /// The cell bindings, one per column shown
        /// </summary>
        public CellBindingList CellBindings
        {
            get { return _cellBindings; }
        }

        /// <summary>
        /// Return the cell binding for the given column (null if none)
        /// </summary>
        internal CellBinding FindCellBinding(Column column)
        {
            foreach (CellBinding binding in _cellBindings)
            {
                if (binding.Column == column) return binding;
            }
            return null;
        }

        /// <summary>
        /// Fill in the data of the given cell from its cell binding; a column without one stays blank
        /// </summary>
        public virtual void GetCellData(Row row, Column column, CellData cellData)
        {
            CellBinding binding = FindCellBinding(column);
            if (binding != null)
            {
                binding.GetCellData(row.Item, cellData);
                cellData.Editor = binding.Editor ?? column.CellEditor;
                cellData.Style = binding.Style;
            }
        }

        /// <summary>
        /// Write an edited value to the item of the row through the cell binding of the column
        /// </summary>
        public virtual void SetCellValue(Row row, Column column, object oldValue, object newValue)
        {
            CellBinding binding = FindCellBinding(column);
            if (binding != null)
            {
                binding.SetValue(row.Item, newValue);
            }
        }

        /// <summary>
        /// Return the child items of the row: from the GetChildren event, else from the item
        /// </summary>
        internal IList GetChildList(Row row)
        {
            if (GetChildren != null)
            {
                GetChildrenEventArgs e = new GetChildrenEventArgs(row);
                GetChildren(this, e);
                return e.Children;
            }
            return GetItemChildren(row.Item);
        }

        /// <summary>
        /// Return the parent of the item: from the GetParent event, else from the item
        /// </summary>
        internal object GetParentItem(object item)
        {
            if (GetParent != null)
            {
                GetParentEventArgs e = new GetParentEventArgs(item);
                GetParent(this, e);
                return e.Parent;
            }
            return GetItemParent(item);
        }

        /// <summary>
        /// Whether this binding is the default for the item, found in the given list
        /// </summary>
        internal abstract bool Matches(object item, IList list);

        /// <summary>
        /// Return the child items that the item itself holds
        /// </summary>
        protected abstract IList GetItemChildren(object item);

        /// <summary>
        /// Return the parent that the item itself holds (null if not known)
        /// </summary>
        protected abstract object GetItemParent(object item);
    }
}
