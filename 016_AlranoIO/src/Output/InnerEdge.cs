/*
 * Models an inner-edge light accessory as a list of lightheads plus per-location lists of output
 * helpers. Each lighthead has a position, size, colour, duty cycles and traffic-advisor settings;
 * each helper holds the corner, delay and phase for one bitmap index. The lighthead list comes
 * from a preset chosen by accessory id, from a byte record read by UpdateProperties, or from an
 * XML document read by LoadInnerEdge. Bytes writes the same record layout UpdateProperties reads,
 * taking each light's location, corner, delay and phase from the helper lists, or from BarMapping
 * under PortMappingTableKey when no list holds the index. Traffic-advisor queries join the helper
 * lists with the lighthead list by bitmap index, so both must be loaded before those queries give
 * results.
 */
namespace Alrano.IO.Output {
    using Enums;
    using Interfaces;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using WPF;
    using System.Xml.XPath;
    using System.Xml;
    using Alrano.Utilities.ExtensionMethods;

    public partial class InnerEdge : IAccessory, ILayout {
        #region private member Fields

        /// <summary>
        /// Upper bound, inclusive, of the Angle setter's range check: 359 passes and 360 throws.
        /// </summary>
        private const double MAXIMUM_ANGLE = 359d;

        /// <summary>
        /// Lower bound, inclusive, of the Angle range, so any negative value throws.
        /// </summary>
        private const double MINIMUM_ANGLE = 0d;

        /// <summary>
        /// Helpers for area lamps. Within this class only LoadOutputSequences fills it, from 'Area'
        /// parents, and GetOutputHelper searches it before every other list.
        /// </summary>
        private Collection<OutputHelper> _areaOutputCollection;

        /// <summary>
        /// Each helper list is created on first read by its property, so reading a list through its
        /// property never yields null; code inside the class goes through the properties for that
        /// reason.
        /// </summary>
        private Collection<OutputHelper> _frontCenterOutputCollection;

        private Collection<OutputHelper> _frontLowerOutputCollection;

        private Collection<OutputHelper> _frontUpperOutputCollection;

        /// <summary>
        /// Every constructor assigns this list: the first two directly, and the XML one through
        /// LoadInnerEdge, which replaces it with a new list on each call.
        /// </summary>
        private Collection<CoreLighthead> _lightheads;

        private Collection<OutputHelper> _rearCenterOutputCollection;

        private Collection<OutputHelper> _rearLowerOutputCollection;

        private Collection<OutputHelper> _rearUpperOutputCollection;

        /// <summary>
        /// Backing value of Angle. It starts at 0, so the constructor's assignment of 0 returns
        /// early in the setter without a range check.
        /// </summary>
        private double _angle;

        #endregion member fields

        #region Public Properties

        /// <summary>
        /// Creates its list on the first read. Callers may add to the returned list, and later
        /// reads return that same list.
        /// </summary>
        public Collection<OutputHelper> AreaOutputCollection {
            get {
                if (_areaOutputCollection == null) {
                    _areaOutputCollection = new Collection<OutputHelper>();
                }
                return _areaOutputCollection;
            }
        }

        public Collection<OutputHelper> FrontCenterOutputCollection {
            get {
                if (_frontCenterOutputCollection == null) {
                    _frontCenterOutputCollection = new Collection<OutputHelper>();
                }
                return _frontCenterOutputCollection;
            }
        }

        public Collection<OutputHelper> FrontLowerOutputCollection {
            get {
                if (_frontLowerOutputCollection == null) {
                    _frontLowerOutputCollection = new Collection<OutputHelper>();
                }
                return _frontLowerOutputCollection;
            }
        }

        public Collection<OutputHelper> FrontUpperOutputCollection {
            get {
                if (_frontUpperOutputCollection == null) {
                    _frontUpperOutputCollection = new Collection<OutputHelper>();
                }
                return _frontUpperOutputCollection;
            }
        }

        /// <summary>
        /// Decided by each lighthead's own TALocation, not by the helper lists. True when Front,
        /// FrontUpper or FrontCenter has a lamp count within the limits HasTrafficAdvisor checks.
        /// </summary>
        public bool HasFrontTrafficAdvisor {
            get {
                return HasTrafficAdvisor(TALocation.Front) || HasTrafficAdvisor(TALocation.FrontUpper) || HasTrafficAdvisor(TALocation.FrontCenter);
            }
        }

        /// <summary>
        /// Same test as the front property, applied to Rear, RearUpper and RearCenter.
        /// </summary>
        public bool HasRearTrafficAdvisor {
            get {
                return HasTrafficAdvisor(TALocation.Rear) || HasTrafficAdvisor(TALocation.RearUpper) || HasTrafficAdvisor(TALocation.RearCenter);
            }
        }

        /// <summary>
        /// True when a front or rear traffic advisor has lightheads to turn off while it runs.
        /// </summary>
        public bool HasTrafficAdvisorOffGroup {
            get {
                // Rebuilds both sides' advisor lists on every read, including each advisor's off
                // group, so the work grows with the number of lightheads. Only Front and Rear are
                // passed, and each of them gathers its centre and upper advisors too.
                return GetTrafficAdvisorCollection(TALocation.Front).Concat(GetTrafficAdvisorCollection(TALocation.Rear)).Any(ta => ta.OffGroupLightheadCollection.Count > 0);
            }
        }

        /// <summary>
        /// Returns the backing list as it is, with no lazy creation; every constructor sets it
        /// before this can be read.
        /// </summary>
        public Collection<CoreLighthead> Lightheads {
            get {
                return _lightheads;
            }
        }

        public Collection<OutputHelper> RearCenterOutputCollection {
            get {
                if (_rearCenterOutputCollection == null) {
                    _rearCenterOutputCollection = new Collection<OutputHelper>();
                }
                return _rearCenterOutputCollection;
            }
        }

        public Collection<OutputHelper> RearLowerOutputCollection {
            get {
                if (_rearLowerOutputCollection == null) {
                    _rearLowerOutputCollection = new Collection<OutputHelper>();
                }
                return _rearLowerOutputCollection;
            }
        }

