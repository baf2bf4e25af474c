/*
 * Holds siren sequences in order and flattens them into bytes. One method writes each step as a
 * single tone index or as an operation and operand pair. The other writes each sequence's start
 * address as two bytes. Both count an instruction step as two bytes and a tone as one. The
 * addresses therefore match the tone index layout when the same base address is given.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;

namespace Alrano.CanCom.Siren
{
    public class SirenSequenceCollection : List<SirenSequence>
    {
        public void AddUniqueReference(SirenSequence sirenSequence)
        {
            // Skips a sequence the list already Contains, so each reference appears once.
            if (false == Contains(sirenSequence))
            {
                Add(sirenSequence);
            }
        }

        public Collection<byte> GetSirenToneIndexesFromSequences(SirenToneCollection sirenToneCollection)
        {
            Collection<byte> sequences = new Collection<byte>();
            foreach (SirenSequence sequence in this)
            {
                foreach (SirenTone sirenTone in sequence.Sequence)
                {
                    SirenSequenceInstruction sirenSequenceInstruction = sirenTone as SirenSequenceInstruction;
                    if (sirenSequenceInstruction != null)
                    {
                        sequences.Add((byte) sirenSequenceInstruction.Operation);
                        sequences.Add((byte) sirenSequenceInstruction.Operand);
                    }
                    else
                    {
                        // A tone not found in the collection gives IndexOf -1, stored as 255.
                        sequences.Add((byte) sirenToneCollection.IndexOf(sirenTone));
                    }
                }                
            }
            return sequences;
        }
        
        public Collection<byte> GetSirenSequenceOffsetList(int baseAddress)
        {
            List<byte> offsetList = new List<byte>();
            for (int i = 0; i < Count; i++)
            {
                SirenSequence savedSequence = this[i];

                // The address is cut to 16 bits and written in the platform's byte order. Example:
                // base 256 with a first sequence of three tones and one instruction yields the
                // address bytes for 256, and the next sequence starts at 261.
                byte[] baseAddressBytes = BitConverter.GetBytes((UInt16) baseAddress);
                offsetList.AddRange(baseAddressBytes);
                int incrementAmount = 0;
                foreach (SirenTone tone in savedSequence.Sequence)
                {
                    if (tone is SirenSequenceInstruction)
                    {
                        incrementAmount += 2;
                    }
                    else
                    {
                        incrementAmount += 1;
                    }
                }
                baseAddress += incrementAmount;
            }
            return new ObservableCollection<byte>(offsetList);
        }
    }
}
