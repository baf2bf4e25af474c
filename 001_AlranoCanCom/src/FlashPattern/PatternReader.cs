/*
 * Loads flash-pattern data from XML resources embedded in an assembly and exposes it through
 * static collections, built once by the static constructor. Pattern definitions (named lists of
 * mask-and-period elements) are read first, because each core and TA pattern file names its
 * definitions, and these names are looked up in the definition list while the file is parsed. Core
 * patterns end up sorted by display name, and TA patterns are kept both as a display-name-sorted
 * collection and as a de-duplicated copy. A dictionary maps pattern ids to cloned core patterns.
 * Several read methods also reassign the public properties as a side effect, so the constructor's
 * call order decides their final values.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.Utilities.ExtensionMethods;
using TAOperatingMode = Alrano.Utilities.Enums.TAOperatingMode;

#endregion

namespace Alrano.CanCom.FlashPattern
{
    /// <summary>
    /// All members are static and the data loads when the type is first used; an exception while
    /// parsing any resource there surfaces as a TypeInitializationException on every later access
    /// to the class.
    /// </summary>
    public static class PatternReader
    {
        #region Fields

        /// <summary>
        /// CreateFlashPatterns and CreateTAPatterns look up names in this list, so it must be
        /// filled before either runs. ReadPatternDefinitions appends without clearing, so each
        /// further call adds another copy of every definition.
        /// </summary>
        internal static List<PatternDefinition> patternDefinitions;
        /// <summary>
        /// Working list filled by ReadFlashPatterns and cleared at the start of each call; the
        /// public FlashPatterns collections hold clones of its entries.
        /// </summary>
        internal static List<CoreFlashPattern> flashPatterns;
        /// <summary>
        /// Working list filled by ReadTAPatterns and cleared on each call; it is left sorted by
        /// FlashPatternId, while the public TAPatterns ends up sorted by display name.
        /// </summary>
        internal static List<TAFlashPattern> taPatterns;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The call order is required: definitions first, then the patterns that refer to them,
        /// then the derived TA collection and the dictionary, which read properties set by the
        /// earlier steps.
        /// </summary>
        static PatternReader()
        {
            patternDefinitions = new List<PatternDefinition>();
            flashPatterns = new List<CoreFlashPattern>();
            taPatterns = new List<TAFlashPattern>();

            // Only the assembly that defines CoreFlashPattern is scanned for definitions, so
            // definitions named by TA sequence files must also be embedded there or they resolve
            // to null entries.
            ReadPatternDefinitions(Assembly.GetAssembly(typeof(CoreFlashPattern)));

            // ReadFlashPatterns has already set FlashPatterns to an unsorted collection; this
            // assignment replaces it with the display-name-sorted collection it returns.
            FlashPatterns = ReadFlashPatterns(Assembly.GetAssembly(typeof (CoreFlashPattern)));
            // ReadTAPatterns sets TAPatterns itself and returns that same instance, which at this
            // point is ordered by FlashPatternId.
            TAPatterns = ReadTAPatterns(Assembly.GetAssembly(typeof (TAFlashPattern)));
            // GetUniqueTAPatterns also replaces TAPatterns with display-name-sorted clones, so
            // after this line TAPatterns is no longer in id order; its return value overwrites the
            // UniqueTAPatterns it set internally.
            UniqueTAPatterns = GetUniqueTAPatterns(TAPatterns);
            // Must come last, since every entry is looked up in the final FlashPatterns.
            FlashPatternDictionary = InitializeFlashPatternDictionary();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Core patterns sorted by display name with the current culture; GetFlashPatternCloneById
        /// searches this collection.
        /// </summary>
        public static ObservableCollection<CoreFlashPattern> FlashPatterns { get; private set; }

        /// <summary>
        /// Holds one entry per id listed in InitializeFlashPatternDictionary; ids without a unique
        /// match in FlashPatterns map to the None pattern instead of being left out.
        /// </summary>
        public static Dictionary<FlashPatternTellarelId, CoreFlashPattern> FlashPatternDictionary { get; private set; }

        /// <summary>
        /// Sorted by display name once construction finishes; FetchTAFlashPattern and
        /// GetTaFlashPatternCloneById search this collection.
        /// </summary>
        public static ObservableCollection<TAFlashPattern> TAPatterns { get; private set; }

        /// <summary>
        /// TAPatterns after RemoveDuplicates from the utilities extension methods, whose equality
        /// rule decides what counts as a duplicate.
        /// </summary>
        public static ObservableCollection<TAFlashPattern> UniqueTAPatterns { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds the id-to-pattern map from a fixed list of ids, each value coming from
        /// GetFlashPatternCloneById, so an id absent from the resources, or present more than once,
        /// maps to the None pattern. The initializer calls Add, so listing an id twice would throw
        /// ArgumentException during type initialization. A new id has to be added to this list by
        /// hand before it appears in the dictionary.
        /// </summary>
        private static Dictionary<FlashPatternTellarelId, CoreFlashPattern> InitializeFlashPatternDictionary()
        {
            Dictionary<FlashPatternTellarelId, CoreFlashPattern> coreFlashPatternDictionary =
              new Dictionary<FlashPatternTellarelId, CoreFlashPattern>
              {
                  {FlashPatternTellarelId.None, GetFlashPatternCloneById(FlashPatternTellarelId.None)},
                  {FlashPatternTellarelId.Off, GetFlashPatternCloneById(FlashPatternTellarelId.Off)},
                  {FlashPatternTellarelId.On, GetFlashPatternCloneById(FlashPatternTellarelId.On)},
                  {FlashPatternTellarelId.SignalAlert75, GetFlashPatternCloneById(FlashPatternTellarelId.SignalAlert75)},
                  {FlashPatternTellarelId.SingleFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.SingleFlash75)},
                  {FlashPatternTellarelId.SingleFlash150, GetFlashPatternCloneById(FlashPatternTellarelId.SingleFlash150)},
                  {FlashPatternTellarelId.SingleFlash300, GetFlashPatternCloneById(FlashPatternTellarelId.SingleFlash300)},
                  {FlashPatternTellarelId.DoubleFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.DoubleFlash75)},
                  {FlashPatternTellarelId.DoubleFlash150, GetFlashPatternCloneById(FlashPatternTellarelId.DoubleFlash150)},
                  {FlashPatternTellarelId.CometFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.CometFlash75)},
                  {FlashPatternTellarelId.ModuFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.ModuFlash75)},
                  {FlashPatternTellarelId.ModuFlash150, GetFlashPatternCloneById(FlashPatternTellarelId.ModuFlash150)},
                  {FlashPatternTellarelId.ModuFlash60F, GetFlashPatternCloneById(FlashPatternTellarelId.ModuFlash60F)},
                  {FlashPatternTellarelId.SignalAlert60, GetFlashPatternCloneById(FlashPatternTellarelId.SignalAlert60)},
                  {FlashPatternTellarelId.SignalAlert90, GetFlashPatternCloneById(FlashPatternTellarelId.SignalAlert90)},
                  {FlashPatternTellarelId.CometFlash60, GetFlashPatternCloneById(FlashPatternTellarelId.CometFlash60)},
                  {FlashPatternTellarelId.CometFlash90, GetFlashPatternCloneById(FlashPatternTellarelId.CometFlash90)},
                  {FlashPatternTellarelId.SingleFlash60, GetFlashPatternCloneById(FlashPatternTellarelId.SingleFlash60)},
                  {FlashPatternTellarelId.SingleFlash90, GetFlashPatternCloneById(FlashPatternTellarelId.SingleFlash90)},
                  {FlashPatternTellarelId.SingleFlash120, GetFlashPatternCloneById(FlashPatternTellarelId.SingleFlash120)},
                  {FlashPatternTellarelId.DoubleFlash60, GetFlashPatternCloneById(FlashPatternTellarelId.DoubleFlash60)},
                  {FlashPatternTellarelId.DoubleFlash90, GetFlashPatternCloneById(FlashPatternTellarelId.DoubleFlash90)},
                  {FlashPatternTellarelId.DoubleFlash120, GetFlashPatternCloneById(FlashPatternTellarelId.DoubleFlash120)},
                  {FlashPatternTellarelId.PingPong, GetFlashPatternCloneById(FlashPatternTellarelId.PingPong)},
                  {FlashPatternTellarelId.LongFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.LongFlash75)},
                  {FlashPatternTellarelId.Catf60Casf60, GetFlashPatternCloneById(FlashPatternTellarelId.Catf60Casf60)},
                  {FlashPatternTellarelId.Catf60Casf75, GetFlashPatternCloneById(FlashPatternTellarelId.Catf60Casf75)},
                  {FlashPatternTellarelId.Catf60Casf90, GetFlashPatternCloneById(FlashPatternTellarelId.Catf60Casf90)},
                  {FlashPatternTellarelId.Catf60Casf120, GetFlashPatternCloneById(FlashPatternTellarelId.Catf60Casf120)},
                  {FlashPatternTellarelId.Catf90Casf60, GetFlashPatternCloneById(FlashPatternTellarelId.Catf90Casf60)},
                  {FlashPatternTellarelId.Catf90Casf75, GetFlashPatternCloneById(FlashPatternTellarelId.Catf90Casf75)},
                  {FlashPatternTellarelId.Catf90Casf90, GetFlashPatternCloneById(FlashPatternTellarelId.Catf90Casf90)},
                  {FlashPatternTellarelId.Catf90Casf120, GetFlashPatternCloneById(FlashPatternTellarelId.Catf90Casf120)},

                  {FlashPatternTellarelId.ActionFlash, GetFlashPatternCloneById(FlashPatternTellarelId.ActionFlash)},
                  {FlashPatternTellarelId.ActionScan, GetFlashPatternCloneById(FlashPatternTellarelId.ActionScan)},
                  {FlashPatternTellarelId.BrakeAlert, GetFlashPatternCloneById(FlashPatternTellarelId.BrakeAlert)},
                  {FlashPatternTellarelId.LongDoubleFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.LongDoubleFlash75)},
                  {FlashPatternTellarelId.SingleFlash75150, GetFlashPatternCloneById(FlashPatternTellarelId.SingleFlash75150)},
                  {FlashPatternTellarelId.Cadf60Casf60, GetFlashPatternCloneById(FlashPatternTellarelId.Cadf60Casf60)},
                  {FlashPatternTellarelId.Cadf60Casf75, GetFlashPatternCloneById(FlashPatternTellarelId.Cadf60Casf75)},
                  {FlashPatternTellarelId.Cadf60Casf90, GetFlashPatternCloneById(FlashPatternTellarelId.Cadf60Casf90)},
                  {FlashPatternTellarelId.Cadf60Casf120, GetFlashPatternCloneById(FlashPatternTellarelId.Cadf60Casf120)},
                  {FlashPatternTellarelId.EceSingleFlash125, GetFlashPatternCloneById(FlashPatternTellarelId.EceSingleFlash125)},
                  {FlashPatternTellarelId.EceDoubleFlash125, GetFlashPatternCloneById(FlashPatternTellarelId.EceDoubleFlash125)},
                  {FlashPatternTellarelId.EceSingleDoubleFlash125, GetFlashPatternCloneById(FlashPatternTellarelId.EceSingleDoubleFlash125)},
                  {FlashPatternTellarelId.CAAction1, GetFlashPatternCloneById(FlashPatternTellarelId.CAAction1)},
                  {FlashPatternTellarelId.CAAction2, GetFlashPatternCloneById(FlashPatternTellarelId.CAAction2)},
                  {FlashPatternTellarelId.CAAction3, GetFlashPatternCloneById(FlashPatternTellarelId.CAAction3)},
                  {FlashPatternTellarelId.CAAction4, GetFlashPatternCloneById(FlashPatternTellarelId.CAAction4)},
                  {FlashPatternTellarelId.CASingleFlash60, GetFlashPatternCloneById(FlashPatternTellarelId.CASingleFlash60)},
                  {FlashPatternTellarelId.CASingleFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.CASingleFlash75)},
                  {FlashPatternTellarelId.CASingleFlash90, GetFlashPatternCloneById(FlashPatternTellarelId.CASingleFlash90)},
                  {FlashPatternTellarelId.CASingleFlash120, GetFlashPatternCloneById(FlashPatternTellarelId.CASingleFlash120)},
                  {FlashPatternTellarelId.CADoubleFlash60, GetFlashPatternCloneById(FlashPatternTellarelId.CADoubleFlash60)},
                  {FlashPatternTellarelId.CADoubleFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.CADoubleFlash75)},
                  {FlashPatternTellarelId.CADoubleFlash90, GetFlashPatternCloneById(FlashPatternTellarelId.CADoubleFlash90)},
                  {FlashPatternTellarelId.CADoubleFlash120, GetFlashPatternCloneById(FlashPatternTellarelId.CADoubleFlash120)},
                  {FlashPatternTellarelId.CATripleFlash60, GetFlashPatternCloneById(FlashPatternTellarelId.CATripleFlash60)},
                  {FlashPatternTellarelId.CATripleFlash75, GetFlashPatternCloneById(FlashPatternTellarelId.CATripleFlash75)},
                  {FlashPatternTellarelId.CATripleFlash90, GetFlashPatternCloneById(FlashPatternTellarelId.CATripleFlash90)},
                  {FlashPatternTellarelId.CATripleFlash120, GetFlashPatternCloneById(FlashPatternTellarelId.CATripleFlash120)},
                  {FlashPatternTellarelId.CASignalAlert60, GetFlashPatternCloneById(FlashPatternTellarelId.CASignalAlert60)},
                  {FlashPatternTellarelId.CASignalAlert75, GetFlashPatternCloneById(FlashPatternTellarelId.CASignalAlert75)},
                  {FlashPatternTellarelId.CASignalAlert90, GetFlashPatternCloneById(FlashPatternTellarelId.CASignalAlert90)},
                  {FlashPatternTellarelId.CASignalAlert120, GetFlashPatternCloneById(FlashPatternTellarelId.CASignalAlert120)},
                  {FlashPatternTellarelId.Zigzag8, GetFlashPatternCloneById(FlashPatternTellarelId.Zigzag8)},
                  {FlashPatternTellarelId.ZigzagBlast8, GetFlashPatternCloneById(FlashPatternTellarelId.ZigzagBlast8)},
                  {FlashPatternTellarelId.Zigzag7, GetFlashPatternCloneById(FlashPatternTellarelId.Zigzag7)},
                  {FlashPatternTellarelId.ZigzagBlast7, GetFlashPatternCloneById(FlashPatternTellarelId.ZigzagBlast7)},
                  {FlashPatternTellarelId.Zigzag6, GetFlashPatternCloneById(FlashPatternTellarelId.Zigzag6)},
                  {FlashPatternTellarelId.ZigzagBlast6, GetFlashPatternCloneById(FlashPatternTellarelId.ZigzagBlast6)},
                  {FlashPatternTellarelId.Zigzag5, GetFlashPatternCloneById(FlashPatternTellarelId.Zigzag5)},
                  {FlashPatternTellarelId.ZigzagBlast5, GetFlashPatternCloneById(FlashPatternTellarelId.ZigzagBlast5)},
                  {FlashPatternTellarelId.Zigzag4, GetFlashPatternCloneById(FlashPatternTellarelId.Zigzag4)},
                  {FlashPatternTellarelId.ZigzagBlast4, GetFlashPatternCloneById(FlashPatternTellarelId.ZigzagBlast4)},
                  {FlashPatternTellarelId.UltraScan1, GetFlashPatternCloneById(FlashPatternTellarelId.UltraScan1)},
                  {FlashPatternTellarelId.UltraScan2, GetFlashPatternCloneById(FlashPatternTellarelId.UltraScan2)},
                  {FlashPatternTellarelId.UltraScan3, GetFlashPatternCloneById(FlashPatternTellarelId.UltraScan3)},
                  {FlashPatternTellarelId.UltraScan4, GetFlashPatternCloneById(FlashPatternTellarelId.UltraScan4)},
                  {FlashPatternTellarelId.Random, GetFlashPatternCloneById(FlashPatternTellarelId.Random)},
                  {FlashPatternTellarelId.RandomBlast, GetFlashPatternCloneById(FlashPatternTellarelId.RandomBlast)},
                  {FlashPatternTellarelId.CABar1, GetFlashPatternCloneById(FlashPatternTellarelId.CABar1)},
                  {FlashPatternTellarelId.CABar2, GetFlashPatternCloneById(FlashPatternTellarelId.CABar2)},
                  {FlashPatternTellarelId.CABar3, GetFlashPatternCloneById(FlashPatternTellarelId.CABar3)},
                  {FlashPatternTellarelId.CABar4, GetFlashPatternCloneById(FlashPatternTellarelId.CABar4)},
                  {FlashPatternTellarelId.CASingleUltraScan1, GetFlashPatternCloneById(FlashPatternTellarelId.CASingleUltraScan1)},
                  {FlashPatternTellarelId.CASingleUltraScan2, GetFlashPatternCloneById(FlashPatternTellarelId.CASingleUltraScan2)},
                  {FlashPatternTellarelId.CASingleUltraScan3, GetFlashPatternCloneById(FlashPatternTellarelId.CASingleUltraScan3)},
                  {FlashPatternTellarelId.CASingleUltraScan4, GetFlashPatternCloneById(FlashPatternTellarelId.CASingleUltraScan4)},
                  {FlashPatternTellarelId.FlimFlam, GetFlashPatternCloneById(FlashPatternTellarelId.FlimFlam)},
                  {FlashPatternTellarelId.MicroBurst, GetFlashPatternCloneById(FlashPatternTellarelId.MicroBurst)},
                  {FlashPatternTellarelId.SteadyFlash, GetFlashPatternCloneById(FlashPatternTellarelId.SteadyFlash)}
              };
            return coreFlashPatternDictionary;
        }

        /// <summary>
        /// Finds the TA pattern whose DisplayName and LampCount match exactly, using firmware-name
        /// markers to pick a variant. Standard mode prefers a name containing "_spl_" and falls
        /// back to any name without "_dir_"; every other mode prefers "_dir_" and falls back to any
        /// name without "_spl_". For example, with matches "a_dir_x" and "a_x", Standard gets "a_x"
        /// from the fallback, while any other mode gets "a_dir_x" from the first search. The result
        /// is the entry in TAPatterns itself, not a clone, and may be null.
        /// </summary>
        public static TAFlashPattern FetchTAFlashPattern(string displayName, int lampCount, TAOperatingMode operation)
        {
            TAFlashPattern taPattern = new TAFlashPattern();
            // Only TAOperatingMode.Standard takes this branch; all other mode values go to the
            // "_dir_" search below.
            if (operation == TAOperatingMode.Standard)
            {
                // The marker checks use string.Contains, which is ordinal and case-sensitive, so
                // "_SPL_" would not count as the marker.
                taPattern =
                  TAPatterns.Find(
                    pattern =>
                    pattern.DisplayName == displayName && pattern.LampCount == lampCount &&
                    pattern.FirmwareName.Contains("_spl_"));
                // This fallback accepts any matching entry whose firmware name lacks "_dir_",
                // including names with neither marker.
                if (taPattern == null)
                {
                    taPattern =
                      TAPatterns.Find(
                        pattern =>
                        pattern.DisplayName == displayName && pattern.LampCount == lampCount &&
                        !pattern.FirmwareName.Contains("_dir_"));
                }
                return taPattern;
            }
            taPattern =
              TAPatterns.Find(
                pattern =>
                pattern.DisplayName == displayName && pattern.LampCount == lampCount &&
                pattern.FirmwareName.Contains("_dir_"));

            // This fallback excludes only "_spl_" names, so a plain name with neither marker
            // qualifies here too.
            if (taPattern == null)
            {
                taPattern =
                  TAPatterns.Find(
                    pattern =>
                    pattern.DisplayName == displayName && pattern.LampCount == lampCount &&
                    !pattern.FirmwareName.Contains("_spl_"));
            }
            return taPattern;

        }

        /// <summary>
        /// Returns the Clone result of the core pattern with the given id. Exactly one match is
        /// required; zero matches and duplicate ids both fall through to the None pattern.
        /// </summary>
        public static CoreFlashPattern GetFlashPatternCloneById(FlashPatternTellarelId id)
        {
            // The query is lazy: Count() runs the filter over FlashPatterns once and ElementAt(0)
            // runs it again.
            IEnumerable<CoreFlashPattern> result = FlashPatterns
              .Where(pattern => pattern.FlashPatternId == id)
              .Select(pattern => pattern);

            // For a baseFlashpattern there should only be zero (not found) or one (found)
            if (result.Count() == 1)
            {
                return result.ElementAt(0).Clone() as CoreFlashPattern;
            }

            // no flashpattern with "Id" <id> found, return None instead
            return CoreFlashPattern.GetNoneFlashPattern();
        }

        /// <summary>
        /// Same lookup over TAPatterns but without a fallback, so zero or several entries with the
        /// id give null; if several lamp-count variants shared one id, the result would be null.
        /// The TA entries are filtered through an IEnumerable&lt;CoreFlashPattern&gt;, so the clone
        /// is cast back with as.
        /// </summary>
        public static TAFlashPattern GetTaFlashPatternCloneById(FlashPatternTellarelId id)
        {
            IEnumerable<CoreFlashPattern> result = TAPatterns
              .Where(pattern => pattern.FlashPatternId == id)
              .Select(pattern => pattern);

            // For a baseFlashpattern there should only be zero (not found) or one (found)
            if (result.Count() == 1)
            {
                return result.ElementAt(0).Clone() as TAFlashPattern;
            }

            // no flashpattern with "Id" <id> found, return null
            return null;
        }

        /// <summary>
        /// Sorts clones of the input by display name and stores them as the new TAPatterns, then
        /// returns a de-duplicated copy. It writes both TAPatterns and UniqueTAPatterns as side
        /// effects, so calling it again replaces both properties. The parameter hides the static
        /// taPatterns field, so that working list keeps its id order.
        /// </summary>
        private static ObservableCollection<TAFlashPattern> GetUniqueTAPatterns
          (ObservableCollection<TAFlashPattern> taPatterns)
        {
            UniqueTAPatterns = new ObservableCollection<TAFlashPattern>(taPatterns
              .Select(taPattern => taPattern.Clone() as TAFlashPattern));
            var list = new List<TAFlashPattern>(UniqueTAPatterns);
            // List.Sort is not stable, so entries with equal display names may come out in any
            // relative order.
            list.Sort((t1, t2) => string.Compare(t1.DisplayName, t2.DisplayName, StringComparison.CurrentCulture));

            TAPatterns = new ObservableCollection<TAFlashPattern>(list);
            UniqueTAPatterns = new ObservableCollection<TAFlashPattern>(TAPatterns.RemoveDuplicates());

            // RemoveDuplicates is applied a second time, to UniqueTAPatterns, and wrapped in a new
            // collection, which the constructor then stores in UniqueTAPatterns.
            return (new ObservableCollection<TAFlashPattern>(UniqueTAPatterns.RemoveDuplicates()));
        }

        /// <summary>
        /// Parses every embedded .xml resource whose name contains "FlashPatterns" or "TaPatterns"
        /// into a PatternDefinition, adds it to patternDefinitions and then sorts that list by
        /// name. The list is never cleared here.
        /// </summary>
        public static void ReadPatternDefinitions(Assembly assembly)
        {
            string[] resourceNames = assembly.GetManifestResourceNames();
            var xmldoc = new XmlDocument();

            var list = new List<string>(resourceNames);
            foreach (string resourcePath in list)
            {
                // The name test is case-sensitive while the extension test below ignores case, so
                // "x.TaPatterns.a.XML" qualifies but "x.tapatterns.a.xml" does not.
                if (resourcePath.Contains("FlashPatterns") || resourcePath.Contains("TaPatterns"))
                {
                    if (resourcePath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    {
                        xmldoc = RetrieveXmlDocument(assembly, resourcePath);
                        // Each resource yields one definition; a file without a FirmwareName
                        // element gives a definition whose Name is never set.
                        patternDefinitions.Add(CreatePatternDefinition(xmldoc));
                    }
                }
            }
            // The sort ignores case, but the lookups in CreateFlashPatterns and CreateTAPatterns
            // compare names with ==, which is ordinal and case-sensitive.
            patternDefinitions.Sort((p1, p2) => string.Compare(p1.Name, p2.Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Builds one CoreFlashPattern per embedded .xml resource whose name contains
        /// "FlashSequences" (extension matched ignoring case). It sets FlashPatterns to clones of
        /// them in the order GetManifestResourceNames lists them, and returns a separate collection
        /// of those same clones sorted by display name.
        /// </summary>
        public static ObservableCollection<CoreFlashPattern> ReadFlashPatterns(Assembly assembly)
        {
            string[] resourceNames = assembly.GetManifestResourceNames();
            var xmldoc = new XmlDocument();

            var list = new List<string>(resourceNames);
            // Clearing keeps repeated calls from stacking; patternDefinitions must already be
            // filled, or each definition name in a file resolves to a null entry.
            flashPatterns.Clear();
            foreach (string resourcePath in list)
            {
                if (resourcePath.Contains("FlashSequences"))
                {
                    if (resourcePath.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
                    {
                        xmldoc = RetrieveXmlDocument(assembly, resourcePath);
                        flashPatterns.Add(CreateFlashPatterns(xmldoc));
                    }
                }
            }

            // Side effect: FlashPatterns is replaced here, unsorted, and the sorted collection
            // returned below holds the same clone objects as this one.
            FlashPatterns =
              new ObservableCollection<CoreFlashPattern>(flashPatterns
                .Select(flashPattern => flashPattern.Clone() as CoreFlashPattern));

            var flashpatternList = new List<CoreFlashPattern>(FlashPatterns);
            flashpatternList.Sort(
              (f1, f2) => string.Compare(f1.DisplayName, f2.DisplayName, StringComparison.CurrentCulture));

            return new ObservableCollection<CoreFlashPattern>(flashpatternList);
        }

        /// <summary>
        /// Same scan for resources containing "TaSequences", producing TAFlashPattern objects that
        /// also carry a lamp count. The result is ordered by FlashPatternId and assigned to
        /// TAPatterns before it is returned. No clones are made here, so TAPatterns holds the same
        /// objects as the taPatterns list.
        /// </summary>
        public static ObservableCollection<TAFlashPattern> ReadTAPatterns(Assembly assembly)
        {
            string[] resourceNames = assembly.GetManifestResourceNames();
            var xmldoc = new XmlDocument();

            var list = new List<string>(resourceNames);
            taPatterns.Clear();
            foreach (string resourcePath in list)
            {
                if (resourcePath.Contains("TaSequences"))
                {
                    if (resourcePath.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
                    {
                        xmldoc = RetrieveXmlDocument(assembly, resourcePath);
                        taPatterns.Add(CreateTAPatterns(xmldoc));
                    }
                }
            }


            // The list is sorted in place by the numeric value of FlashPatternTellarelId, so
            // taPatterns itself ends up in firmware order.
            TAPatterns = new ObservableCollection<TAFlashPattern>(SortTAPatternsPerFirmwareorder(taPatterns));
            // Returns the property itself, so the caller and TAPatterns share one collection
            // instance.
            return TAPatterns;
        }

        // ReSharper disable UnusedMethodReturnValue.Local
        private static XmlDocument RetrieveXmlDocument(Assembly flashAssembly, string resourcePath)
          // ReSharper restore UnusedMethodReturnValue.Local
        {
            // resourcePath must name a resource in flashAssembly; GetManifestResourceStream
            // returns null otherwise, and the StreamReader constructor then throws
            // ArgumentNullException.
            Stream stream = flashAssembly.GetManifestResourceStream(resourcePath);
            var reader = new StreamReader(stream);
            var xmldoc = new XmlDocument();

            // The whole resource is read as one string and parsed with LoadXml, so malformed XML
            // throws XmlException here.
            xmldoc.LoadXml(reader.ReadToEnd());
            // Closing the reader also closes the stream it wraps; calling Close or Dispose again
            // on a closed stream is allowed.
            reader.Close();
            reader.Dispose();
            stream.Close();
            stream.Dispose();

            return xmldoc;
        }

        /// <summary>
        /// Turns one pattern-definition document into a PatternDefinition: the name is the trimmed
        /// text of the FirmwareName element, and each value element, in document order, becomes one
        /// MaskAndPeriod in Elements.
        /// </summary>
        private static PatternDefinition CreatePatternDefinition(XmlDocument xmlDoc)
        {
            var p = new PatternDefinition();

            // GetElementsByTagName searches the whole document, so if several FirmwareName
            // elements exist, the last one wins.
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("FirmwareName");
            foreach (XmlNode node in nodeList)
            {
                p.Name = node.InnerText.ToString(CultureInfo.CurrentCulture).Trim();
            }

            nodeList = xmlDoc.GetElementsByTagName("value");
            foreach (XmlNode node in nodeList)
            {
                string pattern = String.Empty;
                pattern = node.InnerText.ToString(CultureInfo.CurrentCulture).Trim();
                // All spaces are removed before splitting, so "0101 , 12" becomes "0101,12" and
                // splits into "0101" for the mask and "12" for the period.
                pattern = pattern.Replace(" ", string.Empty);
                // Only the first two fields are used: text after a second comma is ignored, and a
                // value with no comma makes split[1] throw IndexOutOfRangeException.
                string[] split = pattern.Split(',');
                // Period is parsed as Int16 and then cast to byte; in an unchecked context 300
                // becomes 44 (300 - 256) and -1 becomes 255, while text outside the Int16 range
                // throws OverflowException and empty text throws FormatException.
                p.Elements.Add(new MaskAndPeriod
                {
                  Mask = PatternDefinition.ConvertToBitArray(split[0]),
                  Period = (byte)Convert.ToInt16(split[1], CultureInfo.InvariantCulture)
                });
            }
            return p;
        }

        /// <summary>
        /// Turns one flash-sequence document into a CoreFlashPattern; each single-valued field
        /// takes the text of the last matching element, and the value elements name pattern
        /// definitions, resolved in document order.
        /// </summary>
        private static CoreFlashPattern CreateFlashPatterns(XmlDocument xmlDoc)
        {
            var p = new CoreFlashPattern();
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("FirmwareName");
            foreach (XmlNode node in nodeList)
            {
                p.FirmwareName = node.InnerText.ToString(CultureInfo.CurrentCulture).Trim();
            }

            nodeList = xmlDoc.GetElementsByTagName("FirmwareIndex");
            foreach (XmlNode node in nodeList)
            {
                // The index text is parsed as an int and turned back into a string, so Enum.Parse
                // reads it as a number: "12" gives (FlashPatternTellarelId)12. Enum.Parse accepts
                // a numeric string even when no enum member has that value, so an unknown index
                // still yields an id.
                p.FlashPatternId =
                  (FlashPatternTellarelId)
                  Enum.Parse(typeof (FlashPatternTellarelId),
                             int.Parse(node.InnerText.ToString(CultureInfo.CurrentCulture).Trim(),
                                       CultureInfo.CurrentCulture).ToString(CultureInfo.CurrentCulture));
            }
            // The icon is chosen after the id is parsed, so it depends on FirmwareIndex; with no
            // FirmwareIndex element, the id keeps the value the new pattern started with.
            p.Icon = CoreFlashPattern.GetFlashPatternImage(p.FlashPatternId);

            nodeList = xmlDoc.GetElementsByTagName("DisplayName");
            foreach (XmlNode node in nodeList)
            {
                p.DisplayName = node.InnerText.ToString(CultureInfo.CurrentCulture).Trim();
            }

            nodeList = xmlDoc.GetElementsByTagName("value");
            foreach (XmlNode node in nodeList)
            {
                string name = node.InnerText.ToString(CultureInfo.CurrentCulture).Trim();
                // List.Find returns null when no definition has exactly this name, so a misspelled
                // or absent definition adds a null entry here instead of throwing.
                p.PatternDefinitions.Add(patternDefinitions.Find(i => i.Name == name));
            }

            nodeList = xmlDoc.GetElementsByTagName("LoopbackIndex");
            foreach (XmlNode node in nodeList)
            {
                // Convert.ToInt32 without a provider parses with the current culture; an empty
                // element throws FormatException.
                p.LoopBackIndex = Convert.ToInt32(node.InnerText.ToString(CultureInfo.CurrentCulture).Trim());
            }

            return p;
        }

        /// <summary>
        /// Same parsing as CreateFlashPatterns for a TA sequence document, plus LampCount, which
        /// FetchTAFlashPattern later matches exactly.
        /// </summary>
        private static TAFlashPattern CreateTAPatterns(XmlDocument xmlDoc)
        {
            var p = new TAFlashPattern();
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("FirmwareName");
            foreach (XmlNode node in nodeList)
            {
                p.FirmwareName = node.InnerText.ToString(CultureInfo.CurrentCulture).Trim();
            }

            nodeList = xmlDoc.GetElementsByTagName("FirmwareIndex");
            foreach (XmlNode node in nodeList)
            {
                p.FlashPatternId =
                  (FlashPatternTellarelId)
                  Enum.Parse(typeof (FlashPatternTellarelId),
                             int.Parse(node.InnerText.ToString(CultureInfo.CurrentCulture).Trim(),
                                       CultureInfo.CurrentCulture).ToString(CultureInfo.CurrentCulture));
            }
            p.Icon = CoreFlashPattern.GetFlashPatternImage(p.FlashPatternId);

            nodeList = xmlDoc.GetElementsByTagName("DisplayName");
            foreach (XmlNode node in nodeList)
            {
                p.DisplayName = node.InnerText.ToString(CultureInfo.CurrentCulture).Trim();
            }

            nodeList = xmlDoc.GetElementsByTagName("value");
            foreach (XmlNode node in nodeList)
            {
                string name = node.InnerText.ToString(CultureInfo.CurrentCulture).Trim();
                // As with core patterns, a definition name with no exact match adds a null entry.
                p.PatternDefinitions.Add(patternDefinitions.Find(i => i.Name == name));
            }

            nodeList = xmlDoc.GetElementsByTagName("LampCount");
            foreach (XmlNode node in nodeList)
            {
                p.LampCount = Convert.ToInt32(node.InnerText.ToString(CultureInfo.CurrentCulture).Trim());
            }

            nodeList = xmlDoc.GetElementsByTagName("LoopbackIndex");
            foreach (XmlNode node in nodeList)
            {
                p.LoopBackIndex = Convert.ToInt32(node.InnerText.ToString(CultureInfo.CurrentCulture).Trim());
            }

            return p;
        }

        /// <summary>
        /// Sorts the given list in place by the underlying numeric value of each id and returns the
        /// same instance, so the caller's list is reordered too; with an unstable sort, entries
        /// with equal ids keep no fixed order.
        /// </summary>
        private static List<TAFlashPattern> SortTAPatternsPerFirmwareorder(List<TAFlashPattern> taPatterns)
        {
            taPatterns.Sort((t1, t2) => t1.FlashPatternId.CompareTo(t2.FlashPatternId));
            return taPatterns;
        }

        /// <summary>
        /// Refreshes a TA pattern from the loaded data: it looks up the entry with the same display
        /// name, lamp count and operation, copies that entry's FirmwareName and FlashPatternId onto
        /// the given object, and optionally its PatternDefinitions. The argument itself is changed
        /// and returned. A matching entry must exist, because the fetched result is used without a
        /// null check.
        /// </summary>
        public static TAFlashPattern UpdateTaPatternIdAndFirmwareName(TAFlashPattern taPattern, bool includeDefinitions)
        {
            var updatedTaPattern = new TAFlashPattern();
            // The operation decides whether the "_spl_" or the "_dir_" firmware variant is picked,
            // so changing Operation and then calling this moves the pattern to the other variant
            // when one exists.
            updatedTaPattern = FetchTAFlashPattern(taPattern.DisplayName, taPattern.LampCount, taPattern.Operation);
            taPattern.FirmwareName = updatedTaPattern.FirmwareName;
            taPattern.FlashPatternId = updatedTaPattern.FlashPatternId;

            // With includeDefinitions false, the existing definitions are kept and only the id and
            // firmware name change.
            if (includeDefinitions)
            {
                taPattern.PatternDefinitions = updatedTaPattern.PatternDefinitions;
            }
            return taPattern;
        }

        #endregion
    }
}
