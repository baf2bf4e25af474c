using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alrano.IO.Enums;
using Alrano.IO.Properties;

namespace Alrano.IO.Instructions {
  /// <summary>
  /// Builds Instructions from bytes and holds instruction dictionary.
  /// </summary>
  public static class InstructionBuilder {
    /// <summary>
    /// Gets the Instruction dictionary.
    /// </summary>
    public static Dictionary<InstructionIdentifier, Instruction> InstructionDictionary { get; private set; }
    /// <summary>
    /// Initializes static members of the <see cref="InstructionBuilder"/> class.
    /// </summary>
    static InstructionBuilder() {
      // The static constructor runs before first use, so the table is built once and shared.
      InstructionDictionary = InitializeInstructionDictionary();
    }
    /// <summary>
    /// Builds the Activate Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Activate instruction.</returns>
    private static ActivateInstruction BuildActivateInstruction(Collection<byte> bytes) {
      // Instruction layout: byte 0 is the line length, byte 1 the device id, byte 2 the opcode,
      // and the payload starts at byte 3.
      return new ActivateInstruction(bytes[1], bytes[3]);
    }
    /// <summary>
    /// Builds the Activity Tone Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Activity Tone instruction.</returns>
    private static ActivityToneInstruction BuildActivityToneInstruction(Collection<byte> bytes) {
      // The tone value is 16 bits, little-endian. For example, bytes 0x10 then 0x02 give 0x0210 =
      // 528.
      return new ActivityToneInstruction(bytes[1], (bytes[4] << 8) + bytes[3]);
    }
    /// <summary>
    /// Builds the Backlight Intensity Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Backlight Intensity instruction.</returns>
    private static BacklightIntensityInstruction BuildBacklightIntensityInstruction(Collection<byte> bytes) {
      return new BacklightIntensityInstruction(bytes[1], bytes[3]);
    }
    /// <summary>
    /// Builds the Cruise Light Intensity Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Cruise Light Intensity instruction.</returns>
    private static CruiseIntensityInstruction BuildCruiseLightIntensityInstruction(Collection<byte> bytes) {
      return new CruiseIntensityInstruction(bytes[1], bytes[3]);
    }
    /// <summary>
    /// Builds the Cruise Off Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Cruise Off instruction.</returns>
    private static CruiseOffInstruction BuildCruiseOffInstruction(Collection<byte> bytes) {
      // Eight payload bytes at indexes 3 to 10 fill the 11-byte (0x0B) line registered for this
      // opcode.
      return new CruiseOffInstruction(bytes[1], new Collection<byte> { bytes[3], bytes[4], bytes[5], bytes[6], bytes[7], bytes[8], bytes[9], bytes[10] });
    }
    /// <summary>
    /// Builds the Cruise On Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Cruise On instruction.</returns>
    private static CruiseOnInstruction BuildCruiseOnInstruction(Collection<byte> bytes) {
      return new CruiseOnInstruction(bytes[1], new Collection<byte> { bytes[3], bytes[4], bytes[5], bytes[6], bytes[7], bytes[8], bytes[9], bytes[10] });
    }
    /// <summary>
    /// Builds the Deactivate Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Deactivate instruction.</returns>
    private static DeactivateInstruction BuildDeactivateInstruction(Collection<byte> bytes) {
      return new DeactivateInstruction(bytes[1], bytes[3]);
    }
    /// <summary>
    /// Builds the GoTo Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>GoTo instruction.</returns>
    private static GoToInstruction BuildGoToInstruction(Collection<byte> bytes) {
      // Flow-control and TA display instructions accept only device ids 14 and 0x0B and throw on any other.
      if (bytes[1] != (byte)DeviceId.ArmGui && bytes[1] != (byte)DeviceId.CenCom) {
        throw new ArgumentException(Strings.InvalidDeviceIdMessage);
      }
      return new GoToInstruction(bytes[3]);
    }
    /// <summary>
    /// Builds the GuiTaHelperInstruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>GuiTaHelperInstruction instruction.</returns>
    private static GuiTaHelperInstruction BuildGuiTaPageHelperInstruction(Collection<byte> bytes) {
      return new GuiTaHelperInstruction(bytes[1], bytes[3], (TADirection)bytes[4]);
    }
    /// <summary>
    /// Builds the High Power Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>High Power instruction.</returns>
    private static HighPowerInstruction BuildHighPowerInstruction(Collection<byte> bytes) {
      return new HighPowerInstruction(bytes[1], new Collection<byte> { bytes[3], bytes[4], bytes[5], bytes[6], bytes[7], bytes[8], bytes[9], bytes[10] });
    }

