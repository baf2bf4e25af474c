/*
 * Builds a CanSignal from a can_signal XML node, taking identity and message fields from
 * attributes and scaling fields from child elements. GUI-chosen fields start at 0xFF and
 * configuration offsets start as two zero bytes.
 */
namespace Alrano.CanModule.Factories
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Xml;
  using Alrano.CanModule.Models;
  using Alrano.IO.Input;
  using Alrano.Utilities.Helpers;

  public static class CanSignalFactory
  {
    public static CanSignal Build(XmlNode root)
    {
      if (root == null)
        throw new ArgumentNullException("root");

      var message = new CanMessage();
      // The hex bytes go through ArrayHelper.ReverseArray before being stored; a missing attribute
      // falls back to an all-0xFF id and flags value.
      message.SetMessageId(ArrayHelper.ReverseArray(XmlHelper.HexToBytes(root.Attributes?.GetNamedItem("can_msg_id")?.InnerText ?? "0xFFFFFFFF")));
      message.SetMessageFlags(ArrayHelper.ReverseArray(XmlHelper.HexToBytes(root.Attributes?.GetNamedItem("can_msg_flags")?.InnerText ?? "0xFFFF")));

      var canSignal = new CanSignal()
      {
        AlranoId = XmlHelper.HexToBytes(root.Attributes?.GetNamedItem("alrano_id")?.InnerText).ResizeAndPad(2, ByteHelper.PadRight),
        Name = root.Attributes?.GetNamedItem("name")?.InnerText ?? String.Empty,
        Message = message,
        FunctionName = root.SelectSingleNode("function_name")?.InnerText ?? String.Empty,
        TripPointName = root.SelectSingleNode("tplist")?.InnerText ?? String.Empty,
        StateName = (root.SelectSingleNode("state_list")?.InnerText) ?? String.Empty,

        Dependencies = new Collection<UInt16>(),

        Flags = new CanSignalFlags(XmlHelper.HexToByte(root.Attributes?.GetNamedItem("can_sig_flags")?.InnerText)),

        // Filled in by gui
        InputId = 0xFF,
        State = 0xFF,
        Level = 0xFF,

        CanMessageIndex = 0xFF,

        // Filled in by xml
        Offset = XmlHelper.HexToByte(root.SelectSingleNode("offset")?.InnerText),
        Width = XmlHelper.HexToByte(root.SelectSingleNode("width")?.InnerText),
        Multiplier = XmlHelper.HexToByte(root.SelectSingleNode("multiplier")?.InnerText),
        Divisor = XmlHelper.HexToByte(root.SelectSingleNode("divisor")?.InnerText),

        // Filled in by config
        FunctionOffset = Enumerable.Repeat((Byte)0, 2).ToArray(),
        TripPointOffset = Enumerable.Repeat((Byte)0, 2).ToArray(),
      };

      // The dependencies element is optional; when present, each dependency child is parsed as a
      // UInt16 and appended in document order.
      var nodes = root.SelectSingleNode("dependencies")?.SelectNodes("dependency");
      if (nodes != null)
        foreach (XmlNode node in nodes)
          canSignal.Dependencies.Add(XmlHelper.ToType<UInt16>(node.InnerText));

      return canSignal;
    }
  }
}
