using Infralution.VirtualData;
using Infralution.Controls.VirtualTree;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Defines the interface for a view that displays an array and a tree.
    /// </summary>
    public interface ITabView
    {
        /// <summary>
        /// The tree for the view
        /// </summary>
        VirtualTree Tree { get; }
        /// <summary>
        /// The recordset of data being displayed in the view
        /// </summary>
        VirtualRecordset Items { get; }
    }
}
