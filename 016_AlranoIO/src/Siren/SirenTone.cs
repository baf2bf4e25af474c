using System.Collections;
using System.Collections.ObjectModel;
using Alrano.IO.Properties;

namespace Alrano.IO.Siren
{
    /// <summary>
    /// Wrapper class to store a collection of siren tone indexes.
    /// </summary>
    public class SirenTone
    {
        /// <summary>
        /// Index of the constant tone object.
        /// </summary>
        public int ConstantTone { get; set; }

        /// <summary>
        /// References the Alrano.IO.ConstantTone object for this instance. Used for the XML system.
        /// </summary>
        public ConstantTone ConstantToneObject { get; set; }

        /// <summary>
        /// Represents if the tone has an up swing frequency defined.
        /// </summary>
        public bool HasConstantUpTone
        {
            get
            {
                // Only the low byte of the mask is examined; bit 1 is the constant-up flag.
                byte[] sirenToneMaskByte = new byte[] { (byte)this.ToneMask };
                BitArray sirenToneMask = new BitArray(sirenToneMaskByte);
                return sirenToneMask.Get(1);
            }
        }

        /// <summary>
        /// Represents if the tone has an up ramp defined.
        /// </summary>
        public bool HasRampUpTone
        {
            get
            {
                byte[] sirenToneMaskByte = new byte[] { (byte)this.ToneMask };
                BitArray sirenToneMask = new BitArray(sirenToneMaskByte);
                // Bit 0 of the mask marks an up ramp.
                return sirenToneMask.Get(0);
            }
        }

        /// <summary>
        /// Represents the name of the siren tone entry.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Determines if this siren tone has an up ramp.
        /// </summary>
        public int RampUp { get; set; }

        /// <summary>
        /// Determines if this siren tone has a falling rasp tone on falling edge.
        /// </summary>
        public int RaspDown { get; set; }

        /// <summary>
        /// Frequency limit if the siren contains a rasp tone.
        /// </summary>
        public int RaspLimitFrequency { get; set; }

        /// <summary>
        /// Determines if this siren tone has a rasp tone on rising edge.
        /// </summary>
        public int RaspUp { get; set; }

        /// <summary>
        /// The sequence tone index.
        /// </summary>
        public int SequenceUp { get; set; }

        /// <summary>
        /// A text string describing this siren tone.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// A collection of 8 byte values representing a the controller bytes for the siren tone index.
        /// </summary>
        public virtual Collection<byte> ToneBytes
        {
            get
            {
                // Multi-byte fields are written low byte first. SequenceUp, UpTone, ConstantTone,
                // RaspUp and RaspDown are cut to one byte each, so an index of -1 becomes 0xFF.
                return new Collection<byte>()
                {
                    (byte)(this.RampUp & 0xFF),
                    (byte)(this.RampUp >> 8),
                    (byte)this.SequenceUp,
                    (byte)this.UpTone,
                    (byte)this.ConstantTone,
                    (byte)(this.RaspLimitFrequency & 0xFF),
                    (byte)(this.RaspLimitFrequency >> 8),
                    (byte)this.RaspUp,
                    (byte)this.RaspDown,
                    (byte)((int)this.ToneMask & 0xFF),
                    (byte)((int)this.ToneMask >> 8)
                };
            }
        }

        /// <summary>
        /// Siren Tone bytes. Used internally and sent to the common programming functions.
        /// </summary>
        public ToneMasks ToneMask { get; set; }

        /// <summary>
        /// Represents the length of a siren tone byte collection.
        /// </summary>
        public virtual int TotalBytesCount
        {
            get
            {
                // This fixed size does not equal the 11 bytes that ToneBytes produces.
                return 18;
            }
        }

        /// <summary>
        /// Index of the up tone.
        /// </summary>
        public int UpTone { get; set; }

        /// <summary>
        /// References the Alrano.IO.ConstantTone object for this instance. Used for the XML system.
        /// </summary>
        public ConstantTone UpToneObject { get; set; }

        /// <summary>
        /// Initializes a new instance of the Alrano.IO.Siren.SirenTone class.
        /// </summary>
        public SirenTone()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Alrano.IO.Siren.SirenTone class.
        /// </summary>
        /// <param name="rampUp">See: Alrano.IO.Siren.SirenTone.RampUp for more information.</param>
        /// <param name="sequenceUp">See: Alrano.IO.Siren.SirenTone.SequenceUp for more information.</param>
        /// <param name="upTone">See: Alrano.IO.Siren.SirenTone.UpTone for more information.</param>
        /// <param name="constantTone">See: Alrano.IO.Siren.SirenTone.ConstantTone for more information.</param>
        /// <param name="raspLimitFrequency">See: Alrano.IO.Siren.SirenTone.RaspLimitFrequency for more information.</param>
        /// <param name="raspUp">See: Alrano.IO.Siren.SirenTone.RaspUp for more information.</param>
        /// <param name="raspDown">See: Alrano.IO.Siren.SirenTone.RaspDown for more information.</param>
        /// <param name="mask">See: Alrano.IO.Siren.SirenTone.ToneMask for more information.</param>
        public SirenTone(int rampUp, int sequenceUp, int upTone, int constantTone, int raspLimitFrequency, int raspUp, int raspDown, ToneMasks mask)
        {
            this.RampUp = rampUp;
            this.SequenceUp = sequenceUp;
            this.UpTone = upTone;
            this.ConstantTone = constantTone;
            this.RaspLimitFrequency = raspLimitFrequency;
            this.RaspUp = raspUp;
            this.RaspDown = raspDown;
            this.ToneMask = mask;
        }

        /// <summary>
        /// Determines the indexes into the constant tone collection based on the specified object.
        /// </summary>
        /// <param name="constantToneCollection">The constant tone collection containing the specified object.</param>
        public void UpdateIndexesIntoConstantToneTable(ConstantToneCollection constantToneCollection)
        {
            if (constantToneCollection == null)
            {
                throw new System.ArgumentNullException(Alrano.IO.Properties.Strings.ConstantToneCollectionParameter);
            }

            // A missing or null object maps to index 0, the same value as a real first entry.
            this.UpTone = constantToneCollection.Contains(this.UpToneObject) ? constantToneCollection.IndexOf(this.UpToneObject) : 0;
            this.ConstantTone = constantToneCollection.Contains(this.ConstantToneObject) ? constantToneCollection.IndexOf(this.ConstantToneObject) : 0;
        }

        /// <summary>
        /// Returns this instance as a string.
        /// </summary>
        /// <returns>The instance of the class as a string.</returns>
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
