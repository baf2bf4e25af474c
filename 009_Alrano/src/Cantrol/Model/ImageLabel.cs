/*
 * Holds two fixed tables that pair a byte code and a text key with a WPF Brush taken from a XAML
 * resource dictionary, and answers lookups into them. Each table is built on the first read of
 * ImageLabels or KnobImageLabels. That read loads its own dictionary through a pack URI, creates
 * every entry and caches the collection in a static field, so later reads reuse the same objects.
 * GetBrush by code or by key, and GetImageLabel, search the general table.
 * GetKnobSlideSwitchImageLabel searches only the knob table. Lookups match on the Index property
 * rather than on list position, and the BLANK placeholders share code 254, which makes that code
 * ambiguous in both tables.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace Alrano.Cantrol.Model
{
	/// <summary>
	/// Instances can't be changed from outside: the constructor sets all three properties and their
	/// setters are private, so a label read from either table keeps its code, key and brush. Equals
	/// isn't overridden here, so two labels built with the same values are still different objects.
	/// Lookups compare Index or Name and never compare labels.
	/// </summary>
	public class ImageLabel
	{
        /// <summary>
        /// Cache for the general table. It stays null until the first read of ImageLabels, and it
        /// also stays null if building throws, so the next read tries the whole build again.
        /// </summary>
        private static Collection<ImageLabel> _imageLabels;
        /// <summary>
        /// Cache for the knob table, filled the same way by KnobImageLabels but from a different
        /// XAML dictionary. The two caches share no entries, so a key present in both, such as
        /// STBY_B, gives one Brush from each dictionary.
        /// </summary>
        private static Collection<ImageLabel> _knobImageLabels;

        /// <summary>
        /// Filled from `resourceDictionary[key] as Brush`, so it is null when the key has no value
        /// in the dictionary or its value isn't a Brush. A caller of GetBrush can't tell that null
        /// apart from a failed lookup.
        /// </summary>
        public Brush Brush { get; private set; }
        /// <summary>
        /// General table in list order, BLANK placeholders included. Callers receive the cached
        /// Collection itself, so an Add or Remove made through it changes what every later lookup
        /// in this class sees.
        /// </summary>
        public static Collection<ImageLabel> ImageLabels
        {
            // The null check runs on every read. After the first successful build, each read costs
            // only that check and a field load.
            get
            {
                // This check is the only guard, and nothing assigns the field afterwards, so the
                // resource file is read once per successful build.
                if (_imageLabels == null)
                {
                    // Building loads the XAML dictionary and resolves every key before the result
                    // is assigned. An exception from the load propagates out of this getter and
                    // leaves the field null.
                    _imageLabels = IntitializeImageLabels();
                }
                // Every later read returns this same collection instance.
                return _imageLabels;
            }
        }

        /// <summary>
        /// Knob table, searched only by GetKnobSlideSwitchImageLabel. Its codes are numbered
        /// independently of ImageLabels, so the same code names different entries in the two
        /// tables: code 9 is SPEAKER_I here but AUX3_T in the general table.
        /// </summary>
        public static Collection<ImageLabel> KnobImageLabels
        {
            // Same read pattern as ImageLabels: a null check on every read, then the cached
            // instance.
            get
            {
                if (_knobImageLabels == null)
                {
                    // The builder reads its own resource dictionary. A failure there leaves the
                    // field null, so the next read retries the build.
                    _knobImageLabels = IntitializeKnobSlideSwitchImageLabels();
                }

                // Later reads get this same collection, so changes made through it persist for all
                // callers.
                return _knobImageLabels;
            }
        }

		/// <summary>
		/// Lookup code of an entry. The byte lookups compare this value, not the entry's position
		/// in the collection. In the general table AUX_T has Index 8 but sits at position 9,
		/// because a BLANK occupies position 8.
		/// </summary>
		public byte Index { get; private set; }
		/// <summary>
		/// Key used to fetch the brush from the dictionary and to match in GetBrush(string). That
		/// match uses string ==, which is ordinal and case-sensitive, so "stby_b" finds nothing
		/// where "STBY_B" finds one entry.
		/// </summary>
		public string Name { get; private set; }

        /// <summary>
        /// Stores the arguments as given, with no checks. A null brush or a repeated index or name
        /// is accepted, and both tables rely on that for their shared code-254 BLANK entries.
        /// </summary>
        public ImageLabel(byte index, string name, Brush brush)
        {
            // Codes are bytes, so they range from 0 to 255. A caller that narrows an int in an
            // unchecked context gets a wrapped value: (byte)300 is 44, which would then find the
            // label with code 44.
            Index = index;
            // Kept as the exact string passed in. The builders pass the same literal they use as
            // the dictionary key, so Name and the brush's resource key stay equal.
            Name = name;
            // The brush reference is stored directly, so every read of Brush for this label
            // returns the same instance rather than a copy.
            Brush = brush;
        }

        /// <summary>
        /// Returns a brush only when exactly one general-table entry has the given code. Zero
        /// matches and several matches both give null. The search covers the whole collection,
        /// placeholders included, and the first call also triggers the one-time table build through
        /// ImageLabels.
        /// </summary>
        public static Brush GetBrush(byte index)
        {
            // The query is deferred: nothing is scanned until Count() runs. ElementAt(0) below
            // then runs the filter again from the start and stops at the first match.
            var brushes = ImageLabels.Where(item => item.Index.Equals(index)).Select(item => item.Brush);

            // Requiring exactly one match turns the placeholder code into a miss. ImageLabels
            // holds sixteen entries with code 254, so GetBrush(254) sees Count() == 16 and returns
            // null. GetBrush(3) sees one entry, WAIL_B, and returns its brush. A code with no
            // entry, such as 240, counts zero and also returns null.
            if (brushes.Count() != 1)
            {
                // This null covers both "absent" and "ambiguous". A caller that wants the first of
                // several labels with one code has to use GetImageLabel instead.
                return null; 
            }

            // Count() was exactly one, so the first element of the re-run query is that single
            // match.
            return brushes.ElementAt(0);
        }

        /// <summary>
        /// Name-based counterpart of GetBrush(byte), with the same exactly-one rule. It searches
        /// the general table only, so a brush that exists only in the knob dictionary is never
        /// returned here.
        /// </summary>
        public static Brush GetBrush(string name)
        {
            // A null argument compares false against every entry, because every Name here is a
            // non-null literal. The count is then zero and the method returns null instead of
            // throwing.
            var brushes = ImageLabels.Where(item => item.Name == name).Select(item => item.Brush);

            // GetBrush("BLANK") matches sixteen placeholders and returns null, while
            // GetBrush("WAIL_B") matches one entry and returns its brush.
            if (brushes.Count() != 1)
            {
                // Reached for a key that is missing, spelled in another case, or shared by several
                // entries.
                return null;
            }

            // With exactly one match counted, the first element of the re-run query is that
            // entry's brush, which may itself be null if its resource lookup failed.
            return brushes.ElementAt(0);
        }

        /// <summary>
        /// Returns the first knob-table label whose code matches, or null when none does. Unlike
        /// GetBrush, it accepts several matches and picks the earliest in list order.
        /// </summary>
        public static ImageLabel GetKnobSlideSwitchImageLabel(byte index)
        {
            // Deferred filter over the knob table. The first access here triggers the knob table's
            // one-time build.
            var knobImageLabel = KnobImageLabels.Where(item => item.Index.Equals(index));

            // Only the empty case is rejected. For code 254 the knob table has nine entries, eight
            // BLANK and one PREEMPT_T, so this check passes and the BLANK at position 42 is
            // returned.
            if (knobImageLabel.Count() == 0)
            {
                // Also returned for codes the knob table lacks, such as 200. Apart from 254, its
                // highest code is 166.
                return null;
            }

            // ElementAt(0) re-runs the filter and returns the earliest match in list order.
            // Reordering entries that share a code therefore changes which one callers get.
            return knobImageLabel.ElementAt(0);
        }

        /// <summary>
        /// General-table counterpart of GetKnobSlideSwitchImageLabel: it returns the first entry
        /// whose code matches, or null. Unlike GetBrush(byte) it doesn't reject repeated codes, so
        /// GetImageLabel(254) returns the BLANK at position 8 while GetBrush(254) returns null.
        /// </summary>
        public static ImageLabel GetImageLabel(byte index)
        {
            // Same deferred filter as GetBrush(byte), but it keeps the whole label, so the caller
            // gets Index, Name and Brush together.
            var imageLabel = ImageLabels.Where(item => item.Index.Equals(index));

            // Count() walks the full table before deciding. Any non-zero count, whether one match
            // or sixteen, falls through to the first match.
            if (imageLabel.Count() == 0)
            {
                // Returned for codes the general table lacks, such as 240. Callers must check for
                // null before reading Brush.
                return null;
            }

            // Returns the cached label instance itself. The same object comes back on every call
            // with this code.
            return imageLabel.ElementAt(0);
        }

		/// <summary>
		/// Builds the knob table from its own resource file. Positions 0 to 41 equal their codes.
		/// Two BLANK placeholders at positions 42 and 43 then push every later entry two slots past
		/// its code, so 360DEG_T has code 42 at position 44 and WORK_T has code 166 at position
		/// 168. The list ends with PREEMPT_T and six BLANK entries, all code 254, for 176 entries
		/// in all.
		/// </summary>
		private static Collection<ImageLabel> IntitializeKnobSlideSwitchImageLabels()
        {
            // Setting Source loads the XAML that the pack URI names, a resource built into the
            // application. A missing or invalid file throws here, before any label exists. Each
            // entry below reads its brush by a key equal to its Name, so a key absent from this
            // file leaves that label's Brush null rather than failing.
            var resourceDictionary = new ResourceDictionary() { Source = new Uri("pack://application:,,,/View/KnobControlHeadImageLabelsResourceDictionary.xaml", UriKind.Absolute) };

            // The collection initializer calls Add in source order, so list position follows the
            // order written and not the codes. Codes must be literals from 0 to 255, because the
            // constructor takes a byte; a literal such as 256 doesn't compile.
            return new Collection<ImageLabel>()
            {
/*000*/new ImageLabel(0,    "STBY_B",               resourceDictionary["STBY_B"] as Brush),
/*001*/new ImageLabel(1,    "RAD_B",                resourceDictionary["RAD_B"] as Brush),
/*002*/new ImageLabel(2,    "HF_B",                 resourceDictionary["HF_B"] as Brush),
/*003*/new ImageLabel(3,    "WAIL_B",               resourceDictionary["WAIL_B"] as Brush),
/*004*/new ImageLabel(4,    "YELP_B",               resourceDictionary["YELP_B"] as Brush),
/*005*/new ImageLabel(5,    "PIER_B",               resourceDictionary["PIER_B"] as Brush),
/*006*/new ImageLabel(6,    "MAN_B",                resourceDictionary["MAN_B"] as Brush),
/*007*/new ImageLabel(7,    "HORN_B",               resourceDictionary["HORN_B"] as Brush),
/*008*/new ImageLabel(8,    "TWOTONE_B",            resourceDictionary["TWOTONE_B"] as Brush),
/*009*/new ImageLabel(9,    "SPEAKER_I",            resourceDictionary["SPEAKER_I"] as Brush),
/*010*/new ImageLabel(10,   "HANDHELD_I",           resourceDictionary["HANDHELD_I"] as Brush),
/*011*/new ImageLabel(11,   "VOLUMEUPBARS_B",       resourceDictionary["VOLUMEUPBARS_B"] as Brush),
/*012*/new ImageLabel(12,   "VOLUMEDOWNBARS_B",     resourceDictionary["VOLUMEDOWNBARS_B"] as Brush),
/*013*/new ImageLabel(13,   "MECH_B",               resourceDictionary["MECH_B"] as Brush),
/*014*/new ImageLabel(14,   "HOWLR_B",              resourceDictionary["HOWLR_B"] as Brush),
/*015*/new ImageLabel(15,   "TA_I",                 resourceDictionary["TA_I"] as Brush),
/*016*/new ImageLabel(16,   "TAFLASH_I",            resourceDictionary["TAFLASH_I"] as Brush),
/*017*/new ImageLabel(17,   "TA2_I",                resourceDictionary["TA2_I"] as Brush),
/*018*/new ImageLabel(18,   "ARROWLEFT_I",          resourceDictionary["ARROWLEFT_I"] as Brush),
/*019*/new ImageLabel(19,   "ARROWRIGHT_I",         resourceDictionary["ARROWRIGHT_I"] as Brush),
/*020*/new ImageLabel(20,   "ARROWUP_I",            resourceDictionary["ARROWUP_I"] as Brush), 
/*021*/new ImageLabel(21,   "ARROWDOWN_I",          resourceDictionary["ARROWDOWN_I"] as Brush),
/*022*/new ImageLabel(22,   "HEADLIGHTRIGHT_I",     resourceDictionary["HEADLIGHTRIGHT_I"] as Brush),
/*023*/new ImageLabel(23,   "HEADLIGHTLEFT_I",      resourceDictionary["HEADLIGHTLEFT_I"] as Brush),
/*024*/new ImageLabel(24,   "HEADLIGHTUP_I",        resourceDictionary["HEADLIGHTUP_I"] as Brush),
/*025*/new ImageLabel(25,   "HEADLIGHTDOWN_I",      resourceDictionary["HEADLIGHTDOWN_I"] as Brush),
/*026*/new ImageLabel(26,   "HEADLIGHTLOWERLEFT_I", resourceDictionary["HEADLIGHTLOWERLEFT_I"] as Brush),
/*027*/new ImageLabel(27,   "HEADLIGHTDOUBLEUP_I",  resourceDictionary["HEADLIGHTDOUBLEUP_I"] as Brush), 
/*028*/new ImageLabel(28,   "HEADLIGHTDOUBLEDOWN_I",resourceDictionary["HEADLIGHTDOUBLEDOWN_I"] as Brush),
/*029*/new ImageLabel(29,   "HEADLIGHTDOWNLEFT_I",  resourceDictionary["HEADLIGHTDOWNLEFT_I"] as Brush),
/*030*/new ImageLabel(30,   "R_I",                  resourceDictionary["R_I"] as Brush), 
/*031*/new ImageLabel(31,   "P_I",                  resourceDictionary["P_I"] as Brush), 
/*032*/new ImageLabel(32,   "HEADLIGHTLEFTRIGHT_I", resourceDictionary["HEADLIGHTLEFTRIGHT_I"] as Brush), 
/*033*/new ImageLabel(33,   "CEILINGLIGHT_I",       resourceDictionary["CEILINGLIGHT_I"] as Brush), 
/*034*/new ImageLabel(34,   "NOHEADLIGHTS_I",       resourceDictionary["NOHEADLIGHTS_I"] as Brush), 
/*035*/new ImageLabel(35,   "PHASE_I",              resourceDictionary["PHASE_I"] as Brush), 
/*036*/new ImageLabel(36,   "WARNING_I",            resourceDictionary["WARNING_I"] as Brush), 
/*037*/new ImageLabel(37,   "ASTERISK_I",           resourceDictionary["ASTERISK_I"] as Brush), 
/*038*/new ImageLabel(38,   "FAN_B",                resourceDictionary["FAN_B"] as Brush), 
/*039*/new ImageLabel(39,   "TRUNK_B",              resourceDictionary["TRUNK_B"] as Brush), 
/*040*/new ImageLabel(40,   "LOCK_B",               resourceDictionary["LOCK_B"] as Brush), 
/*041*/new ImageLabel(41,   "UNLOCK_B",             resourceDictionary["UNLOCK_B"] as Brush), //Note: Blank implies skipping the number in the list.
       new ImageLabel(254,  "BLANK",                resourceDictionary["BLANK"] as Brush),
       new ImageLabel(254,  "BLANK",                resourceDictionary["BLANK"] as Brush),
