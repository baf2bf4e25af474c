/*
 * Defines an attribute that records an offset, a length and a little-endian flag on a field or
 * property. It may be applied several times to one member, and derived classes inherit it.
 */
using System;

namespace Alrano.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public sealed class DebugTableFieldAttribute : Attribute
    {
        public int Offset
        {
            get;
            // The setters are private, so the constructor fixes all three values.
            private set;
        }
        public int Length
        {
            get;
            private set;
        }
        public bool IsLittleEndian
        {
            get;
            private set;
        }

        public DebugTableFieldAttribute(int offset, int length, bool isLittleEndian)
        {
            Offset = offset;
            Length = length;
            IsLittleEndian = isLittleEndian;
        }
        /// <summary>
        /// This constructor passes false for isLittleEndian.
        /// </summary>
        public DebugTableFieldAttribute(int offset, int length)
            : this(offset, length, false)
        {
        }
    }
}
