using System.Collections;

namespace Alrano.IO
{
    /// <summary>
    /// Helper methods for Alrano.Software.WhIO.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Convert a BitArray to a single byte value. We only configure 8 lamps and the Alrano.IO only supports 315U specifications.
        /// </summary>
        /// <param name="bits">Bits that will be converted.</param>
        /// <returns>Byte representation of the BitArray.</returns>
        public static byte BitArrayToByte(BitArray bits)
        {
            // Calculate the required bytes for holding all of the values.
            int byteAmount = bits.Count / 8;

            // A partial trailing group still needs its own byte, so 9 bits take 2 bytes.
            if (bits.Count % 8 != 0)
            {
                ++byteAmount;
            }

            byte[] data = new byte[byteAmount];

            // Holds the index of byte array we are populating.
            int currentByte = 0;
            int bitCount = 0;

            for (int i = 0; i < bits.Count; i++)
            {
                if (bits[i])
                {
                    // data[currentByte] is a bit of data from bits appended at the corresponding index.
                    data[currentByte] |= (byte)(1 << (7 - bitCount));
                }

                bitCount++;

                if (bitCount == 8)
                {
                    bitCount = 0;
                    currentByte++;
                }
            }

            // We only use one byte.
            return data[0];
        }

        /// <summary>
        /// Get the phase string from the given index.
        /// </summary>
        /// <param name="phase">Index of the phase.</param>
        /// <returns>Index representation of the phase.</returns>
        public static string GetPhase(this byte phase)
        {
            // Each single-bit flag maps to a 45-degree step, for example 8 (bit 3) gives 135.
            switch (phase)
            {
                case 1:
                    return "0";
                case 2:
                    return "45";
                case 4:
                    return "90";
                case 8:
                    return "135";
                case 16:
                    return "180";
                case 32:
                    return "225";
                case 64:
                    return "270";
                case 128:
                    return "315";
                // Zero, or a value with more than one bit set, falls back to "0" and cannot be
                // told apart from flag 1.
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Determine the index of a traffic advisor.
        /// </summary>
        /// <param name="index">The index of the output.</param>
        /// <returns>String for the output based on index.</returns>
        public static string GetTrafficAdvisorDirection(byte index)
        {
            switch (index)
            {
                case 1:
                    return "Left";
                case 2:
                    return "Right";
                case 3:
                    return "Split";
                case 4:
                    return "Flash";
                // Zero and every value above 4 read as "None".
                default:
                    return "None";
            }
        }
    }
}