/*201(42)*/new ImageLabel(42,   "360DEG_T",             resourceDictionary["360DEG_T"] as Brush),
/*202(43)*/new ImageLabel(43,   "AIRHORN_T",            resourceDictionary["AIRHORN_T"] as Brush),
/*203(44)*/new ImageLabel(44,   "ALARM_T",              resourceDictionary["ALARM_T"] as Brush),
/*204(45)*/new ImageLabel(45,   "ALARMCUT_T",           resourceDictionary["ALARMCUT_T"] as Brush),
/*205(46)*/new ImageLabel(46,   "ALL_T",                resourceDictionary["ALL_T"] as Brush),
/*206(47)*/new ImageLabel(47,   "ALLEY_T",              resourceDictionary["ALLEY_T"] as Brush),
/*207(48)*/new ImageLabel(48,   "ALLEYFLASH_T",         resourceDictionary["ALLEYFLASH_T"] as Brush),
/*208(49)*/new ImageLabel(49,   "ALLEYLEFT_T",          resourceDictionary["ALLEYLEFT_T"] as Brush),
/*209(50)*/new ImageLabel(50,   "ALLEYRIGHT_T",         resourceDictionary["ALLEYRIGHT_T"] as Brush),
/*210(51)*/new ImageLabel(51,   "ALT_T",                resourceDictionary["ALT_T"] as Brush),
/*211(52)*/new ImageLabel(52,   "AMBER_T",              resourceDictionary["AMBER_T"] as Brush),
/*212(53)*/new ImageLabel(53,   "ANTITHEFT_T",          resourceDictionary["ANTITHEFT_T"] as Brush),
/*213(54)*/new ImageLabel(54,   "ARROWDIR_T",           resourceDictionary["ARROWDIR_T"] as Brush),
/*214(55)*/new ImageLabel(55,   "ARROWFLASH_T",         resourceDictionary["ARROWFLASH_T"] as Brush),
/*215(56)*/new ImageLabel(56,   "AUX1_T",               resourceDictionary["AUX1_T"] as Brush),
/*216(57)*/new ImageLabel(57,   "AUX2_T",               resourceDictionary["AUX2_T"] as Brush),
/*217(58)*/new ImageLabel(58,   "AUX3_T",               resourceDictionary["AUX3_T"] as Brush),
/*218(59)*/new ImageLabel(59,   "AUX4_T",               resourceDictionary["AUX4_T"] as Brush),
/*219(60)*/new ImageLabel(60,   "AUX5_T",               resourceDictionary["AUX5_T"] as Brush),
/*220(61)*/new ImageLabel(61,   "AUX6_T",               resourceDictionary["AUX6_T"] as Brush),
/*221(62)*/new ImageLabel(62,   "AUX7_T",               resourceDictionary["AUX7_T"] as Brush),
/*222(63)*/new ImageLabel(63,   "AUX8_T",               resourceDictionary["AUX8_T"] as Brush),
/*223(64)*/new ImageLabel(64,   "BEACN_T",              resourceDictionary["BEACN_T"] as Brush),
/*224(65)*/new ImageLabel(65,   "BED_T",                resourceDictionary["BED_T"] as Brush),
/*225(66)*/new ImageLabel(66,   "BLACKOUT_T",           resourceDictionary["BLACKOUT_T"] as Brush),
/*226(67)*/new ImageLabel(67,   "BLOCK_T",              resourceDictionary["BLOCK_T"] as Brush),
/*227(68)*/new ImageLabel(68,   "BLUE_T",               resourceDictionary["BLUE_T"] as Brush),
/*228(69)*/new ImageLabel(69,   "CLEAR_T",              resourceDictionary["CLEAR_T"] as Brush),
/*229(70)*/new ImageLabel(70,   "CMND_T",               resourceDictionary["CMND_T"] as Brush), 
/*230(71)*/new ImageLabel(71,   "CODE1_T",              resourceDictionary["CODE1_T"] as Brush), 
/*231(72)*/new ImageLabel(72,   "CODE2_T",              resourceDictionary["CODE2_T"] as Brush), 
/*232(73)*/new ImageLabel(73,   "CODE3_T",              resourceDictionary["CODE3_T"] as Brush),
/*233(74)*/new ImageLabel(74,   "CODEBLUE_T",           resourceDictionary["CODEBLUE_T"] as Brush),
/*234(75)*/new ImageLabel(75,   "CODERED_T",            resourceDictionary["CODERED_T"] as Brush),
/*235(76)*/new ImageLabel(76,   "CODEYEL_T",            resourceDictionary["CODEYEL_T"] as Brush),
/*236(77)*/new ImageLabel(77,   "COMP_T",               resourceDictionary["COMP_T"] as Brush),
/*237(78)*/new ImageLabel(78,   "CRNR_T",               resourceDictionary["CRNR_T"] as Brush),
/*238(79)*/new ImageLabel(79,   "CRUISE_T",             resourceDictionary["CRUISE_T"] as Brush),
/*239(80)*/new ImageLabel(80,   "DASH_T",               resourceDictionary["DASH_T"] as Brush),
/*240(81)*/new ImageLabel(81,   "DECK_T",               resourceDictionary["DECK_T"] as Brush),
/*241(82)*/new ImageLabel(82,   "DOME_T",               resourceDictionary["DOME_T"] as Brush),
/*242(83)*/new ImageLabel(83,   "DOORLOCK_T",           resourceDictionary["DOORLOCK_T"] as Brush), 
/*243(84)*/new ImageLabel(84,   "DRLCUT_T",             resourceDictionary["DRLCUT_T"] as Brush), 
/*244(85)*/new ImageLabel(85,   "EMERG_T",              resourceDictionary["EMERG_T"] as Brush), 
/*245(86)*/new ImageLabel(86,   "EXT_T",                resourceDictionary["EXT_T"] as Brush), 
/*246(87)*/new ImageLabel(87,   "FAILSAFE_T",           resourceDictionary["FAILSAFE_T"] as Brush), 
/*247(88)*/new ImageLabel(88,   "FAN_T",                resourceDictionary["FAN_T"] as Brush), 
/*248(89)*/new ImageLabel(89,   "FLASH_T",              resourceDictionary["FLASH_T"] as Brush), 
/*249(90)*/new ImageLabel(90,   "FLOOR_T",              resourceDictionary["FLOOR_T"] as Brush), 
/*250(91)*/new ImageLabel(91,   "FOG_T",                resourceDictionary["FOG_T"] as Brush), 
/*251(92)*/new ImageLabel(92,   "FRONT_T",              resourceDictionary["FRONT_T"] as Brush), 
/*252(93)*/new ImageLabel(93,   "FRONTCUT_T",           resourceDictionary["FRONTCUT_T"] as Brush), 
/*253(94)*/new ImageLabel(94,   "FRONTFLASH_T",         resourceDictionary["FRONTFLASH_T"] as Brush), 
/*254*/new ImageLabel(95,   "FRONTLTBAR_T",         resourceDictionary["FRONTLTBAR_T"] as Brush), 
/*255*/new ImageLabel(96,   "FRONTSCENE_T",         resourceDictionary["FRONTSCENE_T"] as Brush),
/*256*/new ImageLabel(97,   "GNDLT_T",              resourceDictionary["GNDLT_T"] as Brush),
/*257*/new ImageLabel(98,   "GPS_T",                resourceDictionary["GPS_T"] as Brush),
/*258*/new ImageLabel(99,   "GREEN_T",              resourceDictionary["GREEN_T"] as Brush),
/*259*/new ImageLabel(100,  "GRILLE_T",             resourceDictionary["GRILLE_T"] as Brush),
/*260*/new ImageLabel(101,  "GRILLEFLASH_T",        resourceDictionary["GRILLEFLASH_T"] as Brush),
/*261*/new ImageLabel(102,  "GUNLOCK_T",            resourceDictionary["GUNLOCK_T"] as Brush),
/*262*/new ImageLabel(103,  "HANDSFREE_T",          resourceDictionary["HANDSFREE_T"] as Brush),
/*263*/new ImageLabel(104,  "HDLTFLASH_T",          resourceDictionary["HDLTFLASH_T"] as Brush),
/*264*/new ImageLabel(105,  "HILO_T",               resourceDictionary["HILO_T"] as Brush), 
/*265*/new ImageLabel(106,  "HIDEAWAY_T",           resourceDictionary["HIDEAWAY_T"] as Brush),
/*266*/new ImageLabel(107,  "HIGH_T",               resourceDictionary["HIGH_T"] as Brush), 
/*267*/new ImageLabel(108,  "HIGHIDLE_T",           resourceDictionary["HIGHIDLE_T"] as Brush),
/*268*/new ImageLabel(109,  "HORN_T",               resourceDictionary["HORN_T"] as Brush), 
/*269*/new ImageLabel(110,  "HORNSIREN_T",          resourceDictionary["HORNSIREN_T"] as Brush),
/*270*/new ImageLabel(111,  "HOWLR_T",              resourceDictionary["HOWLR_T"] as Brush),
/*271*/new ImageLabel(112,  "INBOARD_T",            resourceDictionary["INBOARD_T"] as Brush),
/*272*/new ImageLabel(113,  "INVRT_T",              resourceDictionary["INVRT_T"] as Brush),
/*273*/new ImageLabel(114,  "LOWPWR_T",             resourceDictionary["LOWPWR_T"] as Brush),
/*274*/new ImageLabel(115,  "MAN_T",                resourceDictionary["MAN_T"] as Brush),
/*275*/new ImageLabel(116,  "MECH_T",               resourceDictionary["MECH_T"] as Brush),
/*276*/new ImageLabel(117,  "MODE1_T",              resourceDictionary["MODE1_T"] as Brush),
/*277*/new ImageLabel(118,  "MODE2_T",              resourceDictionary["MODE2_T"] as Brush),
/*278*/new ImageLabel(119,  "MODE3_T",              resourceDictionary["MODE3_T"] as Brush),
/*279*/new ImageLabel(120,  "OVRIDE_T",             resourceDictionary["OVRIDE_T"] as Brush),
/*280*/new ImageLabel(121,  "PATT_T",               resourceDictionary["PATT_T"] as Brush),
/*281*/new ImageLabel(122,  "PLOW_T",               resourceDictionary["PLOW_T"] as Brush),
/*282*/new ImageLabel(123,  "PUDL_T",               resourceDictionary["PUDL_T"] as Brush),
/*283*/new ImageLabel(124,  "REARLTBAR_T",          resourceDictionary["REARLTBAR_T"] as Brush),
/*284*/new ImageLabel(125,  "REARSCENE_T",          resourceDictionary["REARSCENE_T"] as Brush),
/*285*/new ImageLabel(126,  "REC_T",                resourceDictionary["REC_T"] as Brush),
/*286*/new ImageLabel(127,  "RIGHT_T",              resourceDictionary["RIGHT_T"] as Brush),
/*287*/new ImageLabel(128,  "RIGHTSCENE_T",         resourceDictionary["RIGHTSCENE_T"] as Brush),
/*288*/new ImageLabel(129,  "SANDR_T",              resourceDictionary["SANDR_T"] as Brush),
/*289*/new ImageLabel(130,  "SCENE_T",              resourceDictionary["SCENE_T"] as Brush),
/*290*/new ImageLabel(131,  "SCENEFRONT_T",         resourceDictionary["SCENEFRONT_T"] as Brush),
/*291*/new ImageLabel(132,  "SCENELEFT_T",          resourceDictionary["SCENELEFT_T"] as Brush),
/*292*/new ImageLabel(133,  "SCENEREAR_T",          resourceDictionary["SCENEREAR_T"] as Brush),
/*293*/new ImageLabel(134,  "SCENERIGHT_T",         resourceDictionary["SCENERIGHT_T"] as Brush),
/*294*/new ImageLabel(135,  "SEC_T",                resourceDictionary["SEC_T"] as Brush),
/*295*/new ImageLabel(136,  "SIDE_T",               resourceDictionary["SIDE_T"] as Brush),
/*296*/new ImageLabel(137,  "SIDEFLASH_T",          resourceDictionary["SIDEFLASH_T"] as Brush),
/*297*/new ImageLabel(138,  "SIGN_T",               resourceDictionary["SIGN_T"] as Brush),
/*298*/new ImageLabel(139,  "SIRENBRAKE_T",         resourceDictionary["SIRENBRAKE_T"] as Brush),
/*299*/new ImageLabel(140,  "SPOT_T",               resourceDictionary["SPOT_T"] as Brush),
/*300*/new ImageLabel(141,  "STANDBY_T",            resourceDictionary["STANDBY_T"] as Brush),
/*301*/new ImageLabel(142,  "STDY_T",               resourceDictionary["STDY_T"] as Brush),
/*302*/new ImageLabel(143,  "STDYFLASH_T",          resourceDictionary["STDYFLASH_T"] as Brush),
/*303*/new ImageLabel(144,  "STDYRED_T",            resourceDictionary["STDYRED_T"] as Brush),
/*304*/new ImageLabel(145,  "STEP_T",               resourceDictionary["STEP_T"] as Brush),
/*305*/new ImageLabel(146,  "SWEEPLEFT_T",          resourceDictionary["SWEEPLEFT_T"] as Brush),
/*306*/new ImageLabel(147,  "SWEEPRIGHT_T",         resourceDictionary["SWEEPRIGHT_T"] as Brush),
/*307*/new ImageLabel(148,  "T3_T",                 resourceDictionary["T3_T"] as Brush),
/*308*/new ImageLabel(149,  "TAFLASH_T",            resourceDictionary["TAFLASH_T"] as Brush),
/*309*/new ImageLabel(150,  "TALEFT_T",             resourceDictionary["TALEFT_T"] as Brush),
/*310*/new ImageLabel(151,  "TARIGHT_T",            resourceDictionary["TARIGHT_T"] as Brush),
/*311*/new ImageLabel(152,  "TASPLIT_T",            resourceDictionary["TASPLIT_T"] as Brush),
/*312*/new ImageLabel(153,  "TAILCUT_T",            resourceDictionary["TAILCUT_T"] as Brush),
/*313*/new ImageLabel(154,  "TAILFLASH_T",          resourceDictionary["TAILFLASH_T"] as Brush),
/*314*/new ImageLabel(155,  "TAKEDOWN_T",           resourceDictionary["TAKEDOWN_T"] as Brush),
/*315*/new ImageLabel(156,  "TDFLASH_T",            resourceDictionary["TDFLASH_T"] as Brush),
/*316*/new ImageLabel(157,  "TRUNK_T",              resourceDictionary["TRUNK_T"] as Brush),
/*317*/new ImageLabel(158,  "TWOTONE_T",            resourceDictionary["TWOTONE_T"] as Brush),
/*318*/new ImageLabel(159,  "VIDEO_T",              resourceDictionary["VIDEO_T"] as Brush),
/*319*/new ImageLabel(160,  "VOLUMEUP_T",           resourceDictionary["VOLUMEUP_T"] as Brush),
/*320*/new ImageLabel(161,  "VOLUMEDOWN_T",         resourceDictionary["VOLUMEDOWN_T"] as Brush),
/*321*/new ImageLabel(162,  "WHITE_T",              resourceDictionary["WHITE_T"] as Brush),
/*322*/new ImageLabel(163,  "WHITECUT_T",           resourceDictionary["WHITECUT_T"] as Brush),
/*323*/new ImageLabel(164,  "WIGWAG_T",             resourceDictionary["WIGWAG_T"] as Brush),
/*324*/new ImageLabel(165,  "WING_T",               resourceDictionary["WING_T"] as Brush),
/*325*/new ImageLabel(166,  "WORK_T",               resourceDictionary["WORK_T"] as Brush),
/*326*/new ImageLabel(254,  "PREEMPT_T",             resourceDictionary["PREEMPT_T"] as Brush),
/*327*/new ImageLabel(254,  "BLANK",                resourceDictionary["BLANK"] as Brush),
/*328*/new ImageLabel(254,  "BLANK",                resourceDictionary["BLANK"] as Brush),
/*329*/new ImageLabel(254,  "BLANK",                resourceDictionary["BLANK"] as Brush),
/*330*/new ImageLabel(254,  "BLANK",                resourceDictionary["BLANK"] as Brush),
/*331*/new ImageLabel(254,  "BLANK",                resourceDictionary["BLANK"] as Brush),
/*332*/new ImageLabel(254,  "BLANK",                resourceDictionary["BLANK"] as Brush)  
            };
        }

        /// <summary>
        /// Builds the general table, where list order and codes drift apart. The BLANK at position
        /// 8 and three more after AUX5_T shift later entries, so TA_I has code 20 but sits at
        /// position 25. SWEEPLEFT_T and SWEEPRIGHT_T carry codes 235 and 236 although they sit
        /// between codes 171 and 172. Lookups go by code, so this order only decides which of
        /// several equal codes is found first.
        /// </summary>
        private static Collection<ImageLabel> IntitializeImageLabels()
        {
            // Same loading rules as the knob table, but from a different file. Entries with equal
            // names in the two tables therefore get their brushes from different dictionaries.
            var resourceDictionary = new ResourceDictionary() { Source = new Uri("pack://application:,,,/View/ImageLabelsResourceDictionary.xaml", UriKind.Absolute) };   

			// In this listing, codes 0 to 236 each occur once and code 254 occurs sixteen times.
			// Only 254 makes GetBrush(byte) return null for a code that is present.
			return new Collection<ImageLabel>()
			{
/*000*/new ImageLabel(0,   "STBY_B",             resourceDictionary["STBY_B"] as Brush),
/*001*/new ImageLabel(1,   "RAD_B",              resourceDictionary["RAD_B"] as Brush),
/*002*/new ImageLabel(2,   "HF_B",               resourceDictionary["HF_B"] as Brush),
/*003*/new ImageLabel(3,   "WAIL_B",             resourceDictionary["WAIL_B"] as Brush),
/*004*/new ImageLabel(4,   "YELP_B",             resourceDictionary["YELP_B"] as Brush),
/*005*/new ImageLabel(5,   "PIER_B",             resourceDictionary["PIER_B"] as Brush),
/*006*/new ImageLabel(6,   "MAN_B",              resourceDictionary["MAN_B"] as Brush),
/*007*/new ImageLabel(7,   "HORN_B",             resourceDictionary["HORN_B"] as Brush),
/*008*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush), //Note: Blank implies skipping the number in list.
/*008*/new ImageLabel(8,   "AUX_T",              resourceDictionary["AUX_T"] as Brush),
/*009*/new ImageLabel(9,   "AUX3_T",             resourceDictionary["AUX3_T"] as Brush),
/*010*/new ImageLabel(10,  "STBY_I",             resourceDictionary["STBY_I"] as Brush),
/*011*/new ImageLabel(11,  "RAD_I",              resourceDictionary["RAD_I"] as Brush),
/*012*/new ImageLabel(12,  "HF_I",               resourceDictionary["HF_I"] as Brush),
/*013*/new ImageLabel(13,  "WAIL_I",             resourceDictionary["WAIL_I"] as Brush),
/*014*/new ImageLabel(14,  "YELP_I",             resourceDictionary["YELP_I"] as Brush),
/*015*/new ImageLabel(15,  "PIER_I",             resourceDictionary["PIER_I"] as Brush),
/*016*/new ImageLabel(16,  "MAN_I",              resourceDictionary["MAN_I"] as Brush),
/*017*/new ImageLabel(17,  "HORN_I",             resourceDictionary["HORN_I"] as Brush),
/*018*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*018*/new ImageLabel(18,  "AUX4_T",             resourceDictionary["AUX4_T"] as Brush),
/*019*/new ImageLabel(19,  "AUX5_T",             resourceDictionary["AUX5_T"] as Brush),
/*019*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*019*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush), 
/*019*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush), 
/*019*/new ImageLabel(20,  "TA_I",               resourceDictionary["TA_I"] as Brush),
/*020*/new ImageLabel(21,  "TAFLASH_I",          resourceDictionary["TAFLASH_I"] as Brush),
/*021*/new ImageLabel(22,  "AUX1_T",             resourceDictionary["AUX1_T"] as Brush),
/*022*/new ImageLabel(23,  "AUX2_T",             resourceDictionary["AUX2_T"] as Brush),
/*023*/new ImageLabel(24,  "LOWPOWER_T",         resourceDictionary["LOWPOWER_T"] as Brush),
/*026*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*024*/new ImageLabel(25,  "AUX6_T",             resourceDictionary["AUX6_T"] as Brush),
/*025*/new ImageLabel(26,  "AUX7_T",             resourceDictionary["AUX7_T"] as Brush),
/*027*/new ImageLabel(27,  "1_T",                resourceDictionary["1_T"] as Brush),
/*028*/new ImageLabel(28,  "2_T",                resourceDictionary["2_T"] as Brush),
/*029*/new ImageLabel(29,  "3_T",                resourceDictionary["3_T"] as Brush),
/*030*/new ImageLabel(30,  "4_T",                resourceDictionary["4_T"] as Brush),
/*031*/new ImageLabel(31,  "5_T",                resourceDictionary["5_T"] as Brush),
/*032*/new ImageLabel(32,  "6_T",                resourceDictionary["6_T"] as Brush),
/*033*/new ImageLabel(33,  "7_T",                resourceDictionary["7_T"] as Brush),
/*034*/new ImageLabel(34,  "8_T",                resourceDictionary["8_T"] as Brush),
/*034*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*034*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*034*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*034*/new ImageLabel(35,  "360DEG_T",           resourceDictionary["360DEG_T"] as Brush),
/*035*/new ImageLabel(36,  "AIRHORN_T",          resourceDictionary["AIRHORN_T"] as Brush),
/*036*/new ImageLabel(37,  "AMBER_T",            resourceDictionary["AMBER_T"] as Brush),
/*037*/new ImageLabel(38,  "ALARM_T",            resourceDictionary["ALARM_T"] as Brush),
/*038*/new ImageLabel(39,  "ALARMCUT_T",         resourceDictionary["ALARMCUT_T"] as Brush),
/*039*/new ImageLabel(40,  "ALL_T",              resourceDictionary["ALL_T"] as Brush),
/*040*/new ImageLabel(41,  "ALLEY_T",            resourceDictionary["ALLEY_T"] as Brush),
/*041*/new ImageLabel(42,  "ALLEYFLASH_T",       resourceDictionary["ALLEYFLASH_T"] as Brush),
/*042*/new ImageLabel(43,  "ANTITHEFT_T",        resourceDictionary["ANTITHEFT_T"] as Brush),
/*043*/new ImageLabel(44,  "ARROWDIR_T",         resourceDictionary["ARROWDIR_T"] as Brush),
/*044*/new ImageLabel(45,  "ARROWFLASH_T",       resourceDictionary["ARROWFLASH_T"] as Brush),
/*045*/new ImageLabel(46,  "AUTOSTART_T",        resourceDictionary["AUTOSTART_T"] as Brush),
/*046*/new ImageLabel(47,  "BATT_T",             resourceDictionary["BATT_T"] as Brush), 
/*047*/new ImageLabel(48,  "BATT1_T",            resourceDictionary["BATT1_T"] as Brush), 
/*048*/new ImageLabel(49,  "BATT2_T",            resourceDictionary["BATT2_T"] as Brush), 
/*049*/new ImageLabel(50,  "BEACON_T",           resourceDictionary["BEACON_T"] as Brush),
/*050*/new ImageLabel(51,  "BED_T",              resourceDictionary["BED_T"] as Brush),
/*051*/new ImageLabel(52,  "BELL_T",             resourceDictionary["BELL_T"] as Brush),
/*052*/new ImageLabel(53,  "BLACKOUT_T",         resourceDictionary["BLACKOUT_T"] as Brush),
/*053*/new ImageLabel(54,  "BLOCK_T",            resourceDictionary["BLOCK_T"] as Brush),
/*054*/new ImageLabel(55,  "BLUE_T",             resourceDictionary["BLUE_T"] as Brush),
/*055*/new ImageLabel(56,  "CAB_T",              resourceDictionary["CAB_T"] as Brush),
/*056*/new ImageLabel(57,  "CENTER_T",           resourceDictionary["CENTER_T"] as Brush),
/*057*/new ImageLabel(58,  "CLEAR_T",            resourceDictionary["CLEAR_T"] as Brush),
/*058*/new ImageLabel(59,  "CODE1_T",            resourceDictionary["CODE1_T"] as Brush), 
/*059*/new ImageLabel(60,    "CODE2_T",          resourceDictionary["CODE2_T"] as Brush), 
/*060*/new ImageLabel(61,    "CODE3_T",          resourceDictionary["CODE3_T"] as Brush),
/*061*/new ImageLabel(62,    "CODEBLUE_T",       resourceDictionary["CODEBLUE_T"] as Brush),
/*062*/new ImageLabel(63,    "CODERED_T",        resourceDictionary["CODERED_T"] as Brush),
/*063*/new ImageLabel(64,    "CODEYELLOW_T",     resourceDictionary["CODEYELLOW_T"] as Brush),
/*064*/new ImageLabel(65,    "COMPT_T",          resourceDictionary["COMPT_T"] as Brush),
/*065*/new ImageLabel(66,    "COMPUTER_T",       resourceDictionary["COMPUTER_T"] as Brush),
/*066*/new ImageLabel(67,    "CORNER_T",         resourceDictionary["CORNER_T"] as Brush),
/*067*/new ImageLabel(68,    "CRUISE_T",         resourceDictionary["CRUISE_T"] as Brush),
/*068*/new ImageLabel(69,    "DASH_T",           resourceDictionary["DASH_T"] as Brush),
/*069*/new ImageLabel(70,    "DECK_T",           resourceDictionary["DECK_T"] as Brush),
/*070*/new ImageLabel(71,    "DOME_T",           resourceDictionary["DOME_T"] as Brush),
/*071*/new ImageLabel(72,    "DOORLOCK_T",       resourceDictionary["DOORLOCK_T"] as Brush), 
/*072*/new ImageLabel(73,    "DRLCUT_T",         resourceDictionary["DRLCUT_T"] as Brush), 
/*073*/new ImageLabel(74,    "EMERG_T",          resourceDictionary["EMERG_T"] as Brush), 
/*074*/new ImageLabel(75,    "EXT_T",            resourceDictionary["EXT_T"] as Brush), 
/*075*/new ImageLabel(76,    "FAILSAFE_T",       resourceDictionary["FAILSAFE_T"] as Brush), 
/*076*/new ImageLabel(77,    "FAN_T",            resourceDictionary["FAN_T"] as Brush), 
/*077*/new ImageLabel(78,    "FLASH_T",          resourceDictionary["FLASH_T"] as Brush), 
/*078*/new ImageLabel(79,    "FLOOR_T",          resourceDictionary["FLOOR_T"] as Brush), 
/*079*/new ImageLabel(80,    "FOG_T",            resourceDictionary["FOG_T"] as Brush), 
/*080*/new ImageLabel(81,    "FRONT_T",          resourceDictionary["FRONT_T"] as Brush), 
/*081*/new ImageLabel(82,    "FRONTCUT_T",       resourceDictionary["FRONTCUT_T"] as Brush), 
/*082*/new ImageLabel(83,    "FRONTFLASH_T",     resourceDictionary["FRONTFLASH_T"] as Brush), 
/*083*/new ImageLabel(84,    "FRONTLED_T",       resourceDictionary["FRONTLED_T"] as Brush), 
/*084*/new ImageLabel(85,    "FRONTLTBAR_T",     resourceDictionary["FRONTLTBAR_T"] as Brush), 
/*085*/new ImageLabel(86,    "FRONTSCENE_T",     resourceDictionary["FRONTSCENE_T"] as Brush),
/*086*/new ImageLabel(87,    "FRONTSTROBE_T",    resourceDictionary["FRONTSTROBE_T"] as Brush),
/*087*/new ImageLabel(88,    "FRBFFLASH_T",      resourceDictionary["FRBFFLASH_T"] as Brush),
/*088*/new ImageLabel(89,    "GEN_T",            resourceDictionary["GEN_T"] as Brush),
/*089*/new ImageLabel(90,    "GPS_T",            resourceDictionary["GPS_T"] as Brush),
/*090*/new ImageLabel(91,    "GREEN_T",          resourceDictionary["GREEN_T"] as Brush),
/*091*/new ImageLabel(92,    "GRILLE_T",         resourceDictionary["GRILLE_T"] as Brush),
/*092*/new ImageLabel(93,    "GRILLEFLASH_T",    resourceDictionary["GRILLEFLASH_T"] as Brush),
/*093*/new ImageLabel(94,    "GRILLELED_T",      resourceDictionary["GRILLELED_T"] as Brush),
/*094*/new ImageLabel(95,    "GRILLESTROBE_T",   resourceDictionary["GRILLESTROBE_T"] as Brush),
/*095*/new ImageLabel(96,    "GUNLOCK_T",        resourceDictionary["GUNLOCK_T"] as Brush),
/*096*/new ImageLabel(97,    "HANDSFREE_T",      resourceDictionary["HANDSFREE_T"] as Brush),
/*097*/new ImageLabel(98,    "HDLTFLASH_T",      resourceDictionary["HDLTFLASH_T"] as Brush),
/*098*/new ImageLabel(99,    "HDLTSTROBE_T",     resourceDictionary["HDLTSTROBE_T"] as Brush),
/*099*/new ImageLabel(100,   "HIDEAWAY_T",       resourceDictionary["HIDEAWAY_T"] as Brush),
/*100*/new ImageLabel(101,   "HIGH_T",           resourceDictionary["HIGH_T"] as Brush), 
/*101*/new ImageLabel(102,   "HILO_T",           resourceDictionary["HILO_T"] as Brush), 
/*102*/new ImageLabel(103,   "HIGHIDLE_T",       resourceDictionary["HIGHIDLE_T"] as Brush),
/*103*/new ImageLabel(104,   "HF_T",             resourceDictionary["HF_T"] as Brush),
/*104*/new ImageLabel(105,   "HOOD_T",           resourceDictionary["HOOD_T"] as Brush),
/*105*/new ImageLabel(106,   "HORN_T",           resourceDictionary["HORN_T"] as Brush), 
/*106*/new ImageLabel(107,   "HORNSIREN_T",      resourceDictionary["HORNSIREN_T"] as Brush),
/*107*/new ImageLabel(108,   "INBOARD_T",        resourceDictionary["INBOARD_T"] as Brush),
/*108*/new ImageLabel(109,   "INT_T",            resourceDictionary["INT_T"] as Brush),
/*109*/new ImageLabel(110,   "INTERSECT_T",      resourceDictionary["INTERSECT_T"] as Brush),
/*110*/new ImageLabel(111,   "INVERT_T",         resourceDictionary["INVERT_T"] as Brush),
/*111*/new ImageLabel(112,   "LED_T",            resourceDictionary["LED_T"] as Brush),
/*112*/new ImageLabel(113,   "LEFT_T",           resourceDictionary["LEFT_T"] as Brush),
/*113*/new ImageLabel(114,   "LEFTALLEY_T",      resourceDictionary["LEFTALLEY_T"] as Brush),
/*114*/new ImageLabel(115,   "LEFTSCENE_T",      resourceDictionary["LEFTSCENE_T"] as Brush),
/*115*/new ImageLabel(116,   "LIGHTBAR_T",       resourceDictionary["LIGHTBAR_T"] as Brush),
/*116*/new ImageLabel(117,   "LOCK_T",           resourceDictionary["LOCK_T"] as Brush),
/*117*/new ImageLabel(118,   "LOW_T",            resourceDictionary["LOW_T"] as Brush),
/*118*/new ImageLabel(119,   "MAN_T",            resourceDictionary["MAN_T"] as Brush),
/*119*/new ImageLabel(120,   "MAPLIGHT_T",       resourceDictionary["MAPLIGHT_T"] as Brush),
/*120*/new ImageLabel(121,   "MASTER_T",         resourceDictionary["MASTER_T"] as Brush),
/*121*/new ImageLabel(122,   "MASTERCUT_T",      resourceDictionary["MASTERCUT_T"] as Brush),
/*122*/new ImageLabel(123,   "MASTEREMERG_T",    resourceDictionary["MASTEREMERG_T"] as Brush),
/*123*/new ImageLabel(124,   "MODULE_T",         resourceDictionary["MODULE_T"] as Brush),
/*124*/new ImageLabel(125,   "MOMSIREN_T",       resourceDictionary["MOMSIREN_T"] as Brush),
/*125*/new ImageLabel(126,   "OFF_T",            resourceDictionary["OFF_T"] as Brush),
/*126*/new ImageLabel(127,   "ON_T",             resourceDictionary["ON_T"] as Brush),
/*127*/new ImageLabel(128,   "OPTICOM_T",        resourceDictionary["OPTICOM_T"] as Brush),
/*128*/new ImageLabel(129,   "OUTBOARD_T",       resourceDictionary["OUTBOARD_T"] as Brush),
/*129*/new ImageLabel(130,   "OVERRIDE_T",       resourceDictionary["OVERRIDE_T"] as Brush),
/*130*/new ImageLabel(131,   "PA_T",             resourceDictionary["PA_T"] as Brush),
/*131*/new ImageLabel(132,   "PATT_T",           resourceDictionary["PATT_T"] as Brush),
/*132*/new ImageLabel(133,   "PIER_T",           resourceDictionary["PIER_T"] as Brush),
/*133*/new ImageLabel(134,   "PLOW_T",           resourceDictionary["PLOW_T"] as Brush),
/*134*/new ImageLabel(135,   "POWER_T",          resourceDictionary["POWER_T"] as Brush),
/*135*/new ImageLabel(136,   "PREEMPT_T",        resourceDictionary["PREEMPT_T"] as Brush),
/*136*/new ImageLabel(137,   "PRI_T",            resourceDictionary["PRI_T"] as Brush),
/*137*/new ImageLabel(138,   "PRISEC_T",         resourceDictionary["PRISEC_T"] as Brush),
/*138*/new ImageLabel(139,   "PURSUIT_T",        resourceDictionary["PURSUIT_T"] as Brush),
/*139*/new ImageLabel(140,   "RAD_T",            resourceDictionary["RAD_T"] as Brush),
/*140*/new ImageLabel(141,   "RED_T",            resourceDictionary["RED_T"] as Brush),
/*141*/new ImageLabel(142,   "RADAR_T",          resourceDictionary["RADAR_T"] as Brush),
/*142*/new ImageLabel(143,   "REAR_T",           resourceDictionary["REAR_T"] as Brush),
/*143*/new ImageLabel(144,   "REARCUT_T",        resourceDictionary["REARCUT_T"] as Brush),
/*144*/new ImageLabel(145,   "REARFLASH_T",      resourceDictionary["REARFLASH_T"] as Brush),
/*145*/new ImageLabel(146,   "REARLED_T",        resourceDictionary["REARLED_T"] as Brush),
/*146*/new ImageLabel(147,   "REARLTBAR_T",      resourceDictionary["REARLTBAR_T"] as Brush),
/*147*/new ImageLabel(148,   "REARSCENE_T",      resourceDictionary["REARSCENE_T"] as Brush),
/*148*/new ImageLabel(149,   "REARSTROBE_T",     resourceDictionary["REARSTROBE_T"] as Brush),
/*149*/new ImageLabel(150,   "RECORD_T",         resourceDictionary["RECORD_T"] as Brush),
/*150*/new ImageLabel(151,   "RIGHT_T",          resourceDictionary["RIGHT_T"] as Brush),
/*151*/new ImageLabel(152,   "RIGHTALLEY_T",     resourceDictionary["RIGHTALLEY_T"] as Brush),
/*152*/new ImageLabel(153,   "RIGHTSCENE_T",     resourceDictionary["RIGHTSCENE_T"] as Brush),
/*153*/new ImageLabel(154,   "SANDER_T",         resourceDictionary["SANDER_T"] as Brush),
/*154*/new ImageLabel(155,   "SCAN_T",           resourceDictionary["SCAN_T"] as Brush),
/*155*/new ImageLabel(156,   "SCENE_T",          resourceDictionary["SCENE_T"] as Brush),
/*156*/new ImageLabel(157,   "SEC_T",            resourceDictionary["SEC_T"] as Brush),
/*157*/new ImageLabel(158,   "SEQ_T",            resourceDictionary["SEQ_T"] as Brush),
/*158*/new ImageLabel(159,  "SIDE_T",            resourceDictionary["SIDE_T"] as Brush),
/*159*/new ImageLabel(160,  "SIDEFLASH_T",       resourceDictionary["SIDEFLASH_T"] as Brush),
/*160*/new ImageLabel(161,  "SIDELED_T",         resourceDictionary["SIDELED_T"] as Brush),
/*161*/new ImageLabel(162,  "SIDESTROBE_T",      resourceDictionary["SIDESTROBE_T"] as Brush),
/*162*/new ImageLabel(163,  "SIGN_T",            resourceDictionary["SIGN_T"] as Brush),
/*163*/new ImageLabel(164,  "SPOT_T",            resourceDictionary["SPOT_T"] as Brush),
/*164*/new ImageLabel(165,  "STANDBY_T",         resourceDictionary["STANDBY_T"] as Brush),
/*165*/new ImageLabel(166,  "STEADYRED_T",       resourceDictionary["STEADYRED_T"] as Brush),
/*166*/new ImageLabel(167,  "STEP_T",            resourceDictionary["STEP_T"] as Brush),
/*167*/new ImageLabel(168,  "STROBE_T",          resourceDictionary["STROBE_T"] as Brush),
/*168*/new ImageLabel(169,  "STROBELOW_T",       resourceDictionary["STROBELOW_T"] as Brush),
/*169*/new ImageLabel(170,  "SIREN_T",           resourceDictionary["SIREN_T"] as Brush),
/*170*/new ImageLabel(171, "SIRENBRAKE_T",       resourceDictionary["SIRENBRAKE_T"] as Brush),
/*171*/new ImageLabel(235, "SWEEPLEFT_T",        resourceDictionary["SWEEPLEFT_T"] as Brush),
/*172*/new ImageLabel(236, "SWEEPRIGHT_T",       resourceDictionary["SWEEPRIGHT_T"] as Brush),
/*172*/new ImageLabel(172, "TAILCUT_T",          resourceDictionary["TAILCUT_T"] as Brush),
/*173*/new ImageLabel(173, "TAILFLASH_T",        resourceDictionary["TAILFLASH_T"] as Brush),
/*174*/new ImageLabel(174, "TAILSTROBE_T",       resourceDictionary["TAILSTROBE_T"] as Brush),
/*175*/new ImageLabel(175, "TAKEDOWN_T",         resourceDictionary["TAKEDOWN_T"] as Brush),
/*176*/new ImageLabel(176, "TRUNK_T",            resourceDictionary["TRUNK_T"] as Brush),
/*177*/new ImageLabel(177, "TDFLASH_T",          resourceDictionary["TDFLASH_T"] as Brush),
/*178*/new ImageLabel(178, "T3_T",               resourceDictionary["T3_T"] as Brush),
/*179*/new ImageLabel(179, "TWOTONE_T",          resourceDictionary["TWOTONE_T"] as Brush),
/*180*/new ImageLabel(180, "TRITONE_T",          resourceDictionary["TRITONE_T"] as Brush),
/*181*/new ImageLabel(181, "UNLOCK_T",           resourceDictionary["UNLOCK_T"] as Brush),
/*182*/new ImageLabel(182, "VIDEO_T",            resourceDictionary["VIDEO_T"] as Brush),
/*183*/new ImageLabel(183, "VOLUMEUP_T",         resourceDictionary["VOLUMEUP_T"] as Brush),
/*184*/new ImageLabel(184, "VOLUMEDOWN_T",       resourceDictionary["VOLUMEDOWN_T"] as Brush),
/*185*/new ImageLabel(185, "WAIL_T",             resourceDictionary["WAIL_T"] as Brush),
/*186*/new ImageLabel(186, "WHITE_T",            resourceDictionary["WHITE_T"] as Brush),
/*187*/new ImageLabel(187, "WHITECUT_T",         resourceDictionary["WHITECUT_T"] as Brush),
/*188*/new ImageLabel(188, "WIGWAG_T",           resourceDictionary["WIGWAG_T"] as Brush),
/*189*/new ImageLabel(189, "WING_T",             resourceDictionary["WING_T"] as Brush),
/*190*/new ImageLabel(190, "WORK_T",             resourceDictionary["WORK_T"] as Brush),
/*191*/new ImageLabel(191, "YELLOW_T",           resourceDictionary["YELLOW_T"] as Brush),
/*192*/new ImageLabel(192, "YELP_T",             resourceDictionary["YELP_T"] as Brush),
/*193*/new ImageLabel(193, "ASTERISK_I",         resourceDictionary["ASTERISK_I"] as Brush),
/*194*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*195*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*196*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*197*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*198*/new ImageLabel(194, "NOBATT_I",           resourceDictionary["NOBATT_I"] as Brush),
/*199*/new ImageLabel(195, "BATT_I",             resourceDictionary["BATT_I"] as Brush),
/*200*/new ImageLabel(196, "LOCK_I",             resourceDictionary["LOCK_I"] as Brush),
/*201*/new ImageLabel(197, "UNLOCK_I",           resourceDictionary["UNLOCK_I"] as Brush),
/*202*/new ImageLabel(198, "BELL_I",             resourceDictionary["BELL_I"] as Brush),
/*203*/new ImageLabel(199, "NOHEADLIGHTS_I",     resourceDictionary["NOHEADLIGHTS_I"] as Brush),
/*204*/new ImageLabel(200, "PHASE_I",            resourceDictionary["PHASE_I"] as Brush),
/*205*/new ImageLabel(201, "WARNING_I",          resourceDictionary["WARNING_I"] as Brush),
/*206*/new ImageLabel(202, "SPEAKER_I",          resourceDictionary["SPEAKER_I"] as Brush),
/*207*/new ImageLabel(203, "HANDHELD_I",         resourceDictionary["HANDHELD_I"] as Brush),
/*208*/new ImageLabel(204, "BEACON_I",           resourceDictionary["BEACON_I"] as Brush),
/*209*/new ImageLabel(205, "R_I",                resourceDictionary["R_I"] as Brush),
/*210*/new ImageLabel(206, "P_I",                resourceDictionary["P_I"] as Brush),
/*211*/new ImageLabel(207, "CEILINGLIGHT_I",     resourceDictionary["CEILINGLIGHT_I"] as Brush),
/*212*/new ImageLabel(208, "HEADLIGHTRIGHT_I",     resourceDictionary["HEADLIGHTRIGHT_I"] as Brush),
/*213*/new ImageLabel(209, "HEADLIGHTLEFT_I",      resourceDictionary["HEADLIGHTLEFT_I"] as Brush),
/*214*/new ImageLabel(210, "HEADLIGHTUP_I",      resourceDictionary["HEADLIGHTUP_I"] as Brush),
/*215*/new ImageLabel(211, "HEADLIGHTDOWN_I",    resourceDictionary["HEADLIGHTDOWN_I"] as Brush),
/*216*/new ImageLabel(212, "HEADLIGHTLOWERLEFT_I",resourceDictionary["HEADLIGHTLOWERLEFT_I"] as Brush),
/*217*/new ImageLabel(213, "HEADLIGHTDOUBLEUP_I",resourceDictionary["HEADLIGHTDOUBLEUP_I"] as Brush),
/*218*/new ImageLabel(214, "HEADLIGHTDOUBLEDOWN_I",resourceDictionary["HEADLIGHTDOUBLEDOWN_I"] as Brush),
/*219*/new ImageLabel(215, "HEADLIGHTDOWNLEFT_I", resourceDictionary["HEADLIGHTDOWNLEFT_I"] as Brush),
/*220*/new ImageLabel(216, "HEADLIGHTLEFTRIGHT_I",resourceDictionary["HEADLIGHTLEFTRIGHT_I"] as Brush),
/*221*/new ImageLabel(217, "TA2_I",              resourceDictionary["TA2_I"] as Brush),
/*222*/new ImageLabel(218, "ARROWLEFT_I",        resourceDictionary["ARROWLEFT_I"] as Brush),
/*223*/new ImageLabel(219, "ARROWRIGHT_I",       resourceDictionary["ARROWRIGHT_I"] as Brush),
/*224*/new ImageLabel(220, "ARROWUP_I",          resourceDictionary["ARROWUP_I"] as Brush), 
/*225*/new ImageLabel(221, "ARROWDOWN_I",        resourceDictionary["ARROWDOWN_I"] as Brush),
/*226*/new ImageLabel(222, "VOLUMEUP_B",         resourceDictionary["VOLUMEUP_B"] as Brush),
/*227*/new ImageLabel(223, "VOLUMEDOWN_B",       resourceDictionary["VOLUMEDOWN_B"] as Brush),
/*228*/new ImageLabel(224, "VOLUMEUPBARS_B",     resourceDictionary["VOLUMEUPBARS_B"] as Brush),
/*229*/new ImageLabel(225, "VOLUMEDOWNBARS_B",   resourceDictionary["VOLUMEDOWNBARS_B"] as Brush),
/*230*/new ImageLabel(226, "NOHEADLIGHTRIGHT_I", resourceDictionary["NOHEADLIGHTRIGHT_I"] as Brush),
/*231*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush), // Note: blanks imply skipping that numer in the list
/*232*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush),
/*233*/new ImageLabel(227, "TWOTONE_B",         resourceDictionary["TWOTONE_B"] as Brush),
/*234*/new ImageLabel(228, "TRITONE_B",          resourceDictionary["TRITONE_B"] as Brush),
/*235*/new ImageLabel(229, "VIDEO_B",            resourceDictionary["VIDEO_B"] as Brush),
/*236*/new ImageLabel(230, "HOOD_B",             resourceDictionary["HOOD_B"] as Brush),
/*237*/new ImageLabel(231, "TRUNK_B",            resourceDictionary["TRUNK_B"] as Brush),
/*238*/new ImageLabel(232, "FAN_B",              resourceDictionary["FAN_B"] as Brush),
/*239*/new ImageLabel(233, "LOCK_B",             resourceDictionary["LOCK_B"] as Brush),
/*240*/new ImageLabel(234, "UNLOCK_B",           resourceDictionary["UNLOCK_B"] as Brush),
/*241*/new ImageLabel(254, "BLANK",              resourceDictionary["BLANK"] as Brush)
			};
		}
	}
}
