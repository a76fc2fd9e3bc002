using System;
using System.Collections;
using System.ComponentModel;

namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// Binds the rows of items of a type, or of a typed list, to their properties
    /// </summary>
    public class ObjectRowBinding : RowBinding
    {
        private string _typeName;
        private string _typedListName;
        private string _childProperty;
        private string _parentProperty;

        /// <summary>
        /// The full name of the type (a base type or interface too) of the items bound
        /// </summary>
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        /// <summary>
        /// The name of the typed list (or of the item type) whose items are bound
        /// </summary>
        public string TypedListName
        {
            get { return _typedListName; }
            set { _typedListName = value; }
        }

        /// <summary>
        /// The property holding the child items ("this": the item is itself the list of children)
        /// </summary>
        public string ChildProperty
        {
            get { return _childProperty; }
            set { _childProperty = value; }
        }

        /// <summary>
        /// The property holding the parent item
        /// </summary>
        public string ParentProperty
        {
            get { return _parentProperty; }
            set { _parentProperty = value; }
        }

        internal override bool Matches(object item, IList list)
        {
            if (item == null) return false;
            Type type = item.GetType();
            if (_typeName != null)
            {
                for (Type t = type; t != null; t = t.BaseType)
                {
                    if (t.FullName == _typeName) return true;
                }
                foreach (Type t in type.GetInterfaces())
                {
                    if (t.FullName == _typeName) return true;
                }
            }
            if (_typedListName != null)
            {
                ITypedList typedList = list as ITypedList;
                if (typedList != null && typedList.GetListName(null) == _typedListName) return true;
                if (type.Name == _typedListName) return true;
            }
            return false;
        }

        protected override IList GetItemChildren(object item)
        {
            if (_childProperty == null || item == null) return null;
            if (_childProperty == "this") return item as IList;
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[_childProperty];
            return (property == null) ? null : property.GetValue(item) as IList;
        }

        protected override object GetItemParent(object item)
        {
            if (_parentProperty == null || item == null) return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[_parentProperty];
            return (property == null) ? null : property.GetValue(item);
        }
    }
}
