using System.Collections;
using System.Collections.ObjectModel;

namespace Alrano.CanCom.FlashPattern
{
    public class PatternDefinition
    {
        public int ElementCount { get; set; }

        public string Name { get; set; }

        public Collection<MaskAndPeriod> Elements { get; private set; }

        public PatternDefinition()
        {
            Elements = new Collection<MaskAndPeriod>();
        }

        /// <summary>
        /// Converts a value read from the definition file (a byte or a string of '0' and '1') to a bit array.
        /// </summary>
        public static BitArray ConvertToBitArray(object definitionFileValue)
        {
            // Accepts either a byte or a string of '0' and '1'; any other value returns null.
            string bitString = definitionFileValue as string;
            BitArray bits = null;

            if (definitionFileValue is byte)
            {
                // A byte is taken as a bit pattern of eight bits, lowest bit first.
                bits = new BitArray(new byte[] { (byte)definitionFileValue });
            }
            else if (bitString != null)
            {
                bits = new BitArray(bitString.Length);
                for (int i = 0; i < bitString.Length; i++)
                {
                    // Character i maps to bit i; any character other than '1' counts as clear.
                    bits.Set(i, bitString[i] == '1');
                }
            }

            return bits;
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }
            return base.ToString();
        }
    }
}
