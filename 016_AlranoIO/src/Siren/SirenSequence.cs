using System.Collections.ObjectModel;
using System.IO;
using System;

namespace Alrano.IO.Siren
{
    /// <summary>
    /// Represents a collection of siren tones.
    /// </summary>
    public class SirenSequence : ICloneable
    {
        /// <summary>
        /// Siren sequence category.
        /// </summary>
        public Collection<string> Categories { get; internal set; }

        /// <summary>
        /// Siren sequence compliance.
        /// </summary>
        public Collection<string> Compliances { get; internal set; }

        /// <summary>
        /// The sequences available in a specific country.
        /// </summary>
        public Collection<string> Countries { get; internal set; }

        /// <summary>
        /// The name of the sequence.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The collection of siren tones.
        /// </summary>
        public Collection<SirenTone> Sequence { get; internal set; }

        /// <summary>
        /// The unique byte used for this sequence.
        /// </summary>
        public Collection<byte> UniqueIndex { get; internal set; }

        /// <summary>
        /// Wave file name associated with this sequence.
        /// </summary>
        public string WavFileName { get; set; }

        /// <summary>
        /// Stream of the wav file.
        /// </summary>
        public Stream WavFileStream { get; set; }

        /// <summary>
        /// Initializes a new instance of the Alrano.IO.Siren.SirenSequence class.
        /// </summary>
        public SirenSequence()
        {
            this.Sequence = new Collection<SirenTone>();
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

        /// <summary>
        /// Clone another instance of this object.
        /// </summary>
        /// <returns>Clone of this instance.</returns>
        public object Clone()
        {
            // This is a shallow copy: the collections and the stream are shared with the source,
            // so changing one sequence's tone list changes the clone's too. Compliances is not
            // carried over and stays null.
            Siren.SirenSequence clone = new Siren.SirenSequence()
            {
                Name = this.Name,
                Categories = this.Categories,
                Countries = this.Countries,
                Sequence = this.Sequence,
                UniqueIndex = this.UniqueIndex,
                WavFileName = this.WavFileName,
                WavFileStream = this.WavFileStream
            };

            return clone;
        }
    }
}
