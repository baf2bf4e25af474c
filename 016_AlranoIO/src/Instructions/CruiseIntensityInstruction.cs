using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Properties;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class contains properties and methods to manipulate the percentage of Cruise mode
    /// Highpower output.  Apparently, 0.5% precision is possible, but since this needs to be determined
    /// again, 1% precision will be used.  1% corresponds to a byte value of 2.  The value 1 is a special
    /// case which indicates that Cruise power should be a constant 1% (i.e. do not oscillate the Highpower
    /// percentage when in Cruise mode).
    /// </summary>
    public sealed class CruiseIntensityInstruction : InstructionBase
    {
        #region Properties
        /// <summary>
        /// Gets the intensity of the Cruise mode HighPower.
        /// </summary>
        public byte Intensity
        {
            get;
            private set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="CruiseIntensityInstruction"/> class.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="intensity">The intensity.</param>
        public CruiseIntensityInstruction(byte deviceId, byte intensity)
        {
            // The device ID is checked first, so invalid IDs throw before any state is set.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            DeviceId = deviceId;

            // Raw byte 1 is stored as 2. Both 1 and 2 map to 100 percent in GetIntensity, so the
            // constructor never stores 1.
            Intensity = intensity == 1 ? (byte)2 : intensity;
        }
        #endregion

        #region Methods
        /// <summary>
        /// A convenience method for converting from the value used in the Alrano GATSI to a percentage
        /// corresponding to the HighPower cruise intensity percentage.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The converted value.</returns>
        public static int GetIntensity(byte value)
        {
            // This maps a raw byte to a percentage. Each step from 0x02 to 0x10 lowers the result
            // by about 7 percent. Any value outside 0x01 to 0x10, including 0, returns 21.
            switch (value)
            {
                case 0x01: return 100;
                case 0x02: return 100;
                case 0x03: return 93;
                case 0x04: return 86;
                case 0x05: return 79;
                case 0x06: return 71;
                case 0x07: return 64;
                case 0x08: return 57;
                case 0x09: return 50;
                case 0x0A: return 43;
                case 0x0B: return 36;
                case 0x0C: return 29;
                case 0x0D: return 21;
                case 0x0E: return 14;
                case 0x0F: return 7;
                case 0x10: return 1;
                default: return 21;
            }
        }

        /// <summary>
        /// Sets the intensity value.
        /// </summary>
        /// <param name="intensity">The intensity.</param>
        public void SetIntensity(byte intensity)
        {
            // The value starts at 0 so that percentages not listed below store 0.
            var value = (byte)0;

            // Only the exact percentages that GetIntensity returns are recognised. For example, 50
            // maps to 0x09, while 51 falls through and stores 0.
            switch (intensity)
            {
                case 1: value = 0x10; break;
                case 7: value = 0x0F; break;
                case 14: value = 0x0E; break;
                case 21: value = 0x0D; break;
                case 29: value = 0x0C; break;
                case 36: value = 0x0B; break;
                case 43: value = 0x0A; break;
                case 50: value = 0x09; break;
                case 57: value = 0x08; break;
                case 64: value = 0x07; break;
                case 71: value = 0x06; break;
                case 79: value = 0x05; break;
                case 86: value = 0x04; break;
                case 93: value = 0x03; break;
                // 100 percent maps to 0x02, not 0x01, which matches the constructor turning 1 into
                // 2.
                case 100: value = 0x02; break;
            }

            // Because of the mapping, SetIntensity takes a percentage, whereas the constructor
            // takes a raw byte.
            Intensity = value;
        }

        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The message is length, device ID, command ID, then the raw intensity byte. That is 4
            // bytes.
            return new Collection<byte> { Length, DeviceId, CommandId, Intensity };
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // The raw byte is passed back into the constructor. A stored 0x02 stays 0x02, and a
            // stored 1 cannot occur.
            return new CruiseIntensityInstruction(DeviceId, Intensity);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies the cruise-intensity message type on the device.
            get { return 0x08; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // TA2 DMS and TA2 SB are not eligible because they both use a fixed Cruise/Flash intensity.
                return new Collection<byte> { 0x0B, 0x0E, 0x10, 0x12, 0x18, 0x19};
            }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // The message is a 3-byte header plus 1 intensity byte.
            get { return 4; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The raw byte is printed, not the percentage. For example, 0x09 prints as "0x09" and
            // means 50 percent.
            return string.Format(CultureInfo.InvariantCulture, "[CruiseIntensity] Intensity:0x{0}", Intensity.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