        public Collection<OutputHelper> RearUpperOutputCollection {
            get {
                if (_rearUpperOutputCollection == null) {
                    _rearUpperOutputCollection = new Collection<OutputHelper>();
                }
                return _rearUpperOutputCollection;
            }
        }

        #endregion Public Properties

        #region IAccessory implementation

        /// <summary>
        /// Settable from outside. Bytes writes it as byte 0 of the record and UpdateProperties
        /// reads it back from there; InitializeLightheads switches on it to pick a preset.
        /// </summary>
        public AccessoryId AccessoryId {
            get;
            set;
        }

        /// <summary>
        /// Written as byte 1 of the record and copied as a byte into every TrafficAdvisor built by
        /// GetTrafficAdvisorCollection.
        /// </summary>
        public DeviceId DeviceId {
            get;
            private set;
        }

        /// <summary>
        /// Chooses the BarMapping table for the location, corner, delay and phase fallbacks. It is
        /// None for the RTX ids, and is set by the preset initialisers, by byte 2 of a record, or
        /// by the XML attribute.
        /// </summary>
        public PortMappingTableKey PortMappingTableKey {
            get;
            private set;
        }

        /// <summary>
        /// Serialises the accessory: three id bytes, the bytes from BuildSimulatorPositionBytes,
        /// the per-light record length 22, then one record per lighthead in list order. Each 16-bit
        /// value goes out low byte first, so Left 300 becomes 0x2C then 0x01. Left and Top are
        /// written as absolute values, so a Left of -300 goes out the same as 300.
        /// </summary>
        public Collection<byte> Bytes()
        {
            Collection<byte> retval = new Collection<byte>();
            retval.Add((byte)AccessoryId);
            retval.Add((byte)DeviceId);
            retval.Add((byte)PortMappingTableKey);
            retval.AddRange(this.BuildSimulatorPositionBytes());
            // Record length, which UpdateProperties reads from byte 7 to step from one light to
            // the next. It must equal the bytes each light writes below: 18 fixed bytes plus 4
            // helper bytes.
            retval.Add(22);

            foreach (var light in Lightheads) {
                // Low then high byte of |Left|. Only 16 bits fit, and UpdateProperties resets any
                // value read back above 5000 to 0.
                retval.Add((byte)(Math.Abs(light.Left) & 0xff));
                retval.Add((byte)(Math.Abs(light.Left) >> 8));
                retval.Add((byte)(Math.Abs(light.Top) & 0xff));
                retval.Add((byte)(Math.Abs(light.Top) >> 8));
                // One byte each, so only the low 8 bits of width and height are kept. The presets
                // use 50 by 30 and 50 by 20, which fit.
                retval.Add((byte)light.Width);
                retval.Add((byte)light.Height);
                // Angle as a 16-bit value, low byte first: 270 is 0x10E and goes out as 0x0E, then
                // 0x01.
                retval.Add((byte)(Convert.ToInt32(light.Angle) & 0xff));
                retval.Add((byte)(Convert.ToInt32(light.Angle) >> 8));
                retval.Add((byte)light.Color);
                retval.Add(light.BitmapIndex);
                retval.Add(light.FlashingMaximumDutyCycle);
                retval.Add(light.SteadyMaximumDutyCycle);
                retval.Add(light.LowPowerDutyCycle);
                retval.Add(light.EceLowPowerDutyCycle);
                // A LightingGroup of -1 becomes 255 through the cast in the default unchecked
                // context, and UpdateProperties maps 255 back to -1, so the value survives the
                // round trip.
                retval.Add((byte)light.LightingGroup);
                retval.Add(light.DualPortIndex);
                retval.Add((byte)light.LightType);
                retval.Add((byte)light.TALocation);
                // GetOutputHelper builds a default helper when no list holds the index, so it
                // returns an object for every light. The four bytes below are therefore written
                // each time, making every record 22 bytes.
                OutputHelper helper = GetOutputHelper(light.BitmapIndex);
                if (helper != null) {
                    // The location comes from GetLightheadLocation, which searches the helper
                    // lists and then BarMapping. UpdateProperties uses this byte to pick the list
                    // it rebuilds the helper into.
                    retval.Add((byte)GetLightheadLocation(light.BitmapIndex));
                    // Corner as 0 or 1, then delay and phase as single bytes. These are record
                    // offsets 19 to 21, which UpdateProperties passes to CreateOutputHelper.
                    retval.Add(helper.Corner ? (byte)1 : (byte)0);
                    retval.Add((byte)helper.Delay);
                    retval.Add((byte)helper.Phase);
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns the bitmap indices of non-corner helpers at one location whose index also
        /// matches a lighthead. Front maps to the lower front list and Rear to the lower rear list;
        /// Area and any value outside the six named cases use the area list.
        /// </summary>
        public Collection<byte> GetBitmapIndexCollection(BarLocation position)
        {
            Collection<OutputHelper> collection = new Collection<OutputHelper>();
            switch (position) {
                case BarLocation.Front:
                    collection = FrontLowerOutputCollection;
                    break;
                case BarLocation.FrontCenter:
                    collection = FrontCenterOutputCollection;
                    break;
                case BarLocation.FrontUpper:
                    collection = FrontUpperOutputCollection;
                    break;
                case BarLocation.RearCenter:
                    collection = RearCenterOutputCollection;
                    break;
                case BarLocation.RearUpper:
                    collection = RearUpperOutputCollection;
                    break;
                case BarLocation.Rear:
                    collection = RearLowerOutputCollection;
                    break;
                default:
                    collection = AreaOutputCollection;
                    break;
            }

            // The join yields an index once for each lighthead that carries it. An index shared by
            // several lightheads, as in the duo layout's upper row, repeats until RemoveDuplicates
            // is applied. Corner helpers never contribute, even when a lighthead matches them.
            return new Collection<byte>(
                (from outputHelper in collection
                 from light in Lightheads
                 where light.BitmapIndex == outputHelper.BitmapIndex && outputHelper.Corner == false
                 select light.BitmapIndex).RemoveDuplicates().ToList());
        }

        /// <summary>
        /// Applies a record in the layout Bytes writes. An empty list changes nothing. Exactly five
        /// bytes update only Left and Top from bytes 1 to 4. Any other length is read as a full
        /// record with an eight-byte header: ids at 0 to 2, Left at 3 and 4, Top at 5 and 6, and
        /// the per-light length at 7.
        /// </summary>
        public void UpdateProperties(Collection<byte> bytes)
        {
            if (bytes.Count == 0) {
                return;
            }
            if (bytes.Count == 5) {
                // Little-endian: bytes 1 and 2 holding 0x2C and 0x01 give (1 << 8) + 44 = 300.
                Left = (bytes[2] << 8) + bytes[1];
                Top = (bytes[4] << 8) + bytes[3];
                return;
            }
            // Light records start right after the eight header bytes.
            int j = 8;
            AccessoryId = (AccessoryId)bytes[0];
            DeviceId = (DeviceId)bytes[1];
            PortMappingTableKey = (PortMappingTableKey)bytes[2];
            Left = (bytes[4] << 8) + bytes[3];
            Top = (bytes[6] << 8) + bytes[5];
            // Per-light record length as written by Bytes. The loop steps by it and reads record
            // offsets up to 17, or up to 21 when it is 22.
            int length = bytes[7];

            // Lights and helpers are appended to what the instance already holds, so calling this
            // again on a loaded accessory adds to its lists.
            for (int i = j; i < bytes.Count; i += length) {
                // Record offsets mirror Bytes. Offset 9 is the bitmap index passed to the
                // constructor. Offset 14 is the lighting group, with 255 standing for -1. Offset
                // 17 is the traffic-advisor location.
                var light = new CoreLighthead(bytes[i + 9], OutputType.Led) {
                    Left = (bytes[i + 1] << 8) + bytes[i],
                    Top = (bytes[i + 3] << 8) + bytes[i + 2],
                    Width = bytes[i + 4],
                    Height = bytes[i + 5],
                    Angle = (bytes[i + 7] << 8) + bytes[i + 6],
                    Color = (LightheadColors)bytes[i + 8],
                    FlashingMaximumDutyCycle = bytes[i + 10],
                    SteadyMaximumDutyCycle = bytes[i + 11],
                    LowPowerDutyCycle = bytes[i + 12],
                    EceLowPowerDutyCycle = bytes[i + 13],
                    LightingGroup = !bytes[i + 14].Equals(255) ? bytes[i + 14] : -1,
                    DualPortIndex = bytes[i + 15],
                    LightType = (LightType)bytes[i + 16],
                    TALocation = (TALocation)bytes[i + 17]
                };
                Lightheads.Add(light);
                // Only 22-byte records carry location, corner, delay and phase. Shorter records
                // create no helpers, so later lookups for those lights fall back to BarMapping in
                // GetOutputHelper.
                if (length == 22) {
                    var lightheadLocation = (BarLocation)bytes[i + 18];
                    // Bytes 19 to 21 are corner, delay and phase. A location outside
                    // CreateOutputHelper's six cases creates no helper.
                    CreateOutputHelper(lightheadLocation, light.BitmapIndex, new Collection<byte>(bytes.GetRange(i + 19, 3).ToList()));
                }
                // The light is already in the list, so this reset changes the stored lighthead:
                // 6000 becomes 0, while 5000 stays.
                if (light.Left > 5000) {
                    light.Left = 0;
                }
                if (light.Top > 5000) {
                    light.Top = 0;
                }
            }
        }

        #endregion IAccessory implementation

        #region ILayout implementation

        /// <summary>
        /// An equal value returns before the range check, so assigning the current angle never
        /// throws. Any other value outside 0 to 359 inclusive throws ArgumentOutOfRangeException
        /// and leaves the angle unchanged.
        /// </summary>
        public double Angle {
            get { return _angle; }
            set {
                if (value == _angle) {
                    return;
                }
                if (value < MINIMUM_ANGLE || value > MAXIMUM_ANGLE) {
                    throw new ArgumentOutOfRangeException(Properties.Strings.AngleParameter, Properties.Strings.AngleErrorMessage);
                }
                _angle = value;
            }
        }

        public int Height {
            get;set;
        }

        /// <summary>
        /// Left and Top are the only layout values a record carries; UpdateProperties sets them,
        /// and it never sets Width, Height or Angle.
        /// </summary>
        public int Left {
            get;set;
        }

        public int Top {
            get; set;
        }

        public int Width {
            get; set;
        }

        #endregion ILayout implementation

        #region Constructor(s)
        /// <summary>
        /// Builds a preset from the accessory id: it sets the ids, zeroes the layout, creates the
        /// list and fills it through InitializeLightheads. The list must exist before that call
        /// because the initialisers add to it. An id with no case throws ArgumentException from the
        /// constructor.
        /// </summary>
        public InnerEdge(AccessoryId accessoryId, DeviceId deviceId)
        {
            DeviceId = deviceId;
            AccessoryId = accessoryId;
            PortMappingTableKey = PortMappingTableKey.None;
            Angle = 0d;
            Height = 0;
            Left = 0;
            Top = 0;
            Width = 0;
            _lightheads = new ObservableCollection<CoreLighthead>();

            InitializeLightheads();
        }

        /// <summary>
        /// The list is created first because UpdateProperties appends to it. Ids and layout come
        /// only from the record, so an empty record leaves them at their type defaults and the list
        /// empty.
        /// </summary>
        public InnerEdge(Collection<byte> bytes)
        {
            _lightheads = new ObservableCollection<CoreLighthead>();
            UpdateProperties(bytes);
        }

        /// <summary>
        /// No list is created here because LoadInnerEdge assigns a new one before reading.
        /// </summary>
        public InnerEdge(IXPathNavigable xmlPath)
        {
            LoadInnerEdge(xmlPath);
        }
        #endregion

        #region class methods
        /// <summary>
        /// Builds one helper from three bytes: a nonzero first byte means corner, then delay and
        /// phase are cast from the next two bytes. A null collection adds nothing. A helper for a
        /// location outside the six cases below is built and then dropped. The collection needs at
        /// least three bytes.
        /// </summary>
        public void CreateOutputHelper(BarLocation lightheadLocation, byte bitmapIndex, Collection<byte> collection)
        {
            if (collection == null) {
                return;
            }
            var helper = new OutputHelper {
                BitmapIndex = bitmapIndex,
                Corner = Convert.ToBoolean(collection[0]),
                Delay = (Delay)collection[1],
                Phase = (Phase)collection[2]
            };

            // Front and Rear go to the lower lists, the same mapping GetBitmapIndexCollection and
            // GetLightheadLocation use, so a round trip through Bytes puts a helper back where it
            // was found.
            switch (lightheadLocation) {
                case BarLocation.FrontCenter:
                    FrontCenterOutputCollection.Add(helper);
                    break;
                case BarLocation.Front:
                    FrontLowerOutputCollection.Add(helper);
                    break;
                case BarLocation.FrontUpper:
                    FrontUpperOutputCollection.Add(helper);
                    break;
                case BarLocation.RearCenter:
                    RearCenterOutputCollection.Add(helper);
                    break;
                case BarLocation.Rear:
                    RearLowerOutputCollection.Add(helper);
                    break;
                case BarLocation.RearUpper:
                    RearUpperOutputCollection.Add(helper);
                    break;
            }
        }

        /// <summary>
        /// Maps each index, in input order, to the first lighthead that carries it. First throws
        /// InvalidOperationException when no lighthead matches, which the indices from
        /// GetTABitmapIndexCollection avoid because they are taken from this list. A repeated index
        /// yields the same lighthead again.
        /// </summary>
        [SuppressMessage(Frmwk.FxCopCategories.Design, Frmwk.FxCopRules.CA1062_ValidateArgumentsOfPublicMethods, Justification = Frmwk.FxCopJustifications.ArgumentNotNull)]
        private Collection<CoreLighthead> GetLightheadCollection(Collection<byte> bitmapCollection)
        {
            var LightheadCollection = new Collection<CoreLighthead>();
            foreach (var bitmap in bitmapCollection) {
                LightheadCollection.Add(Lightheads.First(light => light.BitmapIndex == bitmap));
            }
            return LightheadCollection;
        }

        /// <summary>
        /// Searches the helper lists in a fixed order (FrontCenter, Front, FrontUpper, RearCenter,
        /// Rear, RearUpper) and returns the first that holds the index. The area list is not
        /// searched. When no list holds it, BarMapping decides by PortMappingTableKey.
        /// </summary>
        [SuppressMessage(Frmwk.FxCopCategories.Design, Frmwk.FxCopRules.CA1062_ValidateArgumentsOfPublicMethods, Justification = Frmwk.FxCopJustifications.ArgumentNotNull)]
        public BarLocation GetLightheadLocation(byte bitmap)
        {
            if (FrontCenterOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return BarLocation.FrontCenter;
            }
            if (FrontLowerOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return BarLocation.Front;
            }
            if (FrontUpperOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return BarLocation.FrontUpper;
            }
            if (RearCenterOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return BarLocation.RearCenter;
            }
            if (RearLowerOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return BarLocation.Rear;
            }
            if (RearUpperOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return BarLocation.RearUpper;
            }

            return BarMapping.GetLightheadLocation(PortMappingTableKey, bitmap);
        }

        /// <summary>
        /// Returns the first helper for the index, searching the area list first and then the order
        /// GetLightheadLocation uses. When none is found, it builds a helper with no corner,
        /// Delay.None and Phase.Zero. If BarMapping has a group for the current key, that helper is
        /// filled from the group's corner list, delay and phase. A built helper is not added to any
        /// list.
        /// </summary>
        [SuppressMessage(Frmwk.FxCopCategories.Design, Frmwk.FxCopRules.CA1062_ValidateArgumentsOfPublicMethods, Justification = Frmwk.FxCopJustifications.ArgumentNotNull)]
        private OutputHelper GetOutputHelper(byte bitmap)
        {
            if (AreaOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return AreaOutputCollection.First(output => output.BitmapIndex == bitmap);
            }
            if (FrontCenterOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return FrontCenterOutputCollection.First(output => output.BitmapIndex == bitmap);
            }
            if (FrontLowerOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return FrontLowerOutputCollection.First(output => output.BitmapIndex == bitmap);
            }
            if (FrontUpperOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return FrontUpperOutputCollection.First(output => output.BitmapIndex == bitmap);
            }
            if (RearCenterOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return RearCenterOutputCollection.First(output => output.BitmapIndex == bitmap);
            }
            if (RearLowerOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return RearLowerOutputCollection.First(output => output.BitmapIndex == bitmap);
            }
            if (RearUpperOutputCollection.Exists(output => output.BitmapIndex == bitmap)) {
                return RearUpperOutputCollection.First(output => output.BitmapIndex == bitmap);
            }

            // These defaults are what Bytes writes for a light that neither the helper lists nor
            // BarMapping know.
            var lightheadHelper = new OutputHelper(){BitmapIndex = bitmap, Corner = false, Delay = Delay.None, Phase = Phase.Zero };

            // Only a key with a mapping group is looked up. Otherwise the defaults above stand, so
            // the corner, delay and phase calls are not reached with an unmapped key.
            if (BarMapping.MappingGroups.Exists(mappingGroup => mappingGroup.MappingId == PortMappingTableKey)) {
                var corners = BarMapping.GetCornerMapping(PortMappingTableKey);
                lightheadHelper.Corner = corners.Contains(bitmap);
                lightheadHelper.Delay = BarMapping.GetDelayByLocation(PortMappingTableKey, bitmap);
                lightheadHelper.Phase = BarMapping.GetPhaseByLocation(PortMappingTableKey, bitmap);

                if ((byte)lightheadHelper.Phase == 0) {
                    lightheadHelper.Phase = Phase.Zero;
                }
            }
            return lightheadHelper;
        }

        /// <summary>
        /// Maps the advisor location to a bar location; Rear, None and any value outside the five
        /// named cases use the rear lower list. From that location's non-corner indices it keeps
        /// those whose lighthead is of type TrafficAdvisor or DualPortTrafficAdvisor.
        /// </summary>
        [SuppressMessage(Frmwk.FxCopCategories.Design, Frmwk.FxCopRules.CA1062_ValidateArgumentsOfPublicMethods, Justification = Frmwk.FxCopJustifications.ArgumentNotNull)]
        public Collection<byte> GetTABitmapIndexCollection(TALocation position)
        {
            var trafficAdvisorBitmapColleciton = new Collection<byte>();
            switch (position) {
                case TALocation.Front:
                    trafficAdvisorBitmapColleciton = GetBitmapIndexCollection(BarLocation.Front);
                    break;
                case TALocation.FrontCenter:
                    trafficAdvisorBitmapColleciton = GetBitmapIndexCollection(BarLocation.FrontCenter);
                    break;
                case TALocation.FrontUpper:
                    trafficAdvisorBitmapColleciton = GetBitmapIndexCollection(BarLocation.FrontUpper);
                    break;
                case TALocation.RearUpper:
                    trafficAdvisorBitmapColleciton = GetBitmapIndexCollection(BarLocation.RearUpper);
                    break;
                case TALocation.RearCenter:
                    trafficAdvisorBitmapColleciton = GetBitmapIndexCollection(BarLocation.RearCenter);
                    break;
                default:
                    trafficAdvisorBitmapColleciton = GetBitmapIndexCollection(BarLocation.Rear);
                    break;
            }
            // No duplicate removal here: an index shared by two advisor lightheads appears twice,
            // and GetLightheadCollection then returns the first of them twice.
            return new Collection<byte>(
                (from bitmap in trafficAdvisorBitmapColleciton
                from light in Lightheads
                where light.BitmapIndex == bitmap && (light.LightType == LightType.TrafficAdvisor || light.LightType == LightType.DualPortTrafficAdvisor)
                select light.BitmapIndex).ToList());
        }

        /// <summary>
        /// For Front or Rear, gathers up to three advisors in the order lower, centre, upper, each
        /// only when its index list is not empty. Any other location returns an empty collection.
        /// Every advisor carries the accessory's device id as a byte.
        /// </summary>
        public Collection<TrafficAdvisor> GetTrafficAdvisorCollection(TALocation location)
        {
            var retval = new Collection<TrafficAdvisor>();
            if (location == TALocation.Rear) {
                var rearCollection = GetTABitmapIndexCollection(TALocation.Rear);
                var rearCenterCollection = GetTABitmapIndexCollection(TALocation.RearCenter);
                var rearUpperCollection = GetTABitmapIndexCollection(TALocation.RearUpper);
                if (rearCollection.Count > 0) {
                    retval.Add(new TrafficAdvisor { Location = TALocation.Rear, LightheadCollection = GetLightheadCollection(rearCollection), DeviceId = (byte)DeviceId });
                }
                if (rearCenterCollection.Count > 0) {
                    retval.Add(new TrafficAdvisor { Location = TALocation.RearCenter, LightheadCollection = GetLightheadCollection(rearCenterCollection), DeviceId = (byte)DeviceId });
                }
                if (rearUpperCollection.Count > 0) {
                    retval.Add(new TrafficAdvisor { Location = TALocation.RearUpper, LightheadCollection = GetLightheadCollection(rearUpperCollection), DeviceId = (byte)DeviceId });
                }
            }
            else if (location == TALocation.Front) {
                var frontCollection = GetTABitmapIndexCollection(TALocation.Front);
                var frontCenterCollection = GetTABitmapIndexCollection(TALocation.FrontCenter);
                var frontUpperCollection = GetTABitmapIndexCollection(TALocation.FrontUpper);

                if (frontCollection.Count > 0) {
                    retval.Add(new TrafficAdvisor { Location = TALocation.Front, LightheadCollection = GetLightheadCollection(frontCollection), DeviceId = (byte)DeviceId });
                }
                if (frontCenterCollection.Count > 0) {
                    retval.Add(new TrafficAdvisor { Location = TALocation.FrontCenter, LightheadCollection = GetLightheadCollection(frontCenterCollection), DeviceId = (byte)DeviceId });
                }
                if (frontUpperCollection.Count > 0) {
                    retval.Add(new TrafficAdvisor { Location = TALocation.FrontUpper, LightheadCollection = GetLightheadCollection(frontUpperCollection), DeviceId = (byte)DeviceId });
                }
            }
            // Off groups are computed only after all advisors for the side exist. Each one comes
            // from TrafficAdvisor.GetOffGroup, applied to the advisor's own lightheads and the
            // full list.
            foreach (var trafficAdvisor in retval) {
                trafficAdvisor.OffGroupLightheadCollection = TrafficAdvisor.GetOffGroup(trafficAdvisor.LightheadCollection, Lightheads);
            }
            return retval;
        }

        /// <summary>
        /// Counts lightheads whose own TALocation equals the position and accepts a count from
        /// Constants.MINIMUM_LAMP_COUNT to MAXIMUM_LAMP_COUNT, both inclusive. The query runs once
        /// for the lower bound and, when that passes, again for the upper bound.
        /// </summary>
        bool HasTrafficAdvisor(TALocation position)
        {
            var advisorCount = from lighthead in Lightheads
                               where lighthead.TALocation == position
                               select lighthead;
            if (advisorCount.Count() < Constants.MINIMUM_LAMP_COUNT || advisorCount.Count() > Constants.MAXIMUM_LAMP_COUNT) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the preset by accessory id; the three XLP duo ids share one layout. The fourteen
        /// RTX ids leave the list empty and the key at None. Any other id throws ArgumentException
        /// naming the id.
        /// </summary>
        [SuppressMessage(Frmwk.FxCopCategories.Design, Frmwk.FxCopRules.CA1031_DoNotCatchGeneralExceptionTypes)]
        void InitializeLightheads()
        {
            switch (AccessoryId) {
                case AccessoryId.InnerEdgeForwardLowProfileThreeLed:
                    InitializeInnerEdgeForwardLowProfileThreeLed();
                    break;
                case AccessoryId.InnerEdgeForwardTenLampTirThree:
                    InitializeInnerEdgeForwardTenLampTirThree();
                    break;
                case AccessoryId.InnerEdgeXLPDuoLed:
                case AccessoryId.InnerEdgeXLPDuoLedDriver:
                case AccessoryId.InnerEdgeXLPDuoLedPassenger:
                    InitializeInnerEdgeDuo();
                    break;
                case AccessoryId.RTXInnerEdgeSoloLed10Lower:
                case AccessoryId.RTXInnerEdgeSoloLed8aUpper:
                case AccessoryId.RTXInnerEdgeSoloLed8aLower:
                case AccessoryId.RTXInnerEdgeSoloLed8bUpper:
                case AccessoryId.RTXInnerEdgeSoloLed8bLower:
                case AccessoryId.RTXInnerEdgeSoloLed6Upper:
                case AccessoryId.RTXInnerEdgeSoloLed6Lower:
                case AccessoryId.RTXInnerEdgeDuoLed10Lower:
                case AccessoryId.RTXInnerEdgeDuoLed8aUpper:
                case AccessoryId.RTXInnerEdgeDuoLed8aLower:
                case AccessoryId.RTXInnerEdgeDuoLed8bUpper:
                case AccessoryId.RTXInnerEdgeDuoLed8bLower:
                case AccessoryId.RTXInnerEdgeDuoLed6Upper:
                case AccessoryId.RTXInnerEdgeDuoLed6Lower:
                    break;
                default:
                    throw new ArgumentException(string.Format("Missing {0}; InitializeLightheads", AccessoryId));
            }
        }

        /// <summary>
        /// Ten lamps in one row at Top 14, each 50 by 30, with Left from 20 in steps of 56 up to
        /// 524. Ports 9, 6, 5 and 7 are red warning lamps; 11 and 12 are white area lamps with
        /// steady 10 and low power 4; 8, 2, 1 and 0 are blue warning lamps. Sets the ten-lamp key
        /// used by the BarMapping fallbacks.
        /// </summary>
        void InitializeInnerEdgeForwardLowProfileThreeLed()
        {
            PortMappingTableKey = PortMappingTableKey.InnerEdgeTen;
            _lightheads.Add(new CoreLighthead(9, OutputType.Led) {
                Left = 20, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(6, OutputType.Led) {
                Left = 76, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(5, OutputType.Led) {
                Left = 132, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(7, OutputType.Led) {
                Left = 188, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(11, OutputType.Led) {
                Left = 244, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 10, LowPowerDutyCycle = 4, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Area });
            _lightheads.Add(new CoreLighthead(12, OutputType.Led) {
                Left = 300, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 10, LowPowerDutyCycle = 4, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Area });
            _lightheads.Add(new CoreLighthead(8, OutputType.Led) {
                Left = 356, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(2, OutputType.Led) {
                Left = 412, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(1, OutputType.Led) {
                Left = 468, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(0, OutputType.Led) {
                Left = 524, Top = 14, Width = 50, Height = 30, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
        }

        /// <summary>
        /// Ten TIR3 lamps on the ten-lamp mapping, ports and colours as the low profile bar: red
        /// warning lamps, two white area lamps, then blue warning lamps, each 50 by 30 at a 56-unit
        /// pitch.
        /// </summary>
        void InitializeInnerEdgeForwardTenLampTirThree()
        {
            PortMappingTableKey = PortMappingTableKey.InnerEdgeTen;
            // Bitmap index per position, left to right. Positions 4 and 5 (ports 11 and 12) are
            // the area lamps, 0 to 3 are red and 6 to 9 are blue; position 9 sits at Left 20 + 56
            // × 9 = 524.
            byte[] bitmaps = { 9, 6, 5, 7, 11, 12, 8, 2, 1, 0 };
            for (int i = 0; i < bitmaps.Length; i++) {
                // Area lamps differ from the rest in colour, light type, steady duty cycle 10 and
                // low power 4; red and blue lamps use 4 and 1.
                bool area = i == 4 || i == 5;
                _lightheads.Add(new CoreLighthead(bitmaps[i], OutputType.Led) {
                    Left = 20 + 56 * i, Top = 14, Width = 50, Height = 30, Angle = 0, DualPortIndex = 255,
                    Color = area ? LightheadColors.White : i < 4 ? LightheadColors.Red : LightheadColors.Blue,
                    FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = area ? (byte)10 : (byte)4, LowPowerDutyCycle = area ? (byte)4 : (byte)1, EceLowPowerDutyCycle = 4,
                    TALocation = TALocation.None, LightingGroup = -1, LightType = area ? LightType.Area : LightType.Warning });
            }
        }

        /// <summary>
        /// Clears the list, then builds two rows of twelve lamps, each 50 by 20, from Left 20 in
        /// steps of 56 up to 636. The lower row at Top 29 has six red then six blue warning lamps
        /// on ports 0 to 4, 11, 12 and 5 to 9. The upper row at Top 8 has white warning lamps.
        /// </summary>
        void InitializeInnerEdgeDuo()
        {
            _lightheads.Clear();
            PortMappingTableKey = PortMappingTableKey.InnerEdgeDuo;
            _lightheads.Add(new CoreLighthead(0, OutputType.Led) {
                Left = 20, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(1, OutputType.Led) {
                Left = 76, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(2, OutputType.Led) {
                Left = 132, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(3, OutputType.Led) {
                Left = 188, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(4, OutputType.Led) {
                Left = 244, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(11, OutputType.Led) {
                Left = 300, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Red, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(12, OutputType.Led) {
                Left = 356, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(5, OutputType.Led) {
                Left = 412, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(6, OutputType.Led) {
                Left = 468, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(7, OutputType.Led) {
                Left = 524, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(8, OutputType.Led) {
                Left = 580, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(9, OutputType.Led) {
                Left = 636, Top = 29, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.Blue, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            // Upper-row lamps share ports in threes (10, 13, 14, 15). A lookup by bitmap index, as
            // in GetLightheadCollection or GetOutputHelper, therefore finds only the first lamp of
            // each trio, and GetBitmapIndexCollection reports each port once.
            _lightheads.Add(new CoreLighthead(10, OutputType.Led) {
                Left = 20, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(10, OutputType.Led) {
                Left = 76, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(10, OutputType.Led) {
                Left = 132, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(13, OutputType.Led) {
                Left = 188, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(13, OutputType.Led) {
                Left = 244, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(13, OutputType.Led) {
                Left = 300, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(14, OutputType.Led) {
                Left = 356, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(14, OutputType.Led) {
                Left = 412, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(14, OutputType.Led) {
                Left = 468, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(15, OutputType.Led) {
                Left = 524, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(15, OutputType.Led) {
                Left = 580, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
            _lightheads.Add(new CoreLighthead(15, OutputType.Led) {
                Left = 636, Top = 8, Width = 50, Height = 20, Angle = 0, Color = LightheadColors.White, DualPortIndex = 255,
                FlashingMaximumDutyCycle = 10, SteadyMaximumDutyCycle = 4, LowPowerDutyCycle = 1, EceLowPowerDutyCycle = 4,
                TALocation = TALocation.None, LightingGroup = -1, LightType = LightType.Warning });
        }

        /// <summary>
        /// Replaces the lighthead list, reads ids from the root element's attributes, then loads
        /// lightheads from Output elements and helpers from OutputInfo elements. Only an
        /// XmlDocument argument is read. The helper lists are appended to, not cleared.
        /// </summary>
        [SuppressMessage(Frmwk.FxCopCategories.Design, Frmwk.FxCopRules.CA1062_ValidateArgumentsOfPublicMethods, Justification = Frmwk.FxCopJustifications.ArgumentNotNull)]
        public void LoadInnerEdge(IXPathNavigable xmlPath)
        {
            _lightheads = new ObservableCollection<CoreLighthead>();
            var xmlDoc = xmlPath as XmlDocument;

            XmlAttributeCollection attributes = xmlDoc.DocumentElement.Attributes;
            // Layout adjustment applies only when the document has no SequenceInformation element
            // anywhere under the root.
            bool isAdjustable = (xmlDoc.DocumentElement.GetElementsByTagName(enXMLNodeName.SequenceInformation.ToString()).Count == 0);

            // A missing DeviceId attribute gives the fixed default 0x19. A present one is parsed
            // as an invariant-culture integer and cast to a byte, which keeps its low 8 bits.
            DeviceId = (DeviceId)(attributes.GetNamedItem(enXMLNodeName.DeviceId.ToString()) != null ? (byte)int.Parse(attributes[enXMLNodeName.DeviceId.ToString()].Value, CultureInfo.InvariantCulture) : 0x19);
            // A missing key reads as 255. If the enum does not define the resulting value,
            // BxrMappedSequence is used instead.
            PortMappingTableKey = (PortMappingTableKey)(attributes.GetNamedItem(enXMLNodeName.PortMappingTableKey.ToString()) != null ? int.Parse(attributes[enXMLNodeName.PortMappingTableKey.ToString()].Value, CultureInfo.InvariantCulture) : 255);
            if (Enum.IsDefined(typeof(PortMappingTableKey), PortMappingTableKey) == false) {
                PortMappingTableKey = PortMappingTableKey.BxrMappedSequence;
            }

            // Process Outputs
            foreach (XmlNode node in xmlDoc.GetElementsByTagName(enXMLNodeName.Output.ToString())) {
                // Only Output elements whose direct parent is Outputs become lightheads; Output
                // elements elsewhere in the document are skipped. Document order sets list order,
                // which matters because each light's layout adjustment refers to the one before
                // it.
                if (node.ParentNode.Name == enXMLNodeName.Outputs.ToString()) {
                    LoadLightheadOutputs(node, isAdjustable);
                }
            }
            // Process Sequences
            foreach (XmlNode node in xmlDoc.GetElementsByTagName(enXMLNodeName.OutputInfo.ToString())) {
                // Sequences load after every lighthead, and each helper goes to a list chosen by
                // its parent element's name.
                LoadOutputSequences(node);
            }
        }

        /// <summary>
        /// Builds one lighthead from an Output element's attributes, using a default for each one
        /// that is missing: bitmap index 255, angle 0, colour 0, no advisor location, lighting
        /// group -1, dual port 255, duty cycles 10, 4, 1 and 4, and light type 0.
        /// </summary>
        void LoadLightheadOutputs(XmlNode outputNode, bool adjustLightheadLayout)
        {
            var output = new CoreLighthead(outputNode.Attributes.GetNamedItem(enXMLNodeName.LampMapping.ToString()) != null
                ? (byte)int.Parse(outputNode.Attributes[enXMLNodeName.LampMapping.ToString()].Value, CultureInfo.InvariantCulture)
                : (byte)255, OutputType.Led);
            output.Angle = (outputNode.Attributes.GetNamedItem(enXMLNodeName.Angle.ToString()) != null ? int.Parse(outputNode.Attributes[enXMLNodeName.Angle.ToString()].Value, CultureInfo.InvariantCulture) : 0);
            output.Color = (LightheadColors)(outputNode.Attributes.GetNamedItem(enXMLNodeName.Color.ToString()) != null ? int.Parse(outputNode.Attributes[enXMLNodeName.Color.ToString()].Value, CultureInfo.InvariantCulture) : 0);
            // The Rectangle text keeps only digits, commas and minus signs before splitting, so
            // '{X=12,Y=-3,Width=50,Height=30}' becomes '12,-3,50,30'. A missing attribute gives
            // four zeros.
            string[] layout = Regex.Replace(outputNode.Attributes.GetNamedItem(enXMLNodeName.Rectangle.ToString()) != null ? outputNode.Attributes[enXMLNodeName.Rectangle.ToString()].Value : "{X=0,Y=0,Width=0,Height=0}", @"[^\d\,\-]", "").Split(',');
            output.Left = int.Parse(layout[0], CultureInfo.InvariantCulture);
            output.Top = int.Parse(layout[1], CultureInfo.InvariantCulture);
            output.Width = int.Parse(layout[2], CultureInfo.InvariantCulture);
            output.Height = int.Parse(layout[3], CultureInfo.InvariantCulture);
            if (outputNode.Attributes.GetNamedItem(enXMLNodeName.TALight.ToString()) == null) {
                output.TALocation = TALocation.None;
            }
            else {
                output.TALocation = (TALocation)int.Parse(outputNode.Attributes[enXMLNodeName.TALight.ToString()].Value, CultureInfo.InvariantCulture);
    }
            // The Duo attribute supplies the lighting group, and -1 is used when it is absent.
            output.LightingGroup = outputNode.Attributes.GetNamedItem(enXMLNodeName.Duo.ToString()) != null ? int.Parse(outputNode.Attributes[enXMLNodeName.Duo.ToString()].Value, CultureInfo.InvariantCulture) : -1;
            // Integer values are cast to byte, so only their low 8 bits are kept. The duty-cycle
            // attributes below are parsed directly as bytes, so their text must be 0 to 255.
            output.DualPortIndex = outputNode.Attributes.GetNamedItem(enXMLNodeName.DualPortIndex.ToString()) != null ? (byte)int.Parse(outputNode.Attributes[enXMLNodeName.DualPortIndex.ToString()].Value, CultureInfo.InvariantCulture) : (byte)255;
            output.FlashingMaximumDutyCycle = outputNode.Attributes.GetNamedItem(enXMLNodeName.FlashingMaximumDutyCycle.ToString()) != null ? byte.Parse(outputNode.Attributes[enXMLNodeName.FlashingMaximumDutyCycle.ToString()].Value, CultureInfo.InvariantCulture) : (byte)10;
            output.SteadyMaximumDutyCycle = outputNode.Attributes.GetNamedItem(enXMLNodeName.SteadyMaximumDutyCycle.ToString()) != null ? byte.Parse(outputNode.Attributes[enXMLNodeName.SteadyMaximumDutyCycle.ToString()].Value, CultureInfo.InvariantCulture) : (byte)4;
            output.LowPowerDutyCycle = outputNode.Attributes.GetNamedItem(enXMLNodeName.LowPowerDutyCycle.ToString()) != null ? byte.Parse(outputNode.Attributes[enXMLNodeName.LowPowerDutyCycle.ToString()].Value, CultureInfo.InvariantCulture) : (byte)1;
            output.EceLowPowerDutyCycle = outputNode.Attributes.GetNamedItem(enXMLNodeName.EceLowPowerDutyCycle.ToString()) != null ? byte.Parse(outputNode.Attributes[enXMLNodeName.EceLowPowerDutyCycle.ToString()].Value, CultureInfo.InvariantCulture) : (byte)4;
            output.LightType = (LightType)(outputNode.Attributes.GetNamedItem(enXMLNodeName.LightType.ToString()) != null ? int.Parse(outputNode.Attributes[enXMLNodeName.LightType.ToString()].Value, CultureInfo.InvariantCulture) : 0);

            // The last lighthead already in the list, or the new one itself when the list is
            // empty, is the reference AdjustLayout receives.
            CoreLighthead priorLighthead = Lightheads.Count > 0 ? Lightheads[Lightheads.Count - 1] : output;
            if (adjustLightheadLayout) {
                // Runs before the light is added, so only the first light of a document is
                // adjusted against itself.
                output.AdjustLayout(output.Angle, output.Left, output.Top, output.Width, output.Height, priorLighthead);
            }
            _lightheads.Add(output);
        }

        /// <summary>
        /// Builds one helper from an OutputInfo element, with index 255, phase 0, delay 256 and no
        /// corner when attributes are missing. Corner is read with bool.Parse, so it accepts 'true'
        /// or 'false' in any case and throws on other text.
        /// </summary>
        void LoadOutputSequences(XmlNode outputNode)
        {
            var output = new OutputHelper();
            output.BitmapIndex = outputNode.Attributes.GetNamedItem(enXMLNodeName.LampMapping.ToString()) != null ? (byte)int.Parse(outputNode.Attributes[enXMLNodeName.LampMapping.ToString()].Value, CultureInfo.InvariantCulture) : (byte)255;
            output.Phase = (Phase)(outputNode.Attributes.GetNamedItem(enXMLNodeName.Phase.ToString()) != null ? (byte)int.Parse(outputNode.Attributes[enXMLNodeName.Phase.ToString()].Value, CultureInfo.InvariantCulture) : 0);
            output.Delay = (Delay)(outputNode.Attributes.GetNamedItem(enXMLNodeName.Delay.ToString()) != null ? int.Parse(outputNode.Attributes[enXMLNodeName.Delay.ToString()].Value, CultureInfo.InvariantCulture) : 256);
            output.Corner = outputNode.Attributes.GetNamedItem(enXMLNodeName.Corner.ToString()) != null ? bool.Parse(outputNode.Attributes[enXMLNodeName.Corner.ToString()].Value) : false;
            // The parent name picks the list: FrontLower and RearLower fill the lists that
            // BarLocation.Front and Rear read. A helper under any other parent name is dropped.
            switch (outputNode.ParentNode.Name) {
                case "FrontCenter":
                    FrontCenterOutputCollection.Add(output);
                    break;
                case "RearCenter":
                    RearCenterOutputCollection.Add(output);
                    break;
                case "FrontLower":
                    FrontLowerOutputCollection.Add(output);
                    break;
                case "RearLower":
                    RearLowerOutputCollection.Add(output);
                    break;
                case "FrontUpper":
                    FrontUpperOutputCollection.Add(output);
                    break;
                case "RearUpper":
                    RearUpperOutputCollection.Add(output);
                    break;
                case "Area":
                    AreaOutputCollection.Add(output);
                    break;
            }
        }

        #endregion class methods

        #region Object override(s)
        /// <summary>
        /// Shows the description EnumHelper gives for the accessory id, so two accessories with the
        /// same id print the same text.
        /// </summary>
        public override string ToString()
        {
            return EnumHelper.GetDescription(AccessoryId);
        }

        #endregion Object override(s)
    }
}
