using System.Collections.ObjectModel;
using System.Globalization;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// Builds a 4-byte traffic-advisor display command, always addressed to device 14.
    /// </summary>
    public sealed class TaDisplayInstruction : InstructionBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TaDisplayInstruction"/> class.
        /// </summary>
        /// <param name="patternIndex">Index of the pattern.</param>
        public TaDisplayInstruction(byte patternIndex)
        {
            // The device id is fixed rather than passed in, so no eligibility check is needed.
            this.DeviceId = 14;
            this.Pattern = patternIndex;
        }

        #endregion

        /// <summary>
        /// Updates the parameters.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        public void UpdatePattern(byte pattern)
        {
            Pattern = pattern;
        }

        #region InstructionBase Overrides

        /// <summary>
        /// Bytes this instance.
        /// </summary>
        /// <returns>The instruction bytes.</returns>
        public override Collection<byte> Bytes()
        {
            return new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
                this.Pattern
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
            return new TaDisplayInstruction(this.Pattern);
        }

        /// <summary>
        /// Gets the command id.
        /// </summary>
        public override byte CommandId
        {
            get
            {
                // Command id 24 selects the display pattern.
                return 24;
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
                // 3 header bytes + 1 pattern byte = 4.
                return 4;
            }
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The traffic advisor display instruction string.</returns>
        public override string ToString()
        {
            return string.Format(
                    CultureInfo.InvariantCulture,
                    "[TaDisplay] Pattern:0x{0}",
                    this.Pattern.ToString("X2", CultureInfo.InvariantCulture));
        }

        #endregion

        /// <summary>
        /// Gets the pattern.
        /// </summary>
        public byte Pattern { get; private set; }
    }
}
