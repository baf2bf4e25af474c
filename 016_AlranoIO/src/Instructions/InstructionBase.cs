using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Interfaces;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class provides the base for all LDC instructions and a method for
    /// serializing all the bytes contained in these instructions.
    /// </summary>
    public abstract class InstructionBase : ICloneable, IEligibleDevices
    {
        #region Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public abstract byte CommandId{get;}

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public abstract byte Length{get;}

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        /// <value>The device id.</value>
        public byte DeviceId { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>Bytes.</returns>
        public abstract Collection<byte> Bytes();

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public abstract object Clone();

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // This base text is used only by types that do not override ToString. Every
            // instruction shown here overrides it.
            return string.Format(CultureInfo.CurrentCulture, "LDC: [0x{0} 0x{1} 0x{2}]", Length.ToString("X2", CultureInfo.InvariantCulture), DeviceId.ToString("X2"), DeviceId.ToString("X2"));
        }
        #endregion

        #region IEligibleDevices Implementations
        /// <summary>
        /// Gets the eligible device IDs.
        /// </summary>
        /// <value>The eligible device IDs.</value>
        public virtual Collection<byte> EligibleDeviceIds
        {
            get
            {
                // The base list is empty. A subclass that does not override it would fail any
                // constructor check that uses Contains.
                return new Collection<byte>();
            }
        }
        #endregion
    }
}
