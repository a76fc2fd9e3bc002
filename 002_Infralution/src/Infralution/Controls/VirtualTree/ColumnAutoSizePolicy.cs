namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// How a column adjusts its width to the content of the rows shown
    /// </summary>
    public enum ColumnAutoSizePolicy
    {
        /// <summary>
        /// The width is set by the user and the program only
        /// </summary>
        Manual,
        /// <summary>
        /// The column grows to fit its content, it never shrinks
        /// </summary>
        EnlargeOnly,
        /// <summary>
        /// The column grows to fit the content of the rows as they are shown
        /// </summary>
        AutoIncrease,
        /// <summary>
        /// The column fits its content, up to half the width of the tree
        /// </summary>
        AgressiveUpto,
        /// <summary>
        /// The column fills the width left blank by the other columns
        /// </summary>
        FillBlank
    }
}
