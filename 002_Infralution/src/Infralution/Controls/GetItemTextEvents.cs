using System;

namespace Infralution.Controls 
{
    /// <summary>
    /// Delegate for handling GetItemText events
    /// </summary>
    public delegate void GetItemTextHandler(object sender, GetItemTextEventArgs e);

    /// <summary>
    /// Arguments for GetItemText events
    /// </summary>
    public class GetItemTextEventArgs : EventArgs
    {
    }
}
