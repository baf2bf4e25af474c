/*
 * Holds the port mapping data for one flash pattern: a byte collection for each front and rear bar
 * location (center, lower, upper), a single driver-side and passenger-side corner byte for each
 * front, rear and end location, the mapping table key, and Phase and Delay lookups keyed by byte.
 * The class only stores data and has no logic; the Phase and Delay dictionaries stay null until a
 * caller assigns them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alrano.IO.Enums;

namespace Alrano.IO.Output {
  /// <summary>
  /// Class to encapsulate the Phases, Delays, MappingId, and mapping for one flash pattern.
  /// </summary>
  public class PortMappingGroup {
    /// <summary>
    /// The six location collections start empty rather than null, so callers can add to them right
    /// away.
    /// </summary>
    public Collection<byte> FrontCenterMapping = new Collection<byte>();
    public Collection<byte> FrontLowerMapping = new Collection<byte>();
    public Collection<byte> FrontUpperMapping = new Collection<byte>();
    public Collection<byte> RearCenterMapping = new Collection<byte>();
    public Collection<byte> RearLowerMapping = new Collection<byte>();
    public Collection<byte> RearUpperMapping = new Collection<byte>();
    /// <summary>
    /// Every corner byte starts at byte.MaxValue (255), not the default 0.
    /// </summary>
    public byte FrontCenterDriverCornerMapping = byte.MaxValue;
    public byte FrontCenterPassCornerMapping = byte.MaxValue;
    public byte FrontLowerDriverCornerMapping = byte.MaxValue;
    public byte FrontLowerPassCornerMapping = byte.MaxValue;
    public byte FrontUpperDriverCornerMapping = byte.MaxValue;
    public byte FrontUpperPassCornerMapping = byte.MaxValue;
    public byte RearCenterDriverCornerMapping = byte.MaxValue;
    public byte RearCenterPassCornerMapping = byte.MaxValue;
    public byte RearLowerDriverCornerMapping = byte.MaxValue;
    public byte RearLowerPassCornerMapping = byte.MaxValue;
    public byte RearUpperDriverCornerMapping = byte.MaxValue;
    public byte RearUpperPassCornerMapping = byte.MaxValue;
    /// <summary>
    /// The End locations have corner bytes only, with no matching byte collection.
    /// </summary>
    public byte EndCenterDriverCornerMapping = byte.MaxValue;
    public byte EndCenterPassCornerMapping = byte.MaxValue;
    public byte EndLowerDriverCornerMapping = byte.MaxValue;
    public byte EndLowerPassCornerMapping = byte.MaxValue;
    public byte EndUpperDriverCornerMapping = byte.MaxValue;
    public byte EndUpperPassCornerMapping = byte.MaxValue;
    /// <summary>
    /// Gets or sets the MappingId.
    /// </summary>
    public PortMappingTableKey MappingId { get; set; }
    /// <summary>
    /// Gets or sets the Phase dictionary.
    /// </summary>
    public Dictionary<byte, Phase> Phase;
    /// <summary>
    /// Gets or sets the Delay dictionary.
    /// </summary>
    public Dictionary<byte, Delay> Delay;
  }
}
