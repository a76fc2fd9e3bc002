namespace Infralution.Controls.VirtualTree
{
    /// <summary>
    /// How a row decides whether it shows an expand button
    /// </summary>
    public enum RowChildPolicy
    {
        /// <summary>
        /// The children are read to decide: the button shows when there are some
        /// </summary>
        Normal,
        /// <summary>
        /// The button always shows, without reading the children
        /// </summary>
        Always,
        /// <summary>
        /// Whether there are children is not known until the row is expanded
        /// </summary>
        Unknown,
        /// <summary>
        /// The children are read only when the row is expanded; the button shows until then
        /// </summary>
        CompleteDeferred
    }
}
