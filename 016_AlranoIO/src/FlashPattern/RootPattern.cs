using System;
using System.Collections;
using System.Collections.ObjectModel;
using Alrano.IO.Enums;

namespace Alrano.IO.FlashPattern
{
    /// <summary>
    /// One root pattern: a named list of lamp masks with their periods. A zero period ends the
    /// pattern. RootPhase shifts every mask by the phase's 45 degree step.
    /// </summary>
    public class RootPattern : ICloneable
    {
        private Phase _rootPhase = Phase.Zero;

        public string Name { get; set; }

        public Collection<MaskAndPeriod> Elements { get; private set; }

        /// <summary>
        /// Setting a phase rotates each mask from its unshifted form by the phase index (Zero = 0,
        /// FortyFive = 1 ... ThreeFifteen = 7): bit i moves to bit i + index.
        /// </summary>
        public Phase RootPhase
        {
            get { return _rootPhase; }
            set
            {
                int shift = GetPhaseIndex(value) - GetPhaseIndex(_rootPhase);
                _rootPhase = value;
                foreach (var element in Elements)
                {
                    element.Mask = Rotate(element.Mask, shift);
                }
            }
        }

        /// <summary>
        /// The root pattern as the controller stores it: a mask byte and a period byte for each
        /// element, in element order; the last element's zero period ends it.
        /// </summary>
        public Collection<byte> FlashBytes
        {
            get
            {
                var bytes = new Collection<byte>();
                foreach (var element in Elements)
                {
                    bytes.Add(Helpers.BitArrayToByte(element.Mask));
                    bytes.Add(element.Period);
                }
                return bytes;
            }
        }

        public RootPattern()
        {
            Elements = new Collection<MaskAndPeriod>();
        }

        /// <summary>
        /// A string of '0' and '1' gives those bits; a byte gives its eight bits, lowest bit first;
        /// anything else gives null.
        /// </summary>
        public static BitArray ConvertToBitArray(object definitionFileValue)
        {
            string bitString = definitionFileValue as string;
            BitArray bits = null;

            if (definitionFileValue is byte)
            {
                bits = new BitArray(new byte[] { (byte)definitionFileValue });
            }
            else if (bitString != null)
            {
                bits = new BitArray(bitString.Length);
                for (int i = 0; i < bitString.Length; i++)
                {
                    bits.Set(i, bitString[i] == '1');
                }
            }

            return bits;
        }

        private static int GetPhaseIndex(Phase phase)
        {
            int index = 0;
            for (int value = (byte)phase; value > 1; value >>= 1)
            {
                index++;
            }
            return index;
        }

        private static BitArray Rotate(BitArray mask, int shift)
        {
            if (mask == null || mask.Length == 0 || shift == 0)
            {
                return mask;
            }
            var rotated = new BitArray(mask.Length);
            for (int i = 0; i < mask.Length; i++)
            {
                rotated[((i + shift) % mask.Length + mask.Length) % mask.Length] = mask[i];
            }
            return rotated;
        }

        public object Clone()
        {
            var clone = new RootPattern { Name = Name, _rootPhase = _rootPhase };
            foreach (var element in Elements)
            {
                clone.Elements.Add(new MaskAndPeriod(new BitArray(element.Mask), element.Period));
            }
            return clone;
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
