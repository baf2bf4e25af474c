namespace Alrano.CanModule.Factories
{
  using System;
  using System.Linq;
  using System.Text;
  using System.Xml;
  using Alrano.CanModule.Models;
  using Alrano.Utilities.Helpers;

  public static class TripPointListFactory
  {
    public static TripPointList Build(XmlNode root)
    {
      if (root == null)
        throw new ArgumentNullException("root");

      var tripPointList = new TripPointList()
      {
        Name = root.Attributes?.GetNamedItem("name")?.InnerText ?? String.Empty,
        TripPoints = new System.Collections.ObjectModel.Collection<TripPoint>(),
      };

      // With no trip_point children, the list is returned with an empty TripPoints collection.
      var tripPointNodes = root.SelectNodes("trip_point");
      if (tripPointNodes == null)
        return tripPointList;

      foreach (XmlNode tripPointNode in tripPointNodes)
      {
        // The mids are uint16 values (for example 19 is output as 4900, 10 is 1000, 15 is 9900).
        // BitConverter.GetBytes picks the size from the argument type, so passing a ushort yields two bytes.
        tripPointList.TripPoints.Add(new TripPoint()
        {
          Mid = BitConverter.GetBytes(XmlHelper.ToType<UInt16>(tripPointNode.SelectSingleNode("mid")?.InnerText)),
          Hysteresis = XmlHelper.ToType<Byte>(tripPointNode.SelectSingleNode("hysteresis")?.InnerText),
        });
      }

      return tripPointList;
    }
  }
}
