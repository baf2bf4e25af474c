using System;

namespace Alrano.TransferManagers.Usb
{
    /// <summary>
    /// Represents the topmost structuring of USB human input device attributes.
    /// </summary>
    public struct HidAttributes : IEquatable<HidAttributes>
    {
        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public Int32 Size { get; set; }

        /// <summary>
        /// Gets or sets the vendor id.
        /// </summary>
        /// <value>
        /// The vendor id.
        /// </value>
        public Int16 VendorId { get; set; }

        /// <summary>
        /// Gets or sets the product id.
        /// </summary>
        /// <value>
        /// The product id.
        /// </value>
        public Int16 ProductId { get; set; }

        /// <summary>
        /// Gets or sets the version number.
        /// </summary>
        /// <value>
        /// The version number.
        /// </value>
        public Int16 VersionNumber { get; set; }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override Int32 GetHashCode()
        {
            // The Int16 fields widen to Int32 with sign extension, so VendorId -1 contributes
            // 0xFFFFFFFF. Equal fields cancel out: Size 9, VendorId 0x10, ProductId 0x10 and
            // VersionNumber 0x100 hash to 0x109. Equal structs always hash alike.
            return Size ^ VendorId ^ ProductId ^ VersionNumber;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(HidAttributes other)
        {
            // All four fields take part, Size included, so identical ids with a different Size are
            // unequal.
            return Size == other.Size && VendorId == other.VendorId && ProductId == other.ProductId && VersionNumber == other.VersionNumber;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with the current <see cref="System.Object" />.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Null and boxed values of other types are unequal. A boxed HidAttributes is unboxed
            // and compared field by field.
            if (!(obj is HidAttributes))
            {
                return false;
            }

            return Equals((HidAttributes)obj);
        }

        /// <summary>
        /// Returns true if the Hid attributes are equal.
        /// </summary>
        /// <param name="hid1">An instance to compare with another.</param>
        /// <param name="hid2">An instance to compare with another.</param>
        /// <returns>true if two instances are equal to each other; otherwise, false.</returns>
        public static bool operator ==(HidAttributes hid1, HidAttributes hid2)
        {
            // This is a value type, so neither operand can be null.
            return hid1.Equals(hid2);
        }

        /// <summary>
        /// Returns true if the Hid attributes are not equal.
        /// </summary>
        /// <param name="hid1">An instance to compare with another.</param>
        /// <param name="hid2">An instance to compare with another.</param>
        /// <returns>true if two instances are not equal to each other; otherwise, false.</returns>
        public static bool operator !=(HidAttributes hid1, HidAttributes hid2)
        {
            return !hid1.Equals(hid2);
        }
    }
}
