/*
 * Models an expansion module accessory whose eight or sixteen lamp outputs are fixed by the
 * accessory id at construction, and converts its state to and from a flat byte list. The
 * constructor fills the output collection once. Bytes writes the accessory id, then all
 * descriptions, all positions and all output types, then the traffic advisor lamp count and invert
 * flag. UpdateProperties reads a list of that shape back into the existing outputs, taking 16
 * description bytes and 4 position bytes per output. The traffic advisor methods turn a lamp count
 * of 8, 6 or 4 into bitmap indices and build one traffic advisor whose lightheads take their type
 * from the matching outputs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Alrano.WPF;
using Alrano.IO.Enums;
using Alrano.IO.Interfaces;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.IO.Output
{
  public class ExpansionModule : IAccessory
  {
    #region Properties

    private Collection<CoreOutput> _outputs;
    /// <summary>
    /// Returns the live collection rather than a copy, and its count (8 or 16) sets the expected
    /// byte layout in UpdateProperties.
    /// </summary>
    public Collection<CoreOutput> Outputs
    {
      get
      {
        return _outputs;
      }
    }

    /// <summary>
    /// A new collection is built on every call, so a caller that changes the result cannot change
    /// the values UpdateProperties checks against.
    /// </summary>
    public static Collection<byte> SupportedLampCounts
    {
      get { return new Collection<byte> { 8, 6, 4 }; }
    }

    #endregion Properties

    #region Fields

    /// <summary>
    /// Null means no supported lamp count. Bytes writes null as 0, and UpdateProperties turns any
    /// byte other than 8, 6 or 4 back into null.
    /// </summary>
    public byte? TaLampCount { get; set; }
    public bool TaInvertStatus { get; set; }

    #endregion Fields

    #region IAccessory Members

    public AccessoryId AccessoryId { get; private set; }
    public DeviceId DeviceId { get; private set; }
    public PortMappingTableKey PortMappingTableKey { get; private set; }

    /// <summary>
    /// The indices depend only on lampCount, not on how many outputs the module has. For example, 6
    /// with Right gives 5, 4, 3, 2, 1, 0, and any count other than 8, 6 or 4 gives null.
    /// </summary>
    public Collection<byte> GetTABitmapIndexCollection(int lampCount, TADirection direction)
    {
      Collection<byte> result = null;
      switch (lampCount)
      {
        case 8:
          result = new Collection<byte> { 0, 1, 2, 3, 4, 5, 6, 7 };
          break;
        case 6:
          result = new Collection<byte> { 0, 1, 2, 3, 4, 5 };
          break;
        case 4:
          result = new Collection<byte> { 0, 1, 2, 3 };
          break;
      }
      // Reverse here is the LINQ extension, so a new collection is built rather than the list
      // being reversed in place.
      if (result != null && TADirection.Right == direction)
        result = new Collection<byte>(result.Reverse().ToList());

      return result;
    }

    public Collection<TrafficAdvisor> GetTrafficAdvisorCollection(int lampCount, TADirection direction)
    {
      // Create a collection of output ID's, reversed for the right direction.
      Collection<byte> indexCollection = GetTABitmapIndexCollection(lampCount, direction);

      // A null index list, which comes from an unsupported lamp count, is passed on as a null
      // result.
      if (indexCollection == null)
        return null;
      else
      {
        // Only DeviceId.Accessory0x19 maps to the 0x19 location; every other device id falls back
        // to 0x18.
        var trafficAdvisor = new TrafficAdvisor
                             {
                               // to allow for multiple expansion modules to support T/A devices,
                               // they are defined as accessory 0x18 and 0x19.
                               Location = DeviceId == DeviceId.Accessory0x19 ? TALocation.ExpansionModule0x19 : TALocation.ExpansionModule0x18,
                               DeviceId = (byte)DeviceId,
                               LightheadCollection = new Collection<CoreLighthead>()
                             };

        foreach (byte index in indexCollection)
        {
          // Outputs are matched by bitmap index, with the first match winning. When no output
          // matches, the lighthead defaults to Led.
          var output = Outputs?.FirstOrDefault(o => o?.BitmapIndex == index);

          trafficAdvisor.LightheadCollection?.Add(new CoreLighthead(index, output?.OutputType ?? OutputType.Led));
        }
        return new Collection<TrafficAdvisor> { trafficAdvisor };
      }
    }

    /// <summary>
    /// Fields are grouped across all outputs rather than interleaved per output, and
    /// UpdateProperties depends on that grouping. The two trailing bytes are the lamp count (0 when
    /// null) and the invert flag (1 or 0).
    /// </summary>
    public Collection<byte> Bytes()
    {
      var bytes = new Collection<byte>();

      bytes.Add((byte)AccessoryId);

      foreach (CoreOutput o in Outputs)
        bytes.AddRange(o.BuildUserDescriptionBytes());

      foreach (CoreOutput o in Outputs)
        bytes.AddRange(o.BuildSimulatorPositionBytes());

      foreach (CoreOutput o in Outputs)
        bytes.Add((byte)o.OutputType);

      bytes.Add(TaLampCount ?? 0);
      bytes.Add(TaInvertStatus ? (byte)1 : (byte)0);

      return bytes;
    }

    public Collection<byte> GetBitmapIndexCollection(BarLocation position)
    {
      // The position argument is not used; the result is the outputs' bitmap indices with
      // duplicates removed.
      var bytes = Outputs.Select(o => o.BitmapIndex).Distinct();

      return new Collection<byte>(bytes.ToList());
    }

    public void UpdateProperties(Collection<byte> bytes)
    {
      // For eight outputs this is 1 + 128 + 32 + 8 = 169, and 171 is also accepted when the two
      // traffic advisor bytes follow. For sixteen outputs the counts are 337 and 339.
      int expectedByteCount = 1 + Outputs.Count * 16 + Outputs.Count * 4 + Outputs.Count; // 1 : AccessoryId, then descriptions, positions and types
      if (bytes.Count != expectedByteCount && bytes.Count != expectedByteCount + 2)
        throw new ArgumentException(Properties.Strings.ExpansionModuleByteCountError);

      // This changes the caller's list. Each section is removed after it is read, so every later
      // section starts again at index 0.
      bytes.RemoveAt(0); // remove the AccessoryId

      // Each description is 16 ASCII bytes, with leading and trailing white space trimmed.
      for (int i = 0; i < Outputs.Count * 16; i += 16)
        Outputs[i / 16].Description = Encoding.ASCII.GetString(bytes.GetRange(i, 16).ToArray()).Trim();

      for (int i = 0; i < Outputs.Count * 16; i++)
        bytes.RemoveAt(0);

      for (int i = 0; i < Outputs.Count * 4; i += 4)
      {
        // Values are read low byte first. For example, bytes 0x10 and 0x02 give Left = 0x0210 =
        // 528.
        Outputs[i / 4].Left = (bytes[i + 1] << 8) + bytes[i + 0]; // somehow we need these swapped. 
        Outputs[i / 4].Top = (bytes[i + 3] << 8) + bytes[i + 2];
      }

      for (int i = 0; i < Outputs.Count * 4; i++)
        bytes.RemoveAt(0);

      // The loop runs from the last type down, so RemoveAt(i) never shifts a type that has not yet
      // been read. Afterwards only the optional traffic advisor bytes remain.
      for (int i = Outputs.Count - 1; i >= 0; i--)
      {
        Outputs[i].OutputType = (OutputType)bytes[i];
        bytes.RemoveAt(i);
      }

      // The count check leaves exactly 0 or 2 bytes here. The invert flag is true only when its
      // byte is exactly 1.
      if (bytes.Count > 0)
      {
        // the bytes after this will have the following values for this comm extension.
        byte laneCount = bytes[0];
        TaLampCount = SupportedLampCounts?.Contains(laneCount) == true ? laneCount : (byte?)null;
        TaInvertStatus = 1 == bytes[1];
      }
      else
      {
        TaLampCount = null;
        TaInvertStatus = false;
      }
    }
    #endregion IAccessory Members

    #region Construction

    /// <summary>
    /// Outputs are created once here. An AccessoryId other than the two expansion module ids throws
    /// ArgumentException, and PortMappingTableKey is always None.
    /// </summary>
    public ExpansionModule(AccessoryId accessoryId, DeviceId deviceId)
    {
      DeviceId = deviceId;
      AccessoryId = accessoryId;
      PortMappingTableKey = PortMappingTableKey.None;
      _outputs = new ObservableCollection<CoreOutput>();
      InitializeOutputs();
    }

    private void InitializeOutputs()
    {
      switch (AccessoryId)
      {
        case AccessoryId.ExpansionModuleEightOutputs:
          InitializeExpansionModuleEightOutputs();
          break;
        case AccessoryId.ExpansionModuleSixteenOutputs:
          InitializeExpansionModuleSixteenOutputs();
          break;
        default:
          throw new ArgumentException(Properties.Strings.AccessoryId);
      }
    }

    /// <summary>
    /// Every output starts as Led, and its bitmap index equals its position in the list, which
    /// UpdateProperties relies on when it writes by position.
    /// </summary>
    private void InitializeExpansionModuleEightOutputs()
    {
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 0, "J2 #01", "J2 #01", "2.5A", WireColor.Brown));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 1, "J2 #02", "J2 #02", "2.5A", WireColor.Red));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 2, "J2 #03", "J2 #03", "2.5A", WireColor.Orange));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 3, "J2 #04", "J2 #04", "2.5A", WireColor.Yellow));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 4, "J2 #05", "J2 #05", "2.5A", WireColor.Green));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 5, "J2 #06", "J2 #06", "2.5A", WireColor.Blue));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 6, "J2 #07", "J2 #07", "2.5A", WireColor.Violet));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 7, "J2 #08", "J2 #08", "2.5A", WireColor.Gray));
    }

    /// <summary>
    /// Indices 0–7 sit on J3 and 8–15 on J2, and the wire colours repeat in the same order on each
    /// connector.
    /// </summary>
    private void InitializeExpansionModuleSixteenOutputs()
    {
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 0, "J3 #01", "J3 #01", "2.5A", WireColor.Brown));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 1, "J3 #02", "J3 #02", "2.5A", WireColor.Red));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 2, "J3 #03", "J3 #03", "2.5A", WireColor.Orange));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 3, "J3 #04", "J3 #04", "2.5A", WireColor.Yellow));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 4, "J3 #05", "J3 #05", "2.5A", WireColor.Green));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 5, "J3 #06", "J3 #06", "2.5A", WireColor.Blue));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 6, "J3 #07", "J3 #07", "2.5A", WireColor.Violet));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 7, "J3 #08", "J3 #08", "2.5A", WireColor.Gray));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 8, "J2 #01", "J2 #01", "2.5A", WireColor.Brown));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 9, "J2 #02", "J2 #02", "2.5A", WireColor.Red));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 10, "J2 #03", "J2 #03", "2.5A", WireColor.Orange));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 11, "J2 #04", "J2 #04", "2.5A", WireColor.Yellow));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 12, "J2 #05", "J2 #05", "2.5A", WireColor.Green));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 13, "J2 #06", "J2 #06", "2.5A", WireColor.Blue));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 14, "J2 #07", "J2 #07", "2.5A", WireColor.Violet));
      _outputs.Add(CoreOutput.CreateOutput(OutputConnector.ExpansionModule, OutputType.Led, 15, "J2 #08", "J2 #08", "2.5A", WireColor.Gray));
    }

    /// <summary>
    /// Shows the description of the accessory id rather than the type name.
    /// </summary>
    public override string ToString()
    {
      return AccessoryId.GetDescription();
    }

    #endregion Construction
  }
}
