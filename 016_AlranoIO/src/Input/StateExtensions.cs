using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.IO.Enums;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.IO.Properties;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.IO.Input
{
  public static class StateExtensions
  {
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddActivateInstruction(this CoreState state, Byte inputNumber, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // At most one activate instruction per input number. A second add for the same input returns
      // without changing anything, even when the device differs.
      if (state.Instructions.OfType<ActivateInstruction>().Where(instruction => instruction.InputNumber == inputNumber).Any())
        return;
      state.Instructions.Add(new ActivateInstruction(deviceId, inputNumber));
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddActivityToneInstruction(this CoreState state, Int32 toneDelayInMilliseconds, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // Only one activity tone instruction is allowed in the whole state, whatever the device, so
      // a second add is ignored.
      if (state.Instructions.OfType<ActivityToneInstruction>().Select(instruction => instruction).Any())
        return;
      state.Instructions.Add(new ActivityToneInstruction(deviceId, toneDelayInMilliseconds));
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddDeactivateInstruction(this CoreState state, Byte inputNumber, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // At most one deactivate instruction per input number. A repeat add is ignored.
      if (state.Instructions.OfType<DeactivateInstruction>().Where(instruction => instruction.InputNumber == inputNumber).Any())
        return;
      state.Instructions.Add(new DeactivateInstruction(deviceId, inputNumber));
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddIfInstruction(this CoreState state, Byte deviceId, Byte inputNumber, Byte stateNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // If instructions are appended without a duplicate check, because several rules may guard
      // the same instruction.
      state.Instructions.Add(new IfInstruction(inputNumber, stateNumber, deviceId));
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddIfInstruction(this CoreState state, Byte inputNumber, Byte stateNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // This overload always passes device 14.
      state.Instructions.Add(new IfInstruction(inputNumber, stateNumber, 14));
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddOverrideToneInstruction(this CoreState state, Byte toneIndex, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // One override tone instruction per device. A repeat add keeps the existing tone index
      // rather than replacing it; use UpdateOverrideToneInstruction to change it.
      if (state.Instructions.OfType<OverrideToneInstruction>().Where(instruction => instruction.DeviceId == deviceId).Any())
        return;
      state.Instructions.Add(new OverrideToneInstruction(deviceId, toneIndex));
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddTerminatorInstruction(this CoreState state)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      state.Instructions.Add(new TerminatorInstruction());
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">The timing flash pattern identifier cannot be used with this method.</exception>
    public static void AddPatternMaskInstruction(this CoreState state, Byte deviceId, FlashPatternId flashPatternId, Collection<Byte> bitmap)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // Only the On and Off pattern ids can be built from a whole bitmap here. Any other id throws
      // before the state is touched.
      if (flashPatternId != FlashPatternId.On && flashPatternId != FlashPatternId.Off)
        throw new ArgumentException(Strings.FlashPatternIdParameter);
      // Check if the instruction has existed
      if (state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId && instruction.Pattern == (short)flashPatternId).Any())
        return;
      // Off and On use separate factory methods. The duplicate check above makes this a no-op when
      // an instruction with the same device and pattern id already exists.
      if (flashPatternId == FlashPatternId.Off)
      {
        state.Instructions.Add(PatternMaskInstruction.CreateRelayOffInstruction(deviceId, bitmap));
      }
      else if (flashPatternId == FlashPatternId.On)
      {
        state.Instructions.Add(PatternMaskInstruction.CreateRelayOnInstruction(deviceId, bitmap));
      }
    }

    /// <summary>
    /// Adds a pattern mask instruction with the specified attributes.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddPatternMaskInstruction(this CoreState state, Byte deviceId, FlashPatternId flashPatternId, Byte bitmapIndex, Byte phase, Byte delay, Byte maxOnTimeLowPowerDutyCycle)
    {
      // The key here is device, pattern id, phase, delay and duty cycle. The bitmap is not part of
      // the key, so a match returns without adding the new bit; UpdatePatternMaskInstruction sets
      // bits on an existing one.
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // Check if the instruction has existed
      if (state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId && instruction.Pattern == (short)flashPatternId && instruction.Phase == phase && instruction.Delay == delay && instruction.MaxOnTimeLowPowerDutyCycle == maxOnTimeLowPowerDutyCycle).Any())
        return;
      BitArray bitArray = new BitArray(64);
      // The new bitmap has only the bitmapIndex bit set. BitArray.Set throws
      // ArgumentOutOfRangeException for indexes 64 to 255 on this 64-bit array.
      bitArray.Set((int)bitmapIndex, true);
      Collection<Byte> bitMap = new Collection<Byte>(bitArray.ToByteArray());
      state.Instructions.Add(new PatternMaskInstruction(deviceId, flashPatternId, delay, phase, maxOnTimeLowPowerDutyCycle, bitMap));
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddSetInstruction(this CoreState state, Byte inputNumber, Byte stateNumber, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // Uniqueness is per pair of input number and state number, so one input can set several
      // different states.
      if (state.Instructions.OfType<SetInstruction>().Where(instruction => instruction.InputNumber == inputNumber && instruction.StateNumber == stateNumber).Any())
        return;
      state.Instructions.Add(new SetInstruction(deviceId, inputNumber, stateNumber));
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void AddToneInstruction(this CoreState state, Byte toneIndex, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // One tone instruction per device. A repeat add keeps the existing tone index.
      if (state.Instructions.OfType<ToneInstruction>().Where(instruction => instruction.DeviceId == deviceId).Any())
        return;
      state.Instructions.Add(new ToneInstruction(deviceId, toneIndex));
    }

    /// <returns>The intensity for the specified device if the instruction is found; otherwise 70.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static Int32 GetBacklightIntensity(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // When no instruction is found, 70 is returned. When more than one is found for the device,
      // the method throws rather than picking one.
      IEnumerable<BacklightIntensityInstruction> instructions = state.Instructions.OfType<BacklightIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() == 0)
        return 70;
      if (instructions.Count() > 1)
        throw new ArgumentException(Strings.DuplicateBacklightIntensityInstructionMessage);
      return instructions.ElementAt(0).Intensity;
    }

    /// <returns>The intensity for the specified device if the instruction is found; otherwise 21.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static int GetCruiseIntensity(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // The stored value is converted with CruiseIntensityInstruction.GetIntensity. The default of
      // 21 is returned as is, without that conversion.
      IEnumerable<CruiseIntensityInstruction> instructions = state.Instructions.OfType<CruiseIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() == 0)
        return 21;
      if (instructions.Count() > 1)
        throw new ArgumentException(Strings.DuplicateCruiseIntensityInstructionMessage);
      // Converts the stored byte through GetIntensity before returning it.
      return CruiseIntensityInstruction.GetIntensity(instructions.ElementAt(0).Intensity);
    }

    /// <returns>The intensity for the specified device if the instruction is found; otherwise 70.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static Int32 GetIndicatorIntensity(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // When no instruction is found, 70 is returned. When more than one is found, the method
      // throws.
      IEnumerable<IndicatorIntensityInstruction> instructions = state.Instructions.OfType<IndicatorIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() == 0)
        return 70;
      if (instructions.Count() > 1)
        throw new ArgumentException(Strings.DuplicateIndicatorIntensityInstructionMessage);
      return instructions.ElementAt(0).Intensity;
    }

    /// <summary>
    /// Gets a bit array of the bits that are to be turned off (high output
    /// means the power is not on) for the specified device. By default all bits will be turned off.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static BitArray GetOffInstructionMask(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);

      // With no off instruction, all 64 bits are returned as false.
      BitArray result = new BitArray(64, false);
      IEnumerable<OffInstruction> onInstructions =
          state.Instructions.OfType<OffInstruction>().Where(
          instruction => instruction.DeviceId == deviceId);
      // Only the first matching instruction is read. The length of the result follows the stored
      // bitmap, at 8 bits per byte, not the default of 64.
      if (onInstructions.Count() > 0)
      {
        result = new BitArray(onInstructions.ElementAt(0).Bitmap.ToArray());
      }
      return result;
    }

    /// <summary>
    /// Gets a bit array of the bits that are to be turned on (low output
    /// means the power is on) for the specified device. By default no bits
    /// will be turned on.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static BitArray GetOnInstructionMask(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);

      BitArray result = new BitArray(64, false);
      IEnumerable<OnInstruction> onInstructions =
          state.Instructions.OfType<OnInstruction>().Where(
          instruction => instruction.DeviceId == deviceId);
      // Only the first matching on instruction is used. The result has 8 bits per stored byte, in
      // BitArray's low-bit-first order.
      if (onInstructions.Count() > 0)
      {
        result = new BitArray(onInstructions.ElementAt(0).Bitmap.ToArray());
      }
      return result;
    }

    /// <returns>The index of the tone to use when overriding the specified device if the instruction is present; otherwise 255.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Byte GetOverrideToneInstructionIndex(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // The Has check comes first so that ElementAt(0) never runs on an empty sequence. 255 means
      // that no override tone is set.
      return (HasOverrideToneInstruction(state, deviceId) ? state.Instructions.OfType<OverrideToneInstruction>().Where(instruction => instruction.DeviceId == deviceId).ElementAt(0).ToneIndex : (Byte)255);
    }

    /// <param name="index">The instruction index whose rules will be returned.</param>
    /// <returns>The rules that affect the specified instruction.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Collection<InstructionBase> GetRulesCopy(this CoreState state, int index)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      Collection<InstructionBase> rules = new Collection<InstructionBase>();
      // Walks backwards from the instruction over the contiguous If, IfNot and GoTo instructions
      // that guard it. Inserting at position 0 keeps their original order. With [Set, If, IfNot,
      // Tone] and index 3, the result is clones of [If, IfNot]. With index 0, or a non-rule
      // directly before the index, the result is empty.
      while (index > 0)
      {
        var type = state.Instructions[index - 1].GetType();
        if (type == typeof(IfInstruction) || type == typeof(IfNotInstruction) || type == typeof(GoToInstruction))
        {
          // The rules are cloned, so changing the returned collection never touches the state.
          rules.Insert(0, state.Instructions[index - 1].Clone() as InstructionBase);
          index--;
        }
        else
        {
          break;
        }
      }
      return rules;
    }

    /// <returns>The index of the tone to use when toning the specified device if the instruction is present; otherwise 255.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Byte GetToneInstructionIndex(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // The Has check guards ElementAt(0). 255 means that no tone is set for the device.
      return (HasToneInstruction(state, deviceId) ? state.Instructions.OfType<ToneInstruction>().Where(instruction => instruction.DeviceId == deviceId).ElementAt(0).ToneIndex : (Byte)255);
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Boolean HasActivateInstruction(this CoreState state, Byte inputNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      return (state.Instructions.OfType<ActivateInstruction>().Where(instruction => instruction.InputNumber == inputNumber).Count() > 0);
    }

    /// <returns>true if the state as a activity tone instruction, false otherwise.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Boolean HasActivityToneInstruction(this CoreState state)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      return (state.Instructions.OfType<ActivityToneInstruction>().Select(instruction => instruction).Count() > 0);
    }

    /// <returns>
    /// true if the state has a single backlight intensity instruction
    /// for the specified device, false otherwise.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static Boolean HasBacklightIntensityInstruction(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<BacklightIntensityInstruction> instructions = state.Instructions.OfType<BacklightIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // Duplicates are checked before absence, so a corrupt state throws here instead of reporting
      // false.
      if (instructions.Count() > 1)
        throw new ArgumentException(Strings.DuplicateBacklightIntensityInstructionMessage);
      if (instructions.Count() != 1)
        return false;
      return true;
    }

    /// <returns>
    /// true if the state has a single cruise intensity instruction
    /// for the specified device, false otherwise.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static bool HasCruiseIntensityInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<CruiseIntensityInstruction> instructions = state.Instructions.OfType<CruiseIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // Duplicates throw before the single-match test.
      if (instructions.Count() > 1)
        throw new ArgumentException(Strings.DuplicateCruiseIntensityInstructionMessage);
      if (instructions.Count() != 1)
        return false;
      return true;
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static bool HasDeactivateInstruction(this CoreState state, Byte inputNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      return (state.Instructions.OfType<DeactivateInstruction>().Where(instruction => instruction.InputNumber == inputNumber).Count() > 0);
    }

    /// <returns>
    /// true if the state has a single indicator intensity instruction
    /// for the specified device, false otherwise.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static bool HasIndicatorIntensityInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<IndicatorIntensityInstruction> instructions =
          state.Instructions.OfType<IndicatorIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // Duplicates throw before the single-match test.
      if (instructions.Count() > 1)
        throw new ArgumentException(Strings.DuplicateIndicatorIntensityInstructionMessage);
      if (instructions.Count() != 1)
        return false;
      return true;
    }

    /// <returns>
    /// true if the state has a pattern mask instruction with left alley outputs
    /// for the specified device, false otherwise.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static bool HasLeftAlleyInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<PatternMaskInstruction> pattern =
          state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // The result is false unless the device has exactly one pattern mask instruction of any
      // pattern id. Two masks for the device, such as On and Off, also give false.
      if (pattern.Count() != 1)
        return false;
      BitArray bitArray = new BitArray(pattern.ElementAt(0).Bitmap.ToArray());
      // Bit 13 is bit 5 of byte 1 in BitArray's byte order, which is mask 0x20.
      if (bitArray.Get(13) == true)
        return true;
      return false;
    }

    /// <returns>true if the state has an on instruction; otherwise false.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Boolean HasOnInstruction(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      return (state.Instructions.OfType<OnInstruction>().Where(instruction => instruction.DeviceId == deviceId).Count() > 0);
    }

    /// <returns>true if the state has an override tone instruction; otherwise false.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Boolean HasOverrideToneInstruction(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      return (state.Instructions.OfType<OverrideToneInstruction>().Where(instruction => instruction.DeviceId == deviceId).Count() > 0);
    }

    /// <returns>
    /// true if the state has a pattern mask instruction with right alley outputs
    /// for the specified device, false otherwise.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static bool HasRightAlleyInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<PatternMaskInstruction> pattern =
          state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // The result is false unless the device has exactly one pattern mask instruction.
      if (pattern.Count() != 1)
        return false;
      BitArray bitArray = new BitArray(pattern.ElementAt(0).Bitmap.ToArray());
      // Bit 14 is bit 6 of byte 1, which is mask 0x40.
      if (bitArray.Get(14) == true)
        return true;
      return false;
    }

    /// <param name="index">The instruction index to check for rules.</param>
    /// <returns>true if the state has a rule for the specified index, false otherwise.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static bool HasRule(this CoreState state, int index)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // Index 0 has no preceding instruction, so it can never be guarded by a rule.
      if (index < 1)
        return false;
      // Only the instruction directly before the index is checked. A rule further back that is
      // separated by a non-rule instruction does not count.
      var type = state.Instructions[index - 1].GetType();
      if (type == typeof(IfInstruction) || type == typeof(IfNotInstruction) || type == typeof(GoToInstruction))
        return true;
      return false;
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Boolean HasSetInstruction(this CoreState state, Byte inputNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      return (state.Instructions.OfType<SetInstruction>().Where(instruction => instruction.InputNumber == inputNumber).Count() > 0);
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Boolean HasSetInstruction(this CoreState state, Byte inputNumber, Byte stateNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      return (state.Instructions.OfType<SetInstruction>().Where(instruction => instruction.InputNumber == inputNumber && instruction.StateNumber == stateNumber).Count() > 0);
    }

    /// <returns>true if the state has one or more single byte instruction for the specified device, false otherwise.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static bool HasSingleBytePatternInstruction(this CoreState state, byte deviceId, Collection<byte> bitmapIndexes)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // The result is true when any single byte pattern instruction for the device uses one of the
      // listed outputs. bitmapIndexes must not be null.
      return (state.Instructions.OfType<SingleBytePatternInstruction>().Where(instruction => instruction.DeviceId == deviceId && bitmapIndexes.Contains(instruction.OutputNumber)).Count() > 0);
    }

    /// <returns>
    /// true if the state has a pattern mask instruction with takedowns outputs
    /// for the specified device, false otherwise.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static bool HasTakedownsInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<PatternMaskInstruction> pattern =
          state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // The result is false unless the device has exactly one pattern mask instruction.
      if (pattern.Count() != 1)
        return false;
      BitArray bitArray = new BitArray(pattern.ElementAt(0).Bitmap.ToArray());
      // Both bits 11 and 12 must be set, which is mask 0x18 in byte 1. Either bit alone gives
      // false.
      if (bitArray.Get(11) == true && bitArray.Get(12) == true)
        return true;
      return false;
    }

    /// <returns>true if the state has a tone instruction; otherwise false.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Boolean HasToneInstruction(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      return (state.Instructions.OfType<ToneInstruction>().Where(instruction => instruction.DeviceId == deviceId).Count() > 0);
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveActivateInstruction(this CoreState state, Byte inputNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<ActivateInstruction> instructions = state.Instructions.OfType<ActivateInstruction>().Where(instruction => instruction.InputNumber == inputNumber);
      if (instructions.Count() > 0)
      {
        // The index is read before the rules are removed. The instruction itself is then removed
        // by reference, so the shift caused by removing the rules does not matter.
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveActivityToneInstruction(this CoreState state)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<ActivityToneInstruction> instructions = state.Instructions.OfType<ActivityToneInstruction>().Select(instruction => instruction);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveBacklightIntensityInstruction(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<BacklightIntensityInstruction> instructions = state.Instructions.OfType<BacklightIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <summary>
    /// Remove the specified rule block at the specified rule index from the given collection of instructions.
    /// </summary>
    /// <param name="state">The CoreState containing a List of InstructionBase that the rule block is present in. This list will be modified by having the rule block removed.</param>
    /// <param name="ruleIndex">The index of the rule to remove, the rule at this index it and every rule that would effect the rule is removed.</param>
    public static void RemoveRuleBlock(this CoreState state, int ruleIndex)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      Type type = state.Instructions[ruleIndex].GetType();
      if (type != typeof(IfInstruction) && type != typeof(IfNotInstruction) && type != typeof(GoToInstruction))
        throw new InvalidOperationException(Strings.RemoveRuleBlockErrorMessage);
      int firstIndex = ruleIndex;
      int lastIndex = ruleIndex;
      // Walks backwards to the first rule of the contiguous run. For example, with [Tone, If,
      // IfNot, GoTo] and ruleIndex 2, firstIndex stops at 1 because Tone is not a rule.
      while (firstIndex > 0)
      {
        type = state.Instructions[firstIndex - 1].GetType();
        if (type == typeof(IfInstruction) || type == typeof(IfNotInstruction) || type == typeof(GoToInstruction))
        {
          firstIndex--;
        }
        else
        {
          break;
        }
      }
      int gotoIndex = -1;
      string count = null;
      // Walks forwards while the next instruction is still a rule, so lastIndex ends on the last
      // rule of the run.
      while (lastIndex + 1 < state.Instructions.Count)
      {
        type = state.Instructions[lastIndex + 1].GetType();
        if (type != typeof(IfInstruction) && type != typeof(IfNotInstruction) && type != typeof(GoToInstruction))
          break;

        if (type == typeof(GoToInstruction))
        {
          if (count == null)
          {
            count = "0";
          }
          else if (int.Parse(count) - int.Parse(state.Instructions[lastIndex + 1].Length.ToString()) < 0)
          {
            gotoIndex = lastIndex + 2;
          }
        }
        lastIndex++;
      }
      // When gotoIndex was set during the forward walk, the block is widened by one more
      // instruction past the last rule.
      if (gotoIndex != -1)
        lastIndex++;
      // RemoveAt(firstIndex) is repeated because each removal shifts the following items down into
      // that slot. Removing indexes 1 to 3 takes three calls, all at index 1.
      for (int x = 0; x <= lastIndex - firstIndex; x++)
      {
        state.Instructions.RemoveAt(firstIndex);
      }
    }

    /// <param name="index">The instruction index whose rules will be removed.</param>
    /// <returns>The rules that were removed to be used in the copy method if triggered.</returns>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static Collection<InstructionBase> RemoveRules(this CoreState state, int index)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      Collection<InstructionBase> rulesRemoved = new Collection<InstructionBase>();
      // Removes the contiguous run of If, IfNot and GoTo instructions directly before index. After
      // each removal, index drops by one, so index - 1 points at the next earlier instruction.
      // With [Set, If, GoTo, Tone] and index 3, both rules go and Set stays.
      while (index > 0)
      {
        var type = state.Instructions[index - 1].GetType();
        if (type == typeof(IfInstruction) || type == typeof(IfNotInstruction) || type == typeof(GoToInstruction))
        {
          // Clones are collected in their original order before removal, so the caller can
          // re-insert them elsewhere.
          rulesRemoved.Insert(0, state.Instructions[index - 1].Clone() as InstructionBase);
          state.Instructions.Remove(state.Instructions[index - 1]);
          index--;
        }
        else
        {
          break;
        }
      }
      return rulesRemoved;
    }

    /// <param name="index">The instruction index whose rules will be removed.</param>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveRulesAndInstruction(this CoreState state, int index)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (index < 0 || index >= state.Instructions.Count)
        return;
      // The instruction is removed first. Its rules sit at lower indexes, so they do not move, and
      // index - 1 still points at the last rule. An index out of range is ignored.
      state.Instructions.RemoveAt(index);
      RemoveRules(state, index);
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveCruiseIntensityInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<CruiseIntensityInstruction> instructions = state.Instructions.OfType<CruiseIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveCruiseOffInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<CruiseOffInstruction> instructions = state.Instructions.OfType<CruiseOffInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }
    public static void RemoveCruiseOnInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<CruiseOnInstruction> instructions = state.Instructions.OfType<CruiseOnInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveDeactivateInstruction(this CoreState state, Byte inputNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<DeactivateInstruction> instructions = state.Instructions.OfType<DeactivateInstruction>().Where(instruction => instruction.InputNumber == inputNumber);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveGuiTAHelperInstruction(this CoreState state)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // The query is lazy and is evaluated again below. When exactly one instruction is removed,
      // the second count sees zero and nothing is thrown. With two or more, nothing is removed and
      // the exception is thrown.
      IEnumerable<GuiTaHelperInstruction> instructions = state.Instructions.OfType<GuiTaHelperInstruction>().Select(instruction => instruction);
      if (instructions.Count() == 1)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
      // The count is evaluated again after any removal, so this throws only when duplicates were
      // present from the start.
      if (instructions.Count() > 1)
        throw new ArgumentException(Strings.DuplicateGuiTaHelperInstructionMessage);
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveHighPowerInstructions(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<HighPowerInstruction> instructions =
          state.Instructions.OfType<HighPowerInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveIndicatorIntensityInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<IndicatorIntensityInstruction> instructions =
          state.Instructions.OfType<IndicatorIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveLowPowerInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<LowPowerInstruction> instructions = state.Instructions.OfType<LowPowerInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    public static void RemoveOffInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<OffInstruction> instructions = state.Instructions.OfType<OffInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveOnInstruction(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<OnInstruction> instructions = state.Instructions.OfType<OnInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveOverrideToneInstruction(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<OverrideToneInstruction> instructions = state.Instructions.OfType<OverrideToneInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <summary>
    /// Removes a pattern mask instruction.
    /// </summary>
    /// <param name="state">The core state instruction collection to remove the pattern mask instruction from.</param>
    /// <param name="deviceId">The output device identifier of the pattern mask instruction to remove.</param>
    /// <param name="id">The flash pattern identifier of the pattern mask instruction to remove.</param>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemovePatternMaskInstruction(this CoreState state, Byte deviceId, FlashPatternId id)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<PatternMaskInstruction> instructions = state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId && instruction.Pattern == (byte)id);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <summary>
    /// Removes the specific pattern mask instruction.
    /// </summary>
    /// <param name="state">The core state instruction collection.</param>
    /// <param name="deviceId">The device ID of the pattern mask instruction.</param>
    /// <param name="id">The flash pattern ID of the pattern mask instruction.</param>
    /// <param name="phase">The phase of the pattern mask instruction.</param>
    /// <param name="delay">The delay of the pattern mask instruction.</param>
    /// <param name="maxOnTimeLowPowerDutyCycle">The duty cycle of the pattern mask instruction.</param>
    public static void RemovePatternMaskInstruction(this CoreState state, Byte deviceId, FlashPatternId id, Byte phase, Byte delay, Byte maxOnTimeLowPowerDutyCycle)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<PatternMaskInstruction> instructions = state.Instructions.OfType<PatternMaskInstruction>()
          .Where(instruction => instruction.DeviceId == deviceId && instruction.Pattern == (int)id && instruction.Phase == phase && instruction.Delay == delay && instruction.MaxOnTimeLowPowerDutyCycle == maxOnTimeLowPowerDutyCycle);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveSetInstruction(this CoreState state, Byte inputNumber, Byte stateNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<SetInstruction> instructions = state.Instructions.OfType<SetInstruction>().Where(instruction => instruction.InputNumber == inputNumber && instruction.StateNumber == stateNumber);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <summary>
    /// Remove all single byte pattern instructions from a core state.
    /// </summary>
    /// <param name="state">The state to remove the instructions from.</param>
    /// <param name="deviceId">The device identifier.</param>
    /// <param name="outputNumbers">The Collection of output numbers to remove the instructions from.</param>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveSingleBytePatternInstructions(this CoreState state, byte deviceId, Collection<byte> outputNumbers)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // The matches are copied with ToList first, so removing instructions and their rules does
      // not disturb the loop. Each index is looked up again because earlier removals shift later
      // items.
      List<SingleBytePatternInstruction> singleBytePatternInstructions =
          state.Instructions.OfType<SingleBytePatternInstruction>().Where(instruction => instruction.DeviceId == deviceId && outputNumbers.Contains(instruction.OutputNumber)).ToList();
      if (singleBytePatternInstructions.Any())
      {
        for (int x = 0; x < singleBytePatternInstructions.Count; x++)
        {
          var index = state.Instructions.IndexOf(singleBytePatternInstructions[x]);
          RemoveRules(state, index);
          state.Instructions.Remove(singleBytePatternInstructions[x]);
        }
      }
      // The TA display instructions are cleared only once no single byte pattern instruction is
      // left for any device. The rules before them are not removed here.
      if (state.Instructions.OfType<SingleBytePatternInstruction>().Select(instruction => instruction).Count() == 0)
      {
        List<TaDisplayInstruction> taDisplayInstructions =
            state.Instructions.OfType<TaDisplayInstruction>().Select(instruction => instruction).ToList();
        for (int x = 0; x < taDisplayInstructions.Count; x++)
        {
          TaDisplayInstruction taDisplayInstruction = taDisplayInstructions[x];
          state.Instructions.Remove(taDisplayInstruction);
        }
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveTADisplayInstructions(this CoreState state)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // A snapshot is taken first. Each index is looked up again, since removing the rules of an
      // earlier item shifts the rest.
      List<TaDisplayInstruction> instructions =
          state.Instructions.OfType<TaDisplayInstruction>().Select(instruction => instruction).ToList();
      if (instructions.Count() > 0)
      {
        for (var x = 0; x < instructions.Count(); x++)
        {
          int index = state.Instructions.IndexOf(instructions[x]);
          RemoveRules(state, index);
          state.Instructions.Remove(instructions[x]);
        }
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveTALightbarInstructions(this CoreState state, TALocation location, Collection<Byte> bitmapIndexes, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // The listed bits are cleared from the on instruction first. If no bit is left, the on
      // instruction and its rules are removed.
      state.UpdateOnInstruction(deviceId, false, bitmapIndexes);
      foreach (Byte bitmapIndex in bitmapIndexes)
      {
        // The pattern masks that use this output are copied with ToList first, because the updates
        // below can remove a mask from the state.
        List<PatternMaskInstruction> patterns =
            state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId && instruction.IsBitHigh(bitmapIndex)).ToList();
        if (patterns.Count() > 0)
        {
          for (int x = 0; x < patterns.Count; x++)
          {
            // The key fields are read before the update, since clearing the last bit removes the
            // mask and the key is still needed for the remaining indexes.
            FlashPatternId flashPatternId = (FlashPatternId)patterns[x].Pattern;
            byte phase = patterns[x].Phase;
            byte delay = patterns[x].Delay;
            byte maxOnTimeLowPowerDutyCycle = patterns[x].MaxOnTimeLowPowerDutyCycle;
            // Every listed output is cleared from each mask found, not only the output that
            // matched it.
            foreach (byte id in bitmapIndexes)
              state.UpdatePatternMaskInstruction(deviceId, id, false, flashPatternId, phase, delay, maxOnTimeLowPowerDutyCycle);
          }
        }
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveTAOutputInstructions(this CoreState state, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // Outputs 0 to 7 are cleared from both the on instruction and every pattern mask that uses
      // any of them.
      Collection<byte> bitmapIndexes = new Collection<byte>() { 0, 1, 2, 3, 4, 5, 6, 7 };
      state.UpdateOnInstruction(deviceId, false, bitmapIndexes);
      foreach (Byte bitmapIndex in bitmapIndexes)
      {
        List<PatternMaskInstruction> patterns =
            state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId && instruction.IsBitHigh(bitmapIndex)).ToList();
        if (patterns.Count() > 0)
        {
          // The key fields are captured before each update, because the mask may be removed once
          // its last bit is cleared.
          for (int x = 0; x < patterns.Count; x++)
          {
            FlashPatternId flashPatternId = (FlashPatternId)patterns[x].Pattern;
            byte phase = patterns[x].Phase;
            byte delay = patterns[x].Delay;
            byte maxOnTimeLowPowerDutyCycle = patterns[x].MaxOnTimeLowPowerDutyCycle;
            foreach (byte id in bitmapIndexes)
              state.UpdatePatternMaskInstruction(deviceId, id, false, flashPatternId, phase, delay, maxOnTimeLowPowerDutyCycle);
          }
        }
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveToneInstruction(this CoreState state, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<ToneInstruction> instructions = state.Instructions.OfType<ToneInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        int index = state.Instructions.IndexOf(instructions.ElementAt(0));
        RemoveRules(state, index);
        state.Instructions.Remove(instructions.ElementAt(0));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateArmLowPowerInstruction(this CoreState state, bool value, Collection<Byte> bitmapCollection)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == bitmapCollection)
        throw new ArgumentNullException(Strings.BitmapIndicesParameter);
      // The arm low power bits always live on device 14, whatever device the caller works with.
      const byte armLowPowerDevice = 14;
      IEnumerable<LowPowerInstruction> instructions = state.Instructions.OfType<LowPowerInstruction>().Where(instruction => instruction.DeviceId == armLowPowerDevice);
      // Existing bits are edited in place. Clearing the last set bit removes the instruction and
      // its rules instead of keeping an empty bitmap.
      if (instructions.Count() > 0)
      {
        BitArray bitArray = new BitArray(instructions.ElementAt(0).Bitmap.ToArray());
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        if (bitArray.Cast<Boolean>().Contains(true))
        {
          Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
          instructions.ElementAt(0).SetBitmap(bitmap);
        }
        else
        {
          state.RemoveLowPowerInstruction(armLowPowerDevice);
        }
      }
      else
      {
        // Clearing bits when no instruction exists is a no-op, so an empty low power instruction
        // is never created.
        if (!value)
          return;
        BitArray bitArray = new BitArray(64, false);
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
        state.Instructions.Add(new LowPowerInstruction(armLowPowerDevice, bitmap));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateOnInstruction(this CoreState state, Byte deviceId, Boolean updatePatternMask, Boolean value, Collection<Byte> bitmapCollection)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == bitmapCollection)
        throw new ArgumentNullException(Strings.BitmapIndicesParameter);
      IEnumerable<OnInstruction> instructions = state.Instructions.OfType<OnInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // This overload keeps the On pattern mask for the device in step with its on instruction
      // when updatePatternMask is true. The pattern mask is rewritten from the final bits, or
      // removed when no bit is left.
      if (instructions.Count() > 0)
      {
        BitArray bitArray = new BitArray(instructions.ElementAt(0).Bitmap.ToArray());
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Boolean containsHighBit = bitArray.Cast<Boolean>().Contains(true);
        if (containsHighBit)
        {
          instructions.ElementAt(0).SetBitmap(new Collection<byte>(bitArray.ToByteArray()));
        }
        else
        {
          // When the last bit is cleared, the on instruction and the rules directly before it are
          // removed. bitArray is still used below for the pattern mask.
          RemoveOnInstruction(state, deviceId);
        }
        // Outputs 0 to 7 are listed here so they can be cleared for device 14 before the pattern
        // mask is derived.
        Collection<byte> cruiseLightBitMapIndices = new Collection<byte>() { 0, 1, 2, 3, 4, 5, 6, 7 };
        // For device 14, bits 0 to 7 are cleared only in this local copy, after the on instruction
        // has already been saved. Those outputs stay in the on instruction but never reach the On
        // pattern mask. For example, with bits 3 and 20 set, the on instruction keeps both bits
        // and the pattern mask gets only bit 20.
        if (deviceId == 14)
        {
          foreach (Byte bitmapIndex in cruiseLightBitMapIndices)
          {
            int index = bitmapIndex;
            bitArray.Set(index, false);
          }
        }
        // The flag is computed again because clearing bits 0 to 7 can leave no set bit. In that
        // case the On pattern mask is removed even though the on instruction is kept.
        containsHighBit = bitArray.Cast<Boolean>().Contains(true);
        if (updatePatternMask)
        {
          if (containsHighBit)
            UpdatePatternMaskInstruction(state, deviceId, FlashPatternId.On, new Collection<byte>(bitArray.ToByteArray()));
          else
            RemovePatternMaskInstruction(state, deviceId, FlashPatternId.On);
        }
      }
      else
      {
        // Clearing bits when no on instruction exists changes nothing, the pattern mask included.
        if (!value)
          return;
        BitArray bitArray = new BitArray(64, false);
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
        state.Instructions.Add(new OnInstruction(deviceId, bitmap));
        // A new on instruction and its On pattern mask start from the same bitmap. The device 14
        // filter for outputs 0 to 7 is not applied on this path.
        if (updatePatternMask)
          UpdatePatternMaskInstruction(state, deviceId, FlashPatternId.On, bitmap);
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static void UpdateBacklightIntensityInstruction(this CoreState state, Byte deviceId, Byte intensity)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<BacklightIntensityInstruction> instructions = state.Instructions.OfType<BacklightIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // Zero instructions adds one, one is updated in place, and two or more throw, so at most one
      // backlight intensity per device is kept.
      if (instructions.Count() == 0)
      {
        state.Instructions.Add(new BacklightIntensityInstruction(deviceId, intensity));
      }
      else if (instructions.Count() == 1)
      {
        instructions.ElementAt(0).SetIntensity(intensity);
      }
      else
      {
        throw new ArgumentException(Strings.DuplicateBacklightIntensityInstructionMessage);
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static void UpdateCruiseIntensityInstruction(this CoreState state, byte deviceId, byte intensity)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<CruiseIntensityInstruction> instructions = state.Instructions.OfType<CruiseIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // Zero instructions adds one, one is updated in place, and more throw.
      if (instructions.Count() == 0)
      {
        state.Instructions.Add(new CruiseIntensityInstruction(deviceId, intensity));
      }
      else if (instructions.Count() == 1)
      {
        instructions.ElementAt(0).SetIntensity(intensity);
      }
      else
      {
        throw new ArgumentException(Strings.DuplicateCruiseIntensityInstructionMessage);
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple cruise off instructions were found.</exception>
    public static void UpdateCruiseOffInstruction(this CoreState state, byte deviceId, bool value, Collection<byte> bitmapCollection)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == bitmapCollection)
        throw new ArgumentNullException(Strings.BitmapIndicesParameter);
      // Only cruise off instructions for this device with no rule directly before them are
      // counted, so an instruction guarded by an If, IfNot or GoTo is never edited here, and a new
      // unguarded one is appended beside it when none is found.
      IEnumerable<CruiseOffInstruction> instructions =
          state.Instructions.OfType<CruiseOffInstruction>().Where(instruction => instruction.DeviceId == deviceId && !HasRule(state, state.Instructions.IndexOf(instruction)));
      if (instructions.Count() == 0)
      {
        if (!value)
          return;
        BitArray bitArray = new BitArray(64, false);
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
        state.Instructions.Add(new CruiseOffInstruction(deviceId, bitmap));
      }
      else if (instructions.Count() == 1)
      {
        BitArray bitArray = new BitArray(instructions.ElementAt(0).Bitmap.ToArray());
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        // When no bit is left set, the instruction is removed along with its rules.
        if (bitArray.Cast<Boolean>().Contains(true))
        {
          Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
          instructions.ElementAt(0).SetBitmap(bitmap);
        }
        else
        {
          state.Instructions.Remove(instructions.ElementAt(0));
        }
      }
      else
      {
        throw new ArgumentException(Strings.DuplicateCruiseOffInstructionsFound);
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple cruise on instructions were found.</exception>
    public static void UpdateCruiseOnInstruction(this CoreState state, byte deviceId, bool value, Collection<byte> bitmapCollection)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == bitmapCollection)
        throw new ArgumentNullException(Strings.BitmapIndicesParameter);
      // Only cruise on instructions for this device with no rule directly before them are counted,
      // so a guarded instruction is left alone, and a new unguarded one is appended beside it when
      // none is found.
      IEnumerable<CruiseOnInstruction> instructions =
          state.Instructions.OfType<CruiseOnInstruction>().Where(instruction => instruction.DeviceId == deviceId && !HasRule(state, state.Instructions.IndexOf(instruction)));
      if (instructions.Count() == 0)
      {
        if (!value)
          return;
        BitArray bitArray = new BitArray(64, false);
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
        state.Instructions.Add(new CruiseOnInstruction(deviceId, bitmap));
      }
      else if (instructions.Count() == 1)
      {
        BitArray bitArray = new BitArray(instructions.ElementAt(0).Bitmap.ToArray());
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        if (bitArray.Cast<Boolean>().Contains(true))
        {
          Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
          instructions.ElementAt(0).SetBitmap(bitmap);
        }
        else
        {
          state.Instructions.Remove(instructions.ElementAt(0));
        }
      }
      else
      {
        throw new ArgumentException();
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateInstructionsDeviceId(this CoreState state, Byte currentDeviceId, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // Every instruction on the old device moves to the new device, rules and masks included. The
      // list itself is not changed, so modifying items while enumerating is allowed.
      foreach (InstructionBase instruction in state.Instructions.OfType<InstructionBase>().Where(instruction => instruction.DeviceId == currentDeviceId))
        instruction.DeviceId = deviceId;
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateHighPowerInstructions(this CoreState state, Byte deviceId, Boolean value, Collection<Byte> bitmapCollection)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == bitmapCollection)
        throw new ArgumentNullException(Strings.BitmapIndicesParameter);
      IEnumerable<HighPowerInstruction> instructions = state.Instructions.OfType<HighPowerInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // The same add, update or remove pattern as the on instruction: the last cleared bit removes
      // the instruction, and clearing with none present is a no-op.
      if (instructions.Count() > 0)
      {
        BitArray bitArray = new BitArray(instructions.ElementAt(0).Bitmap.ToArray());
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Boolean containsHighBit = bitArray.Cast<Boolean>().Contains(true);
        if (containsHighBit)
        {
          Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
          instructions.ElementAt(0).SetBitmap(bitmap);
        }
        else
        {
          RemoveHighPowerInstructions(state, deviceId);
        }
      }
      else
      {
        if (!value)
          return;
        BitArray bitArray = new BitArray(64, false);
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
        state.Instructions.Add(new HighPowerInstruction(deviceId, bitmap));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    /// <exception cref="System.ArgumentException">Multiple instructions were found specifying the intensity output for the specified device.</exception>
    public static void UpdateIndicatorIntensityInstruction(this CoreState state, byte deviceId, byte intensity)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<IndicatorIntensityInstruction> instructions = state.Instructions.OfType<IndicatorIntensityInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // Zero instructions adds one, one is updated in place, and more throw.
      if (instructions.Count() == 0)
      {
        state.Instructions.Add(new IndicatorIntensityInstruction(deviceId, intensity));
      }
      else if (instructions.Count() == 1)
      {
        instructions.ElementAt(0).SetIntensity(intensity);
      }
      else
      {
        throw new ArgumentException(Strings.DuplicateIndicatorIntensityInstructionMessage);
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateLowPowerInstruction(this CoreState state, Byte deviceId, Boolean value, Collection<Byte> bitmapCollection)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == bitmapCollection)
        throw new ArgumentNullException(Strings.BitmapIndicesParameter);
      IEnumerable<LowPowerInstruction> instructions = state.Instructions.OfType<LowPowerInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // Clearing the last set bit removes the instruction and its rules. Clearing when none exists
      // does nothing.
      if (instructions.Count() > 0)
      {
        BitArray bitArray = new BitArray(instructions.ElementAt(0).Bitmap.ToArray());
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        if (bitArray.Cast<Boolean>().Contains(true))
        {
          Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
          instructions.ElementAt(0).SetBitmap(bitmap);
        }
        else
        {
          RemoveLowPowerInstruction(state, deviceId);
        }
      }
      else
      {
        if (!value)
          return;
        BitArray bitArray = new BitArray(64, false);
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
        state.Instructions.Add(new LowPowerInstruction(deviceId, bitmap));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateOnInstruction(this CoreState state, Byte deviceId, Boolean value, Byte bitmapIndex)
    {
      // Wraps the single index so that it follows the same rules as the collection overload.
      UpdateOnInstruction(state, deviceId, value, new Collection<Byte>() { bitmapIndex });
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateOnInstruction(this CoreState state, Byte deviceId, Boolean value, Collection<Byte> bitmapCollection)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == bitmapCollection)
        throw new ArgumentNullException(Strings.BitmapIndicesParameter);
      IEnumerable<OnInstruction> instructions =
          state.Instructions.OfType<OnInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        BitArray bitArray = new BitArray(instructions.ElementAt(0).Bitmap.ToArray());
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        // An on instruction is never left with an all-zero bitmap. The last cleared bit removes it
        // and the rules before it.
        if (bitArray.Cast<Boolean>().Contains(true))
        {
          Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
          instructions.ElementAt(0).SetBitmap(bitmap);
        }
        else
        {
          RemoveOnInstruction(state, deviceId);
        }
      }
      else
      {
        if (!value)
          return;
        BitArray bitArray = new BitArray(64, false);
        foreach (Byte bitmapIndex in bitmapCollection)
        {
          int index = bitmapIndex;
          bitArray.Set(index, value);
        }
        Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
        state.Instructions.Add(new OnInstruction(deviceId, bitmap));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateOverrideToneInstruction(this CoreState state, Byte toneIndex, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<OverrideToneInstruction> instructions = state.Instructions.OfType<OverrideToneInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      // Updates the tone index in place when present. Otherwise it falls back to the add method,
      // which cannot create a duplicate.
      if (instructions.Count() > 0)
      {
        instructions.ElementAt(0).SetToneIndex(toneIndex);
      }
      else
      {
        state.AddOverrideToneInstruction(toneIndex, deviceId);
      }
    }

    /// <summary>
    /// Update the pattern mask instruction.
    /// </summary>
    /// <param name="state">The state to update the pattern mask instruction in.</param>
    /// <param name="deviceId">The device ID of the pattern mask instruction to update.</param>
    /// <param name="flashPatternId">The flash pattern ID of the pattern mask instruction to update.</param>
    /// <param name="bitmap">The new bitmap of the pattern mask instruction to update.</param>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdatePatternMaskInstruction(this CoreState state, Byte deviceId, FlashPatternId flashPatternId, Collection<Byte> bitmap)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<PatternMaskInstruction> instructions = state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId && instruction.Pattern == (byte)flashPatternId);
      // Only the first match for device and pattern id is replaced. When none exists, the add path
      // accepts only the On and Off ids and throws for any other.
      if (instructions.Count() > 0)
      {
        instructions.ElementAt(0).SetBitmap(bitmap);
      }
      else
      {
        state.AddPatternMaskInstruction(deviceId, flashPatternId, bitmap);
      }
    }

    /// <summary>
    /// Update the pattern mask instruction.
    /// </summary>
    /// <param name="state">The core state instruction collection.</param>
    /// <param name="deviceId">The device ID of the pattern mask instruction.</param>
    /// <param name="bitmapIndex">The bit to be set or cleared in the pattern mask instruction.</param>
    /// <param name="value">The value to set the specific bit in the pattern mask instruction.</param>
    /// <param name="flashPatternId">The flash pattern ID of the pattern mask instruction.</param>
    /// <param name="phase">The phase of the pattern mask instruction.</param>
    /// <param name="delay">The delay of the pattern mask instruction.</param>
    /// <param name="maxOnTimeLowPowerDutyCycle">The duty cycle of the pattern mask instruction.</param>
    public static void UpdatePatternMaskInstruction(this CoreState state, Byte deviceId, Byte bitmapIndex, Boolean value,
        FlashPatternId flashPatternId, Byte phase, Byte delay, Byte maxOnTimeLowPowerDutyCycle)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<PatternMaskInstruction> instructions = state.Instructions.OfType<PatternMaskInstruction>()
          .Where(instruction => instruction.DeviceId == deviceId && instruction.Pattern == (int)flashPatternId
              && instruction.Phase == phase && instruction.Delay == delay && instruction.MaxOnTimeLowPowerDutyCycle == maxOnTimeLowPowerDutyCycle);
      // The match uses the full key of device, pattern id, phase, delay and duty cycle. A mask
      // with a different phase or delay is treated as a separate instruction.
      if (instructions.Count() > 0)
      {
        instructions.ElementAt(0).UpdateBitmap(bitmapIndex, value);
        // We want to remove the pattern mask instruction if it does not have at least one true bit
        BitArray bits = new BitArray(instructions.ElementAt(0).Bitmap.ToArray());
        if (!bits.Cast<Boolean>().Contains(true))
          RemovePatternMaskInstruction(state, deviceId, flashPatternId, phase, delay, maxOnTimeLowPowerDutyCycle);
      }
      // We want to add the pattern now
      else
      {
        // Clearing a bit on a mask that does not exist changes nothing.
        if (!value)
          return;
        state.AddPatternMaskInstruction(deviceId, flashPatternId, bitmapIndex, phase, delay, maxOnTimeLowPowerDutyCycle);
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateSetInstruction(this CoreState state, Byte inputNumber, Byte oldStateNumber, Byte newStateNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<SetInstruction> instructions =
          state.Instructions.OfType<SetInstruction>().Where(instruction => instruction.InputNumber == inputNumber && instruction.StateNumber == oldStateNumber);
      // Exactly one instruction with this input and old state must exist. Both zero and duplicates
      // throw before anything changes.
      if (instructions.Count() != 1)
        throw new ArgumentException(Strings.UpdateSetInstructionErrorMessage);
      instructions.ElementAt(0).SetParameters(inputNumber, newStateNumber);
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateTADisplay(this CoreState state, TADirection direction)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<TaDisplayInstruction> instructions =
          state.Instructions.OfType<TaDisplayInstruction>().Select(instruction => instruction);
      // At most one TA display instruction is kept. Duplicates are replaced by one new instruction
      // appended at the end.
      if (instructions.Count() == 0)
      {
        state.Instructions.Add(new TaDisplayInstruction((byte)direction));
      }
      else if (instructions.Count() == 1)
      {
        instructions.ElementAt(0).UpdatePattern((byte)direction);
      }
      else
      {
        // The matches are copied to a list before removal, because the query reads from the list
        // being changed.
        foreach (TaDisplayInstruction instruction in new Collection<TaDisplayInstruction>(instructions.OfType<TaDisplayInstruction>().ToList()))
          state.Instructions.Remove(instruction);
        state.Instructions.Add(new TaDisplayInstruction((byte)direction));
      }
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateToneInstruction(this CoreState state, Byte toneIndex, Byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IEnumerable<ToneInstruction> instructions =
          state.Instructions.OfType<ToneInstruction>().Where(instruction => instruction.DeviceId == deviceId);
      if (instructions.Count() > 0)
      {
        instructions.ElementAt(0).SetToneIndex(toneIndex);
      }
      else
      {
        state.AddToneInstruction(toneIndex, deviceId);
      }
    }

    public static void TurnOnOutput(this CoreState state, int outputNumber, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      // Appends an on instruction and a matching On pattern mask built from the same one-bit
      // bitmap, without looking for existing ones. outputNumber must be within 0 to 63 or
      // BitArray.Set throws.
      BitArray bitArray = new BitArray(64, false);
      bitArray.Set(outputNumber, true);
      Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
      state.Instructions.Add(new OnInstruction(deviceId, bitmap));
      state.Instructions.Add(PatternMaskInstruction.CreateRelayOnInstruction(deviceId, bitmap));
    }

    public static void TurnOnOutput(this CoreState state, Collection<int> outputNumbers, byte deviceId)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == outputNumbers)
        throw new ArgumentNullException(Strings.OutputNumbersParameter);
      // All outputs share one bitmap, so the on instruction and the pattern mask cover the same
      // set. For example, outputs 0 and 9 give bytes 0x01 and 0x02 in BitArray's order. Any number
      // outside 0 to 63 throws before anything is added.
      BitArray bitArray = new BitArray(64, false);
      foreach (int outputNumber in outputNumbers)
        bitArray.Set(outputNumber, true);
      Collection<Byte> bitmap = new Collection<byte>(bitArray.ToByteArray());
      state.Instructions.Add(new OnInstruction(deviceId, bitmap));
      state.Instructions.Add(PatternMaskInstruction.CreateRelayOnInstruction(deviceId, bitmap));
    }

    /// <summary>
    /// The CenCom controller's device id, taken by the overloads that name no device.
    /// </summary>
    private const Byte CenComDeviceId = 0x0B;

    public static void AddActivateInstruction(this CoreState state, Byte inputNumber)
    {
      AddActivateInstruction(state, inputNumber, CenComDeviceId);
    }

    /// <summary>
    /// Adds an activity tone for the control head (device 0x42).
    /// </summary>
    public static void AddActivityToneInstruction(this CoreState state, Int32 toneDelayInMilliseconds)
    {
      AddActivityToneInstruction(state, toneDelayInMilliseconds, 0x42);
    }

    public static void AddOverrideToneInstruction(this CoreState state, Byte toneIndex)
    {
      AddOverrideToneInstruction(state, toneIndex, CenComDeviceId);
    }

    public static void AddSetInstruction(this CoreState state, Byte inputNumber, Byte stateNumber)
    {
      AddSetInstruction(state, inputNumber, stateNumber, CenComDeviceId);
    }

    public static void AddToneInstruction(this CoreState state, Byte toneIndex)
    {
      AddToneInstruction(state, toneIndex, CenComDeviceId);
    }

    public static Byte GetOverrideToneInstructionIndex(this CoreState state)
    {
      return GetOverrideToneInstructionIndex(state, CenComDeviceId);
    }

    public static Byte GetToneInstructionIndex(this CoreState state)
    {
      return GetToneInstructionIndex(state, CenComDeviceId);
    }

    public static void UpdateOverrideToneInstruction(this CoreState state, Byte toneIndex)
    {
      UpdateOverrideToneInstruction(state, toneIndex, CenComDeviceId);
    }

    public static void UpdateToneInstruction(this CoreState state, Byte toneIndex)
    {
      UpdateToneInstruction(state, toneIndex, CenComDeviceId);
    }

    /// <summary>
    /// Removes the tone instruction the input of the given macro put in this state; a state holds
    /// at most one, on the CenCom controller.
    /// </summary>
    public static void RemoveToneInstruction(this CoreState state, Macro macro)
    {
      RemoveToneInstruction(state, CenComDeviceId);
    }

    public static void RemoveOverrideToneInstruction(this CoreState state, Macro macro)
    {
      RemoveOverrideToneInstruction(state, CenComDeviceId);
    }

    /// <summary>
    /// Sets (value true) or clears the bits of an off instruction for the device, as
    /// UpdateOnInstruction does for the on instruction.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void UpdateOffInstruction(this CoreState state, Byte deviceId, Boolean value, Collection<Byte> bitmapCollection)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (null == bitmapCollection)
        throw new ArgumentNullException(Strings.BitmapIndicesParameter);
      OffInstruction instruction = state.Instructions.OfType<OffInstruction>().FirstOrDefault(off => off.DeviceId == deviceId);
      if (instruction == null && !value)
        return;
      BitArray bitArray = instruction != null ? new BitArray(instruction.Bitmap.ToArray()) : new BitArray(64, false);
      foreach (Byte bitmapIndex in bitmapCollection)
      {
        bitArray.Set(bitmapIndex, value);
      }
      if (instruction == null)
        state.Instructions.Add(new OffInstruction(deviceId, new Collection<byte>(bitArray.ToByteArray())));
      else if (bitArray.Cast<Boolean>().Contains(true))
        instruction.SetBitmap(new Collection<byte>(bitArray.ToByteArray()));
      else
        RemoveOffInstruction(state, deviceId);
    }

    /// <summary>
    /// Removes the TA display instructions once the state holds no single byte pattern (traffic
    /// advisor) instruction.
    /// </summary>
    public static void RemoveTADisplayInstruction(this CoreState state)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      if (!state.Instructions.OfType<SingleBytePatternInstruction>().Any())
        RemoveTADisplayInstructions(state);
    }

    public static void RemoveTADisplayInstructionWithoutSingleBytePatternCheck(this CoreState state)
    {
      RemoveTADisplayInstructions(state);
    }

    /// <summary>
    /// The direction the state's TA display instruction shows; None without one.
    /// </summary>
    public static TADirection GetTADisplayDirection(this CoreState state)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      TaDisplayInstruction instruction = state.Instructions.OfType<TaDisplayInstruction>().FirstOrDefault();
      return instruction != null && Enum.IsDefined(typeof(TADirection), (int)instruction.Pattern) ? (TADirection)instruction.Pattern : TADirection.None;
    }

    /// <exception cref="System.ArgumentNullException">One or more of the parameters are null.</exception>
    public static void RemoveIfInstruction(this CoreState state, Byte inputNumber, Byte stateNumber)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      IfInstruction instruction = state.Instructions.OfType<IfInstruction>().FirstOrDefault(ifInstruction => ifInstruction.InputNumber == inputNumber && ifInstruction.StateNumber == stateNumber);
      if (instruction != null)
      {
        RemoveRules(state, state.Instructions.IndexOf(instruction));
        state.Instructions.Remove(instruction);
      }
    }

    /// <summary>
    /// Removes every pattern mask instruction of the device with the flash pattern.
    /// </summary>
    public static void RemovePatternMaskInstructions(this CoreState state, Byte deviceId, FlashPatternId id)
    {
      if (null == state)
        throw new ArgumentNullException(Strings.StateParameter);
      foreach (var instruction in state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId && instruction.Pattern == (short)id).ToList())
      {
        state.Instructions.Remove(instruction);
      }
    }

    /// <summary>
    /// Sets (value true) or clears the Off pattern of each lighthead of an off group: phase 1,
    /// delay 0, the flashing maximum and low power duty cycles packed into one byte.
    /// </summary>
    public static void UpdateGroupedLightsOffPattern(this CoreState state, Collection<CoreLighthead> lightheads, Boolean value, Byte deviceId)
    {
      if (null == lightheads)
        throw new ArgumentNullException(Strings.OutputParameter);
      foreach (var lighthead in lightheads)
      {
        var dutyCycle = (byte)(lighthead.FlashingMaximumDutyCycle << 4 | lighthead.LowPowerDutyCycle);
        UpdatePatternMaskInstruction(state, deviceId, lighthead.BitmapIndex, value, FlashPatternId.Off, 1, 0, dutyCycle);
      }
    }
  }
}
