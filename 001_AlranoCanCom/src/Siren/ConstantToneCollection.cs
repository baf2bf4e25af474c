using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace Alrano.CanCom.Siren
{
    /// <summary>
    /// Siren tones in the order they are laid out in device memory.
    /// </summary>
    public class ConstantToneCollection : Collection<ConstantTone>
    {

        public ConstantToneCollection()
            : base(new List<ConstantTone>())
        {
        }




        public new void Add(ConstantTone tone)
        {
            this.Items.Add(tone);
        }




        /// <summary>
        /// Checks by reference, so two different tones with the same frequencies are both added.
        /// </summary>
        public void AddUniqueReference(ConstantTone tone)
        {
            if (!this.Items.Contains(tone))
                this.Items.Add(tone);
        }




        /// <summary>
        /// Returns the first tone with the same frequencies in the same order, or null if there is
        /// none.
        /// </summary>
        public ConstantTone FindByFrequencies(Collection<int> frequencies)
        {
            foreach (ConstantTone tone in this.Items)
            {
                if (tone.FrequenciesEqual(frequencies))
                    return tone;
            }

            return null;

        }

        /// <summary>
        /// starts assigning values at the address indicated by baseAddress, does not 
        /// include the pair of bytes to specify the number of elements in the list.
        /// </summary>
        /// <param name="baseAddress">Address of the first constant tone list</param>
        /// <returns></returns>
        public Collection<byte> GetConstantToneOffsetCollection(int baseAddress)
        {
            ObservableCollection<byte> toneOffset = new ObservableCollection<byte>();

            foreach (var tone in this.Items)
            {
                tone.ListAddress = baseAddress;
                // Little-endian; bits above 16 are dropped.
                toneOffset.Add((byte)(baseAddress & 0xFF));
                toneOffset.Add((byte)( baseAddress >> 8));

                //two bytes per entry
                baseAddress += (tone.Frequencies.Count * 2);
            }

            return toneOffset;
        }

        /// <summary>
        /// assigns a list address based on a location
        /// </summary>
        /// <param name="baseAddress">The first constant tone list's address (littleEndian BitConverter.GetBytes)</param>
        public void UpdateConstantTonesListAddress(int baseAddress)
        {
            foreach (var tone in this.Items)
            {
                tone.ListAddress = baseAddress;

                //two bytes per entry
                baseAddress += (tone.Frequencies.Count * 2);
            }
        }

        /// <summary>
        /// Joins each tone's bytes in collection order, which must match the addresses assigned
        /// above.
        /// </summary>
        public Collection<byte> ToByteCollection()
        {
            Collection<byte> collection = new Collection<byte>();

            foreach (ConstantTone ct in this.Items)
            {
                foreach (byte b in ct.ToneBytes)
                {
                    collection.Add(b);
                }
            }


            return collection;
        }
    }
}
