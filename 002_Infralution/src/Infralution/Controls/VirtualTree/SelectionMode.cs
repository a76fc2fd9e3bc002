namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// How many rows the user can select
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Several rows, with the mouse, Shift and Ctrl
        /// </summary>
        MultiExtended,
        /// <summary>
        /// A single row
        /// </summary>
        One
    }
}
