/*
 * Loads pattern definitions from XML files embedded as manifest resources in the assembly that
 * holds CoreFlashPattern, and keeps them in static collections built once before the class's
 * members are first used. Static fields initialize from top to bottom, and that order is required.
 * Root patterns, which are named mask-and-period sequences, load first because the bar, flash and
 * TA readers resolve their Value elements against them by name. The unique bar and TA lists are
 * derived last from the finished bar and TA lists. Each Create method turns one XmlDocument into
 * one pattern by scanning elements by tag name, and public methods look patterns up by Id, name,
 * lamp count or mask content.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using Alrano.IO.Enums;
using Alrano.WPF;
using Alrano.IO.Properties;
using Alrano.Utilities.ExtensionMethods;
namespace Alrano.IO.FlashPattern
{
    /// <summary>
    /// A Flash sequence reader
    /// </summary>
    public static class PatternReader
    {
        #region Properties
        /// <summary>
        /// A sorted list of RootPatterns
        /// </summary>
        private static List<RootPattern> _rootPatterns = PatternReader.ReadPatternDefinitions(Assembly.GetAssembly(typeof(CoreFlashPattern)));
        
        /// <summary>
        /// A collection of BarPatterns read from the embedded bar sequence resources
        /// </summary>
        private static Collection<BarPattern> _barPatterns = PatternReader.ReadBarPatterns(Assembly.GetAssembly(typeof(CoreFlashPattern)));

        /// <summary>
        /// A collection of FlashPatterns read from the embedded flash sequence resources.
        /// </summary>
        private static Collection<CoreFlashPattern> _flashPatterns = PatternReader.ReadFlashPatterns(Assembly.GetAssembly(typeof(CoreFlashPattern)));
        
        /// <summary>
        /// A collection of TAPatterns read from the embedded TA sequence resources.
        /// </summary>
        private static Collection<TAFlashPattern> _taPatterns = PatternReader.ReadTAPatterns(Assembly.GetAssembly(typeof(TAFlashPattern)));
        
        /// <summary>
        /// A collection of unique Bar pattern objects
        /// </summary>
        private static Collection<BarPattern> _uniqueBarPatterns = PatternReader.GetUniqueBarPatterns(BarPatterns);

        /// <summary>
        /// A collection of unique TAPatterns added to UI for selection.
        /// </summary>
        private static Collection<TAFlashPattern> _uniqueTAPatterns = PatternReader.GetUniqueTAPatterns(TAPatterns);

        /// <summary>
        /// Collection of Bar Patterns
        /// </summary>
        public static Collection<BarPattern> BarPatterns
        {
            // Returns the cached collection itself rather than a copy, so adding, removing or
            // editing items through it changes what every later lookup in this class sees;
            // GetFlashPatternCloneById hands out clones for callers that need to change a pattern.
            get { return _barPatterns; }
        }

        /// <summary>
        /// Collection of CoreFlashPatterns, distinguished by the FirmwareName element=FirmwareName
        /// </summary>
        public static Collection<CoreFlashPattern> FlashPatterns
        {
            // Items are clones of the parsed patterns, sorted by Name in the current culture.
            get { return _flashPatterns; }
        }

        /// <summary>
        /// Collection of RootPatterns, an array of MaskAndPeriods
        /// </summary>
        public static List<RootPattern> RootPatterns
        {
            // The RootPattern objects in this list are placed by reference into bar and TA
            // patterns, while flash patterns receive clones. Editing an item here therefore also
            // changes those bar and TA patterns.
            get { return _rootPatterns; }
        }

        /// <summary>
        /// A collection of traffic advisor patterns represented by TAPattern
        /// </summary>
        public static Collection<TAFlashPattern> TAPatterns
        {
            // Ordered by Id rather than by Name, unlike the other collections.
            get { return _taPatterns; }
        }

        /// <summary>
        /// A collection of unique bar patterns represented by BarPattern
        /// </summary>
        public static Collection<BarPattern> UniqueBarPatterns
        {
            // Built from clones of BarPatterns, so editing these items leaves BarPatterns
            // unchanged.
            get { return _uniqueBarPatterns; }
        }

        /// <summary>
        /// A collection of unique TAPatterns represented by TAPattern
        /// </summary>
        public static Collection<TAFlashPattern> UniqueTAPatterns
        {
            // Items are name-sorted clones; GetUniqueTAPattern maps a TA Id to one of these
            // through the pattern's Name.
            get { return _uniqueTAPatterns; }
        }
        #endregion

        /// <summary>
        /// Builds the placeholder used when a flash pattern names a root pattern that is not in
        /// RootPatterns. The name gets an Error: prefix, e.g. "Strobe" becomes "Error:Strobe", so
        /// the missing reference stays identifiable in the result.
        /// </summary>
        public static RootPattern CreateErrorRootPattern(string name)
        {
            RootPattern rootPattern = new RootPattern() 
            { 
                Name = String.Format("Error:{0}", name), 
                RootPhase = Phase.Zero 
            };

            // Four steps with all 8 mask bits cleared; the first three have period 200 and the
            // last has period 0.
            rootPattern.Elements.AddRange(new Collection<MaskAndPeriod>
            {
              new MaskAndPeriod(new BitArray(8, false), 200),
              new MaskAndPeriod(new BitArray(8, false), 200),
              new MaskAndPeriod(new BitArray(8, false), 200),
              new MaskAndPeriod(new BitArray(8, false), 0)
            });

            return rootPattern;
        }

        /// <summary>
        /// Creates the bar patterns
        /// </summary>
        /// <param name="xmlPath">The XML path.</param>
        /// <returns></returns>
        private static BarPattern CreateBarPatterns(IXPathNavigable xmlPath)
        {
            // The argument must be an XmlDocument; any other IXPathNavigable makes the cast yield
            // null, and the first GetElementsByTagName call then throws.
            XmlDocument xmlDocument = xmlPath as XmlDocument;
            BarPattern barPattern = new BarPattern();
            
            // GetElementsByTagName searches the whole document, so for single-valued tags like
            // this one the last matching element wins.
            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.FirmwareNameTag))
            {
                barPattern.SetFirmwareName(nameNode.InnerText.ToString().Trim());
            }

            foreach (XmlNode indexNode in xmlDocument.GetElementsByTagName(Strings.FirmwareIndexTag))
            {
                // The index text is parsed to an int and printed back before Enum.Parse, which
                // normalizes it: " 07 " becomes 7, then "7", and Enum.Parse reads that numeric
                // string as FlashPatternId value 7. Text that is not an integer throws
                // FormatException.
                barPattern.SetFirmwareIndex((FlashPatternId)Enum.Parse(typeof(FlashPatternId), int.Parse(indexNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
            }

            // Runs after the index loop so the icon lookup sees the Id as it stands once
            // SetFirmwareIndex has been applied; moving it above that loop would look up with the
            // Id of a freshly constructed pattern.
            barPattern.Icon = CoreFlashPattern.GetFlashPatternImage(barPattern.Id);

            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.DisplayNameTag))
            {
                barPattern.Name = nameNode.InnerText.ToString().Trim();
            }

            foreach (XmlNode typeNode in xmlDocument.GetElementsByTagName(Strings.TypeTag))
            {
                barPattern.Type = GetBarPatternType(typeNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim());
            }

            // Blank Section text is skipped and leaves Section unchanged; non-blank text must be
            // an integer or Convert throws.
            foreach (object sectionObj in xmlDocument.GetElementsByTagName(Strings.SectionTag))
            {
                XmlNode sectionNode = sectionObj as XmlNode;
                var sectionValue = sectionNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim();
                if (!string.IsNullOrEmpty(sectionValue))
                {
                    barPattern.Section = Convert.ToInt32(sectionValue, CultureInfo.InvariantCulture);
                }
            }

            // Same rule as Section: blank text is ignored, and any other text must parse as an
            // integer.
            foreach (object lampCountObj in xmlDocument.GetElementsByTagName(Strings.LampCountTag))
            {
                XmlNode lampCountNode = lampCountObj as XmlNode;
                var lampCountValue = lampCountNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim();
                if (!string.IsNullOrEmpty(lampCountValue))
                {
                    barPattern.LampCount = Convert.ToInt32(lampCountValue, CultureInfo.InvariantCulture);
                }
            }
            
            // Blank Style text is skipped; other text is mapped through GetBarPatternStyle.
            foreach (XmlNode styleNode in xmlDocument.GetElementsByTagName(Strings.StyleTag))
            {
                if(!string.IsNullOrEmpty(styleNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim()))
                {
                    barPattern.Style = PatternReader.GetBarPatternStyle(styleNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim());
                }
            }

            // Each Value element appends, in document order, the root pattern whose Name equals
            // the text exactly. The object is shared with RootPatterns, not cloned. A name with no
            // match appends null, because List.Find returns the default value when nothing
            // matches.
            foreach (XmlNode valueNode in xmlDocument.GetElementsByTagName(Strings.ValueTag))
            {
                string name = valueNode.InnerText.ToString().Trim();
                barPattern.RootPatterns.Add(_rootPatterns.Find(i => i.Name == name));
            }
            
            foreach (XmlNode valueNode in xmlDocument.GetElementsByTagName(Strings.LoopbackIndexTag))
            {
                // Parsed as Int32 and then narrowed to a byte.
                barPattern.LoopbackIndex = (byte)Convert.ToInt32(valueNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture);
            }
            return barPattern;
        }

        /// <summary>
        /// Creates the Bar pattern explicit naming.
        /// </summary>
        /// <param name="xmlPath">The XML path.</param>
        /// <returns></returns>
        private static BarPattern CreateBarPatternsExplicitName(IXPathNavigable xmlPath)
        {
            // Follows CreateBarPatterns step for step, except that the display name is derived
            // from the firmware name instead of being read from the display-name tag.
            XmlDocument xmlDocument = xmlPath as XmlDocument;
            BarPattern barPattern = new BarPattern();

            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.FirmwareNameTag))
            {
                barPattern.SetFirmwareName(nameNode.InnerText.ToString().Trim());
            }

            foreach (XmlNode indexNode in xmlDocument.GetElementsByTagName(Strings.FirmwareIndexTag))
            {
                barPattern.SetFirmwareIndex((FlashPatternId)Enum.Parse(typeof(FlashPatternId), int.Parse(indexNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
            }

            barPattern.Icon = CoreFlashPattern.GetFlashPatternImage(barPattern.Id);

            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.FirmwareNameTag))
            {
                // Every underscore becomes a space and every case-sensitive "seq" is removed
                // before trimming. For example, "seq_wig_wag" becomes "seq wig wag", then " wig
                // wag", then "wig wag". A "seq" inside a longer word is removed as well.
                barPattern.Name = nameNode.InnerText.ToString().Replace("_", " ").Replace("seq", string.Empty).Trim();
            }

            foreach (XmlNode typeNode in xmlDocument.GetElementsByTagName(Strings.TypeTag))
            {
                barPattern.Type = GetBarPatternType(typeNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim());
            }

            foreach (object sectionObj in xmlDocument.GetElementsByTagName(Strings.SectionTag))
            {
                XmlNode sectionNode = sectionObj as XmlNode;
                var sectionValue = sectionNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim();
                if (!string.IsNullOrEmpty(sectionValue))
                {
                    barPattern.Section = Convert.ToInt32(sectionValue, CultureInfo.InvariantCulture);
                }
            }

            foreach (object lampCountObj in xmlDocument.GetElementsByTagName(Strings.LampCountTag))
            {
                XmlNode lampCountNode = lampCountObj as XmlNode;
                var lampCountValue = lampCountNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim();
                if (!string.IsNullOrEmpty(lampCountValue))
                {
                    barPattern.LampCount = Convert.ToInt32(lampCountValue, CultureInfo.InvariantCulture);
                }
            }

            foreach (XmlNode styleNode in xmlDocument.GetElementsByTagName(Strings.StyleTag))
            {
                if (!string.IsNullOrEmpty(styleNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim()))
                {
                    barPattern.Style = PatternReader.GetBarPatternStyle(styleNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim());
                }
            }

            foreach (XmlNode valueNode in xmlDocument.GetElementsByTagName(Strings.ValueTag))
            {
                string name = valueNode.InnerText.ToString().Trim();
                // As in CreateBarPatterns, matches are shared references and unmatched names
                // append null.
                barPattern.RootPatterns.Add(_rootPatterns.Find(i => i.Name == name));
            }

            foreach (XmlNode valueNode in xmlDocument.GetElementsByTagName(Strings.LoopbackIndexTag))
            {
                barPattern.LoopbackIndex = (byte)Convert.ToInt32(valueNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture);
            }
            return barPattern;
        }

        /// <summary>
        /// Creates the flash pattern from the XmlPath, which contains references to
        /// pattern root definitions
        /// </summary>
        /// <param name="xmlPath">The XML path.</param>
        /// <returns></returns>
        private static CoreFlashPattern CreateFlashPatterns(IXPathNavigable xmlPath)
        {
            XmlDocument xmlDocument = xmlPath as XmlDocument;
            CoreFlashPattern flashPattern = new CoreFlashPattern();
            // The root element must carry a Version attribute: GetNamedItem yields null when it is
            // absent, and reading InnerText then throws NullReferenceException.
            flashPattern.Version = xmlDocument.DocumentElement.Attributes.GetNamedItem("Version").InnerText.ToString();

            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.FirmwareNameTag))
            {
                flashPattern.SetFirmwareName(nameNode.InnerText.ToString().Trim());
            }
            
            foreach (XmlNode indexNode in xmlDocument.GetElementsByTagName(Strings.FirmwareIndexTag))
            {
                // Same int round trip as in CreateBarPatterns, so "07" becomes FlashPatternId 7.
                flashPattern.SetFirmwareIndex((FlashPatternId)Enum.Parse(typeof(FlashPatternId), int.Parse(indexNode.InnerText.ToString().Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
            }

            // Placed after the index loop so the icon lookup uses the Id set from the firmware
            // index.
            flashPattern.Icon = CoreFlashPattern.GetFlashPatternImage(flashPattern.Id);
            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.DisplayNameTag))
            {
                flashPattern.Name = nameNode.InnerText.ToString().Trim();
            }

            XmlNodeList list = xmlDocument.GetElementsByTagName(Strings.ValueTag);
            // Enum.GetValues returns Phase values ordered by their underlying value, and Distinct
            // folds names that share a value. A phase index in a Value element therefore selects
            // the n-th distinct Phase value, counting from 0.
            var listPhases = Enum.GetValues(typeof(Phase)).Cast<Phase>().Distinct().ToList();
            foreach (XmlNode valueNode in list)
            {
                // A Value reads as "name" or "name,phaseIndex". Spaces anywhere are removed first,
                // so "Sweep, 2" splits into "Sweep" and "2".
                var parts = valueNode.InnerText.ToString().Trim().Replace(" ", String.Empty).Split(',');
                var name = parts[0];
                // Without a phase index the step keeps Phase.Zero.
                var previousPattern = Phase.Zero;
                if (parts.Length > 1)
                {
                    // Convert.ToInt32 throws on non-numeric text, and an index past the last
                    // distinct Phase throws ArgumentOutOfRangeException.
                    previousPattern = listPhases[Convert.ToInt32(parts[1])];
                }
                var foundPattern = RootPatterns.Find(i => i.Name == name);
                if (foundPattern != null)
                {
                    // The root is cloned before its RootPhase is set. The phase then applies only
                    // to this flash pattern, and the shared definition in RootPatterns keeps its
                    // own phase.
                    flashPattern.RootPatterns.Add(foundPattern.Clone() as RootPattern);
                    flashPattern.RootPatterns.Last().RootPhase = previousPattern;
                }
                else
                {
                    // Unknown names get the error placeholder rather than null, so the number of
                    // steps still equals the number of Value elements.
                    flashPattern.RootPatterns.Add(PatternReader.CreateErrorRootPattern(name));
                }
            }

            foreach (XmlNode valueNode in xmlDocument.GetElementsByTagName(Strings.LoopbackIndexTag))
            {
                // Parsed as Int32 and narrowed to a byte, as in the bar readers.
                flashPattern.LoopbackIndex = (byte)Convert.ToInt32(valueNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture);
            }
            return flashPattern;
        }

        /// <summary>
        /// Creates the TA pattern from the XmlPath, which contains references to
        /// pattern root definitions
        /// </summary>
        /// <param name="xmlPath">The XML path.</param>
        /// <returns></returns>
        private static TAFlashPattern CreateTAPatterns(IXPathNavigable xmlPath)
        {
            XmlDocument xmlDocument = xmlPath as XmlDocument;
            TAFlashPattern taPattern = new TAFlashPattern();

            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.FirmwareNameTag))
            {
                taPattern.SetFirmwareName(nameNode.InnerText.ToString().Trim());
            }

            foreach (XmlNode indexNode in xmlDocument.GetElementsByTagName(Strings.FirmwareIndexTag))
            {
                taPattern.SetFirmwareIndex((FlashPatternId)Enum.Parse(typeof(FlashPatternId), int.Parse(indexNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
            }

            // The icon does not depend on the Id here: each TA pattern gets the image returned by
            // GetTAIcon.
            taPattern.Icon = CoreFlashPattern.GetTAIcon();
            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.DisplayNameTag))
            {
                taPattern.Name = nameNode.InnerText.ToString().Trim();
            }

            foreach (XmlNode valueNode in xmlDocument.GetElementsByTagName(Strings.ValueTag))
            {
                string name = valueNode.InnerText.ToString().Trim();
                // As in CreateBarPatterns, root patterns are shared references and unmatched names
                // append null.
                taPattern.RootPatterns.Add(_rootPatterns.Find(i => i.Name == name));
            }

            foreach (XmlNode lampCountNode in xmlDocument.GetElementsByTagName(Strings.LampCountTag))
            {
                // There is no blank check here, unlike in the bar readers, so an empty lamp count
                // element makes Convert.ToInt32 throw FormatException.
                taPattern.LampCount = Convert.ToInt32(lampCountNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture);
            }
            
            foreach (XmlNode valueNode in xmlDocument.GetElementsByTagName(Strings.LoopbackIndexTag))
            {
                taPattern.LoopbackIndex = (byte)Convert.ToInt32(valueNode.InnerText.ToString(CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture);
            }

            return taPattern;
        }

        /// <summary>
        /// Create a Root pattern from a XmlPath
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        private static RootPattern CreateRootPattern(IXPathNavigable xml)
        {
            XmlDocument xmlDocument = xml as XmlDocument;
            RootPattern rootPattern = new RootPattern();

            foreach (XmlNode nameNode in xmlDocument.GetElementsByTagName(Strings.FirmwareNameTag))
            {
                // Root definitions are identified only by this name; the other readers find them
                // through it.
                rootPattern.Name = nameNode.InnerText.ToString().Trim();
            }
            
            foreach (XmlNode valueNode in xmlDocument.GetElementsByTagName(Strings.ValueTag))
            {
                // Each Value is a mask and a period separated by a comma, with spaces removed
                // first. For example, "mask, 50" splits into the mask text and "50"; the mask text
                // is converted by RootPattern.ConvertToBitArray.
                string[] maskAndPeriod = valueNode.InnerText.ToString().Trim().Replace(" ", String.Empty).Split(',');
                // The period passes through Int16 and is then narrowed to a byte. Text without a
                // comma leaves only one part, and reading the second part then throws
                // IndexOutOfRangeException.
                rootPattern.Elements.Add(new MaskAndPeriod(RootPattern.ConvertToBitArray(maskAndPeriod[0]), (byte)Convert.ToInt16(maskAndPeriod[1], CultureInfo.InvariantCulture)));
            }

            return rootPattern;
        }

        /// <summary>
        /// Gets the type of the bar pattern style.
        /// </summary>
        /// <param name="styleValue">The style value.</param>
        /// <returns></returns>
        private static BarPatternStyle GetBarPatternStyle(string styleValue)
        {
            // The text-to-value mapping is delegated to EnumHelper.GetEnumValue, and the result is
            // cast to BarPatternStyle.
            return (BarPatternStyle)EnumHelper.GetEnumValue(typeof(BarPatternStyle), styleValue);
        }

        /// <summary>
        /// Gets the type of the bars assigned to the pattern
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <returns></returns>
        private static BarPatternType GetBarPatternType(string typeName)
        {
            // Matching ignores case, so "QUADRANT" gives Quadrant; any other text, including
            // empty, gives None.
            if (typeName.Equals("Quadrant", StringComparison.OrdinalIgnoreCase))
            {
                return BarPatternType.Quadrant;
            }
            if (typeName.Equals("Phase", StringComparison.OrdinalIgnoreCase))
            {
                return BarPatternType.Phase;
            }
            return BarPatternType.None;
        }

        /// <summary>
        /// Gets the explicit name bar pattern collection.
        /// </summary>
        /// <returns></returns>
        public static Collection<CoreFlashPattern> GetExplicitNameBarPatternCollection()
        {
            // Reads and parses every bar sequence resource again on each call instead of using the
            // cached BarPatterns. It returns a fresh name-sorted list built from firmware names,
            // so callers may change it freely.
            return PatternReader.ReadBarPatternsExplicitName(Assembly.GetAssembly(typeof(CoreFlashPattern)));
        }

        /// <summary>
        /// Gets a flash pattern clone by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public static CoreFlashPattern GetFlashPatternCloneById(FlashPatternId id)
        {
            // Flash patterns are searched before bar patterns. An Id is accepted from a list only
            // when exactly one item in that list has it; if neither list has exactly one match,
            // the result is null.
            var flashPatterns = from pattern in FlashPatterns
                                where pattern.Id == id
                                select pattern;
            var barPatterns = from pattern in BarPatterns
                              where pattern.Id == id
                              select pattern;
            if (flashPatterns.Count() == 1)
            {
                // Cloning keeps the cached pattern unchanged when the caller edits the result.
                return flashPatterns.ElementAt(0).Clone() as CoreFlashPattern;
            }
            else if (barPatterns.Count() == 1)
            {
                // BarPattern items are assignable to CoreFlashPattern, so the clone is returned
                // under the base type.
                return barPatterns.ElementAt(0).Clone() as CoreFlashPattern;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the pattern definition by the basic patterns rooted.
        /// </summary>
        /// <param name="rootPatternDefinitions">The root pattern definitions.</param>
        /// <returns></returns>
        public static List<RootPattern> GetRootPatternByMaskAndPeriod(List<RootPattern> rootPatternDefinitions)
        {
            // Matches each given definition to a known root pattern by content rather than by
            // name. Definitions with no match are dropped, so the result can be shorter than the
            // input and is not aligned with it by index.
            List<RootPattern> rootPatterns = new List<RootPattern>();
            foreach (var rootPatternDefinition in rootPatternDefinitions)
            {
                // Find picks the first root, in RootPatterns' name order, whose steps pass
                // RootElementCompare: the same step count, and each step with the same period and
                // a mask that is either equal or has an equal character-code sum.
                var foundPattern = RootPatterns.Find(root => RootElementCompare(root.Elements, rootPatternDefinition.Elements));
                if (foundPattern != null)
                {
                    //compare masks
                    if (string.Compare(foundPattern.Elements[0].MaskBits, rootPatternDefinition.Elements[0].MaskBits) == 0)
                    {
                        // The first-step masks already agree, so the clone keeps the root's own
                        // phase.
                        rootPatterns.Add(foundPattern.Clone() as RootPattern);
                    }
                    else
                    {
                        // Otherwise each Phase value other than Phase.Zero and other than numeric
                        // 0 is tried on one clone. The first value that makes the clone's
                        // first-step MaskBits equal the definition's is kept. Only the first step
                        // is checked, and if no phase fits, the definition adds nothing.
                        RootPattern shiftClone = foundPattern.Clone() as RootPattern;
                        foreach (var phase in Enum.GetValues(typeof(Phase)).Cast<Phase>().Distinct().Where(phase => (byte)phase != (byte)0 && phase != Phase.Zero))
                        {
                            shiftClone.RootPhase = phase;
                            if (string.Compare(shiftClone.Elements[0].MaskBits, rootPatternDefinition.Elements[0].MaskBits) == 0)
                            {
                                rootPatterns.Add(shiftClone);
                                break;
                            }
                        }
                    }
                }
            }
            return rootPatterns;
        }

        /// <summary>
        /// Gets the pattern definition by pattern id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public static TAFlashPattern GetTAPatternCloneById(FlashPatternId id)
        {
            // Returns a clone only when exactly one TA pattern has the Id; zero or several matches
            // give null.
            var foundPatterns = from pattern in TAPatterns
                                where pattern.Id == id
                                select pattern;
            if (foundPatterns.Count() == 1)
            {
                return foundPatterns.ElementAt(0).Clone() as TAFlashPattern;
            }
            return null;
        }

        /// <summary>
        /// Finds the Id of the TA pattern with the same Name as the given pattern and the given
        /// lamp count, choosing by direction markers in the firmware name. Split first looks for
        /// names containing "_spl_", then accepts any name without "_dir_". Other directions first
        /// look for "_dir_", then accept any name without "_spl_". For example, a directional
        /// request that finds no "_dir_" name can take one with neither marker.
        /// </summary>
        public static short GetTAPatternIndex(TAFlashPattern pattern, Int32 lampCount, TADirection direction)
        {
            IEnumerable<TAFlashPattern> foundPatterns;
            if (direction == TADirection.Split)
            {
                // These queries are deferred, so each Count and ElementAt below runs the filter
                // again over TAPatterns.
                foundPatterns = from foundPattern in TAPatterns
                                where
                                    foundPattern.FirmwareName.Contains("_spl_")
                                    && foundPattern.Name == pattern.Name
                                    && foundPattern.LampCount == lampCount
                                select foundPattern;
                if (foundPatterns.Count() == 0)
                {
                    foundPatterns = from foundPattern in TAPatterns
                                    where
                                        !foundPattern.FirmwareName.Contains("_dir_")
                                        && foundPattern.Name == pattern.Name
                                        && foundPattern.LampCount == lampCount
                                    select foundPattern;
                }
            }
            else
            {
                foundPatterns = from foundPattern in TAPatterns
                                where
                                    foundPattern.FirmwareName.Contains("_dir_")
                                    && foundPattern.Name == pattern.Name
                                    && foundPattern.LampCount == lampCount
                                select foundPattern;
                if (foundPatterns.Count() == 0)
                {
                    foundPatterns = from foundPattern in TAPatterns
                                    where
                                        !foundPattern.FirmwareName.Contains("_spl_")
                                        && foundPattern.Name == pattern.Name
                                        && foundPattern.LampCount == lampCount
                                    select foundPattern;
                }
            }

            // Anything other than exactly one match, whether none or an ambiguous pair, throws
            // ArgumentException.
            if (foundPatterns.Count() != 1)
            {
                throw new ArgumentException(Strings.TAPatternNotFoundMessage);
            }

            // The FlashPatternId is returned as its numeric value narrowed to short.
            return (short)foundPatterns.ElementAt(0).Id;
        }

        /// <summary>
        /// Gets the unique name of the TA pattern.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public static TAFlashPattern GetUniqueTAPattern(FlashPatternId id)
        {
            // Maps an Id to a unique TA pattern through its Name. The Id must belong to exactly
            // one TA pattern, whose name then selects the entry in UniqueTAPatterns.
            var taPatterns = from pattern in TAPatterns
                             where pattern.Id == id
                             select pattern.Name;
            if (taPatterns.Count() != 1)
            {
                throw new ArgumentException(Strings.TAPatternNotFoundMessage);
            }
            var foundPatterns = from pattern in UniqueTAPatterns
                                where pattern.Name == taPatterns.ElementAt(0)
                                select pattern;
            if (taPatterns.Count() != 1)
            {
                throw new ArgumentException(Strings.UniqueTAPatternNameNotFoundMessage);
            }
            // Returns the stored entry rather than a clone, so changes to it show in
            // UniqueTAPatterns.
            return foundPatterns.ElementAt(0);
        }

        /// <summary>
        /// Gets the unique bar patterns name of the Bar pattern.
        /// </summary>
        /// <param name="barPatterns">The bar patterns.</param>
        /// <returns></returns>
        private static Collection<BarPattern> GetUniqueBarPatterns(Collection<BarPattern> barPatterns)
        {
            // Runs during static initialization and assigns _uniqueBarPatterns along the way; the
            // field initializer then stores the returned collection over it. Items are cloned
            // first, so the unique list does not share objects with BarPatterns.
            _uniqueBarPatterns = new Collection<BarPattern>((from barPattern in barPatterns select barPattern.Clone() as BarPattern).ToList());

            List<BarPattern> list = new List<BarPattern>(_uniqueBarPatterns);
            // Sorting by Name in the current culture places items with equal names next to each
            // other before the RemoveDuplicates extension is applied.
            list.Sort((b1, b2) => string.Compare(b1.Name, b2.Name, StringComparison.CurrentCulture));
            _uniqueBarPatterns = new Collection<BarPattern>(list.RemoveDuplicates() as Collection<BarPattern>);
            // RemoveDuplicates is applied again to the stored field, read through the
            // UniqueBarPatterns property, and the result is wrapped in a new Collection.
            return new Collection<BarPattern>(UniqueBarPatterns.RemoveDuplicates() as Collection<BarPattern>);
        }

        /// <summary>
        /// Gets the unique TA patterns.
        /// </summary>
        /// <param name="taPatterns">The TA patterns.</param>
        /// <returns></returns>
        private static Collection<TAFlashPattern> GetUniqueTAPatterns(Collection<TAFlashPattern> taPatterns)
        {
            // Same steps as GetUniqueBarPatterns, applied to TA patterns: clone, sort by Name,
            // remove duplicates. The field is set along the way and then overwritten by the
            // initializer.
            _uniqueTAPatterns = new Collection<TAFlashPattern>((from taPattern in taPatterns select taPattern.Clone() as TAFlashPattern).ToList());

            List<TAFlashPattern> list = new List<TAFlashPattern>(_uniqueTAPatterns);
            list.Sort((t1, t2) => string.Compare(t1.Name, t2.Name, StringComparison.CurrentCulture));
            _uniqueTAPatterns = new Collection<TAFlashPattern>(list.RemoveDuplicates() as Collection<TAFlashPattern>);
            return new Collection<TAFlashPattern>(UniqueTAPatterns.RemoveDuplicates() as Collection<TAFlashPattern>);
        }

        /// <summary>
        /// Reads the bar patterns.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private static Collection<BarPattern> ReadBarPatterns(Assembly assembly)
        {
            // Scans every manifest resource name. A resource counts as a bar sequence when its
            // name contains the bar sequence folder name and ends with the XML extension, compared
            // ignoring case in the current culture.
            _barPatterns = new Collection<BarPattern>();
            var xmlDocument = new XmlDocument();
            var resources = new List<string>(assembly.GetManifestResourceNames());
            foreach (string resourcePath in resources)
            {
                if (resourcePath.Contains(Strings.BarSequencesFolderName) && resourcePath.EndsWith(Strings.XMLExtension, StringComparison.CurrentCultureIgnoreCase))
                {
                    xmlDocument = PatternReader.RetrieveXmlDocument(assembly, resourcePath);
                    // CreateBarPatterns resolves Value names against _rootPatterns, which must
                    // already be loaded; this holds because the root pattern field is declared
                    // above the bar pattern field.
                    _barPatterns.Add(PatternReader.CreateBarPatterns(xmlDocument));
                }
            }

            // The parsed patterns are replaced by clones before sorting.
            _barPatterns = new Collection<BarPattern>((from barPattern in _barPatterns select barPattern.Clone() as BarPattern).ToList());

            List<BarPattern> list = new List<BarPattern>(_barPatterns);
            // Sorted by Name in the current culture, so the order can differ between machines with
            // different culture settings.
            list.Sort((b1, b2) => string.Compare(b1.Name, b2.Name, StringComparison.CurrentCulture));
            return new Collection<BarPattern>(list);
        }

        /// <summary>
        /// Reads the bar patterns explicit name.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private static Collection<CoreFlashPattern> ReadBarPatternsExplicitName(Assembly assembly)
        {
            // Works on a local list and never assigns the cached fields, so each call yields
            // independent objects.
            Collection<CoreFlashPattern> barPatterns = new Collection<CoreFlashPattern>();
            var xmlDocument = new XmlDocument();
            var resources = new List<string>(assembly.GetManifestResourceNames());
            foreach (string resourcePath in resources)
            {
                if (resourcePath.Contains(Strings.BarSequencesFolderName) && resourcePath.EndsWith(Strings.XMLExtension, StringComparison.CurrentCultureIgnoreCase))
                {
                    xmlDocument = PatternReader.RetrieveXmlDocument(assembly, resourcePath);
                    barPatterns.Add(PatternReader.CreateBarPatternsExplicitName(xmlDocument));
                }
            }

            barPatterns = new Collection<CoreFlashPattern>((from barPattern in barPatterns select barPattern.Clone() as CoreFlashPattern).ToList());

            List<CoreFlashPattern> list = new List<CoreFlashPattern>(barPatterns);
            list.Sort((b1, b2) => string.Compare(b1.Name, b2.Name, StringComparison.CurrentCulture));
            return new Collection<CoreFlashPattern>(list);
        }

        /// <summary>
        /// Reads the flash patterns.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private static Collection<CoreFlashPattern> ReadFlashPatterns(Assembly assembly)
        {
            // Same scan as ReadBarPatterns, over the flash sequence folder. CreateFlashPatterns
            // reads RootPatterns, so root definitions must be loaded before this runs.
            _flashPatterns = new Collection<CoreFlashPattern>();
            var xmlDocument = new XmlDocument();
            var resources = new List<string>(assembly.GetManifestResourceNames());
            foreach (string resourcePath in resources)
            {
                if (resourcePath.Contains(Strings.FlashSequencesFolderName) && resourcePath.EndsWith(Strings.XMLExtension, StringComparison.CurrentCultureIgnoreCase))
                {
                    xmlDocument = PatternReader.RetrieveXmlDocument(assembly, resourcePath);
                    _flashPatterns.Add(PatternReader.CreateFlashPatterns(xmlDocument));
                }
            }
            _flashPatterns = new Collection<CoreFlashPattern>((from flashPattern in _flashPatterns select flashPattern.Clone() as CoreFlashPattern).ToList());

            List<CoreFlashPattern> list = new List<CoreFlashPattern>(_flashPatterns);
            list.Sort((f1, f2) => string.Compare(f1.Name, f2.Name, StringComparison.CurrentCulture));
            return new Collection<CoreFlashPattern>(list);
        }

        /// <summary>
        /// Reads the pattern definitions.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private static List<RootPattern> ReadPatternDefinitions(Assembly assembly)
        {
            // Definitions from both the flash pattern folder and the TA pattern folder go into one
            // list, so every name lookup spans both folders.
            _rootPatterns = new List<RootPattern>();
            var xmlDocument = new XmlDocument();
            var resources = new List<string>(assembly.GetManifestResourceNames());
            foreach (string resourcePath in resources)
            {
                // The extension test here ignores case ordinally, while the other readers use the
                // current culture.
                if ((resourcePath.Contains(Strings.FlashPatternsFolderName) || resourcePath.Contains(Strings.TAPatternsFolderName)) && resourcePath.EndsWith(Strings.XMLExtension, StringComparison.OrdinalIgnoreCase))
                {
                    xmlDocument = PatternReader.RetrieveXmlDocument(assembly, resourcePath);
                    _rootPatterns.Add(PatternReader.CreateRootPattern(xmlDocument));
                }
            }
            // Sorted ignoring case, but lookups elsewhere compare names with ==, which is
            // case-sensitive. If two definitions share a name, Find returns whichever sits first
            // after this sort.
            _rootPatterns.Sort((p1, p2) => string.Compare(p1.Name, p2.Name, StringComparison.OrdinalIgnoreCase));
            return _rootPatterns;
        }

        /// <summary>
        /// Reads the TA patterns.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns></returns>
        private static Collection<TAFlashPattern> ReadTAPatterns(Assembly assembly)
        {
            // TA patterns are not cloned after parsing, unlike bar and flash patterns.
            var xmlDocument = new XmlDocument();
            var resources = new List<string>(assembly.GetManifestResourceNames());
            Collection<TAFlashPattern> taPatterns = new Collection<TAFlashPattern>();
            foreach (string resourcePath in resources)
            {
                if (resourcePath.Contains(Strings.TASequencesFolderName) && resourcePath.EndsWith(Strings.XMLExtension, StringComparison.CurrentCultureIgnoreCase))
                {
                    xmlDocument = PatternReader.RetrieveXmlDocument(assembly, resourcePath);
                    taPatterns.Add(PatternReader.CreateTAPatterns(xmlDocument));
                }
            }
            // The final order follows Id rather than Name.
            return PatternReader.SortTAPatternsPerFirmwareorder(taPatterns);
        }

        /// <summary>
        /// Retrieves the XML document.
        /// </summary>
        /// <param name="flashAssembly">The flash assembly.</param>
        /// <param name="resourcePath">The resource path.</param>
        /// <returns></returns>
        private static XmlDocument RetrieveXmlDocument(Assembly flashAssembly, string resourcePath)
        {
            // The resource name comes from GetManifestResourceNames, so the stream is there to
            // read. The whole text is read and parsed with LoadXml, and disposing the reader
            // closes the stream.
            using (StreamReader sr = new StreamReader(flashAssembly.GetManifestResourceStream(resourcePath)))
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(sr.ReadToEnd());
                return xml;
            }
        }

        /// <summary>
        /// Root elements the compare.
        /// </summary>
        /// <param name="collection1">The collection1.</param>
        /// <param name="collection2">The collection2.</param>
        private static bool RootElementCompare(Collection<MaskAndPeriod> collection1, Collection<MaskAndPeriod> collection2)
        {
            // Null or empty step lists never match, not even each other.
            if (collection1 == null || collection1.Count == 0)
            {
                return false;
            }
            if (collection2 == null || collection2.Count == 0)
            {
                return false;
            }
            if (collection1.Count != collection2.Count)
            {
                return false;
            }
            int foundComparisonCount = 0;
            // Steps are compared pairwise by position.
            for (int i = 0; i < collection1.Count; i++)
            {
                string sMask1 = collection1[i].MaskBits;
                string sMask2 = collection2[i].MaskBits;
                // An exact mask match with an equal period counts as a matched step.
                if (string.Compare(sMask1, sMask2) == 0 && collection1[i].Period == collection2[i].Period)
                {
                    foundComparisonCount++;
                    continue;
                }
                else if (collection1[i].MaskBits.Sum(c => Convert.ToInt32(c)) == collection2[i].MaskBits.Sum(c => Convert.ToInt32(c))
                    && collection1[i].Period == collection2[i].Period)
                {
                    // Differing masks still match when their character-code sums are equal and the
                    // periods agree. For example, "1100" and "0110" both sum to 194, with '1' as
                    // 49 and '0' as 48.
                    foundComparisonCount++;
                    continue;
                }
                else
                {
                    // Setting i to Count ends the loop at the first mismatch, which leaves
                    // foundComparisonCount below Count.
                    i = collection1.Count;
                }
            }
            
            // Returns true only when every step matched.
            if (foundComparisonCount == collection1.Count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sorts the taPatterns per firmwareorder.
        /// </summary>
        /// <param name="taPatterns">The taPatterns.</param>
        /// <returns></returns>
        private static Collection<TAFlashPattern> SortTAPatternsPerFirmwareorder(Collection<TAFlashPattern> taPatterns)
        {
            List<TAFlashPattern> list = new List<TAFlashPattern>(taPatterns);
            // Enum CompareTo orders by underlying value, so TAPatterns follows numeric Id order.
            list.Sort((t1, t2) => t1.Id.CompareTo(t2.Id));
            return new Collection<TAFlashPattern>(list);
        }
    }
}
