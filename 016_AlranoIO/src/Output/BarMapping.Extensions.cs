/*
 * Builds an in-memory table of port mapping groups from an XML resource embedded in the assembly,
 * and answers port and location queries against it. Loading happens once, when the static
 * MappingGroups field is first initialised, so every lookup method reads that same shared
 * collection. Each query finds the group whose MappingId equals the key using FirstOrDefault, so
 * if keys repeat, the first group read wins. Missing groups produce an empty collection or a None
 * or Zero value rather than an exception. Corner and end-light lookups skip any corner field that
 * holds 0xFF.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using Alrano.IO.Enums;

namespace Alrano.IO.Output
{
    /// <summary>
    /// Bar mapping table
    /// </summary>
    public static partial class BarMapping
    {
        /// <summary>
        /// The port mapping groups.
        /// </summary>
        public static Collection<PortMappingGroup> MappingGroups = ReadMappingGroups();

        /// <summary>
        /// Reads the port mapping groups shipped in the PortMappingGroups resource: one element per
        /// group (MappingId attribute), each child named as the group field it fills: a comma list
        /// of ports, one corner port, or Phase/Delay pairs "port:value".
        /// </summary>
        private static Collection<PortMappingGroup> ReadMappingGroups()
        {
            // Groups are added in document order, and that order decides which group
            // FirstOrDefault returns when keys repeat.
            var groups = new Collection<PortMappingGroup>();
            var document = new XmlDocument();
            // The name must match the embedded resource's full manifest name. The using block
            // disposes the stream once the whole document has been loaded.
            using (var stream = typeof(BarMapping).Assembly.GetManifestResourceStream("Alrano.IO.Resources.PortMappingGroups.xml"))
            {
                document.Load(stream);
            }

            // Only element children are taken, so whitespace and comment nodes between groups are
            // ignored. Enum.Parse is case-sensitive here and throws on an attribute that names no
            // PortMappingTableKey member.
            foreach (XmlElement groupElement in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                var group = new PortMappingGroup
                {
                    MappingId = (PortMappingTableKey)Enum.Parse(typeof(PortMappingTableKey), groupElement.GetAttribute("MappingId")),
                    Phase = new Dictionary<byte, Phase>(),
                    Delay = new Dictionary<byte, Delay>()
                };
                foreach (XmlElement element in groupElement.ChildNodes.OfType<XmlElement>())
                {
                    // Each comma item is trimmed and split on its colon. For example, "3:1, 4:2"
                    // becomes ["3","1"] and ["4","2"], and a plain "7" becomes ["7"]. Phase and
                    // Delay entries therefore need the colon form, while port lists use only the
                    // part before any colon.
                    var values = element.InnerText.Split(',').Select(value => value.Trim().Split(':')).ToList();
                    // Reflection finds the public field whose name equals the element name. Any
                    // child other than Phase or Delay must match such a field, or the FieldType
                    // check below fails.
                    var field = typeof(PortMappingGroup).GetField(element.Name);
                    foreach (var value in values)
                    {
                        // Ports are parsed as bytes in the invariant culture, so a value above 255
                        // or a non-numeric item throws while the resource is being read.
                        byte port = byte.Parse(value[0], CultureInfo.InvariantCulture);
                        // Phase and Delay are checked by name first, so their dictionaries are
                        // filled directly and the reflected field is not used for them.
                        if (element.Name == "Phase")
                            group.Phase[port] = (Phase)byte.Parse(value[1], CultureInfo.InvariantCulture);
                        else if (element.Name == "Delay")
                            group.Delay[port] = (Delay)int.Parse(value[1], CultureInfo.InvariantCulture);
                        else if (field.FieldType == typeof(byte))
                            field.SetValue(group, port);
                        else
                            ((Collection<byte>)field.GetValue(group)).Add(port);
                    }
                }
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// Unknown keys, and locations with no case below, both return an empty collection.
        /// </summary>
        public static Collection<byte> GetBarMapping(PortMappingTableKey mappingId, BarLocation location, bool withCorners)
        {
            List<Byte> results = new List<byte>();

            var mapGroup = MappingGroups.FirstOrDefault(group => group.MappingId == mappingId);
            if (mapGroup != null)
            {
                switch (location)
                {
                    case BarLocation.FrontUpper:
                        // ToList copies the group's list, so removing corners never alters the
                        // shared table. List.Remove drops only the first matching port and does
                        // nothing if the corner is absent. For example, {1,2,3,4} with corners 1
                        // and 4 gives {2,3} when withCorners is false.
                        results = mapGroup.FrontUpperMapping.ToList();
                        if (!withCorners)
                        {
                            results.Remove(mapGroup.FrontUpperDriverCornerMapping);
                            results.Remove(mapGroup.FrontUpperPassCornerMapping);
                        }
                        break;
                    case BarLocation.Front:
                        // BarLocation.Front is served by the lower front list and its lower
                        // corners.
                        results = mapGroup.FrontLowerMapping.ToList();
                        if (!withCorners)
                        {
                            results.Remove(mapGroup.FrontLowerDriverCornerMapping);
                            results.Remove(mapGroup.FrontLowerPassCornerMapping);
                        }
                        break;
                    case BarLocation.RearUpper:
                        results = mapGroup.RearUpperMapping.ToList();
                        if (!withCorners)
                        {
                            results.Remove(mapGroup.RearUpperDriverCornerMapping);
                            results.Remove(mapGroup.RearUpperPassCornerMapping);
                        }
                        break;
                    case BarLocation.Rear:
                        // BarLocation.Rear likewise reads the lower rear list.
                        results = mapGroup.RearLowerMapping.ToList();
                        if (!withCorners)
                        {
                            results.Remove(mapGroup.RearLowerDriverCornerMapping);
                            results.Remove(mapGroup.RearLowerPassCornerMapping);
                        }
                        break;
                    case BarLocation.FrontCenter:
                        results = mapGroup.FrontCenterMapping.ToList();
                        if (!withCorners)
                        {
                            results.Remove(mapGroup.FrontCenterDriverCornerMapping);
                            results.Remove(mapGroup.FrontCenterPassCornerMapping);
                        }
                        break;
                    case BarLocation.RearCenter:
                       results = mapGroup.RearCenterMapping.ToList();
                        if (!withCorners)
                        {
                            results.Remove(mapGroup.RearCenterDriverCornerMapping);
                            results.Remove(mapGroup.RearCenterPassCornerMapping);
                        }
                        break;
                }
            }

            return new Collection<Byte>(results);
        }

        public static Collection<byte> GetCornerMapping(PortMappingTableKey mappingId)
        {
            List<Byte> results = new List<byte>();

            var mapGroup = MappingGroups.FirstOrDefault(group => group.MappingId == mappingId);
            if (mapGroup == null)
            {
                // An unknown key returns early with an empty collection instead of falling through
                // to the field checks.
                return new Collection<Byte>();
            }

            // The twelve corner fields are read in a fixed order, front before rear and upper
            // before lower, with the centre fields last. Each field equal to 0xFF is left out, and
            // duplicate ports across fields are kept.
            if (mapGroup.FrontUpperDriverCornerMapping != 0xFF)
            {
                results.Add(mapGroup.FrontUpperDriverCornerMapping);
            }
            
            if (mapGroup.FrontUpperPassCornerMapping != 0xFF)
            {
                results.Add(mapGroup.FrontUpperPassCornerMapping);
            }
            
            if (mapGroup.FrontLowerDriverCornerMapping != 0xFF)
            {
                results.Add(mapGroup.FrontLowerDriverCornerMapping);
            }
            
            if (mapGroup.FrontLowerPassCornerMapping != 0xFF)
            {
                results.Add(mapGroup.FrontLowerPassCornerMapping);
            }

            if (mapGroup.RearUpperDriverCornerMapping != 0xFF)
            {
                results.Add(mapGroup.RearUpperDriverCornerMapping);
            }

            if (mapGroup.RearUpperPassCornerMapping != 0xFF)
            {
                results.Add(mapGroup.RearUpperPassCornerMapping);
            }

            if (mapGroup.RearLowerDriverCornerMapping != 0xFF)
            {
                results.Add(mapGroup.RearLowerDriverCornerMapping);
            }

            if (mapGroup.RearLowerPassCornerMapping != 0xFF)
            {
                results.Add(mapGroup.RearLowerPassCornerMapping);
            }
            
            if (mapGroup.FrontCenterDriverCornerMapping != 0xFF)
            {
                results.Add(mapGroup.FrontCenterDriverCornerMapping);
            }
            
            if (mapGroup.FrontCenterPassCornerMapping != 0xFF)
            {
                results.Add(mapGroup.FrontCenterPassCornerMapping);
            }
            
            if (mapGroup.RearCenterDriverCornerMapping != 0xFF)
            {
                results.Add(mapGroup.RearCenterDriverCornerMapping);
            }
            
            if (mapGroup.RearCenterPassCornerMapping != 0xFF)
            {
                results.Add(mapGroup.RearCenterPassCornerMapping);
            }

            return new Collection<Byte>(results);
        }

        public static Collection<byte> GetEndLightMapping(PortMappingTableKey mappingId)
        {
            List<Byte> results = new List<byte>();

            var mapGroup = MappingGroups.FirstOrDefault(group => group.MappingId == mappingId);
            if (mapGroup != null)
            {
                // Only the six end-corner fields are collected, in centre, lower, upper order,
                // again skipping 0xFF.
                if (mapGroup.EndCenterDriverCornerMapping != 0xFF)
                {
                    results.Add(mapGroup.EndCenterDriverCornerMapping);
                }
                
                if (mapGroup.EndCenterPassCornerMapping != 0xFF)
                {
                    results.Add(mapGroup.EndCenterPassCornerMapping);
                }

                if (mapGroup.EndLowerDriverCornerMapping != 0xFF)
                {
                    results.Add(mapGroup.EndLowerDriverCornerMapping);
                }

                if (mapGroup.EndLowerPassCornerMapping != 0xFF)
                {
                    results.Add(mapGroup.EndLowerPassCornerMapping);
                }

                if (mapGroup.EndUpperDriverCornerMapping != 0xFF)
                {
                    results.Add(mapGroup.EndUpperDriverCornerMapping);
                }

                if (mapGroup.EndUpperPassCornerMapping != 0xFF)
                {
                    results.Add(mapGroup.EndUpperPassCornerMapping);
                }
            }

            return new Collection<Byte>(results);
        }

        public static Delay GetDelayByLocation(PortMappingTableKey mappingKey, byte bitmap)
        {
            PortMappingGroup mapGroup = MappingGroups.FirstOrDefault(group => group.MappingId == mappingKey);

            if (mapGroup == null)
            {
                // Delay.None is returned only when no group has this key.
                return Delay.None;
            }
            
            Delay result;
            // When the port has no entry, TryGetValue sets result to the enum's zero value, which
            // may differ from Delay.None.
            mapGroup.Delay.TryGetValue(bitmap, out result);
            return result;
        }

        public static BarLocation GetLightheadLocation(PortMappingTableKey mappingKey, byte bitmap)
        {
            PortMappingGroup mapGroup = MappingGroups.FirstOrDefault(group => group.MappingId == mappingKey);

            if (mapGroup == null)
            {
                return BarLocation.None;
            }

            // The lists are tested in a fixed order and the first match wins. A port listed in
            // both the upper and lower front lists therefore reports FrontUpper.
            if (mapGroup.FrontUpperMapping.Contains(bitmap))
            {
                return BarLocation.FrontUpper;
            }

            if (mapGroup.FrontLowerMapping.Contains(bitmap))
            {
                // Membership in the lower front list maps to BarLocation.Front, matching
                // GetBarMapping.
                return BarLocation.Front;
            }

            if (mapGroup.RearUpperMapping.Contains(bitmap))
            {
                return BarLocation.RearUpper;
            }

            if (mapGroup.RearLowerMapping.Contains(bitmap))
            {
                return BarLocation.Rear;
            }

            if (mapGroup.FrontCenterMapping.Contains(bitmap))
            {
                return BarLocation.FrontCenter;
            }

            if (mapGroup.RearCenterMapping.Contains(bitmap))
            {
                return BarLocation.RearCenter;
            }

            // A port found in none of the six lists gives None, the same result as an unknown key.
            return BarLocation.None;
        }

        public static Phase GetPhaseByLocation(PortMappingTableKey mappingKey, byte bitmap)
        {
            PortMappingGroup mapGroup = MappingGroups.FirstOrDefault(group => group.MappingId == mappingKey);

            if (mapGroup == null)
            {
                return Phase.Zero;
            }

            // On a missing port, TryGetValue overwrites this Phase.Zero start with the enum's zero
            // value, so the initialiser does not decide the result.
            Phase result = Phase.Zero;
            mapGroup.Phase.TryGetValue(bitmap, out result);
            return result;
        }
    }
}
