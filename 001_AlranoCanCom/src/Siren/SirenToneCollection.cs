/*
 * Loads the siren definitions embedded as XML resources into shared default collections and turns
 * a chosen list of sequences into one binary siren table. The static constructor parses each
 * matching resource once: frequency lists become constant tones, definitions become siren tones
 * that point at those constant tones, and sequence lists become sequences, with GetOrInsert
 * helpers making equal tones share one instance. CreateSirenTableForBuildBytes later reads
 * YourMasterTonesList, gathers the tones it uses into the Build collections, and lays out header,
 * address lists, tone data, sequences and an index block. It then checksums the result. All these
 * collections are static and shared by every caller.
 */
namespace Alrano.CanCom.Siren
{
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Alrano.Utilities;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.Enums;
using Alrano.Utilities.ExtensionMethods;

#endregion

    ///<summary>
    /// This is the aggregation of all SIREN Tones.
    /// Siren Tone bytes come from the folder CanCom/Resources/SirenTones/SirenTones.xml
    /// This collection class has special static methods and members that facilitate adding siren tones
    /// to the SIREN table when CanControl and CanCli application begin running.
    /// </summary>

    public class SirenToneCollection : Collection<SirenTone>
    {
        /// <summary>
        /// The index block holds two bytes per sequence; ClearAndUpdateSirenToneIndexBlock fills it
        /// and the build appends it at the end of the table.
        /// </summary>
        private const int SIREN_TONE_INDEX_BLOCK_SIZE = 30;
        /// <summary>
        /// One buffer shared by every build; it is cleared and refilled on each call before its
        /// bytes are copied into the table.
        /// </summary>
        private static byte[] sirenToneIndexBlock;
        ///<summary>
        /// Master Siren Tones provided by the manufacturer's XML file.
        /// All user created tones (and subsets) will be fashioned from these tones.
        ///</summary>
        public static SirenToneCollection DefaultSirenTones { get; internal set; }
        /// <summary>
        /// The Default collections are filled once by the static constructor from the embedded XML
        /// and are then read, for example by GetSirenSequenceFromIndex.
        /// </summary>
        public static ConstantToneCollection DefaultConstantTones { get; internal set; }
        public static SirenSequenceCollection DefaultSirenSequences { get; internal set; }
        /// <summary>
        /// The Build collections are replaced with new empty ones at the start of each
        /// CreateSirenTableForBuildBytes call and hold only the tones and sequences reached from
        /// YourMasterTonesList.
        /// </summary>
        public static ConstantToneCollection BuildConstantTones { get; internal set; }
        public static SirenSequenceCollection BuildSirenSequences { get; internal set; }
        public static SirenToneCollection BuildSirenTones { get; internal set; }
        /// <summary>
        /// Input for CreateSirenTableForBuildBytes; it must be assigned before that call, because
        /// the loop over it does not check for null.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<SirenSequence> YourMasterTonesList { get; internal set; }
        public SirenToneCollection()
            : base(new List<SirenTone>())
        {
        }
        /// <summary>
        /// Runs once, before the first access to any static member, so the defaults are loaded from
        /// the resources before any caller can read them.
        /// </summary>
        static SirenToneCollection()
        {
            sirenToneIndexBlock = new byte[SIREN_TONE_INDEX_BLOCK_SIZE];
            DefaultSirenTones = new SirenToneCollection();
            DefaultConstantTones = new ConstantToneCollection();
            DefaultSirenSequences = new SirenSequenceCollection();
            CreateDefaultSirenTones(DefaultSirenTones, DefaultConstantTones, DefaultSirenSequences);
        }
        /// <summary>
        /// A tone the collection already contains is skipped, so repeated adds from several
        /// sequences keep one entry in first-seen order.
        /// </summary>
        public void AddUniqueReference(SirenTone tone)
        {
            if (!Items.Contains(tone))
                Items.Add(tone);
        }
        /// <summary>
        /// Adds the sequence and its siren and constant tones, by reference,
        /// to the build collections, skipping those already present.
        /// </summary>
        /// <param name="ss"></param>
        static void AddUniqueSirenAndConstantTonesFromSequences(SirenSequence ss)
        {
            // Null sequences and sequences without a Sequence list are ignored and add nothing.
            if (ss != null&&ss.Sequence!=null)
            {
                foreach (SirenTone sirenTone in ss.Sequence)
                {
                    if (sirenTone.ConstantToneObject != null)
                    {
                        BuildConstantTones.AddUniqueReference(sirenTone.ConstantToneObject);
                    }
                    if (sirenTone.UpToneObject != null)
                    {
                        BuildConstantTones.AddUniqueReference(sirenTone.UpToneObject);
                    }
                    // Instruction entries still contribute their constant tones above but are kept
                    // out of BuildSirenTones, so they get no bytes in the tone data.
                    if (!(sirenTone is SirenSequenceInstruction))
                    {
                        BuildSirenTones.AddUniqueReference(sirenTone);
                    }
                }
                // The sequence is added after its tones; a sequence listed twice in
                // YourMasterTonesList ends up once.
                BuildSirenSequences.AddUniqueReference(ss);
            }
        }
        static void ClearAndUpdateSirenToneIndexBlock(ByteOrder byteOrder)
        {
            // Clearing first means sequences from a previous build leave no stale indexes behind.
            Array.Clear(sirenToneIndexBlock, 0, sirenToneIndexBlock.Length);
            int c = 0;
            foreach (SirenSequence ss in BuildSirenSequences)
            {
                // Only positions 0 to 26 are written, so at most fourteen sequences get an entry
                // and the last two bytes stay zero; later sequences still advance c but are
                // skipped. Example: three sequences fill bytes 0 to 5, and bytes 6 to 29 remain
                // zero.
                if (c < sirenToneIndexBlock.Length - 2)
                {
                    // Byte 0 of UniqueIndex is written first for this order; for the other order
                    // the pair is swapped.
                    if (byteOrder == ByteOrder.MostSignificantByteFirst)
                    {
                        sirenToneIndexBlock[c] = ss.UniqueIndex[0];
                        sirenToneIndexBlock[c + 1] = ss.UniqueIndex[1];
                    }
                    else
                    {
                        sirenToneIndexBlock[c] = ss.UniqueIndex[1];
                        sirenToneIndexBlock[c + 1] = ss.UniqueIndex[0];
                    }
                }
                c += 2;
            }
        }
        /// <summary>
        /// The returned bytes start with the header; byteOrder is applied here only to the header
        /// and the index block, while tone and sequence bytes come as their collections produce
        /// them.
        /// </summary>
        public static Collection<byte> CreateSirenTableForBuildBytes(ByteOrder byteOrder)
        {
            SirenTonesHeader sirenTonesHeader = new SirenTonesHeader();
            Collection<byte> siren = new Collection<byte>();
            Collection<byte> sirenHeader = new Collection<byte>();
            //----
            BuildSirenTones = new SirenToneCollection();
            BuildConstantTones = new ConstantToneCollection();
            BuildSirenSequences = new SirenSequenceCollection();
            //----
            foreach (SirenSequence ss in YourMasterTonesList)
            {
                AddUniqueSirenAndConstantTonesFromSequences(ss);
            }
            // This runs only after every sequence has been gathered, so BuildConstantTones is
            // complete when each tone records its positions in it, and the tone bytes are read
            // only after that.
            foreach (SirenTone st in BuildSirenTones)
            {
                st.UpdateIndexesIntoConstantToneTable(BuildConstantTones);
            }
            //----
            Collection<byte> sirenTonesBytes = BuildSirenTones.ToByteCollection();
            Collection<byte> constantTonesBytes = BuildConstantTones.ToByteCollection();
            Collection<byte> sirenSequencesBytes = BuildSirenSequences.GetSirenToneIndexesFromSequences(BuildSirenTones);

            //----
            sirenTonesHeader.ConstantToneCount = (byte)BuildConstantTones.Count;
            // The byte casts wrap counts above 255; SirenToneCount is taken from the number of
            // sequences.
            sirenTonesHeader.SirenToneCount = (byte)BuildSirenSequences.Count;
            //----
            sirenTonesHeader.ConstantTonesOffset = sirenTonesHeader.Size;
            sirenTonesHeader.SirenTonesOffset = sirenTonesHeader.ConstantTonesOffset + (sirenTonesHeader.ConstantToneCount * 2);
            sirenTonesHeader.SirenSequencesOffset = sirenTonesHeader.SirenTonesOffset + sirenTonesBytes.Count;
            //----
            int startSequencesOffsetList = sirenTonesHeader.SirenSequencesOffset + BuildSirenSequences.GetSirenSequenceOffsetList(0).Count;
            int startConstantTonesList = startSequencesOffsetList + constantTonesBytes.Count;
            //----
            BuildConstantTones.UpdateConstantTonesListAddress(startSequencesOffsetList);//  Needed in next statement.
            Collection<byte> constantToneAddresses = BuildConstantTones.GetConstantToneOffsetCollection(startSequencesOffsetList);
            //----
            siren.AddRange(constantToneAddresses);
            siren.AddRange(sirenTonesBytes);
            //----
            Collection<byte> sequenceOffsets = BuildSirenSequences.GetSirenSequenceOffsetList(startConstantTonesList);
            siren.AddRange(sequenceOffsets);
            siren.AddRange(constantTonesBytes);
            siren.AddRange(sirenSequencesBytes);
            //----
            sirenTonesHeader.IndexBlockOffset = sirenTonesHeader.Size + siren.Count;
            ClearAndUpdateSirenToneIndexBlock(byteOrder);
            siren.AddRange(sirenToneIndexBlock);
            //----
            sirenTonesHeader.Size = (int)(siren.Count + sirenTonesHeader.Size);
            //----
            sirenHeader.Clear();
            // The CRC covers the header fields given by HeaderFreeBytes and the whole body, so
            // every offset, count and Size must be set before this point.
            sirenHeader.AddRange(sirenTonesHeader.HeaderFreeBytes(byteOrder));
            sirenHeader.AddRange(siren);
            sirenTonesHeader.Checksum = CumulativeCrc16.CalculateCrc(sirenHeader);
            //----
            siren.InsertRange(0, sirenTonesHeader.Bytes(byteOrder));
            //----
            return siren;
        }
        /// <summary>
        /// All matching resources feed the same three collections, so tones repeated across files
        /// are merged by the GetOrInsert helpers.
        /// </summary>
        internal static void CreateDefaultSirenTones(SirenToneCollection stc, ConstantToneCollection ctc, SirenSequenceCollection ssl)
        {
            var thisAssembly = typeof(SirenToneCollection).Assembly;

            string[] names = thisAssembly.GetManifestResourceNames();
            List<string> lnames = new List<string>(names);
            foreach (string resourceName in lnames)
            {
                // Only embedded resources whose name contains "SirenTones" and ends in .xml, in
                // any letter case, are parsed, each as one XML document.
                if (resourceName.Contains("SirenTones") &&
                    resourceName.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
                {
                    Stream s = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName);
                    StreamReader sr = new StreamReader(s);
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(sr.ReadToEnd());
                    sr.Close();
                    sr.Dispose();
                    s.Close();
                    s.Dispose();

                    //-----------------------------------------------
                    ExtractTonesFromXmlFile(xmlDoc, ssl, stc, ctc);
                }
            }
            // Each sequence with a WavFileName gets the embedded resource of that name from this
            // assembly; the stream is kept on the sequence and not closed here, and it is null
            // when no resource matches.
            string soundDirectory = "Alrano.CanCom.Resources.SirenTones.{0}";
            foreach (SirenSequence s in ssl)
            {
                if (s.WavFileName != null)
                {
                    string fullNameToWavFile = string.Format(soundDirectory, s.WavFileName);
                    s.WavFileStream = thisAssembly.GetManifestResourceStream(fullNameToWavFile);
                }
            }
        }
        /// <summary>
        /// Each element with the tag becomes a list of strings: spaces and braces are dropped and
        /// the text is split on commas, so "{1, 2, 3}" becomes "1", "2", "3". An element with empty
        /// text ends the scan, and later elements are not read.
        /// </summary>
        private static ObservableCollection<ObservableCollection<string>> ExtractXmlCoreToneAttributes(XmlDocument xmlDoc, string tagName)
        {
            ObservableCollection<System.Collections.ObjectModel.ObservableCollection<string>> returnValue = new ObservableCollection<ObservableCollection<string>>();
            XmlNodeList xmlTagNodes = xmlDoc.GetElementsByTagName(tagName);
            foreach (XmlNode node in xmlTagNodes)
            {
                string str = node.InnerText.Trim();
                if (string.IsNullOrEmpty(str))
                    return returnValue;
                str = str.Replace(" ", "");
                str = str.Replace("{", "");
                str = str.Replace("}", "");
                ObservableCollection<string> entries = new ObservableCollection<string>(str.Split(','));
                returnValue.Add(entries);
            }
            return returnValue;
        }
        /// <summary>
        /// The stages run in an order that matters: frequencies first, because definitions refer to
        /// them by position, then definitions, because sequence entries refer to them by position.
        /// Tag values found anywhere in the document apply to every sequence it yields.
        /// </summary>
        static void ExtractTonesFromXmlFile(XmlDocument xmlDoc, List<SirenSequence> lss, SirenToneCollection stc, ConstantToneCollection ctc)
        {
            ConstantToneCollection tempConstantTones = UpdateListOfSirenFrequencies(xmlDoc);
            Collection<SirenTone> tempSirenTones = UpdateListOfSirenDefinitions(xmlDoc, tempConstantTones, ctc);
            System.Collections.ObjectModel.ObservableCollection<byte> uniqueIndex = GetUniqueToneIndex(xmlDoc);

            ObservableCollection<string> categories = ExtractXmlTagProperties(xmlDoc, "Category");
            ObservableCollection<string> countries = ExtractXmlTagProperties(xmlDoc, "Country");
            ObservableCollection<string> compliances = ExtractXmlTagProperties(xmlDoc, "Compliance");
            ObservableCollection<string> wavFileNames = ExtractXmlTagProperties(xmlDoc, "WaveFileName");

            ObservableCollection<ObservableCollection<string>> sequenceSets = ExtractXmlCoreToneAttributes(xmlDoc, "Sequence");

            foreach (ObservableCollection<string> ss in sequenceSets)
            {
                SirenSequence newSS = new SirenSequence();
                // The loop stops before the last entry, so the final entry of each list is never
                // read as a tone. A "0x" entry is an instruction whose next entry is its delay,
                // and i skips past that delay. Any other entry is a position in tempSirenTones.
                // Example: "3, 0x1F, 5, 0" adds tone 3, then an instruction with delay 5, after
                // which i reaches 3 and the loop stops.
                for (int i = 0; i < ss.Count - 1; i++)
                {
                    if (ss[i].Length > 2 && ss[i].Substring(0, 2).ToUpper(CultureInfo.InvariantCulture) == "0X")
                    {
                        // A virtual tone is distinguished by having a prepended value of 0x
                        var valueToSet = (sbyte)GlobalFunctions.HexStringToHexCharToWholeNumber(ss[i].Substring(2));
                        var delayTime = (sbyte)int.Parse(ss[i + 1], CultureInfo.InvariantCulture);
                        newSS.Sequence.Add(new SirenSequenceInstruction(valueToSet, delayTime));
                        i = i + 1;
                    }
                    else
                    {
                        // An equal tone already in stc is reused, so sequences from different
                        // documents share tone instances.
                        SirenTone existingSirenTone = GetOrInsertSirenTone(tempSirenTones[int.Parse(ss[i], CultureInfo.InvariantCulture)],stc);
                        newSS.Sequence.Add(existingSirenTone);
                    }
                }
                // Every sequence from one document gets that document's last Name, and below, the
                // same category, country and compliance collections and the same UniqueIndex
                // instance.
                SetSirenSequenceName(newSS,xmlDoc);

                if (categories.Count > 0)
                    newSS.Categories = categories;
                if (countries.Count > 0)
                    newSS.Countries = countries;
                if (compliances.Count > 0)
                    newSS.Compliances = compliances;
                // Only the first WaveFileName in the document is used.
                if (wavFileNames.Count > 0)
                    newSS.WavFileName = wavFileNames[0];

                newSS.UniqueIndex = uniqueIndex;

                lss.Add(newSS);
            }
        }
        /// <summary>
        /// Collects the trimmed text of each element with the tag, skipping empty ones.
        /// </summary>
        static ObservableCollection<string> ExtractXmlTagProperties(XmlDocument xmlDoc, string tagName)
        {
            ObservableCollection<string> returnValue = new ObservableCollection<string>();
            XmlNodeList xmlTagNodes = xmlDoc.GetElementsByTagName(tagName);
            foreach (XmlNode s in xmlTagNodes)
            {
                if (!string.IsNullOrEmpty(s.InnerText.Trim()))
                    returnValue.Add(s.InnerText.Trim());
            }
            return returnValue;
        }
        /// <summary>
        /// Joins the mask strings and reverses them so the first entry becomes the lowest bit, then
        /// reads the result as binary. Example: "1", "0", "1" followed by thirteen "0" gives
        /// 0000000000000101, which is 5; a "1" in the sixteenth entry makes the Int16 negative.
        /// </summary>
        private static int GetIntegerVersionOfMask(Collection<string> mask)
        {
            StringBuilder cumulativeString = new StringBuilder();
            mask.ForEach(i => cumulativeString.Append(i));
            char[] reverseBinary = cumulativeString.ToString().ToCharArray();
            Array.Reverse(reverseBinary);
            return Convert.ToInt16(new string(reverseBinary), 2);
        }
        /// <summary>
        /// Returns the tone already in the collection with the same frequencies, or adds and
        /// returns the source, so the caller always gets an instance held by the collection.
        /// </summary>
        public static ConstantTone GetOrInsertConstantTone(ConstantTone sourceConstantTone, ConstantToneCollection constantToneCollection)
        {
            ConstantTone testExistingConstantTone = constantToneCollection.FindByFrequencies(sourceConstantTone.Frequencies);
            if (testExistingConstantTone == null)
            {
                constantToneCollection.Add(sourceConstantTone);
                return sourceConstantTone;
            }
            return testExistingConstantTone;
        }
        /// <summary>
        /// Same pattern for siren tones, with LocateExistingTone deciding what counts as equal.
        /// </summary>
        static public SirenTone GetOrInsertSirenTone(SirenTone sourceSirenTonePlus, SirenToneCollection sirenToneCollection)
        {
            SirenTone testExistenceSirenTone = sirenToneCollection.LocateExistingTone(sourceSirenTonePlus);
            if (testExistenceSirenTone == null)
            {
                sirenToneCollection.Add(sourceSirenTonePlus);
                return sourceSirenTonePlus;
            }
            return testExistenceSirenTone;
        }
        /// <summary>
        /// Only DefaultSirenSequences is searched, and only the first two bytes are compared, so
        /// uniqueIndex needs at least two elements. Returns the first match, or null when none
        /// match or the list is empty.
        /// </summary>
        public static SirenSequence GetSirenSequenceFromIndex(List<byte> uniqueIndex)
        {
            if (DefaultSirenSequences.Count != 0)
            {
                IEnumerable<SirenSequence> found = DefaultSirenSequences.Where((sirenSequence) =>
                {
                    return (sirenSequence.UniqueIndex[0] == uniqueIndex[0] && sirenSequence.UniqueIndex[1] == uniqueIndex[1]);
                });
                if (found.Count() > 0)
                {
                    return found.ElementAt(0);
                }
            }

            return null;
        }
        /// <summary>
        /// Only the first Index element is read, with "0x" removed after upper-casing; without any
        /// Index element the result is two zero bytes.
        /// </summary>
        static ObservableCollection<byte> GetUniqueToneIndex(XmlDocument xmlDoc)
        {
            String uniqueIndexString = string.Empty;
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Index");
            foreach (XmlNode node in nodeList)
            {
                uniqueIndexString = node.InnerText.Trim();
                uniqueIndexString = uniqueIndexString.ToUpper(CultureInfo.CurrentCulture).Replace("0X", string.Empty);
                return new ObservableCollection<byte>(GlobalFunctions.HexStringToByteArray(uniqueIndexString));
            }
            return new ObservableCollection<byte>(new byte[2]);
        }
        /// <summary>
        /// A match needs equal ToneBytes and the same constant tone state. A source without a
        /// ConstantToneObject matches only tones without one, and a source with one matches only
        /// tones whose ConstantToneObject also has equal ToneBytes. UpToneObject is not compared,
        /// and null means nothing matched.
        /// </summary>
        private SirenTone LocateExistingTone(SirenTone sourceSirenTone)
        {
            bool ok = true;
            foreach (SirenTone siren in Items)
            {
                // Reset for each candidate so a mismatch on one tone does not carry over to the
                // next.
                ok = true;
                if (sourceSirenTone.ConstantToneObject == null)
                {
                    if (siren.ConstantToneObject != null || sourceSirenTone.ToneBytes.Count != siren.ToneBytes.Count)
                        continue;
                    // This is an exact and complete duplicate we will return the instance in the collection.
                    for (int i = 0; i < sourceSirenTone.ToneBytes.Count; i++)
                    {
                        if (sourceSirenTone.ToneBytes[i] != siren.ToneBytes[i])
                            ok = false;
                    }
                    if (!ok) continue;
                    return siren;
                }
                else if (siren.ConstantToneObject != null)
                {
                    if (sourceSirenTone.ConstantToneObject.ToneBytes.Count == siren.ConstantToneObject.ToneBytes.Count && sourceSirenTone.ToneBytes.Count == siren.ToneBytes.Count)
                    {
                        // This is an exact and complete duplicate we will return the instance in the collection.
                        for (int i = 0; i < sourceSirenTone.ConstantToneObject.ToneBytes.Count; i++)
                        {
                            if (sourceSirenTone.ConstantToneObject.ToneBytes[i] != siren.ConstantToneObject.ToneBytes[i])
                                ok = false;
                        }
                        for (int i = 0; i < sourceSirenTone.ToneBytes.Count; i++)
                        {
                            if (sourceSirenTone.ToneBytes[i] != siren.ToneBytes[i])
                                ok = false;
                        }
                        if (ok)
                            return siren;
                    }
                }

            }

            return null;
        }
        /// <summary>
        /// Each Name is assigned in turn, so the last one in the document wins; with none, the name
        /// is left unchanged.
        /// </summary>
        static void SetSirenSequenceName(SirenSequence sirenSequence, XmlDocument xmlDoc)
        {
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Name");
            foreach (XmlNode node in nodeList)
            {
                sirenSequence.Name = node.InnerText.Trim();
            }
        }
        ///<summary>
        /// This method uses the siren tones in this collection object and returns one Byte Collection object.
        /// The Byte Collection object contains all the siren tone bytes.
        /// The order accommodated is Most significant byte first.
        /// For Least significant byte first, each pair of bytes will have to be swapped.
        /// </summary>
        public Collection<byte> ToByteCollection()
        {
            // Tones are concatenated in collection order, so a tone's place in the result follows
            // its place in Items.
            Collection<byte> returnValue = new Collection<byte>();
            foreach (SirenTone item in Items)
            {
                returnValue.AddRange(item.ToneBytes.ToArray());
            }
            return returnValue;
        }
        /// <summary>
        /// Each Frequencies element becomes one constant tone, and its position in the returned
        /// list is the number definitions use to refer to it; a non-numeric entry makes int.Parse
        /// throw.
        /// </summary>
        private static ConstantToneCollection UpdateListOfSirenFrequencies(XmlDocument xmlDoc)
        {
            ConstantToneCollection returnValue = new ConstantToneCollection();
            ObservableCollection<ObservableCollection<string>> fullXmlConstantTones = ExtractXmlCoreToneAttributes(xmlDoc, "Frequencies");

            foreach (Collection<string> frequencies in fullXmlConstantTones)
            {
                ConstantTone ct = new ConstantTone();
                List<int> frequenciesAsInts = new List<int>();
                for (int i = 0; i < frequencies.Count; i++)
                    frequenciesAsInts.Add(int.Parse(frequencies[i], CultureInfo.InvariantCulture));
                ct.Frequencies = new ObservableCollection<int>(frequenciesAsInts);
                returnValue.Add(ct);
            }
            return returnValue;
        }
        /// <summary>
        /// Each Definition supplies seven numeric fields followed by the mask entries; the returned
        /// list keeps XML order, which is the numbering that sequence entries use.
        /// </summary>
        public static Collection<SirenTone> UpdateListOfSirenDefinitions(XmlDocument xmlDoc, ConstantToneCollection tempConstantTones, ConstantToneCollection constantToneCollection)
        {
            Collection<SirenTone> returnValue = new Collection<SirenTone>();
            ObservableCollection<ObservableCollection<string>> tonesCollection = ExtractXmlCoreToneAttributes(xmlDoc, "Definition");
            foreach (Collection<string> definition in tonesCollection)
            {
                SirenTone siren = new SirenTone()
                {
                    RampUp = Convert.ToInt32(definition[0], CultureInfo.InvariantCulture),   //  Number for the tone frequency to rampUp to.
                    SequenceUp = Convert.ToInt32(definition[1], CultureInfo.InvariantCulture),    //  Number of steps and delay for each rampup step.
                    UpTone = Convert.ToInt32(definition[2], CultureInfo.InvariantCulture),   //  If >= 0, this is a Mono frequency ramping to a mult frequency.
                    ConstantTone = Convert.ToInt32(definition[3], CultureInfo.InvariantCulture),
                    RaspLimitFrequency = Convert.ToInt32(definition[4], CultureInfo.InvariantCulture),  // Change up direction at this frequency
                    RaspUp = Convert.ToInt32(definition[5], CultureInfo.InvariantCulture),   // up increment in rasp mode.
                    RaspDown = Convert.ToInt32(definition[6], CultureInfo.InvariantCulture), // Down decrement in rasp mode.
                    ToneMask = (ToneMasks)GetIntegerVersionOfMask(definition.GetRange(7, 16))
                };
                // A constant tone is attached only when its index is not -1 and the matching flag
                // is set. The index is a position in tempConstantTones, but the object stored is
                // the shared instance from constantToneCollection.
                if (siren.ConstantTone != -1)
                {
                    if (siren.HasConstantUpTone)
                        siren.ConstantToneObject = GetOrInsertConstantTone(tempConstantTones[siren.ConstantTone], constantToneCollection);
                }
                if (siren.UpTone != -1)
                {
                    if (siren.HasRampUpTone)
                        siren.UpToneObject = GetOrInsertConstantTone(tempConstantTones[siren.UpTone], constantToneCollection);
                }
                returnValue.Add(siren);
            }
            return returnValue;
        }
    }
}
