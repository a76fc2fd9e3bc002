namespace Infralution.Controls
{
    /// <summary>
    /// Enumeration of modes that an image can be drawn in
    /// </summary>
    public enum ImageDrawMode
    {
        /// <summary>
        /// The image is tiled to fill the area
        /// </summary>
        Tile = 0,
        /// <summary>
        /// The image is stretched to fill the area
        /// </summary>
        Stretch = 1,
        /// <summary>
        /// The base image is stretched symmetrically to fill the area
        /// </summary>
        StretchSymmetric = 2,
        /// <summary>
        /// The image is drawn once, centered in the area
        /// </summary>
        Centered = 3
    }
}
