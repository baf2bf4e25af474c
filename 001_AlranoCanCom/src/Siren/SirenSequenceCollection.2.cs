/*
 * Builds the built-in list of siren tones from WAV files embedded in the assembly. The constructor
 * opens each resource through a BinaryReader, reads the whole stream into a byte array, and wraps
 * it in a SirenSequence with a display name, a file name, and one-entry category, compliance and
 * zone lists. After the six named tones it appends ten default-constructed sequences. TonesPage
 * takes its collection through SirenToneCollection.DefaultSirenSequences, builds its filter
 * choices from the three lists, and then sorts that collection by name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using Alrano.CanCom.Siren;
using Alrano.CanCom.Siren.Enums;

namespace Alrano.CanCom.Siren
{
    /// <summary>
    /// Holds the built in library of sirens for CANCOM
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class SirenSequenceCollection : List<SirenSequence>
    {
        /// <summary>
        /// Before any sorting, positions 0 to 5 hold the named tones in the order added here, and
        /// positions 6 to 15 hold the blank sequences.
        /// </summary>
        public SirenSequenceCollection()
        {
            // Load the embedded wave files from the assembly
            BinaryReader loadEmbeddedWav = null;

            // Peek Engine Alerting
            loadEmbeddedWav = new BinaryReader(Application.GetResourceStream(new System.Uri("/Alrano.CanCom.InputOutput;component/Siren/PEAALERT.WAV", System.UriKind.Relative)).Stream);
            // All arguments, including the ReadBytes call over the full stream length, are
            // evaluated before Add runs, so the WAV bytes are already in an array when the reader
            // is closed below.
            Add(new SirenSequence("Peek Engine Alerting",
                "PEAALERT.WAV",
                loadEmbeddedWav.ReadBytes((int)loadEmbeddedWav.BaseStream.Length),
                new List<string>() { "Emergency" },
                new List<string>() { "SAEJ1849" },
                new List<string>() { ZoneLocation.Americas.ToString() }));
            // Closing the BinaryReader also closes the resource stream it wraps, and the same
            // variable is then reused for the next file.
            loadEmbeddedWav.Close();


            // Marsh Horn
            loadEmbeddedWav = new BinaryReader(Application.GetResourceStream(new System.Uri("/Alrano.CanCom.InputOutput;component/Siren/MARSH.WAV", System.UriKind.Relative)).Stream);
            // The named tones all share one category, one compliance and one zone, so these are
            // the only filter values they add to TonesPage's boxes besides Any.
            Add(new SirenSequence("Marsh Horn",
                "MARSH.WAV",
                loadEmbeddedWav.ReadBytes((int)loadEmbeddedWav.BaseStream.Length),
                new List<string>() { "Emergency" },
                new List<string>() { "SAEJ1849" },
                new List<string>() { ZoneLocation.Americas.ToString() }));
            loadEmbeddedWav.Close();


            // Backing Alert
            loadEmbeddedWav = new BinaryReader(Application.GetResourceStream(new System.Uri("/Alrano.CanCom.InputOutput;component/Siren/BKALERT.WAV", System.UriKind.Relative)).Stream);
            Add(new SirenSequence("Backing Alert",
                "BKALERT.WAV",
                loadEmbeddedWav.ReadBytes((int)loadEmbeddedWav.BaseStream.Length),
                new List<string>() { "Emergency" },
                new List<string>() { "SAEJ1849" },
                new List<string>() { ZoneLocation.Americas.ToString() }));
            loadEmbeddedWav.Close();


            // Slow Whoop
            loadEmbeddedWav = new BinaryReader(Application.GetResourceStream(new System.Uri("/Alrano.CanCom.InputOutput;component/Siren/SLOWWHOOP.WAV", System.UriKind.Relative)).Stream);
            Add(new SirenSequence("Slow Whoop",
                "SLOWWHOOP.WAV",
                loadEmbeddedWav.ReadBytes((int)loadEmbeddedWav.BaseStream.Length),
                new List<string>() { "Emergency" },
                new List<string>() { "SAEJ1849" },
                new List<string>() { ZoneLocation.Americas.ToString() }));
            loadEmbeddedWav.Close();


            // Traffic Preempt
            loadEmbeddedWav = new BinaryReader(Application.GetResourceStream(new System.Uri("/Alrano.CanCom.InputOutput;component/Siren/PREEMPT.WAV", System.UriKind.Relative)).Stream);
            Add(new SirenSequence("Traffic Preempt",
                "PREEMPT.WAV",
                loadEmbeddedWav.ReadBytes((int)loadEmbeddedWav.BaseStream.Length),
                new List<string>() { "Emergency" },
                new List<string>() { "SAEJ1849" },
                new List<string>() { ZoneLocation.Americas.ToString() }));
            loadEmbeddedWav.Close();


            // Slow Wail
            loadEmbeddedWav = new BinaryReader(Application.GetResourceStream(new System.Uri("/Alrano.CanCom.InputOutput;component/Siren/SLOWWAIL.WAV", System.UriKind.Relative)).Stream);
            Add(new SirenSequence("Slow Wail",
                "SLOWWAIL.WAV",
                loadEmbeddedWav.ReadBytes((int)loadEmbeddedWav.BaseStream.Length),
                new List<string>() { "Emergency" },
                new List<string>() { "SAEJ1849" },
                new List<string>() { ZoneLocation.Americas.ToString() }));
            // This must come after the Add above, because that Add reads the bytes through this
            // reader.
            loadEmbeddedWav.Close();


            // Add 10 blank tones for now
            Add(new SirenSequence());
            Add(new SirenSequence());
            Add(new SirenSequence());
            Add(new SirenSequence());
            Add(new SirenSequence());
            Add(new SirenSequence());
            Add(new SirenSequence());
            Add(new SirenSequence());
            Add(new SirenSequence());
            // This tenth blank entry brings the collection to sixteen sequences.
            Add(new SirenSequence());
        }

    }
}
