using System;
using System.Collections.Generic;
using Alrano.TransferManagers.Properties;

namespace Alrano.TransferManagers
{
    /// <summary>
    /// Methods for calculating a 16-bit cyclical redundancy checksum. (CRC-16 X.25)
    /// </summary>
    public static class CumulativeCrc16
    {
        /// <summary>
        /// Calculation a cumulative non-reflected crc for a data set.
        /// </summary>
        /// <param name="data">The data set from which to calculate a CRC.</param>
        /// <param name="startPosition">The starting position within the collection of bytes.</param>
        /// <returns>A CRC for the given data set and starting position.</returns>
        /// <example>
        ///     Test case for 8-bit serial data 11000110 10101101 00101101 (0xC6, 0xAD, 0x2D)
        ///     1st iteration: CRC = 00110000 10110111
        ///     2nd iteration: CRC = 10100010 10000000
        ///     3rd iteration: CRC = 10110100 11000001, which is the result for our test stream.
        /// </example>
        private static UInt16 Calculate(IEnumerable<byte> data, Int32 startPosition)
        {
            // Copies the sequence. CalculateCrc already enumerated it once for the range check, so
            // callers should pass a sequence that yields the same bytes on every pass.
            var arrayList = new List<byte>(data);
            // Starts at 0, which is also the result when no bytes are in range.
            UInt16 crc = 0;
            for (Int32 i = startPosition; i < arrayList.Count; i++)
            {
                // A worked step for data {0x01} from index 0: crc = (0 >> 8) ^ CalcEntry(0 ^ 0x01)
                // = 0xC0C1.
                Byte b = arrayList[i];
                // Shift byte (crc name) right by one byte and calculate the crc16 entry for the remainder and data.
                crc = (UInt16)((crc >> 8) ^ CalcEntry((Byte)((crc & 0xff) ^ b)));
            }
            return crc;
        }

        /// <summary>
        /// Calculation a cumulative non-reflected crc for a data set.
        /// </summary>
        /// <param name="data">The data set from which to calculate a CRC.</param>
        /// <returns>A CRC for the given data set and starting position.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="data"></paramref> is null.</exception>
        /// <example>
        ///     Test case for 8-bit serial data 11000110 10101101 00101101 (0xC6, 0xAD, 0x2D)
        ///     1st iteration: CRC = 00110000 10110111
        ///     2nd iteration: CRC = 10100010 10000000
        ///     3rd iteration: CRC = 10110100 11000001, which is the result for our test stream.
        /// </example>
        public static Int32 CalculateCrc(IEnumerable<byte> data)
        {
            try
            {
                // Index 0 is always in range, so only the null check in the overload below can
                // throw here.
                return CalculateCrc(data, 0);
            }
            catch (ArgumentNullException)
            {
                throw;
            }

        }

        /// <summary>
        /// Calculation a cumulative non-reflected crc for a data set.
        /// </summary>
        /// <param name="data">The data set from which to calculate a CRC.</param>
        /// <param name="startIndex">The starting position within the set of bytes.</param>
        /// <returns>A CRC for the given data set and starting position.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="data"></paramref> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Thrown when the floating index is outside of the scope of <paramref name="data"/>.
        /// </exception>
        /// <example>
        ///     Test case for 8-bit serial data 11000110 10101101 00101101 (0xC6, 0xAD, 0x2D)
        ///     1st iteration: CRC = 00110000 10110111
        ///     2nd iteration: CRC = 10100010 10000000
        ///     3rd iteration: CRC = 10110100 11000001, which is the result for our test stream.
        /// </example>
        public static Int32 CalculateCrc(IEnumerable<byte> data, Int32 startIndex)
        {
            if (data == null)
            {
                throw new ArgumentNullException(Resources.nullByteArray, Resources.nullByteArrayMessage);
            }

            // A startIndex equal to the count is accepted and gives an empty range, so the result
            // is 0.
            if (startIndex < 0 || startIndex > new List<byte>(data).Count)
            {
                throw new ArgumentOutOfRangeException(Resources.data, Resources.indexOutOfRange);
            }

            return Calculate(data, startIndex);
        }

        /// <summary>
        /// Builds the 16-bit value for one byte by XORing one shifted polynomial for each set bit,
        /// so CalcEntry(a ^ b) equals CalcEntry(a) ^ CalcEntry(b). For example, CalcEntry(0x01) =
        /// 0xC0C1, CalcEntry(0x02) = 0xC181 and CalcEntry(0x03) = 0x0140.
        /// </summary>
        private static Int32 CalcEntry(Byte input)
        {
            Byte currentBit = 1;
            UInt16 polynomial = 0xc0c1;     // X.25 polynomial
            UInt16 crc = 0;	                // set the initial value of the CRC to 0.
            // Runs eight times: currentBit is a Byte, so shifting 0x80 left wraps it to 0.
            while (currentBit != 0)
            {
                if ((input & currentBit) != 0)
                {
                    crc ^= polynomial;
                }
                // The UInt16 cast drops bit 16. For the second bit, 0xC0C1 << 1 is 0x18182, which
                // is cut to 0x8182, and ^ 0x4003 gives 0xC181.
                polynomial = (UInt16)((polynomial << 1) ^ 0x4003);
                currentBit <<= 1;
            }
            return crc;
        }
    }
}
