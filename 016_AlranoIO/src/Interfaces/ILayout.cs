namespace Alrano.IO.Interfaces
{
    /// <summary>
    /// Represents an accessory with layout properties
    /// </summary>
    public interface ILayout
    {
        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        double Angle { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        int Height { get; set; }

        /// <summary>
        /// Gets or sets the left.
        /// </summary>
        int Left { get; set; }

        /// <summary>
        /// Gets or sets the top.
        /// </summary>
        int Top { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        int Width { get; set; }
    }
}
