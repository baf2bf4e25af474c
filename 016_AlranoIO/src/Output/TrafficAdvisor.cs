using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.IO.Enums;
using Alrano.IO.Interfaces;
using Alrano.IO.Properties;

namespace Alrano.IO.Output {
  /// <summary>
  /// A traffic advisor on the layout: its screen geometry, its angle, and the lightheads it drives,
  /// exposed as byte collections.
  /// </summary>
  public class TrafficAdvisor : ILayout {
    /// <summary>
    /// Minimum number the X angle can be.
    /// </summary>
    private const double MINIMUM_ANGLE = 0;
    /// <summary>
    /// Maximum number the X angle can be.
    /// </summary>
    private const double MAXIMUM_ANGLE = 359;
    /// <summary>
    /// Stores the traffic advisor's X angle value.
    /// </summary>
    private double _angle;
    /// <summary>
    /// Gets or sets the angle.
    /// </summary>
    public double Angle {
      get {
        return _angle;
      }
      set {
        // Assigning the current value returns at once, without the range check.
        if (value == _angle) {
          return;
        }
        // The valid range is 0 to 359 inclusive, so fractions up to 359 pass and 359.5 throws.
        if (value < MINIMUM_ANGLE || value > MAXIMUM_ANGLE) {
          throw new ArgumentOutOfRangeException(Strings.AngleParameter, Strings.AngleErrorMessage);
        }
        _angle = value;
      }
    }
    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    public int Height { get; set; }
    /// <summary>
    /// Gets or sets the left.
    /// </summary>
    public int Left { get; set; }
    /// <summary>
    /// Gets or sets the top.
    /// </summary>
    public int Top { get; set; }
    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    public int Width { get; set; }
    /// <summary>
    /// Returns Collection of bitmaps of Lightheads.
    /// </summary>
    public Collection<byte> BitmapCollection {
      get {
        // The order follows LightheadCollection. The constructor never sets that collection, so it
        // must be assigned before this property is read.
        return new Collection<byte>(LightheadCollection.Select((light) => { return light.BitmapIndex; }).ToList());
      }
    }
    /// <summary>
    /// Gets or sets the device's unique Id.
    /// </summary>
    public byte DeviceId { get; set; }
    /// <summary>
    /// Returns Collection of DualBitmaps of Lightheads.
    /// </summary>
    public Collection<byte> DualBitmapCollection {
      get {
        // Only dual-port lightheads contribute, so this can be shorter than BitmapCollection, and
        // positions do not line up between the two.
        return new Collection<byte>(LightheadCollection.Where((light) => { return light.LightType == LightType.DualPortWarning || light.LightType == LightType.DualPortTrafficAdvisor; }).Select((light) => { return light.DualPortIndex; }).ToList());
      }
    }
    /// <summary>
    /// Returns collection of TrafficLocations for the front of the vehicle.
    /// </summary>
    public static Collection<TALocation> FrontTrafficAdvisorFilter {
      get {
        return new Collection<TALocation> { TALocation.Front, TALocation.FrontCenter, TALocation.FrontUpper };
      }
    }
    /// <summary>
    /// Returns array of Lightheads max on time low power duty cycle bytes.
    /// </summary>
    public Collection<byte> HighLowArray {
      get {
        Collection<byte> patterns = new Collection<byte>();
        foreach (CoreLighthead light in LightheadCollection) {
          // FlashPatternId.None gives each lighthead's general values, with no ECE or steady
          // substitution.
          patterns.Add(light.GetMaxOnTimeLowPowerDutyCycle(FlashPatternId.None));
        }
        return patterns;
      }
    }
    /// <summary>
    /// Gets or sets the collection of Lightheads attached to the Traffic Advisor.
    /// </summary>
    public Collection<CoreLighthead> LightheadCollection { get; set; }
    /// <summary>
    /// Lightheads outside the traffic advisor that share a lighting group with one of its
    /// lightheads; they are turned off while the traffic advisor runs.
    /// </summary>
    public Collection<CoreLighthead> OffGroupLightheadCollection { get; set; } = new Collection<CoreLighthead>();
    public Collection<byte> OffGroupCollection {
      get {
        return new Collection<byte>(OffGroupLightheadCollection.Select((light) => { return light.BitmapIndex; }).ToList());
      }
    }
    /// <summary>
    /// The lightheads of allLightheads, other than the traffic advisor's own, whose lighting
    /// group (not -1) is one of the traffic advisor lightheads' groups.
    /// </summary>
    public static Collection<CoreLighthead> GetOffGroup(Collection<CoreLighthead> lightheads, Collection<CoreLighthead> allLightheads) {
      var groups = lightheads.Where((light) => light.LightingGroup != -1).Select((light) => light.LightingGroup).ToList();
      return new Collection<CoreLighthead>(allLightheads.Where((light) => groups.Contains(light.LightingGroup) && !lightheads.Any((ta) => ta.BitmapIndex == light.BitmapIndex)).ToList());
    }
    /// <summary>
    /// Gets or sets the TrafficLocation.
    /// </summary>
    public TALocation Location { get; set; }
    /// <summary>
    /// Returns collection of TrafficLocations for the rear of the vehicle.
    /// </summary>
    public static Collection<TALocation> RearTrafficAdvisorFilter {
      get {
        return new Collection<TALocation> { TALocation.Rear, TALocation.RearCenter, TALocation.RearUpper };
      }
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="TrafficAdvisor"/> class.
    /// </summary>
    public TrafficAdvisor() {
      Angle = 0;
      Height = 35;
      Left = 0;
      Top = 0;
      Width = 35;
    }
    /// <summary>
    /// Returns a copy of the Traffic Advisor.
    /// </summary>
    /// <returns>Copy of Traffic Advisor.</returns>
    public object Clone() {
      // Only angle and geometry are copied. DeviceId, Location and LightheadCollection keep their
      // defaults in the copy.
      return new TrafficAdvisor {
        Angle = Angle,
        Height = Height,
        Left = Left,
        Top = Top,
        Width = Width
      };
    }
    /// <summary>
    /// Returns string representation of the object.
    /// </summary>
    /// <returns>String representation of the object.</returns>
    public override string ToString() {
      return GetType().ToString();
    }
  }
}
