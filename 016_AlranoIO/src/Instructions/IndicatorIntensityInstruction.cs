using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Properties;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class contains properties to get/set the brightness level of the status indicator 
    /// illumination.
    /// </summary>
    public sealed class IndicatorIntensityInstruction : InstructionBase
    {
        #region Properties
        /// <summary>
        /// Gets the status indicator intensity.
        /// </summary>
        /// <value>The intensity.</value>
        public byte Intensity
        {
            get;
            private set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="IndicatorIntensityInstruction"/> class.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="intensity">The status indicator intensity.</param>
        public IndicatorIntensityInstruction(byte deviceId, byte intensity)
        {
            // The device ID is checked first. Only 0x41, 0x42 and 0x43 are accepted.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            DeviceId = deviceId;

            // The whole byte range is accepted and sent unchanged.
            Intensity = intensity;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the status indicator illumination intensity.
        /// </summary>
        /// <param name="intensity">The status indicator intensity.</param>
        public void SetIntensity(byte intensity)
        {
            // No range check is made. The value is sent as given.
            Intensity = intensity;
        }

        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The message is length, device ID, command ID, intensity. That is 4 bytes, matching
            // Length.
            return new Collection<byte> { Length, DeviceId, CommandId, Intensity };
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // The copy is re-validated through the constructor.
            return new IndicatorIntensityInstruction(DeviceId, Intensity);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // This ID sits between 0x0A for activity tone and 0x0C for backlight, which go to the
            // same three devices.
            get { return 0x0B; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // A fresh collection is returned on every call.
                return new Collection<byte> { 0x41, 0x42, 0x43 };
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
            // For example, intensity 255 prints as "0xFF".
            return string.Format(CultureInfo.InvariantCulture, "[IndicatorIntensity] Intensity:0x{0}", Intensity.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
