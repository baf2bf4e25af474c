/*
 * Holds a 16-bit state offset for an input and writes it out as two bytes.
 */
using System.Collections.ObjectModel;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom.AmplifierIOModule
{
    internal class InputState
    {
        #region Properties

        public int Offset { get; set; }
        
        #endregion

        internal InputState()
        {

        }

        #region Methods

        /// <summary>
        /// Uses the same order as InputConfig: under LittleEndian the high byte comes first, so
        /// Offset 0x0102 gives 0x01, 0x02, and otherwise 0x02, 0x01. Bits above 16 are dropped.
        /// </summary>
        public Collection<byte> StateData(ByteOrder byteOrder)
        {
            return new Collection<byte>
                       {
                           byteOrder == ByteOrder.LittleEndian
                               ? unchecked((byte) (Offset >> 8))
                               : unchecked((byte) (Offset & 0xFF)),
                           byteOrder == ByteOrder.LittleEndian
                               ? unchecked((byte) (Offset & 0xFF))
                               : unchecked((byte) (Offset >> 8))
                       };
        }

        #endregion
    }
}
