namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// When the control of a cell editor is shown in the cells it edits
    /// </summary>
    public enum CellEditorDisplayMode
    {
        /// <summary>
        /// Only while the cell is being edited
        /// </summary>
        OnEdit,
        /// <summary>
        /// In every cell, all the time
        /// </summary>
        Always,
        /// <summary>
        /// A drawn image of the control in every cell, the live control while editing
        /// </summary>
        Static
    }
}
