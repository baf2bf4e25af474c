using System.Collections.Generic;
using Alrano.IO.Enums;
using System.Collections.ObjectModel;

namespace Alrano.IO.Siren
{
    /// <summary>
    /// Manage a collection of ConstantTone objects
    /// </summary>
    public class ConstantToneCollection : Collection<ConstantTone>
    {
        /// <summary>
        /// Initializes a new instance of ConstantToneCollection class.
        /// </summary>
        public ConstantToneCollection() : base(new List<ConstantTone>())
        {
        }

        /// <summary>
        /// Append ConstantTone object to the collection.
        /// </summary>
        /// <param name="tone">A ConstantTone object.</param>
        public void Add(ConstantTone tone)
        {
            this.Items.Add(tone);
        }

        /// <summary>
        /// Append ConstantTone object to the collection.
        /// </summary>
        /// <param name="tone">Add a tone if it doesn't already exist in the constant tone collection.</param>
        public void AddUniqueReference(ConstantTone tone)
        {
            // Contains uses reference equality here, so an equal but separate tone is still added.
            if (!this.Items.Contains(tone))
            {
                this.Items.Add(tone);
            }
        }

        /// <summary>
        /// Finds the appropriate constant tone based on specific frequencies.
        /// </summary>
        /// <param name="frequencies">The frequency collection to use for matching a constant tone.</param>
        /// <returns>The constant tone corresponding to the frequencies.</returns>
        public ConstantTone FindByFrequencies(Collection<int> frequencies)
        {
            // The first tone in insertion order whose frequency list matches wins.
            foreach (var constantTone in this.Items)
            {
                if (constantTone.FrequenciesEqual(frequencies))
                {
                    return constantTone;
                }
            }

            return null;
        }

        /// <summary>
        /// Generates the table of offsets for each constant tone in the constant tone collection.
        /// </summary>
        /// <param name="byteOrder">The byte order to reverse in the list.</param>
        /// <param name="baseAddress">The base offset to start constant tone indexes from.</param>
        /// <returns>A byte representation of each constant tone collection offset.</returns>
        public Collection<byte> GetConstantToneOffsetCollection(ByteOrder byteOrder, int baseAddress)
        {
            Collection<byte> sirenToneLists = new Collection<byte>();

            foreach (var constantTone in this.Items)
            {
                // Every tone's ListAddress is rewritten as a side effect, so this also does the
                // work of UpdateConstantTonesListAddress.
                constantTone.ListAddress = baseAddress;

                // Each address becomes two bytes in the requested order; BigEndian puts the high
                // byte first.
                sirenToneLists.Add(byteOrder == ByteOrder.BigEndian ? (byte)(baseAddress >> 8) : (byte)(baseAddress & 0xFF));
                sirenToneLists.Add(byteOrder == ByteOrder.BigEndian ? (byte)(baseAddress & 0xFF) : (byte)(baseAddress >> 8));

                // Each tone takes two bytes per frequency, so with base 0x100, a tone of 3
                // frequencies moves the next address to 0x106.
                baseAddress += constantTone.Frequencies.Count * 2;
            }

            return sirenToneLists;
        }

        /// <summary>
        /// Updates the list address of the constant tone collection.
        /// </summary>
        /// <param name="baseAddress">The base offset to start constant tone indexes from.</param>
        public void UpdateConstantTonesListAddress(int baseAddress)
        {
            foreach (var constantTone in this.Items)
            {
                constantTone.ListAddress = baseAddress;

                // Must advance by the same amount as GetConstantToneOffsetCollection so both
                // methods assign the same addresses.
                baseAddress += constantTone.Frequencies.Count * 2;
            }
        }

        /// <summary>
        /// Generates a Collection of bytes that represent this entire instance.
        /// </summary>
        /// <returns>A Collection of byte that represents the entire object.</returns>
        public Collection<byte> ToByteCollection()
        {
            Collection<byte> sirenConstantTones = new Collection<byte>();

            // The tone bytes are concatenated in collection order, matching the addresses assigned
            // from the same order.
            foreach (var tone in this.Items)
            {
                foreach (byte toneByte in tone.ToneBytes)
                {
                    sirenConstantTones.Add(toneByte);
                }
            }

            return sirenConstantTones;
        }
    }
}
