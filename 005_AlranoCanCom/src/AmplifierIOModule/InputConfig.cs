/*
 * Holds the settings of one amplifier IO module input as integer properties and packs them into a
 * fixed nine-byte block through Bytes, whose two-byte fields follow the given ByteOrder. Clone
 * gives a separate instance with every property copied, and the internal constructor limits
 * creation to this assembly.
 */
using System.Collections.ObjectModel;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom.AmplifierIOModule
{
    public class InputConfig
    {
        /// <summary>
        /// Size starts at 9, the count of bytes Bytes returns; Size itself is not written into that
        /// block.
        /// </summary>
        internal InputConfig()
        {
            Size = 9;
        }

        #region Properties

        public int ActiveLow { get; set; }

        public int DoubleTime { get; set; }

        public int Enabled { get; set; }

        public int HardActivationTarget { get; set; }

        public int HoldTime { get; set; }

        public int SaveState { get; set; }

        public int NoWrapping { get; set; }

        public int NumberOfStates { get; set; }

        public int Operation { get; set; }

        public int ReportHardActivation { get; set; }

        public int Size { get; set; }

        public int StateTableOffset { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The first two bytes swap places with byte order: one puts ReportHardActivation in bit 7
        /// plus HardActivationTarget, so 1 and 5 give 0x85; the other adds the five flag values,
        /// which only combine cleanly when each uses its own bits. Each 16-bit value goes high byte
        /// first under LittleEndian and low byte first otherwise, so DoubleTime 0x1234 gives 0x12,
        /// 0x34 or 0x34, 0x12. Unchecked casts keep only the low eight bits, so NumberOfStates 300
        /// becomes 44.
        /// </summary>
        public Collection<byte> Bytes(ByteOrder byteOrder)
        {
            return new Collection<byte>
            {
                byteOrder == ByteOrder.LittleEndian 
                    ? unchecked((byte) ((ReportHardActivation << 7) + HardActivationTarget))
                    : unchecked((byte)(Enabled + NoWrapping + SaveState + ActiveLow + Operation)),
                byteOrder == ByteOrder.LittleEndian 
                    ? unchecked((byte) (Enabled + NoWrapping + SaveState + ActiveLow + Operation))
                    : unchecked((byte)((ReportHardActivation << 7) + HardActivationTarget)),
                unchecked((byte) NumberOfStates),
                byteOrder == ByteOrder.LittleEndian ? unchecked((byte) (DoubleTime >> 8)) : unchecked((byte) (DoubleTime & 0xFF)),
                byteOrder == ByteOrder.LittleEndian ? unchecked((byte) (DoubleTime & 0xFF)) : unchecked((byte) (DoubleTime >> 8)),
                byteOrder == ByteOrder.LittleEndian ? unchecked((byte) (HoldTime >> 8)) : unchecked((byte) (HoldTime & 0xFF)),
                byteOrder == ByteOrder.LittleEndian ? unchecked((byte) (HoldTime & 0xFF)) : unchecked((byte) (HoldTime >> 8)),
                byteOrder == ByteOrder.LittleEndian 
                    ? unchecked((byte) (StateTableOffset >> 8)) : unchecked((byte) (StateTableOffset & 0xFF)),
                byteOrder == ByteOrder.LittleEndian 
                    ? unchecked((byte) (StateTableOffset & 0xFF)) : unchecked((byte) (StateTableOffset >> 8))
            };
        }

        /// <summary>
        /// Returns a new InputConfig with all twelve properties copied; they are all ints, so the
        /// copy shares nothing with the original.
        /// </summary>
        public object Clone()
        {
            var inputConfig = new InputConfig
                                  {
                                      ActiveLow = ActiveLow,
                                      DoubleTime = DoubleTime,
                                      Enabled = Enabled,
                                      HardActivationTarget = HardActivationTarget,
                                      HoldTime = HoldTime,
                                      NoWrapping = NoWrapping,
                                      NumberOfStates = NumberOfStates,
                                      Operation = Operation,
                                      ReportHardActivation = ReportHardActivation,
                                      SaveState = SaveState,
                                      Size = Size,
                                      StateTableOffset = StateTableOffset
                                  };

            return inputConfig;
        }

        #endregion
    }
}
