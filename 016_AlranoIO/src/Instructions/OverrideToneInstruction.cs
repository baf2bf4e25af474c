using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Interfaces;
using Alrano.IO.Properties;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// Builds a 4-byte override-tone command: length, device id, command id 18, tone index.
    /// </summary>
    public sealed class OverrideToneInstruction : InstructionBase, IToneInstruction
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideToneInstruction"/> class.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be between id 48-62.
        /// </param>
        /// <param name="toneIndex">
        /// Index of the tone.
        /// </param>
        public OverrideToneInstruction(byte deviceId, byte toneIndex)
        {
            // Validate parameters.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                // Only device ids 14 and 48 are accepted. The tone index itself is not
                // range-checked.
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }

            this.DeviceId = deviceId;

            this.ToneIndex = toneIndex;
        }

        #endregion

        #region InstructionBase Overrides

        /// <summary>
        /// Bytes this instance.
        /// </summary>
        /// <returns>
        /// byte Array
        /// </returns>
        public override Collection<byte> Bytes()
        {
            return new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
                this.ToneIndex,
            };
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override object Clone()
        {
            return new OverrideToneInstruction(this.DeviceId, this.ToneIndex);
        }

        /// <summary>
        /// Gets the command id.
        /// </summary>
        public override byte CommandId
        {
            get
            {
                // 18 separates this command from the plain tone command, which uses 16 with the
                // same layout.
                return 18;
            }
        }

        /// <summary>
        /// Gets the eligible device ids.
        /// </summary>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                return new Collection<byte>
                {
                    0x0B, 14, 
                    48,
                };
            }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        public override byte Length
        {
            get
            {
                // 3 header bytes + 1 tone byte = 4.
                return 4;
            }
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The override tone instruction string.</returns>
        public override string ToString()
        {
            return string.Format(
                    CultureInfo.InvariantCulture,
                    "[OverrideTone] ToneIndex:0x{0}",
                    this.ToneIndex.ToString("X2", CultureInfo.InvariantCulture));
        }

        #endregion

        /// <summary>
        /// Gets the index of the tone.
        /// </summary>
        public byte ToneIndex { get; private set; }

        /// <summary>
        /// Sets the index of the tone.
        /// </summary>
        /// <param name="toneIndex">Index of the tone.</param>
        public void SetToneIndex(byte toneIndex)
        {
            // No validation is done, so any byte value is sent.
            ToneIndex = toneIndex;
        }
    }
}
