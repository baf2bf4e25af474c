/*
 * Builds a Vehicle from one vehicle XML node: scalar settings come from child elements, and the
 * four optional sections are handed to CanSignalFactory, StateListFactory, CanFunctionFactory and
 * TripPointListFactory. Every collection is created before parsing, so a vehicle missing a section
 * ends up with an empty collection rather than null.
 */
namespace Alrano.CanModule.Factories
{
  using System;
  using System.Xml;
  using Alrano.CanModule.Models;
  using Alrano.Utilities.Helpers;

  public static class VehicleFactory
  {
    public static Vehicle Build(XmlNode root)
    {
      if (root == null)
        throw new ArgumentNullException("root");

      // A missing element is replaced by a fixed string that is then parsed the same way, for
      // example timeout becomes 5000 and baud0 becomes 6.
      var vehicle = new Vehicle()
      {
        AlranoId = XmlHelper.ToType<Int32>(root.SelectSingleNode("whelenid")?.InnerText ?? "255"),
        Uuid = XmlHelper.ToGuid(root.SelectSingleNode("uuid")?.InnerText ?? String.Empty),
        Make = root.SelectSingleNode("make")?.InnerText ?? String.Empty,
        Model = root.SelectSingleNode("model")?.InnerText ?? String.Empty,
        Year = XmlHelper.ToType<Int32>(root.SelectSingleNode("year")?.InnerText ?? "255"),
        Engine = root.SelectSingleNode("engine")?.InnerText ?? String.Empty,

        BaudCode0 = XmlHelper.ToType<Byte>(root.SelectSingleNode("baud0")?.InnerText ?? "6"),
        BaudCode1 = XmlHelper.ToType<Byte>(root.SelectSingleNode("baud1")?.InnerText ?? "0"),
        ConnectionTimeout = XmlHelper.ToType<UInt16>(root.SelectSingleNode("timeout")?.InnerText ?? "5000"),
        BytecodeExecutionLimit = XmlHelper.ToType<UInt16>(root.SelectSingleNode("exec_limit")?.InnerText ?? "0"),

        CanSignals = new System.Collections.ObjectModel.Collection<CanSignal>(),
        StateLists = new System.Collections.ObjectModel.Collection<Alrano.IO.Input.StateList>(),
        Functions = new System.Collections.ObjectModel.Collection<CanFunction>(),
        TripPointLists = new System.Collections.ObjectModel.Collection<TripPointList>(),
      };

      // Signals are added in document order, so index positions in CanSignals follow the XML.
      var canSignalNodes = root.SelectSingleNode("can_signals")?.SelectNodes("can_signal");
      if (canSignalNodes != null)
        foreach (XmlNode canSignalNode in canSignalNodes)
          vehicle.CanSignals.Add(CanSignalFactory.Build(canSignalNode));

      // GetStateList in the controller searches this collection by name, so duplicate names
      // resolve to the first list added here.
      var stateListNodes = root.SelectSingleNode("state_lists")?.SelectNodes("state_list");
      if (stateListNodes != null)
        foreach (XmlNode stateListNode in stateListNodes)
          vehicle.StateLists.Add(StateListFactory.Build(stateListNode));

      var functionNodes = root.SelectSingleNode("functions")?.SelectNodes("function");
      if (functionNodes != null)
        foreach (XmlNode functionNode in functionNodes)
          vehicle.Functions.Add(CanFunctionFactory.Build(functionNode));

      var tripPointListNodes = root.SelectSingleNode("trip_point_table")?.SelectNodes("trip_point_list");
      if (tripPointListNodes != null)
        foreach (XmlNode tripPointListNode in tripPointListNodes)
          vehicle.TripPointLists.Add(TripPointListFactory.Build(tripPointListNode));

      return vehicle;
    }
  }
}
