using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Alrano.IO.Enums;
using Alrano.IO.Output;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.IO.Instructions
{
    /// <summary>
    /// Builds a 15-byte flash-pattern command: 7 header and parameter bytes followed by the 8-byte
    /// bitmap.
    /// </summary>
    public sealed class PatternMaskInstruction : InstructionBase
    {
        /// <summary>
        /// Gets the bitmap.
        /// </summary>
        public Collection<byte> Bitmap { get; private set; }

        /// <summary>
        /// Gets the delay.
        /// </summary>
        public byte Delay { get; private set; }

        /// <summary>
        /// Gets the max on time low power duty cycle.
        /// </summary>
        public byte MaxOnTimeLowPowerDutyCycle { get; private set; }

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
        /// Initializes a new instance of the <see cref="PatternMaskInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be between id 48-62.
        /// </param>
        /// <param name="id">
        /// The flash pattern id.
        /// Must be a value listed in FlashPatternId.
        /// </param>
        /// <param name="delay">
        /// The delay.
        /// </param>
        /// <param name="phase">
        /// The phase.
        /// </param>
        /// <param name="maxOnTimeLowPowerDutyCycle">
        /// The max on time low power duty cycle.
        /// </param>
        /// <param name="bitmap">
        /// The bitmap.
        /// Must be 8 bytes long.
        /// </param>
        public PatternMaskInstruction(
            byte deviceId,
            FlashPatternId id,
            byte delay,
            byte phase,
            byte maxOnTimeLowPowerDutyCycle,
            Collection<byte> bitmap)
            : this(deviceId, (short)id, delay, phase, maxOnTimeLowPowerDutyCycle, bitmap)
        {
            // empty - delegated constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PatternMaskInstruction" /> class.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be between id 48-62.
        /// </param>
        /// <param name="patternIndex">
        /// The pattern index.
        /// </param>
        /// <param name="delay">
        /// The delay.
        /// </param>
        /// <param name="phase">
        /// The phase.
        /// </param>
        /// <param name="maxOnTimeLowPowerDutyCycle">
        /// The max on time low power duty cycle.
        /// </param>
        /// <param name="bitmap">
        /// The bitmap.
        /// Must be 8 bytes long.
        /// </param>
        public PatternMaskInstruction(
            byte deviceId,
            short patternIndex,
            byte delay,
            byte phase,
            byte maxOnTimeLowPowerDutyCycle,
            Collection<byte> bitmap)
        {
            // Validate parameters.
            if (!EligibleDeviceIds.Contains(deviceId))
            {
                // Accepted ids are the lightbar range plus 14, 24 and 25.
                throw new ArgumentException(Strings.InvalidDeviceIdMessage);
            }

            if (bitmap == null)
            {
                throw new ArgumentNullException(Strings.BitmapParameter);
            }

            // Exactly 8 bitmap bytes are required, so that 7 + 8 = Length 15.
            if (bitmap.Count != 8)
            {
                throw new ArgumentException(Strings.InvalidBitmapLengthMessage);
            }

            this.DeviceId = deviceId;

            this.Bitmap = bitmap;

            this.Delay = delay;

            this.MaxOnTimeLowPowerDutyCycle = maxOnTimeLowPowerDutyCycle;

            // The pattern is kept as a short, but only PatternId goes into Bytes(); this value
            // shows up in ToString and in the comparisons.
            this.Pattern = patternIndex;

            this.Phase = phase;
        }

        #endregion

        /// <summary>
        /// Determines if two pattern masks have the same properties.
        /// <remarks>This method does not compare the bitmaps.</remarks> 
        /// </summary>
        /// <param name="instructionOne">The first instruction.</param>
        /// <param name="instructionTwo">The second instruction.</param>
        /// <returns>
        ///   <c>true</c> if the properties are equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool ArePropertiesEqual(PatternMaskInstruction instructionOne, PatternMaskInstruction instructionTwo)
        {
            // Both arguments are dereferenced without a null check. The bitmaps are deliberately
            // left out, so two masks that differ only in their outputs compare equal.
            if (instructionOne.Delay != instructionTwo.Delay)
            {
                return false;   
            }

            if (instructionOne.MaxOnTimeLowPowerDutyCycle != instructionTwo.MaxOnTimeLowPowerDutyCycle)
            {
                return false;
            }

            if (instructionOne.Pattern != instructionTwo.Pattern)
            {
                return false;
            }

            if (instructionOne.Phase != instructionTwo.Phase)
            {
                return false;
            }

            if (instructionOne.DeviceId != instructionTwo.DeviceId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Generates a Relay Off instruction.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be between id 48-62.
        /// </param>
        /// <param name="bitmap">
        /// The bitmap.
        /// Must be 8 bytes long.
        /// </param>
        /// <returns>
        /// A pattern mask instruction.
        /// </returns>
        public static PatternMaskInstruction CreateRelayOffInstruction(byte deviceId, Collection<byte> bitmap)
        {
            // The relay helpers fix delay 0, phase 1 and duty byte 0xAA, and differ only in the
            // FlashPatternId they pass.
            return new PatternMaskInstruction(
                deviceId, 
                FlashPatternId.Off, 
                (byte)0, 
                (byte)1, 
                (byte)0xAA, 
                bitmap);
        }

        /// <summary>
        /// Generates an relay on instruction.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// Must be between id 48-62.
        /// </param>
        /// <param name="bitmap">
        /// The bitmap.
        /// Must be 8 bytes long.
        /// </param>
        /// <returns>A pattern mask instruction.</returns>
        public static PatternMaskInstruction CreateRelayOnInstruction(byte deviceId, Collection<byte> bitmap)
        {
            return new PatternMaskInstruction(
                deviceId, 
                FlashPatternId.On, 
                (byte)0, 
                (byte)1, 
                (byte)0xAA, 
                bitmap);
        }

        /// <summary>
        /// Determines if the specified bit high.
        /// </summary>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <returns>True if the bitmap bit is high, false otherwise.</returns>
        public bool IsBitHigh(byte bitmapIndex)
        {
            // BitArray counts from bit 0 of byte 0; indexes 0 to 63 are valid.
            var bitmap = new BitArray(Bitmap.ToArray());

            return bitmap.Get(bitmapIndex);
        }

        /// <summary>
        /// Sets the bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public void SetBitmap(Collection<byte> bitmap)
        {
            // Skips the constructor's null and length checks.
            Bitmap = bitmap;
        }

        /// <summary>
        /// Updates the bitmap.
        /// </summary>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void UpdateBitmap(byte bitmapIndex, bool value)
        {
            var bitmap = new BitArray(Bitmap.ToArray());

            bitmap.Set(bitmapIndex, value);

            // Rebuilds Bitmap as a new collection, so a collection the caller passed in is not
            // changed.
            Bitmap = new Collection<byte>(bitmap.ToByteArray());
        }
        
        #region Update

        /// <summary>
        /// Updates the pattern.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdatePattern(short value)
        {
            // Only Pattern changes here; PatternId, which is what gets sent, is left untouched.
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
            // New collection with the first 7 items
            var bytes = new Collection<byte>
            {
                this.Length,
                this.DeviceId,
                this.CommandId,
                this.PatternId,
                this.Delay,
                this.Phase,
                this.MaxOnTimeLowPowerDutyCycle
            };
            // The bitmap goes after the seven leading bytes, giving 15 bytes in total.
            bytes.AddRange(this.Bitmap); // And then add the bitmap items.
            return bytes;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override object Clone()
        {
            // Clone copies PatternId as well, so the copy sends the same pattern byte.
            return new PatternMaskInstruction(
                this.DeviceId,
                this.Pattern,
                this.Delay,
                this.Phase,
                this.MaxOnTimeLowPowerDutyCycle,
                this.Bitmap.Clone() as Collection<byte>)
            {
                PatternId = this.PatternId
            };
        }

        /// <summary>
        /// Gets the command id.
        /// </summary>
        public override byte CommandId
        {
            get
            {
                // Command id 7 is the pattern mask; the single-output pattern uses 6.
                return 7;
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
                // 7 leading bytes + 8 bitmap bytes = 15.
                return 15;
            }
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The pattern mask instruction string.</returns>
        public override string ToString()
        {
                var bytes = new Byte[Bitmap.Count];
                Bitmap.CopyTo(bytes, 0);
                        
            return string.Format(
                    CultureInfo.InvariantCulture, 
                    "[PatternMask] Bitmap:{0} Delay:0x{1} MOTLPDC:0x{2} Pattern:0x{3} " + "Phase:0x{4}", 
                    GlobalMethods.ByteArrayToHexString(bytes, true), 
                    this.Delay.ToString("X2", CultureInfo.InvariantCulture), 
                    this.MaxOnTimeLowPowerDutyCycle.ToString("X2", CultureInfo.InvariantCulture), 
                    this.Pattern.ToString("X2", CultureInfo.InvariantCulture), 
                    this.Phase.ToString("X2", CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
