/*
 * Holds device-level constants: signal flag bit masks, two- and four-byte device ID and memory
 * address arrays, the checksum offset and the byte order.
 */
using System.Linq;

using Alrano.IO.Enums;

namespace Alrano.CanModule.Statics.Chip
{
    public static class Settings
    {
        public const byte CANSIGNAL_FLAG_GHOST      = 0x08;

        public const byte CANSIGNAL_FLAG_ANALOGOUTPUT = 0x10;

        public static readonly byte[] DEVICE_ID = Enumerable.Repeat((byte)0x00, 2).ToArray();

        public static readonly byte[] MEMORY_ADDRESS = Enumerable.Repeat((byte)0x00, 4).ToArray();

        /// <summary>
        /// Same value as the literal passed to the CRC in CanModuleConfig.CalculateChecksum.
        /// </summary>
        public const int CHECKSUM_OFFSET = 6;

        public const ByteOrder ENDIANNESS = ByteOrder.Little;

        public const byte NULL_BYTE = 0x00;

        public const int RESPONSE_HEADER_LENGTH = 4;
    }
}
