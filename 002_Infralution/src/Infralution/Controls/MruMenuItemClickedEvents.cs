using System;
using Infralution.Controls;
namespace Infralution.Controls 
{
    /// <summary>
    /// Delegate for handling MruMenuItemClicked events
    /// </summary>
    public delegate void MruMenuItemClickedHandler(object sender, MruMenuItemClickedEventArgs e);

    /// <summary>
    /// Arguments for MruMenuItemClicked events
    /// </summary>
    public class MruMenuItemClickedEventArgs : EventArgs
    {
    }
}
