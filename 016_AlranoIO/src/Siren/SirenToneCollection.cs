using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.IO.Siren
{
    /// <summary>
    /// Contains a collection of siren tones.
    /// </summary>
    public class SirenToneCollection : Collection<SirenTone>
    {
        public static ConstantToneCollection DefaultConstantTones { get; private set; }

        /// <summary>
        /// Represents a list of all siren tone default indexes.
        /// </summary>
        public static SirenSequenceCollection DefaultSirenSequences { get; private set; }

        /// <summary>
        /// Represents a list of all siren tone ingredients.
        /// </summary>
        public static SirenToneCollection DefaultSirenTones { get; private set; }

        /// <summary>
        /// Initializes a new instance of the Alrano.IO.Siren.SirenToneCollection class.
        /// </summary>
        public SirenToneCollection() : base(new Collection<SirenTone>())
        {
        }

        /// <summary>
        /// Initializes the siren tone collection.
        /// </summary>
        static SirenToneCollection()
        {
            // The collections must exist before CreateDefaultSirenTones runs, because the parsing
            // adds to them directly.
            DefaultSirenTones = new SirenToneCollection();
            DefaultConstantTones = new ConstantToneCollection();
            DefaultSirenSequences = new SirenSequenceCollection();
            CreateDefaultSirenTones();
        }

        /// <summary>
        /// Add siren tone if it is not found in the collection.
        /// </summary>
        /// <param name="tone">Siren tone being added to collection.</param>
        public void AddUniqueReference(SirenTone tone)
        {
            if (!this.Items.Contains(tone))
            {
                this.Items.Add(tone);
            }
        }

        /// <summary>
        /// Parse the embedded siren tone xml resources to configure the siren tone indexes and constant tones.
        /// </summary>
        internal static void CreateDefaultSirenTones()
        {
            Assembly assembly = typeof(SirenToneCollection).Assembly;
            var resourceNames = new List<string>(assembly.GetManifestResourceNames());

            foreach (var resourceName in resourceNames)
            {
                // Only embedded resources whose name contains "SirenTones" and ends in .xml are
                // parsed; each such file adds its sequences to the shared defaults.
                if (resourceName.Contains("SirenTones") && resourceName.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
                {
                    using (StreamReader reader = new StreamReader(Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName)))
                    {
                        XmlDocument xmlContent = new XmlDocument();
                        // A null resolver stops external DTDs and entities from being fetched
                        // while the XML is loaded.
                        xmlContent.XmlResolver = null;
                        xmlContent.LoadXml(reader.ReadToEnd());
                        ExtractTonesFromXmlFile(xmlContent);
                    }
                }
            }

            // Read all of the Wav file names and store a stream in the sirencollection object.
            foreach (var sirenSequenceObject in DefaultSirenSequences)
            {
                // Sequences whose file named no WaveFileName keep a null stream. A name with no
                // matching resource also leaves a null stream.
                if (sirenSequenceObject.WavFileName != null)
                {
                    string path = $"Alrano.IO.Resources.SirenTones.{sirenSequenceObject.WavFileName}";
                    sirenSequenceObject.WavFileStream = assembly.GetManifestResourceStream(path);
                }
            }
        }

        /// <summary>
        /// A very simplistic ingredient extractor.
        /// </summary>
        /// <param name="xmlContent">XML Document to read from.</param>
        /// <param name="tagName">XML element to query.</param>
        /// <returns>Core siren tone properties.</returns>
        private static Collection<Collection<string>> ExtractXmlCoreToneAttributes(IXPathNavigable xmlContent, string tagName)
        {
            XmlDocument sirenToneXmlDocument = xmlContent as XmlDocument;
            Collection<Collection<string>> propertyList = new Collection<Collection<string>>();

            foreach (XmlNode frequency in sirenToneXmlDocument.GetElementsByTagName(tagName))
            {
                string frequencyNumberString = frequency.InnerText.Trim();

                // The first empty element ends the scan, so any elements after it are ignored.
                if (string.IsNullOrEmpty(frequencyNumberString))
                {
                    return propertyList;
                }

                frequencyNumberString = frequencyNumberString.Replace(" ", "");
                frequencyNumberString = frequencyNumberString.Replace("{", "");
                frequencyNumberString = frequencyNumberString.Replace("}", "");

                // Braces and spaces are stripped, so "{1, 2}" becomes the items "1" and "2".
                Collection<string> strollerNumberStrings = new Collection<string>(frequencyNumberString.Split(','));

                propertyList.Add(strollerNumberStrings);
            }

            return propertyList;
        }

        /// <summary>
        /// Extract Tones from a specific xml file.
        /// </summary>
        /// <param name="xmlContent">Siren tone xml content.</param>
        private static void ExtractTonesFromXmlFile(IXPathNavigable xmlContent)
        {
            XmlDocument sirenToneXmlDocument = xmlContent as XmlDocument;

            // Frequencies are parsed first because the definitions below refer to them by their
            // position in this document.
            var tempConstantTones = UpdateListOfSirenFrequencies(sirenToneXmlDocument);

            var tempSirenTones = UpdateListOfSirenDefinitions(sirenToneXmlDocument, tempConstantTones);

            // All sequences in one file share this index and the category, country, compliance and
            // wave file values read next.
            var index = GetUniqueToneIndex(sirenToneXmlDocument);

            var categories = ExtractXmlTagProperties(sirenToneXmlDocument, "Category");
            var countries = ExtractXmlTagProperties(sirenToneXmlDocument, "Country");
            var compliances = ExtractXmlTagProperties(sirenToneXmlDocument, "Compliance");
            var wavFileName = ExtractXmlTagProperties(sirenToneXmlDocument, "WaveFileName");

            var sequences = ExtractXmlCoreToneAttributes(sirenToneXmlDocument, "Sequence");
            foreach (var xmlSequenceNode in sequences)
            {
                SirenSequence sirenSequence = new SirenSequence();
                // The last item is never read as a tone, so each sequence list appears to end with
                // a trailing item that is skipped.
                for (int i = 0; i < xmlSequenceNode.Count - 1; i++)
                {
                    // An item starting with "0x" is an instruction: it is read as hex and the
                    // following item is its operand, so both items are consumed.
                    if (xmlSequenceNode[i].Length > 2 && xmlSequenceNode[i].Substring(0, 2).ToUpper(CultureInfo.InvariantCulture) == "0X")
                    {
                        var operation = Convert.ToSByte(xmlSequenceNode[i].Substring(2), 16);
                        var operand = (sbyte)int.Parse(xmlSequenceNode[i + 1], CultureInfo.InvariantCulture);

                        sirenSequence.Sequence.Add(new SirenSequenceInstruction(operation, operand));
                        i++;
                    }
                    else
                    {
                        // A plain number is a position in this file's definitions; the tone is
                        // replaced by an equal shared tone when one already exists.
                        var tempTone = GetOrInsertSirenTone(tempSirenTones[int.Parse(xmlSequenceNode[i], CultureInfo.InvariantCulture)]);
                        sirenSequence.Sequence.Add(tempTone);
                    }
                }

                // Each sequence takes the last Name element in the file, so every sequence from
                // one file ends up with the same name.
                SetSirenSequenceName(sirenSequence, sirenToneXmlDocument);

                if (categories.Count > 0)
                {
                    sirenSequence.Categories = categories;
                }
                if (countries.Count > 0)
                {
                    sirenSequence.Countries = countries;
                }
                if (compliances.Count > 0)
                {
                    sirenSequence.Compliances = compliances;
                }
                if (wavFileName.Count > 0)
                {
                    sirenSequence.WavFileName = wavFileName[0];
                }

                sirenSequence.UniqueIndex = index;
                DefaultSirenSequences.Add(sirenSequence);
            }
        }

        /// <summary>
        /// A very simplistic ingredient extractor.
        /// </summary>
        /// <param name="xmlContent">XML Document to read from.</param>
        /// <param name="tagName">XML element to query.</param>
        /// <returns>Siren tone properties.</returns>
        private static Collection<string> ExtractXmlTagProperties(IXPathNavigable xmlContent, string tagName)
        {
            XmlDocument sirenToneXmlDocument = xmlContent as XmlDocument;
            // Identifying the Siren Tone Set.
            Collection<string> toneSetCollection = new Collection<string>();

            // Contains all constant frequencies.
            foreach (XmlNode toneSet in sirenToneXmlDocument.GetElementsByTagName(tagName))
            {
                if (!string.IsNullOrEmpty(toneSet.InnerText.Trim()))
                {
                    toneSetCollection.Add(toneSet.InnerText.Trim());
                }
            }

            return toneSetCollection;
        }

        /// <summary>
        /// Convert a string list of byte mask values to an integer.
        /// </summary>
        /// <param name="mask">String list of byte mask values.</param>
        /// <returns>Integer representation of the string list of byte mask values.</returns>
        private static int GetIntegerVersionOfMask(Collection<string> mask)
        {
            // The mask items list the least significant bit first, so they are reversed before
            // being read as binary; for example "1","0","0" gives 0b001 = 1.
            var reverse = mask.ToArray();
            Array.Reverse(reverse);

            var binaryMask = string.Join(string.Empty, reverse);
            // Convert.ToInt16 throws on a non-binary digit and cannot read more than 16 digits.
            return Convert.ToInt16(binaryMask, 2);
        }

        /// <summary>
        /// Insert a constant tone if it does not exist already.
        /// </summary>
        /// <param name="sourceConstantTone">The source constant tone to add or retrieve.</param>
        /// <returns>The constant tone found otherwise the inserted tone.</returns>
        public static Alrano.IO.Siren.ConstantTone GetOrInsertConstantTone(Alrano.IO.Siren.ConstantTone sourceConstantTone)
        {
            if (sourceConstantTone == null)
            {
                throw new ArgumentNullException(Strings.SourceConstantToneParameter);
            }

            if (DefaultConstantTones == null)
            {
                throw new ArgumentNullException(Strings.ConstantToneCollectionParameter);
            }

            // Can we use a tone already in the project from a different sequence?
            var duplicateTone = DefaultConstantTones.FindByFrequencies(sourceConstantTone.Frequencies);

            if (duplicateTone == null)
            {
                DefaultConstantTones.Add(sourceConstantTone);
                return sourceConstantTone;
            }
            else
            {
                return duplicateTone;
            }
        }

        /// <summary>
        /// Insert a siren tone if it does not exist already.
        /// </summary>
        /// <param name="sourceSirenTone">Represents the source of siren tone to add or return.</param>
        /// <returns>The siren tone found otherwise the inserted tone.</returns>
        public static SirenTone GetOrInsertSirenTone(SirenTone sourceSirenTone)
        {
            if (sourceSirenTone == null)
            {
                throw new ArgumentNullException(Strings.SourceSirenToneParameter);
            }

            if (DefaultSirenTones == null)
            {
                throw new ArgumentNullException(Strings.SirenToneCollectionParamter);
            }

            // Can we use a tone already in the project from a different sequence?
            var duplicateTone = DefaultSirenTones.LocateExistingTone(sourceSirenTone);

            if (duplicateTone == null)
            {
                DefaultSirenTones.Add(sourceSirenTone);
                return sourceSirenTone;
            }
            else
            {
                return duplicateTone;
            }
        }

        /// <summary>
        /// Determine the siren sequence from a unique byte pair.
        /// </summary>
        /// <param name="uniqueIndex">The unique byte pair to search for.</param>
        /// <returns>A SirenSequence.</returns>
        public static SirenSequence GetSirenSequenceFromIndex(Collection<byte> uniqueIndex)
        {
            if (DefaultSirenSequences == null)
            {
                throw new ArgumentNullException(Strings.DefaultSirenSequencesParameter);
            }

            if (DefaultSirenSequences.Count == 0)
            {
                throw new ArgumentOutOfRangeException(Strings.DefaultSirenSequencesParameter);
            }

            // An index that reads 1280 (0x0500) with the low byte first has its high byte replaced
            // with 0x2E before the search. This changes the caller's collection.
            if ((uniqueIndex[1] << 8) + uniqueIndex[0] == 1280)
            {
                // Both bytes are compared, and the first sequence added with that pair is
                // returned.
                uniqueIndex[1] = 0x2E;
            }

            var foundSequences =
                from sirenSequence in DefaultSirenSequences
                where (sirenSequence.UniqueIndex[0] == uniqueIndex[0] && sirenSequence.UniqueIndex[1] == uniqueIndex[1])
                select sirenSequence;

            // Finding no match throws instead of returning null.
            if (foundSequences.Count() == 0)
            {
                throw new ArgumentOutOfRangeException(Strings.SirenSequencesParameter);
            }

            return foundSequences.ElementAt(0);
        }

        /// <summary>
        /// Locates a unique byte pair.
        /// </summary>
        /// <param name="xmlContent">Siren tone xml content.</param>
        /// <returns>A collection of byte with hold the unique bytes in IEEE byte format. 7FF9 -> Low byte first.</returns>
        private static Collection<byte> GetUniqueToneIndex(IXPathNavigable xmlContent)
        {
            var indexElements = (xmlContent as XmlDocument).GetElementsByTagName("Index");

            // Only the first Index element is used. A file without one gets the pair 0, 0.
            foreach (XmlNode indexElement in indexElements)
            {
                return new Collection<byte>(Alrano.WPF.GlobalMethods.HexStringToByteArray(indexElement.InnerText.Trim().ToUpper(CultureInfo.CurrentCulture).Replace("0X", string.Empty)));
            }

            return new Collection<byte>(new byte[2]);
        }

        /// <summary>
        /// Locate an existing tone.
        /// </summary>
        /// <param name="sourceSirenTone">Represents the desired siren tone to locate.</param>
        /// <returns>The Alrano.IO.SirenTone identical to the sourceSirenTone if found, otherwise it is null.</returns>
        private SirenTone LocateExistingTone(SirenTone sourceSirenTone)
        {
            bool foundMismatch = true;
            foreach (SirenTone possibleClonedTone in this.Items)
            {
                // foundMismatch is true while the tones still agree; setting it to false marks a
                // difference.
                foundMismatch = true;

                // A tone without a constant tone matches only another tone without one and with
                // the same bytes.
                if (sourceSirenTone.ConstantToneObject == null)
                {
                    if (possibleClonedTone.ConstantToneObject != null)
                    {
                        continue;
                    }

                    if (sourceSirenTone.ToneBytes.Count != possibleClonedTone.ToneBytes.Count)
                    {
                        continue;
                    }

                    for (int i = 0; i < sourceSirenTone.ToneBytes.Count; i++)
                    {
                        if (sourceSirenTone.ToneBytes[i] != possibleClonedTone.ToneBytes[i])
                        {
                            foundMismatch = false;
                            // This continue only moves to the next byte; the false flag is what
                            // rejects the candidate.
                            continue;
                        }
                    }

                    if (!foundMismatch)
                    {
                        continue;
                    }

                    return possibleClonedTone;
                }
                else
                {
                    // When both tones have constant tones, they must match in those bytes and in
                    // their own bytes.
                    if (possibleClonedTone.ConstantToneObject != null)
                    {
                        bool toneDoesMatchCount = sourceSirenTone.ConstantToneObject.ToneBytes.Count == possibleClonedTone.ConstantToneObject.ToneBytes.Count;
                        bool byteDoesMatchCount = sourceSirenTone.ToneBytes.Count == possibleClonedTone.ToneBytes.Count;
                        if (toneDoesMatchCount && byteDoesMatchCount)
                        {
                            // Variables that hold the constant tone bytes.
                            for (int i = 0; i < sourceSirenTone.ConstantToneObject.ToneBytes.Count; i++)
                            {
                                if (sourceSirenTone.ConstantToneObject.ToneBytes[i] != possibleClonedTone.ConstantToneObject.ToneBytes[i])
                                {
                                    foundMismatch = false;
                                    continue;
                                }
                            }

                            // Variables that hold the siren tone bytes.
                            for (int i = 0; i < sourceSirenTone.ToneBytes.Count; i++)
                            {
                                if (sourceSirenTone.ToneBytes[i] != possibleClonedTone.ToneBytes[i])
                                {
                                    foundMismatch = false;
                                    continue;
                                }
                            }

                            if (foundMismatch)
                            {
                                return possibleClonedTone;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A very simplistic Name extractor.
        /// </summary>
        /// <param name="sirenSequence">The siren sequence object to set.</param>
        /// <param name="xmlContent">XML Document to read from.</param>
        private static void SetSirenSequenceName(SirenSequence sirenSequence, IXPathNavigable xmlContent)
        {
            // The loop keeps overwriting the name, so the last Name element wins. With no Name
            // element the name stays null.
            XmlDocument sirenToneXmlDocument = xmlContent as XmlDocument;

            foreach (XmlNode name in sirenToneXmlDocument.GetElementsByTagName("Name"))
            {
                sirenSequence.Name = name.InnerText.Trim();
            }
        }

        /// <summary>
        /// Generates a collection of bytes holding the tone bytes of every siren tone.
        /// </summary>
        /// <returns>A collection of byte that represents the entire object.</returns>
        public Collection<byte> ToByteCollection()
        {
            Collection<byte> sirenTones = new Collection<byte>();

            foreach (var tone in this.Items)
            {
                // The AddRange call relies on an extension for Collection<byte>.
                sirenTones.AddRange(tone.ToneBytes.ToArray());
            }

            return sirenTones;
        }

        /// <summary>
        /// A very simplistic Sequence Definition extractor.
        /// </summary>
        /// <param name="xmlContent">XML Document to read from.</param>
        /// <returns>A list of constant tone information.</returns>
        private static ConstantToneCollection UpdateListOfSirenFrequencies(IXPathNavigable xmlContent)
        {
            XmlDocument sirenToneXmlDocument = xmlContent as XmlDocument;
            ConstantToneCollection tempConstantTones = new ConstantToneCollection();

            // Contains all constant frequencies.
            foreach (Collection<string> frequencyList in ExtractXmlCoreToneAttributes(sirenToneXmlDocument, "Frequencies"))
            {
                var constantTone = new Alrano.IO.Siren.ConstantTone();
                var tempFrequencies = new List<int>();
                for (int i = 0; i < frequencyList.Count; i++)
                {
                    // Frequencies must be whole decimal numbers; any other text throws a
                    // FormatException.
                    tempFrequencies.Add(int.Parse(frequencyList[i], CultureInfo.InvariantCulture));
                }

                constantTone.Frequencies = new Collection<int>(tempFrequencies);
                tempConstantTones.Add(constantTone);
            }

            return tempConstantTones;
        }

        /// <summary>
        /// A very simplistic siren tone definition extractor.
        /// </summary>
        /// <param name="xmlContent">XML Document to read from.</param>
        /// <param name="tempConstantTones">The temporary constant tone collection from the xml document.</param>
        /// <returns>The list of Alrano.IO.SirenTones and their associated constant tones.</returns>
        public static Collection<SirenTone> UpdateListOfSirenDefinitions(IXPathNavigable xmlContent, ConstantToneCollection tempConstantTones)
        {
            XmlDocument sirenToneXmlDocument = xmlContent as XmlDocument;
            if (tempConstantTones == null)
            {
                throw new ArgumentNullException(Strings.TempConstantTonesParameter);
            }

            Collection<SirenTone> tempSirenTones = new Collection<SirenTone>();

            foreach (Collection<string> definition in ExtractXmlCoreToneAttributes(sirenToneXmlDocument, "Definition"))
            {
                // Items 0-6 are the numeric fields in order, and items 7 to 22 are the sixteen
                // mask bits.
                SirenTone st = new SirenTone()
                {
                    RampUp = Convert.ToInt32(definition[0], CultureInfo.InvariantCulture),
                    SequenceUp = Convert.ToInt32(definition[1], CultureInfo.InvariantCulture),
                    UpTone = Convert.ToInt32(definition[2], CultureInfo.InvariantCulture),
                    ConstantTone = Convert.ToInt32(definition[3], CultureInfo.InvariantCulture),
                    RaspLimitFrequency = Convert.ToInt32(definition[4], CultureInfo.InvariantCulture),
                    RaspUp = Convert.ToInt32(definition[5], CultureInfo.InvariantCulture),
                    RaspDown = Convert.ToInt32(definition[6], CultureInfo.InvariantCulture),
                    ToneMask = (ToneMasks)GetIntegerVersionOfMask(definition.GetRange(7, 16) as Collection<string>)
                };

                // A constant tone is attached only when the index is not -1 and mask bit 1 is set;
                // the index refers to this file's frequency list.
                if (st.ConstantTone != -1 && st.HasConstantUpTone)
                {
                    st.ConstantToneObject = GetOrInsertConstantTone(tempConstantTones[st.ConstantTone]);
                }

                // The up tone likewise needs an index other than -1 and mask bit 0.
                if (st.UpTone != -1 && st.HasRampUpTone)
                {
                    st.UpToneObject = GetOrInsertConstantTone(tempConstantTones[st.UpTone]);
                }

                tempSirenTones.Add(st);
            }

            return tempSirenTones;
        }
    }
}
