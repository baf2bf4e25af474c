using System.Collections.ObjectModel;
using System.Linq;
using Alrano.IO.Enums;

namespace Alrano.IO.Input
{
    /// <summary>
    /// A 9-byte input record: three single bytes followed by three 16-bit values in the requested
    /// byte order.
    /// </summary>
    public class InputConfiguration
    {
        /// <summary>
        /// Gets or sets the double time.
        /// </summary>
        public int DoubleTime { get; set; }

        /// <summary>
        /// Gets or sets the hold time.
        /// </summary>
        public int HoldTime { get; set; }
        
        /// <summary>
        /// Gets or sets the number of states.
        /// </summary>
        public byte NumberOfStates { get; set; }

        /// <summary>
        /// Gets or sets the packed activation.
        /// </summary>
        public byte PackedActivation { get; set; }

        /// <summary>
        /// Gets or sets the packed input properties.
        /// </summary>
        public byte PackedInputProperties { get; set; }

        /// <summary>
        /// Gets or sets the state table offset.
        /// </summary>
        public int StateTableOffset { get; set; }

        private string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputConfiguration" /> class.
        /// </summary>
        public InputConfiguration() {
            // default constructor - serialization
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputConfiguration"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public InputConfiguration(string name) 
        {
            this.name = name;
        }

        /// <summary>
        /// Bytes the specified byteOrder.
        /// </summary>
        /// <param name="byteOrder">The byteOrder.</param>
        /// <returns>
        /// The input configuration bytes.
        /// </returns>
        public Collection<byte> Bytes(ByteOrder byteOrder)
        {
            // 3 single bytes + 3 values × 2 bytes = 9.
            var bytes = new byte[9];

            bytes[0] = PackedInputProperties;

            bytes[1] = PackedActivation;

            bytes[2] = NumberOfStates;

            // Only the low 16 bits of each int are written; higher bits are dropped. For example,
            // 70000 (0x11170) is written as 0x1170.
            switch (byteOrder)
            {
                // Big endian puts the high byte first: a DoubleTime of 500 (0x01F4) gives 0x01,
                // 0xF4.
                case ByteOrder.BigEndian:

                    // Set the bytes in Big Endian order.
                    bytes[3] = (byte)(DoubleTime >> 8 & 0xFF);
                    bytes[4] = (byte)(DoubleTime & 0xFF);

                    bytes[5] = (byte)(HoldTime >> 8 & 0xFF);
                    bytes[6] = (byte)(HoldTime & 0xFF);

                    bytes[7] = (byte)(StateTableOffset >> 8 & 0xFF);
                    bytes[8] = (byte)(StateTableOffset & 0xFF);
                    break;
                // Little endian puts the low byte first: 500 gives 0xF4, 0x01. Any other ByteOrder
                // value leaves bytes 3 to 8 as zero.
                case ByteOrder.LittleEndian:

                    // Set the bytes in Little Endian order.
                    bytes[3] = (byte)(DoubleTime & 0xFF);
                    bytes[4] = (byte)(DoubleTime >> 8 & 0xFF);

                    bytes[5] = (byte)(HoldTime & 0xFF);
                    bytes[6] = (byte)(HoldTime >> 8 & 0xFF);

                    bytes[7] = (byte)(StateTableOffset & 0xFF);
                    bytes[8] = (byte)(StateTableOffset >> 8 & 0xFF);
                    break;
            }

            return new Collection<byte>(bytes.ToArray());
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>The input configuration.</returns>
        public override string ToString()
        {
            // Falls back to the type name when no name was given, as with the parameterless
            // serialization constructor.
            return string.IsNullOrEmpty(name) ? GetType().ToString() : name;
        }
    }
}
