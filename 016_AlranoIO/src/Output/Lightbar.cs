namespace Alrano.IO.Output {
    using Enums;
    using Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// The lightbar on a controller: its device id, size, port mapping and lightheads. The layout
    /// (lightheads and their bar sections) is held in an InnerEdge, which reads the same layout
    /// XML and writes the same 22-byte lighthead records.
    /// </summary>
    public class Lightbar : ILayout {
        #region private member Fields

        private InnerEdge _layout = new InnerEdge(new Collection<byte>());

        #endregion

        #region Static Properties

        /// <summary>
        /// Device ids a lightbar can have on the bus. A new collection is returned on each read.
        /// </summary>
        public static Collection<byte> LightbarDeviceIdRange {
            get { return new Collection<byte> { 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17 }; }
        }

        /// <summary>
        /// Lightbar device ids that take an uploaded flash pattern table (0x10, the oldest bar, does not).
        /// </summary>
        public static Collection<byte> PatternUploadableBars {
            get { return new Collection<byte> { 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17 }; }
        }

        /// <summary>
        /// Port mappings of bars with an upper and a lower row of lightheads.
        /// </summary>
        public static Collection<PortMappingTableKey> SupportedDuoLightbarPortMappingTableKeys {
            get {
                return new Collection<PortMappingTableKey> {
                    PortMappingTableKey.LibertyIIWCDyad59, PortMappingTableKey.LibertyIIWCDyad54, PortMappingTableKey.LibertyIIWCDyad48,
                    PortMappingTableKey.LibertyIIWCDyad44, PortMappingTableKey.LibertyIIWCDyad39, PortMappingTableKey.LibertyIIWCDyad59Dsc,
                    PortMappingTableKey.LibertyIIWCDyad54Dsc, PortMappingTableKey.LibertyIIWCDyad48Dsc, PortMappingTableKey.LibertyIIWCDyad44Dsc,
                    PortMappingTableKey.LibertyIIWCDyad39Dsc, PortMappingTableKey.InnerEdgeDuo
                };
            }
        }

        #endregion

        #region Public Properties

        public byte DeviceId { get; set; }

        public int Length { get; set; }

        public bool AutoHighLow { get; set; }

        public PortMappingTableKey PortMappingTableKey { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public double Angle { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        /// <summary>
        /// True when the lighthead records carry their bar location and sequence bytes (22 bytes).
        /// </summary>
        public bool InternalSequenceSupported { get; set; }

        /// <summary>
        /// True for the bars whose traffic advisor cable is on the driver's side.
        /// </summary>
        public bool DriversSideCable { get; set; }

        public Collection<CoreLighthead> Lightheads {
            get { return _layout.Lightheads; }
        }

        /// <summary>
        /// No layout has been loaded.
        /// </summary>
        public bool IsDefaultLightbar {
            get { return Lightheads.Count == 0; }
        }

        public bool HasFrontTrafficAdvisor {
            get { return GetTrafficAdvisorCollection(TALocation.Front).Count > 0; }
        }

        public bool HasRearTrafficAdvisor {
            get { return GetTrafficAdvisorCollection(TALocation.Rear).Count > 0; }
        }

        public Collection<byte> FrontTrafficAdvisorBitmapIndexes {
            get { return GetTrafficAdvisorBitmapIndexCollection(TALocation.Front); }
        }

        public Collection<byte> FrontUpperTrafficAdvisorBitmapIndexes {
            get { return GetTrafficAdvisorBitmapIndexCollection(TALocation.FrontUpper); }
        }

        public Collection<byte> RearTrafficAdvisorBitmapIndexes {
            get { return GetTrafficAdvisorBitmapIndexCollection(TALocation.Rear); }
        }

        public Collection<byte> RearUpperTrafficAdvisorBitmapIndexes {
            get { return GetTrafficAdvisorBitmapIndexCollection(TALocation.RearUpper); }
        }

        public Collection<byte> FrontTABitmapIndexes {
            get { return FrontTrafficAdvisorBitmapIndexes; }
        }

        public Collection<byte> FrontUpperTABitmapIndexes {
            get { return FrontUpperTrafficAdvisorBitmapIndexes; }
        }

        public Collection<byte> RearTABitmapIndexes {
            get { return RearTrafficAdvisorBitmapIndexes; }
        }

        public Collection<byte> RearUpperTABitmapIndexes {
            get { return RearUpperTrafficAdvisorBitmapIndexes; }
        }

        /// <summary>
        /// Bitmaps of the lightheads that share a lighting group with a front traffic advisor
        /// lighthead; they go off while the traffic advisor runs. A new collection on each read.
        /// </summary>
        public Collection<byte> FrontOffGroup {
            get { return GetOffGroup(TALocation.Front); }
        }

        public Collection<byte> RearOffGroup {
            get { return GetOffGroup(TALocation.Rear); }
        }

        #endregion

        #region Constructor(s)

        public Lightbar() {
            PortMappingTableKey = PortMappingTableKey.None;
            InternalSequenceSupported = true;
        }

        #endregion

        #region class methods

        /// <summary>
        /// The lightbar block of a configuration, as CoreController.UpdateLightbar reads it:
        /// device id, length (low byte first), auto high/low, port mapping key, left and top (low
        /// byte first), the record size 22, then one 22-byte record per lighthead.
        /// </summary>
        public Collection<byte> Bytes() {
            var retval = new Collection<byte> {
                DeviceId,
                (byte)(Length & 0xff),
                (byte)(Length >> 8),
                AutoHighLow ? (byte)1 : (byte)0,
                (byte)PortMappingTableKey,
                (byte)(Left & 0xff),
                (byte)(Left >> 8),
                (byte)(Top & 0xff),
                (byte)(Top >> 8)
            };
            // The inner edge block has an 8-byte header (its last byte the record size) before the
            // same records.
            foreach (var b in _layout.Bytes().Skip(7)) {
                retval.Add(b);
            }
            return retval;
        }

        /// <summary>
        /// Loads a lightbar layout file: the root attributes DeviceId, PortMappingTableKey, Length,
        /// AutoHighLow and DriversSideCable, the Output elements and the section sequences.
        /// </summary>
        public void LoadLightbar(XmlDocument xmlDocument) {
            var layout = new InnerEdge(xmlDocument);
            XmlAttributeCollection attributes = xmlDocument.DocumentElement.Attributes;
            _layout = layout;
            DeviceId = (byte)layout.DeviceId;
            PortMappingTableKey = layout.PortMappingTableKey;
            Length = attributes[enXMLNodeName.Length.ToString()] != null ? int.Parse(attributes[enXMLNodeName.Length.ToString()].Value, CultureInfo.InvariantCulture) : 0;
            AutoHighLow = attributes[enXMLNodeName.AutoHighLow.ToString()] != null && int.Parse(attributes[enXMLNodeName.AutoHighLow.ToString()].Value, CultureInfo.InvariantCulture) != 0;
            DriversSideCable = attributes[enXMLNodeName.DriversSideCable.ToString()] != null && bool.Parse(attributes[enXMLNodeName.DriversSideCable.ToString()].Value);
            InternalSequenceSupported = true;
        }

        /// <summary>
        /// Removes the layout: no lightheads, no device, no mapping.
        /// </summary>
        public void ClearLightbar() {
            _layout = new InnerEdge(new Collection<byte>());
            DeviceId = 0;
            Length = 0;
            AutoHighLow = false;
            PortMappingTableKey = PortMappingTableKey.None;
            Left = 0;
            Top = 0;
            DriversSideCable = false;
            InternalSequenceSupported = true;
        }

        public bool IsSoloBar() {
            return PortMappingTableKey >= PortMappingTableKey.LegacySolo59 && PortMappingTableKey <= PortMappingTableKey.LegacySolo39
                || PortMappingTableKey >= PortMappingTableKey.LegacySolo59Dsc && PortMappingTableKey <= PortMappingTableKey.LegacySolo39Dsc;
        }

        /// <summary>
        /// Bars with two or three rows: the duo mappings and the trio mappings.
        /// </summary>
        public bool IsDuoPlusBar() {
            return SupportedDuoLightbarPortMappingTableKeys.Contains(PortMappingTableKey)
                || PortMappingTableKey >= PortMappingTableKey.LibertyIIWCTrio54 && PortMappingTableKey <= PortMappingTableKey.LibertyIIWCTrio48DscCConfig1F1R;
        }

        public void CreateOutputHelper(BarLocation lightheadLocation, byte bitmapIndex, Collection<byte> collection) {
            _layout.CreateOutputHelper(lightheadLocation, bitmapIndex, collection);
        }

        public BarLocation GetLightheadLocation(byte bitmap) {
            var location = _layout.GetLightheadLocation(bitmap);
            return location != BarLocation.None ? location : BarMapping.GetLightheadLocation(PortMappingTableKey, bitmap);
        }

        public Delay GetDelayByLocation(byte bitmap) {
            var helper = FindOutputHelper(bitmap);
            return helper != null ? helper.Delay : BarMapping.GetDelayByLocation(PortMappingTableKey, bitmap);
        }

        public Phase GetPhaseByLocation(byte bitmap) {
            var helper = FindOutputHelper(bitmap);
            return helper != null ? helper.Phase : BarMapping.GetPhaseByLocation(PortMappingTableKey, bitmap);
        }

        /// <summary>
        /// The non-corner bitmaps of a bar section that have a lighthead; with
        /// includeBitmapIndexesWithoutOutputs, also the section's ports that have none.
        /// </summary>
        public Collection<byte> GetBitmapIndexCollection(BarLocation location, bool includeBitmapIndexesWithoutOutputs) {
            var retval = _layout.GetBitmapIndexCollection(location);
            if (includeBitmapIndexesWithoutOutputs) {
                foreach (var bitmap in GetSectionHelpers(location).Where(helper => !helper.Corner).Select(helper => helper.BitmapIndex)
                    .Concat(BarMapping.GetBarMapping(PortMappingTableKey, location, false))) {
                    if (!retval.Contains(bitmap)) {
                        retval.Add(bitmap);
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// The second ports of the dual-port lightheads among the bitmaps; a port that is itself a
        /// lighthead of another light type is left out.
        /// </summary>
        public Collection<byte> GetDualPortIndexCollection(Collection<byte> bitmaps, LightType lightType) {
            return new Collection<byte>(
                (from light in Lightheads
                 where bitmaps.Contains(light.BitmapIndex) && light.DualPortIndex != byte.MaxValue
                    && !Lightheads.Any(port => port.BitmapIndex == light.DualPortIndex && port.LightType != lightType)
                 select light.DualPortIndex).Distinct().ToList());
        }

        /// <summary>
        /// The bitmaps of the lightheads tagged with a traffic advisor location, in list order.
        /// </summary>
        public Collection<byte> GetTrafficAdvisorBitmapIndexCollection(TALocation location) {
            return new Collection<byte>(Lightheads.Where(light => light.TALocation == location).Select(light => light.BitmapIndex).ToList());
        }

        /// <summary>
        /// Every traffic advisor of the lightbar, front ones first.
        /// </summary>
        public Collection<TrafficAdvisor> GetTrafficAdvisorCollection() {
            var retval = GetTrafficAdvisorCollection(TALocation.Front);
            foreach (var trafficAdvisor in GetTrafficAdvisorCollection(TALocation.Rear)) {
                retval.Add(trafficAdvisor);
            }
            return retval;
        }

        /// <summary>
        /// The traffic advisors at the front (Front) or at the rear (Rear) of the bar, one per
        /// location that has tagged lightheads, in lower, centre, upper order.
        /// </summary>
        public Collection<TrafficAdvisor> GetTrafficAdvisorCollection(TALocation location) {
            var locations = location == TALocation.Front ? TrafficAdvisor.FrontTrafficAdvisorFilter
                : location == TALocation.Rear ? TrafficAdvisor.RearTrafficAdvisorFilter
                : new Collection<TALocation> { location };
            var retval = new Collection<TrafficAdvisor>();
            foreach (var taLocation in locations) {
                var lightheads = new Collection<CoreLighthead>(Lightheads.Where(light => light.TALocation == taLocation).ToList());
                if (lightheads.Count > 0) {
                    retval.Add(new TrafficAdvisor {
                        Location = taLocation,
                        LightheadCollection = lightheads,
                        DeviceId = DeviceId,
                        OffGroupLightheadCollection = TrafficAdvisor.GetOffGroup(lightheads, Lightheads)
                    });
                }
            }
            return retval;
        }

        private Collection<byte> GetOffGroup(TALocation location) {
            return new Collection<byte>(GetTrafficAdvisorCollection(location).SelectMany(ta => ta.OffGroupCollection).Distinct().ToList());
        }

        private IEnumerable<OutputHelper> GetSectionHelpers(BarLocation location) {
            switch (location) {
                case BarLocation.Front:
                    return _layout.FrontLowerOutputCollection;
                case BarLocation.FrontCenter:
                    return _layout.FrontCenterOutputCollection;
                case BarLocation.FrontUpper:
                    return _layout.FrontUpperOutputCollection;
                case BarLocation.Rear:
                    return _layout.RearLowerOutputCollection;
                case BarLocation.RearCenter:
                    return _layout.RearCenterOutputCollection;
                case BarLocation.RearUpper:
                    return _layout.RearUpperOutputCollection;
                default:
                    return _layout.AreaOutputCollection;
            }
        }

        private OutputHelper FindOutputHelper(byte bitmap) {
            return _layout.AreaOutputCollection.Concat(_layout.FrontCenterOutputCollection).Concat(_layout.FrontLowerOutputCollection)
                .Concat(_layout.FrontUpperOutputCollection).Concat(_layout.RearCenterOutputCollection).Concat(_layout.RearLowerOutputCollection)
                .Concat(_layout.RearUpperOutputCollection).FirstOrDefault(helper => helper.BitmapIndex == bitmap);
        }

        #endregion
    }
}
