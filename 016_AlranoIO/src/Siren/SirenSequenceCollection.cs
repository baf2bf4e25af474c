using System.Linq;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;

namespace Alrano.IO.Siren
{
    /// <summary>
    /// Represents a collection of siren core tone indexes.
    /// </summary>
    public class SirenSequenceCollection : Collection<SirenSequence>
    {
        /// <summary>
        /// Add siren sequence if it does not currently exist.
        /// </summary>
        /// <param name="sirenSequence">Siren sequence.</param>
        public void AddUniqueReference(SirenSequence sirenSequence)
        {
            if (!this.Contains(sirenSequence))
            {
                this.Add(sirenSequence);
            }
        }

        /// <summary>
        /// Get a list of siren tone indexes from the given sequences.
        /// </summary>
        /// <param name="sirenToneCollection">Siren tone collection.</param>
        /// <returns>List of siren tone indexes.</returns>
        public Collection<byte> GetSirenToneIndexesFromSequences(SirenToneCollection sirenToneCollection)
        {
            if (sirenToneCollection == null)
            {
                throw new ArgumentNullException(Alrano.IO.Properties.Strings.SirenToneCollectionParamter);
            }

            Collection<byte> sirenToneIndexes = new Collection<byte>();

            foreach (SirenSequence sirenSequence in this)
            {
                foreach (SirenTone sirenTone in sirenSequence.Sequence)
                {
                    // An instruction takes two index bytes, operation then operand, where a tone
                    // takes one.
                    if (sirenTone is SirenSequenceInstruction instruction)
                    {
                        sirenToneIndexes.Add((byte)instruction.Operation);
                        sirenToneIndexes.Add((byte)instruction.Operand);
                    }
                    else
                    {
                        // The tone's position in the given collection is its index byte; a tone
                        // that is absent gives -1, written as 0xFF.
                        sirenToneIndexes.Add((byte)sirenToneCollection.IndexOf(sirenTone));
                    }
                }
            }

            return sirenToneIndexes;
        }

        /// <summary>
        /// Generate a list of sequence offsets for the controller.
        /// </summary>
        /// <param name="baseAddress">The base offset the controller should start at.</param>
        /// <returns>A list in the form of a byte list, with pairs for the offsets for each siren tone sequence.</returns>
        public Collection<byte> GetSirenSequenceOffsetList(int baseAddress)
        {
            List<byte> sirenToneLists = new List<byte>();

            // The loop starts at 1, so the first sequence gets no offset entry, although its tones
            // still appear in GetSirenToneIndexesFromSequences.
            for (int i = 1; i < this.Count; i++)
            {
                SirenSequence sirenSequence = this[i];
                // BitConverter writes the address in machine byte order, low byte first on
                // little-endian hosts, and keeps only 16 bits.
                byte[] offsetBytes = BitConverter.GetBytes((ushort)baseAddress);
                sirenToneLists.AddRange(offsetBytes);

                // This count must mirror the bytes per entry written by
                // GetSirenToneIndexesFromSequences, two for an instruction and one for a tone.
                int sirenSequenceToneCount = 0;
                foreach (SirenTone sirenTone in sirenSequence.Sequence)
                {
                    if (sirenTone is SirenSequenceInstruction)
                    {
                        sirenSequenceToneCount += 2;
                    }
                    else
                    {
                        sirenSequenceToneCount++;
                    }
                }

                baseAddress += sirenSequenceToneCount;
            }

            return new Collection<byte>(sirenToneLists);
        }

        /// <summary>
        /// Remove sequence by name.
        /// </summary>
        /// <param name="name">Name of the sequence to remove.</param>
        public void Remove(string name)
        {
            // Matching ignores case, and only the first matching sequence is removed. A sequence
            // with a null Name throws here.
            var toRemove = this.FirstOrDefault(sequence => sequence.Name.ToLower() == name.ToLower());

            if (toRemove != null)
            {
                this.Remove(toRemove);
            }
        }
    }
}
