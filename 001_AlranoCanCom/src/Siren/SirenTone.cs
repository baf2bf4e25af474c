/*
 * Holds one siren tone's timing, frequency and mask settings and serialises them to a byte list
 * for the device. The up and constant tones are held both as objects and as indexes into a
 * constant tone table, and UpdateIndexesIntoConstantToneTable turns the objects into indexes.
 * ToString renders the same bytes as hex.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Alrano.CanCom.Instructions;
using System.Collections;
using Alrano.Utilities;

namespace Alrano.CanCom.Siren
{
    public class SirenTone
    {
        #region Public Properties

        public int ConstantTone { get; set; }
        public ConstantTone ConstantToneObject { get; set; }

        public string Name { get; set; }

        public int RampUp { get; set; }

        public int RaspDown { get; set; }

        public int RaspLimitFrequency { get; set; }

        public int RaspUp { get; set; }

        public int SequenceUp { get; set; }

        public string Text { get; set; }

        public ToneMasks ToneMask { get; set; }

        public virtual int TotalBytesCount
        {
            get { return 18; }
        }
        public int UpTone { get; set; }
        public ConstantTone UpToneObject { get; set; }

        #endregion

        #region Public Methods

        public SirenTone() { }
        public SirenTone(int rampUp, int sequenceUp, int upTone, int constantTone, int raspLimitFrequency, int raspUp, int raspDown, ToneMasks mask)
        {
            RampUp = rampUp;
            SequenceUp = sequenceUp;
            UpTone = upTone;
            ConstantTone = constantTone;
            RaspLimitFrequency = raspLimitFrequency;
            RaspUp = raspUp;
            RaspDown = raspDown;
            ToneMask = mask;
        }

        /// <summary>
        /// Sixteen-bit fields are written low byte first, so a RampUp of 0x1234 becomes 0x34
        /// followed by 0x12. Single-byte fields keep only their low 8 bits.
        /// </summary>
        public virtual ObservableCollection<byte> ToneBytes
        {
            get
            {
                return new ObservableCollection<byte>
		        {
		            (byte) (RampUp & 0xFF),
		            (byte) (RampUp >> 8),
		            (byte)SequenceUp,
		            (byte)UpTone,
		            (byte)ConstantTone,
		            (byte) (RaspLimitFrequency & 0xFF),
		            (byte) (RaspLimitFrequency >> 8),
		            (byte)RaspUp,
		            (byte)RaspDown,
		            (byte) ((int)ToneMask & 0xFF),
		            (byte) ((int)ToneMask >> 8)
		        };
            }
        }

        public bool HasRampUpTone
        {
            get
            {
                // BitArray puts the least significant bit of the first byte at index 0, so this
                // tests mask bit 0. Casting the mask to byte drops its upper bits.
                BitArray bitArray = new BitArray(new byte[] { (byte)ToneMask });

                return bitArray.Get(0);
            }
        }

        public bool HasConstantUpTone
        {
            get
            {
                // Same test as above, on mask bit 1.
                BitArray bitArray = new BitArray(new byte[] { (byte)ToneMask });

                return bitArray.Get(1);
            }
        }

        public void UpdateIndexesIntoConstantToneTable(ConstantToneCollection constantToneCollection)
        {
            // An object missing from the table maps to index 0, the same index as the table's
            // first entry. This should run before serialising so the bytes reflect the current
            // objects.
            UpTone = constantToneCollection.Contains(UpToneObject) ? constantToneCollection.IndexOf(UpToneObject) : 0;
            ConstantTone = constantToneCollection.Contains(ConstantToneObject) ? constantToneCollection.IndexOf(ConstantToneObject) : 0;
        }

        public override string ToString()
        {
            List<byte> byteList = new List<byte>(ToneBytes);
            return GlobalFunctions.ByteListToHexString(byteList);
        }
        #endregion
    }
}
