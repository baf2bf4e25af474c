using System.Collections.ObjectModel;

namespace Alrano.IO.Interfaces
{
    /// <summary>
    /// A power instruction represents the selection of devices it applies to (bitmap selection).
    /// </summary>
    public interface IPowerInstruction
    {
        /// <summary>
        /// Gets or sets a value which represents the each bit corresponding to whether the device is in that mode by its bitmap index.
        /// </summary>
        Collection<byte> Bitmap { get; }

        /// <summary>
        /// Gets a value indicating whether the specified bit is high.
        /// </summary>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        bool IsBitHigh(byte bitmapIndex);

        /// <summary>
        /// Returns whether or not the bitmap has only a single bit set
        /// </summary>
        bool IsOnlyOneBitHigh();

        /// <summary>
        /// Sets the bit.
        /// </summary>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        void SetBit(byte bitmapIndex, bool value);

        /// <summary>
        /// Sets the bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        void SetBitmap(Collection<byte> bitmap);
    } // end IPowerInstruction
} // end Alrano.IO.Interfaces namespace