    /// <summary>
    /// Builds the If Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>If Instruction.</returns>
    private static IfInstruction BuildIfInstruction(Collection<byte> bytes) {
      if (bytes[1] != (byte)DeviceId.ArmGui && bytes[1] != (byte)DeviceId.CenCom) {
        throw new ArgumentException(Strings.InvalidDeviceIdMessage);
      }
      // The device id is passed on: 14 for the Cantrol ARM, 0x0B for the CenCom controller.
      var instruction = new IfInstruction(bytes[3], bytes[4], bytes[1]);

      return instruction;
    }
    /// <summary>
    /// Builds the IfNot Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>IfNot Instruction.</returns>
    private static IfNotInstruction BuildIfNotInstruction(Collection<byte> bytes) {
      if (bytes[1] != (byte)DeviceId.ArmGui && bytes[1] != (byte)DeviceId.CenCom) {
        throw new ArgumentException(Strings.InvalidDeviceIdMessage);
      }
      var instruction = new IfNotInstruction(bytes[3], bytes[4]);

      return instruction;
    }
    /// <summary>
    /// Builds the Indicator Intensity Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Indicator Intensity instruction.</returns>
    private static IndicatorIntensityInstruction BuildIndicatorIntensityInstruction(Collection<byte> bytes) {
      return new IndicatorIntensityInstruction(bytes[1], bytes[3]);
    }
    /// <summary>
    /// Builds the Low Power Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Low Power instruction.</returns>
    private static LowPowerInstruction BuildLowPowerInstruction(Collection<byte> bytes) {
      return new LowPowerInstruction(bytes[1], new Collection<byte> { bytes[3], bytes[4], bytes[5], bytes[6], bytes[7], bytes[8], bytes[9], bytes[10] });
    }
    /// <summary>
    /// Builds the Off Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Off instruction.</returns>
    private static OffInstruction BuildOffInstruction(Collection<byte> bytes) {
      return new OffInstruction(bytes[1], new Collection<byte> { bytes[3], bytes[4], bytes[5], bytes[6], bytes[7], bytes[8], bytes[9], bytes[10] });
    }
    /// <summary>
    /// Builds the On Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>On instruction.</returns>
    private static OnInstruction BuildOnInstruction(Collection<byte> bytes) {
      return new OnInstruction(bytes[1], new Collection<byte> { bytes[3], bytes[4], bytes[5], bytes[6], bytes[7], bytes[8], bytes[9], bytes[10] });
    }
    /// <summary>
    /// Builds the OverideTone Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>OverrideTone instruction.</returns>
    private static OverrideToneInstruction BuildOverrideToneInstruction(Collection<byte> bytes) {
      return new OverrideToneInstruction(bytes[1], bytes[3]);
    }
    /// <summary>
    /// Builds the Pattern Mask Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>PatternMask instruction.</returns>
    private static PatternMaskInstruction BuildPatternMaskInstruction(Collection<byte> bytes) {
      // Four single bytes, then eight bytes at indexes 7 to 14, fill the 15-byte (0x0F) line.
      return new PatternMaskInstruction(bytes[1], bytes[3], bytes[4], bytes[5], bytes[6], new Collection<byte> { bytes[7], bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14] });
    }
    /// <summary>
    /// Builds the Set Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Set instruction.</returns>
    private static SetInstruction BuildSetInstruction(Collection<byte> bytes) {
      return new SetInstruction(bytes[1], bytes[3], bytes[4]);
    }
    /// <summary>
    /// Builds the Single Byte Pattern Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>SingleBytePattern instruction.</returns>
    private static SingleBytePatternInstruction BuildSingleBytePatternInstruction(Collection<byte> bytes) {
      // The constructor arguments are not in byte order: bytes 4, 6, 7, 3, 5.
      return new SingleBytePatternInstruction(bytes[1], bytes[4], bytes[6], bytes[7], bytes[3], bytes[5]);
    }
    /// <summary>
    /// Builds the TaDisplay Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>TaDisplay instruction.</returns>
    private static TaDisplayInstruction BuildTaDisplayInstruction(Collection<byte> bytes) {
      if (bytes[1] != (byte)DeviceId.ArmGui && bytes[1] != (byte)DeviceId.CenCom) {
        throw new ArgumentException(Strings.InvalidDeviceIdMessage);
      }
      return new TaDisplayInstruction(bytes[3]);
    }
    /// <summary>
    /// Builds the Tone Instruction.
    /// </summary>
    /// <param name="bytes">Bytes used to build instruction.</param>
    /// <returns>Tone instruction.</returns>
    private static ToneInstruction BuildToneInstruction(Collection<byte> bytes) {
      return new ToneInstruction(bytes[1], bytes[3]);
    }
    /// <summary>
    /// Builds the instruction.
    /// </summary>
    /// <param name="instructionType">Type of instruction to build.</param>
    /// <param name="instructionBytes">Instruction bytes to use to build.</param>
    /// <returns>Built Instruction.</returns>
    private static InstructionBase BuildInstruction(Instruction instructionType, Collection<byte> instructionBytes) {
      // Every value registered in InstructionDictionary needs a case here. Any value without one
      // throws.
      switch (instructionType) {
        case Instruction.Activate:
          return BuildActivateInstruction(instructionBytes);
        case Instruction.ActivityTone:
          return BuildActivityToneInstruction(instructionBytes);
        case Instruction.BacklightIntensity:
          return BuildBacklightIntensityInstruction(instructionBytes);
        case Instruction.CruiseIntensity:
          return BuildCruiseLightIntensityInstruction(instructionBytes);
        case Instruction.CruiseOff:
          return BuildCruiseOffInstruction(instructionBytes);
        case Instruction.CruiseOn:
          return BuildCruiseOnInstruction(instructionBytes);
        case Instruction.Deactivate:
          return BuildDeactivateInstruction(instructionBytes);
        case Instruction.GoTo:
          return BuildGoToInstruction(instructionBytes);
        case Instruction.GuiTaPageHelper:
          return BuildGuiTaPageHelperInstruction(instructionBytes);
        case Instruction.HighPower:
          return BuildHighPowerInstruction(instructionBytes);
        case Instruction.If:
          return BuildIfInstruction(instructionBytes);
        case Instruction.IfNot:
          return BuildIfNotInstruction(instructionBytes);
        case Instruction.IndicatorIntensity:
          return BuildIndicatorIntensityInstruction(instructionBytes);
        case Instruction.LowPower:
          return BuildLowPowerInstruction(instructionBytes);
        case Instruction.Off:
          return BuildOffInstruction(instructionBytes);
        case Instruction.On:
          return BuildOnInstruction(instructionBytes);
        case Instruction.OverrideTone:
          return BuildOverrideToneInstruction(instructionBytes);
        case Instruction.PatternMask:
          return BuildPatternMaskInstruction(instructionBytes);
        case Instruction.Set:
          return BuildSetInstruction(instructionBytes);
        case Instruction.SingleBytePattern:
          return BuildSingleBytePatternInstruction(instructionBytes);
        case Instruction.TaDisplay:
          return BuildTaDisplayInstruction(instructionBytes);
        case Instruction.Terminator:
          return new TerminatorInstruction();
        case Instruction.TerminatorOld:
          return new TerminatorOldInstruction();
        case Instruction.Tone:
          return BuildToneInstruction(instructionBytes);
        default:
          throw new ArgumentException(Strings.InvalidInstructionMessage);
      }
    }
    /// <summary>
    /// Builds the instruction set.
    /// </summary>
    /// <param name="value">Bytes to use to build the instruction set.</param>
    /// <returns>Instruction set.</returns>
    public static Collection<InstructionBase> BuildInstructionSet(Collection<byte> value) {
      Collection<InstructionBase> instructions = new Collection<InstructionBase>();
      Collection<byte> instructionBytes = new Collection<byte>();
      List<byte> bytes = new List<byte>(value);
      while (bytes.Count > 0) {
        // The first byte of each line is its length. A zero length marks the 3-byte old
        // terminator, since a length of 0 would never advance.
        int instructionLineLength = bytes[0];
        if (instructionLineLength == 0) {
          instructionLineLength = 3;
        }
        // GetRange throws ArgumentException when fewer bytes remain than the stated length, so a
        // truncated stream fails here.
        instructionBytes = new Collection<byte>(bytes.GetRange(0, instructionLineLength));
        bytes.RemoveRange(0, instructionLineLength);
        // The key is opcode plus length, so one opcode with different lengths maps to different
        // instructions. For example, 0x00 with length 0x0B is Off, and 0x00 with length 0x03 is
        // Terminator.
        InstructionIdentifier key = new InstructionIdentifier(instructionBytes[2], instructionBytes[0]);
        if (InstructionDictionary.ContainsKey(key)) {
          Instruction instructionType = InstructionDictionary[key];
          instructions.Add(BuildInstruction(instructionType, instructionBytes));
        } else {
          throw new ArgumentException(Strings.InvalidInstructionMessage);
        }
      }
      return instructions;
    }
    /// <summary>
    /// Initializes and populates the instruction dictionary
    /// </summary>
    /// <returns>Initaliazed and populated Instruction Dictionary</returns>
    private static Dictionary<InstructionIdentifier, Instruction> InitializeInstructionDictionary() {
      // Each entry is keyed by (opcode, line length). The lengths must match the indexes the Build
      // methods read, or those methods index past the line.
      return new Dictionary<InstructionIdentifier, Instruction>(new InstructionEqualityComparer()) { { new InstructionIdentifier(131, 0x04), Instruction.Activate }, { new InstructionIdentifier(0x0A, 0x05), Instruction.ActivityTone }, { new InstructionIdentifier(0x0C, 0x04), Instruction.BacklightIntensity }, { new InstructionIdentifier(0x08, 0x04), Instruction.CruiseIntensity }, { new InstructionIdentifier(0x04, 0x0B), Instruction.CruiseOff }, { new InstructionIdentifier(0x05, 0x0B), Instruction.CruiseOn }, { new InstructionIdentifier(0x87, 0x04), Instruction.Deactivate }, { new InstructionIdentifier(0x86, 0x04), Instruction.GoTo }, { new InstructionIdentifier(128, 0x05), Instruction.GuiTaPageHelper }, { new InstructionIdentifier(0x03, 0x0B), Instruction.HighPower }, { new InstructionIdentifier(0x84, 0x05), Instruction.If }, { new InstructionIdentifier(0x85, 0x05), Instruction.IfNot }, { new InstructionIdentifier(0x0B, 0x04), Instruction.IndicatorIntensity }, { new InstructionIdentifier(0x02, 0x0B), Instruction.LowPower }, { new InstructionIdentifier(0x00, 0x0B), Instruction.Off }, { new InstructionIdentifier(0x01, 0x0B), Instruction.On }, { new InstructionIdentifier(0x12, 0x04), Instruction.OverrideTone }, { new InstructionIdentifier(0x07, 0x0F), Instruction.PatternMask }, { new InstructionIdentifier(130, 0x05), Instruction.Set }, { new InstructionIdentifier(0x06, 0x08), Instruction.SingleBytePattern }, { new InstructionIdentifier(0x18, 0x04), Instruction.TaDisplay }, { new InstructionIdentifier(0x00, 0x03), Instruction.Terminator }, { new InstructionIdentifier(0x00, 0x00), Instruction.TerminatorOld }, { new InstructionIdentifier(0x10, 0x04), Instruction.Tone } };
    }
  }
}
