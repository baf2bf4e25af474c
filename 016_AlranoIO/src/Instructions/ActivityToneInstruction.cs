using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Properties;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This class contains properties and methods for setting/getting data used to setup
    /// when and how the activity tone should be played.
    /// </summary>
    public sealed class ActivityToneInstruction : InstructionBase
    {
        #region Properties
        /// <summary>
        /// Gets the tone delay in milliseconds.
        /// </summary>
        /// <value>The tone delay.</value>
        public int ToneDelay
        {
            get;
            private set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="ActivityToneInstruction"/> class.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="toneDelay">The tone delay in milliseconds.</param>
        public ActivityToneInstruction(byte deviceId, int toneDelay)
        {
            // This check runs before any field is assigned. Only device IDs 0x41, 0x42 and 0x43
            // are accepted.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            DeviceId = deviceId;

            // The delay is kept as an int, but only its low 16 bits reach the message. Negative
            // values and values above 65535 are not rejected.
            ToneDelay = toneDelay;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the tone delay.
        /// </summary>
        /// <param name="toneDelayInMilliseconds">The tone delay in milliseconds.</param>
        public void SetToneDelay(int toneDelayInMilliseconds)
        {
            // No range check is made here either. Only the low 16 bits are sent.
            ToneDelay = toneDelayInMilliseconds;
        }

        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The delay is sent low byte first. For example, 500 ms (0x01F4) becomes 0xF4 followed
            // by 0x01, and the message is 5 bytes, matching Length.
            return new Collection<byte>
                           {
                               Length, DeviceId, CommandId, (byte) (ToneDelay & 0xFF), (byte) (ToneDelay >> 8)
                           };
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // The copy goes through the constructor, so the device ID is re-validated. The full
            // int delay is carried over, not just the 16 bits that get sent.
            return new ActivityToneInstruction(DeviceId, ToneDelay);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies the tone-delay message type on the device.
            get { return 0x0A; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                // A fresh collection is returned on every call, so changes a caller makes to it
                // never alter eligibility.
                return new Collection<byte> { 0x41, 0x42, 0x43};
            }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // The count is header (3 bytes) plus a 2-byte delay, 5 bytes in total.
            get { return 5; }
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
            // "X2" sets a minimum of two digits. Delays above 0xFF print with more digits, for
            // example 500 prints as "0x1F4".
            return string.Format(CultureInfo.InvariantCulture, "[ActivityTone] ToneDelay:0x{0}", ToneDelay.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
