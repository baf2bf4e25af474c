using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Enums;
using Alrano.IO.Output;
using Alrano.IO.Properties;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// Builds an 8-byte flash-pattern command for one output; it carries no bitmap.
    /// </summary>
    public sealed class SingleBytePatternInstruction : InstructionBase
    {
        /// <summary>
        /// Gets the delay.
        /// </summary>
        public byte Delay { get; private set; }

        /// <summary>
        /// Gets the high low.
        /// </summary>
        public byte HighLow { get; private set; }

        /// <summary>
        /// Gets the output number.
        /// </summary>
        public byte OutputNumber { get; private set; }

        /// <summary>
        /// Gets the pattern.
        /// </summary>
        public short Pattern { get; private set; }

        /// <summary>
        /// Gets or sets the pattern id.
        /// </summary>
        public byte PatternId { get; set; }

        /// <summary>
        /// Gets the phase.
        /// </summary>
        public byte Phase { get; private set; }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleBytePatternInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be between id 48-62.
        /// </param>
        /// <param name="delay">
        /// The delay.
        /// </param>
        /// <param name="highLow">
        /// The high.
        /// 164 = Strobes in HLL state.
        /// 161 = Strobes in LH1 state.
        /// </param>
        /// <param name="outputNumber">
        /// The output number.
        /// </param>
        /// <param name="pattern">
        /// The pattern.
        /// </param>
        /// <param name="phase">
        /// The phase.
        /// </param>
        public SingleBytePatternInstruction(
            byte deviceId,
            byte delay,
            byte highLow,
            byte outputNumber,
            short pattern,
            byte phase)
        {
            // Validate parameters.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                // Accepted ids are the lightbar range plus 14, 24 and 25.
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }

            this.DeviceId = deviceId;

            this.Delay = delay;

            this.HighLow = highLow;

            this.OutputNumber = outputNumber;

            // As with the mask command, Pattern is not part of Bytes(); PatternId is.
            this.Pattern = pattern;

            this.Phase = phase;
        }

        #endregion

        /// <summary>
        /// Updates the high low.
        /// </summary>
        /// <param name="outputType">Type of the output.</param>
        public void UpdateHighLow(OutputType outputType)
        {
            // Halogen gets 0xA4 (164) and every other output type gets 0xA1 (161), matching the
            // two values in the constructor doc.
            HighLow = outputType == OutputType.Halogen ? (byte)0xA4 : (byte)0xA1;
        }

        #region Update

        /// <summary>
        /// Updates the pattern.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdatePattern(short value)
        {
            Pattern = value;
        }

        #endregion

        #region InstructionBase Overrides

        /// <summary>
        /// Bytes this instance.
        /// </summary>
        /// <returns>The instruction bytes.</returns>
        public override Collection<byte> Bytes()
        {
            // Field order on the wire: pattern id, delay, phase, high/low, then output number.
            return new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
                this.PatternId,
                this.Delay,
                this.Phase,
                this.HighLow,
                this.OutputNumber,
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
            // PatternId is not a constructor parameter, so it is copied after construction.
            return new SingleBytePatternInstruction(
                this.DeviceId,
                this.Delay,
                this.HighLow,
                this.OutputNumber,
                this.Pattern,
                this.Phase)
            {
                PatternId = this.PatternId,
            };
        }

        /// <summary>
        /// Gets the command id.
        /// </summary>
        public override byte CommandId
        {
            get
            {
                // Command id 6 is the single-output pattern; 7 is the bitmap mask version.
                return 6;
            }
        }

        /// <summary>
        /// Gets the eligible device ids.
        /// </summary>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                return new Collection<byte>(Lightbar.LightbarDeviceIdRange)
                {
                    0x0B, 14, 
                    24, 
                    25,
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
                // 3 header bytes + 5 fields = 8.
                return 8;
            }
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The single byte pattern instruction string.</returns>
        public override string ToString()
        {
            return string.Format(
                    CultureInfo.InvariantCulture, 
                    "[SingleBytePattern] Delay:0x{0} HiLo:0x{1} Output:0x{2} Pattern:0x{3} Phase:0x{4}", 
                    this.Delay.ToString("X2", CultureInfo.InvariantCulture), 
                    this.HighLow.ToString("X2", CultureInfo.InvariantCulture), 
                    this.OutputNumber.ToString("X2", CultureInfo.InvariantCulture), 
                    this.Pattern.ToString("X2", CultureInfo.InvariantCulture), 
                    this.Phase.ToString("X2", CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
