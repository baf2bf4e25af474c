using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Enums;
using Alrano.IO.Properties;

#region Using Directives
#endregion

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// This contains information about the direction (right, left, split, flash) and helper bits 
    /// to set when in Cruise mode.
    /// </summary>
    public sealed class GuiTaHelperInstruction : InstructionBase
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="GuiTaHelperInstruction" /> class with a direction specified.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="helper">The helper bits.</param>
        /// <param name="directionHelper">The direction.</param>
        public GuiTaHelperInstruction(byte deviceId, byte helper, TADirection directionHelper)
        {
            // The device ID is checked first. Only 0x0E and 0x0B are accepted.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            DeviceId = deviceId;

            // The enum value is stored as its underlying number. Note that UpdateDirection writes
            // the numbers 1 to 4, not enum values.
            DirectionHelper = (byte)directionHelper;
            // Helper packs several fields into one byte. The upper nibble is the lamp count, and
            // bits 0 to 3 are the rear, front, integrated and control-head flags.
            Helper = helper;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="GuiTaHelperInstruction" /> class without a specified direction.
        /// </summary>
        /// <param name="deviceId">The device ID.</param>
        /// <param name="helper">The helper bits.</param>
        public GuiTaHelperInstruction(byte deviceId, byte helper)
        {
            // This constructor is the same as the one above, except that DirectionHelper is left
            // at its default of 0.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }
            DeviceId = deviceId;

            Helper = helper;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the direction helper.
        /// </summary>
        /// <value>The direction helper.</value>
        public byte DirectionHelper
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the helper value.
        /// </summary>
        /// <value>The helper.</value>
        public byte Helper
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the lamp count.
        /// </summary>
        /// <value>The lamp count.</value>
        public int LampCount
        {
            get
            {
                // The lamp count is the upper nibble of Helper. For example, Helper 0x64 gives a
                // count of 6.
                return Helper >> 4;
            }
            set
            {
                // Only counts from 4 to 8 are accepted. Anything else throws and leaves Helper
                // unchanged.
                if (value < 4 ||
                    value > 8)
                {
                    throw new ArgumentException(Strings.InvalidLampCountMessage);
                }

                // The lower nibble of flags is kept, and the count replaces the upper nibble. For
                // example, Helper 0x47 with a count of 6 becomes 0x67.
                Helper = (byte)((Helper & 0xF) | (value << 4));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the integrated ARM should be inverted.
        /// </summary>
        /// <value><c>true</c> if the integrated ARM should be inverted; otherwise, <c>false</c>.</value>
        public bool ArmIntegratedInvertStatus
        {
            get
            {
                // Bit 2 (0x4) holds this flag.
                return (Helper & 0x4) > 0;
            }
            set
            {
                if (value)
                {
                    Helper |= 0x4;
                }
                else
                {
                    // 0xFB is every bit except 0x4, so only this flag is cleared.
                    Helper &= 0xFB;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Front ARM should be inverted.
        /// </summary>
        /// <value><c>true</c> if the front ARM should be inverted; otherwise, <c>false</c>.</value>
        public bool FrontInvertStatus
        {
            get
            {
                // Bit 1 (0x2) holds this flag.
                return (Helper & 0x2) > 0;
            }
            set
            {
                if (value)
                {
                    Helper |= 0x2;
                }
                else
                {
                    // 0xFD clears only bit 1 and leaves the others as they are.
                    Helper &= 0xFD;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the rear ARM should be inverted.
        /// </summary>
        /// <value><c>true</c> if the rear ARM should be inverted; otherwise, <c>false</c>.</value>
        public bool RearInvertStatus
        {
            get
            {
                // Bit 0 (0x1) holds this flag.
                return (Helper & 0x1) > 0;
            }
            set
            {
                if (value)
                {
                    Helper |= 0x1;
                }
                else
                {
                    // 0xFE clears only bit 0.
                    Helper &= 0xFE;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the charging overlay should be shown or hidden on the control head
        /// </summary>
        /// <value><c>true</c> if the charging overlay should be shown; otherwise, <c>false</c>.</value>
        public bool ControlHeadUpdateStatus
        {
            get
            {
                // Bit 3 (0x8) holds this flag, the highest bit below the lamp-count nibble.
                return (Helper & 0x8) > 0;
            }
            set
            {
                if (value)
                {
                    Helper |= 0x8;
                }
                else
                {
                    // 0xF7 clears only bit 3.
                    Helper &= 0xF7;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the lamp count of the integrated ARM traffic advisor (4 to 8).
        /// </summary>
        public void UpdateArmIntegratedLampCount(int lampCount)
        {
            LampCount = lampCount;
        }

        public void UpdateArmIntegratedInvertStatus(bool value)
        {
            ArmIntegratedInvertStatus = value;
        }

        public void UpdateFrontInvertStatus(bool value)
        {
            FrontInvertStatus = value;
        }

        public void UpdateRearInvertStatus(bool value)
        {
            RearInvertStatus = value;
        }

        /// <summary>
        /// Updates the direction.
        /// </summary>
        /// <param name="direction">The direction.</param>
        public void UpdateDirection(TADirection direction)
        {
            // Left, Right, Split and Flash are written as 1 to 4. Any other direction leaves
            // DirectionHelper unchanged.
            switch (direction)
            {
                case TADirection.Left:
                    DirectionHelper = 1;
                    break;
                case TADirection.Right:
                    DirectionHelper = 2;
                    break;
                case TADirection.Split:
                    DirectionHelper = 3;
                    break;
                case TADirection.Flash:
                    DirectionHelper = 4;
                    break;
                
                // No support for center direction
            }
        }

        /// <summary>
        /// Returns this instruction as a byte array.
        /// </summary>
        /// <returns>A byte array of bytes representing this instruction.</returns>
        public override Collection<byte> Bytes()
        {
            // The message is length, device ID, command ID, helper byte, direction byte. That is 5
            // bytes, matching Length.
            return new Collection<byte> { Length, DeviceId, CommandId, Helper, DirectionHelper };
        }

        /// <summary>
        /// Creates a deep copy of this instruction.
        /// </summary>
        /// <returns>A deep copy of this instruction.</returns>
        public override object Clone()
        {
            // The stored byte is cast back to TADirection and then cast to byte again in the
            // constructor, so the numeric value is kept.
            return new GuiTaHelperInstruction(DeviceId, Helper, (TADirection)DirectionHelper);
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        /// <value>The command ID.</value>
        public override byte CommandId
        {
            // The command ID identifies the helper message type on the device.
            get { return 0x80; }
        }

        /// <summary>
        /// Gets the device ids that are eligible to use this instruction.
        /// </summary>
        /// <value>The eligible device ids.</value>
        public override Collection<byte> EligibleDeviceIds
        {
            get
            {
                return new Collection<byte> { 0x0B, 0x0E};
            }
        }

        /// <summary>
        /// Gets the number of bytes this instruction is supposed to have.
        /// </summary>
        /// <value>The length.</value>
        public override byte Length
        {
            // The message is a 3-byte header plus the helper byte and the direction byte.
            get { return 0x05; }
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
            // For example, Helper 0x64 with direction 2 prints as "Helper:0x64 Direction:0x02".
            return string.Format(CultureInfo.InvariantCulture, "[GuiTaPageHelper] Helper:0x{0} Direction:0x{1}", Helper.ToString("X2", CultureInfo.InvariantCulture), DirectionHelper.ToString("X2", CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
