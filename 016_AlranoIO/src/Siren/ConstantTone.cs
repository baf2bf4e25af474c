using System.Collections.ObjectModel;

namespace Alrano.IO.Siren
{
    /// <summary>
    /// Represents a collection of constant tone bytes.
    /// </summary>
    public class ConstantTone
    {
        /// <summary>
        /// Collection of constant tone bytes.
        /// </summary>
        public Collection<int> Frequencies { get; internal set; }

        /// <summary>
        /// Index of the constant tone byte.
        /// </summary>
        public int ListAddress { get; set; }

        /// <summary>
        /// Name of the constant tone byte.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Returns the tone byte list used on the controller.
        /// </summary>
        public Collection<byte> ToneBytes
        {
            get
            {
                Collection<byte> bytes = new Collection<byte>();

                // Each frequency is written as two bytes, low byte first, so the list is always
                // twice the frequency count. Bits above 16 are lost.
                foreach (var sirenToneFrequencyStart in this.Frequencies)
                {
                    bytes.Add((byte)(sirenToneFrequencyStart & 0xFF));
                    // For example 1000 (0x03E8) gives 0xE8 then 0x03.
                    bytes.Add((byte)(sirenToneFrequencyStart >> 8));
                }

                return bytes;
            }
        }

        /// <summary>
        /// Initializes a new instance of the Alrano.IO.Siren.ConstantTone class.
        /// </summary>
        public ConstantTone()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Alrano.IO.Siren.ConstantTone class.
        /// </summary>
        /// <param name="name">Name of the constant tone.</param>
        /// <param name="frequencies">Available frequencies of the constant tone.</param>
        public ConstantTone(string name, Collection<int> frequencies)
        {
            this.Name = name;
            this.Frequencies = frequencies;
        }

        /// <summary>
        /// Determine if the given frequencies collection is equal to this instance of constant tone.
        /// </summary>
        /// <param name="frequencies">List of frequencies to check.</param>
        /// <returns>
        /// True - Every frequency in this instance matches.
        /// False - There is a missing or mismatched frequency value.
        /// </returns>
        public bool FrequenciesEqual(Collection<int> frequencies)
        {
            // Frequencies is read without a null check, so calling this on an instance built by
            // the empty constructor throws.
            if (frequencies == null)
            {
                return false;
            }

            // Comparison is by order as well as value: the same frequencies in another order do
            // not match.
            if (frequencies.Count != this.Frequencies.Count)
            {
                return false;
            }

            for (int i = 0; i < frequencies.Count; i++)
            {
                if (this.Frequencies[i] != frequencies[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns this instance of constant tone as a string value.
        /// </summary>
        /// <returns>This instance represented as a string.</returns>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }

            return this.GetType().ToString();
        }
    }
}
