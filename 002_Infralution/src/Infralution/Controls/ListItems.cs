using System.Collections;
using System.ComponentModel;

namespace Infralution.Controls
{
    /// <summary>
    /// Loads the items of the list controls from their data source
    /// </summary>
    internal static class ListItems
    {
        /// <summary>
        /// Replace the data source, moving the ListChanged handler from the old list to the new
        /// </summary>
        /// <returns>The new data source</returns>
        public static IList SetDataSource(IList oldSource, IList newSource, ListChangedEventHandler handler)
        {
            IBindingList list = oldSource as IBindingList;
            if (list != null)
            {
                list.ListChanged -= handler;
            }
            list = newSource as IBindingList;
            if (list != null)
            {
                list.ListChanged += handler;
            }
            return newSource;
        }

        /// <summary>
        /// Replace the items with those of the data source
        /// </summary>
        public static void Load(IList items, IList dataSource)
        {
            items.Clear();
            if (dataSource != null)
            {
                for (int i = 0; i < dataSource.Count; i++)
                {
                    items.Add(dataSource[i]);
                }
            }
        }

        /// <summary>
        /// Return the index of the item that equals the value, or -1
        /// </summary>
        public static int IndexOf(IList items, object value)
        {
            if (value != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (value.Equals(items[i]))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
