using System;
using System.Collections.ObjectModel;
using Alrano.IO.Enums;
using Alrano.IO.Interfaces;
using Alrano.IO.Properties;

namespace Alrano.IO.Output {
  public static class OutputExtensions {
    /// <summary>
    /// Returns a collection of the output's user description as bytes.
    /// </summary>
    /// <param name="output">Output to grab user description from.</param>
    /// <returns>Collection of the user description as bytes.</returns>
    public static Collection<byte> BuildUserDescriptionBytes(this CoreOutput output) {
      if (output == null) {
        throw new ArgumentNullException(Strings.OutputParameter);
      }
      Collection<byte> userDescription = new Collection<byte>();
      // PadRight only lengthens, so descriptions under 16 characters get trailing spaces, while
      // longer ones keep every character and give more than 16 bytes.
      string descriptionString = output.Description.PadRight(Constants.MAXIMUM_DESCRIPTION_CHARACTERS);
      for (int characterIndex = 0; characterIndex < descriptionString.Length; characterIndex++) {
        char character = descriptionString[characterIndex];
        // The cast keeps only the low 8 bits of each UTF-16 character, so characters above 0xFF
        // lose their high byte.
        userDescription.Add((byte)character);
      }
      return userDescription;
    }
    /// <summary>
    /// Returns a collection of the output's simulator layout position as bytes.
    /// </summary>
    /// <param name="iLayoutObject">ILayout to grab position from.</param>
    /// <returns>Collection of the simulator position as bytes.</returns>
    public static Collection<byte> BuildSimulatorPositionBytes(this ILayout iLayoutObject) {
      if (iLayoutObject == null) {
        throw new ArgumentNullException(Strings.OutputParameter);
      }
      // Each coordinate becomes two bytes, low byte first. For example, Left = 300 (0x012C) gives
      // 0x2C then 0x01. Bits above 15 are dropped.
      return new Collection<byte> {
        (byte)(iLayoutObject.Left & 0xFF),
        (byte)(iLayoutObject.Left >> 8),
        (byte)(iLayoutObject.Top & 0xFF),
        (byte)(iLayoutObject.Top >> 8)
      };
    }
    /// <summary>
    /// Returns the flash pattern max on time low power duty cycle byte.
    /// </summary>
    /// <param name="output">Output to grab duty cycles from.</param>
    /// <param name="patternId">Flash pattern.</param>
    /// <returns>A byte containing the Max On Time and Low Power Duty Cycle.</returns>
    public static byte GetMaxOnTimeLowPowerDutyCycle(this CoreOutput output, FlashPatternId patternId) {
      if (output == null) {
        throw new ArgumentNullException(Strings.OutputParameter);
      }
      byte maxOnTime = output.FlashingMaximumDutyCycle;
      byte lowPowerDutyCycle = output.LowPowerDutyCycle;
      // With no pattern given, the output's general values are packed with no per-pattern
      // substitution.
      if (patternId == FlashPatternId.None) {
        return (byte)((maxOnTime << 4) | lowPowerDutyCycle);
      }
      // The ECE 1.25 patterns use their own low-power duty cycle in place of the general one.
      switch (patternId) {
        case FlashPatternId.EceSingleFlash125:
        case FlashPatternId.EceDoubleFlash125:
        case FlashPatternId.EceSingleDoubleFlash125:
          lowPowerDutyCycle = output.EceLowPowerDutyCycle;
          break;
      }
      // Steady patterns use the steady maximum in place of the flashing maximum.
      switch (patternId) {
        case FlashPatternId.On:
        case FlashPatternId.SteadyFlash:
          maxOnTime = output.SteadyMaximumDutyCycle;
          break;
      }
      // Max on time goes in the high nibble and low-power duty cycle in the low nibble. For
      // example, 3 and 5 give 0x35. Each value must fit in four bits, or the two overlap.
      return (byte)((maxOnTime << 4) | lowPowerDutyCycle);
    }
  }
}
