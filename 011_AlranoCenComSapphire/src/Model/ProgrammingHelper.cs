/*
 * Keeps lighthead and output view models in step with the instruction list of the active input
 * state. The Parse methods reset one view-model property on every lighthead. They then read the
 * state's pattern mask, cruise-on and low-power instructions for a device, and set that property
 * on each lighthead whose BitmapIndex bit is high. The Update methods work the other way: they
 * edit the state's instructions for each selected output, and for dual-port light types also at
 * DualPortIndex, then mirror the change on the view model and raise ThrowAllOnPropertyChanged. The
 * UpdateActive methods reduce a selection to one shared value for an editor control, or to a
 * sentinel when the selection is empty or mixed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.CenCom.Sapphire.ViewModel;
using Alrano.Infrastructure;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CenCom.Sapphire.Model
{
    /// <summary>
    /// Holds only constants, so every method works on the collections, view models and states
    /// passed in, and callers supply the active input and the full lighthead list on each call.
    /// </summary>
    public static class ProgrammingHelper
    {
        /// <summary>
        /// BitmapIndex value for an output that has no bit in instruction bitmaps. The Parse
        /// methods skip such outputs before BitArray.Get. Otherwise Get would read index 255 and
        /// throw ArgumentOutOfRangeException for any bitmap shorter than 32 bytes.
        /// UpdatePhotocellInstructions also compares the low-power macro location against it.
        /// </summary>
        const byte InvalidHardwareMap = 255;
        /// <summary>
        /// Phase byte meaning no phase. UpdateActivePhase reports it for an empty or mixed
        /// selection, the phase overload of UpdateFlashPatternInstructions then changes nothing,
        /// and the add case puts Phase.On in its place.
        /// </summary>
        const byte InvalidPhase = 0;
        /// <summary>
        /// Delay sentinel for an empty, mixed or patternless selection. 256 lies just past the byte
        /// range, so no delay cast from a pattern's byte Delay can equal it. The delay overload
        /// ignores it, and the add case replaces it with 0.
        /// </summary>
        const Delay InvalidDelay = (Delay)256;

        /// <summary>
        /// Empties the selection first, then unchecks every checked output in the full list and
        /// raises its change notifications. With a null full list, only the selection is cleared.
        /// </summary>
        public static void ClearSelectedLightheads(
            ObservableCollection<IOutputViewModel> selectedLightheads,
            ObservableCollection<IOutputViewModel> iOutputViewModels)
        {
            selectedLightheads.Clear();
            if (iOutputViewModels == null)
            {
                return;
            }

            var checkedLightheads =
                iOutputViewModels.Where(checkedLighthead => checkedLighthead.IsChecked);

            foreach (var lighthead in checkedLightheads)
            {
                lighthead.IsChecked = false;
                lighthead.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Compares patterns by Name and counts all outputs without a pattern as one more distinct
        /// value, so a mix of patterned and unpatterned outputs reads as different. Example: names
        /// A, A and one null give 1 + 1 = 2, so true. All null give 1, so false. An empty selection
        /// gives 0, so false.
        /// </summary>
        static bool DoSelectedLightheadsHaveDifferentBarPatterns(
            ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            var expectedCount = HasNullPatterns(selectedLightheads) ? 1 : 0;
            var uniquePatterns =
                selectedLightheads.Where(lighthead => lighthead.FlashPattern != null)
                                  .Select(lighthead => lighthead.FlashPattern.Name)
                                  .Distinct();

            expectedCount += uniquePatterns.Count();

            return expectedCount > 1;
        }

        /// <summary>
        /// Looks up each selected output in coreLightheads by BitmapIndex. The first non-zero
        /// colour found becomes the reference, and any later different colour returns true at once.
        /// Colour 0 is the not-yet-seen marker, so a matching core lighthead with colour 0 is never
        /// compared, and selected outputs with no matching core lighthead are ignored. Example:
        /// colours 0, X, X give false; colours X, Y give true.
        /// </summary>
        static bool DoSelectedLightheadsHaveDifferentColors(
            ObservableCollection<IOutputViewModel> selectedLightheads,
            ObservableCollection<CoreLighthead> coreLightheads)
        {
            var lightheadColors = (LightheadColors)0;
            for (var i = 0; i < selectedLightheads.Count; i++)
            {
                foreach (var coreLighthead in coreLightheads)
                {
                    if (coreLighthead.BitmapIndex == selectedLightheads[i].BitmapIndex)
                    {
                        if (lightheadColors != (LightheadColors)0)
                        {
                            if (lightheadColors != coreLighthead.Color)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            lightheadColors = coreLighthead.Color;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as the colour check, using LightType. Type 0 marks not yet seen, a later
        /// mismatch returns true, and outputs with no matching core lighthead do not count.
        /// </summary>
        static bool DoSelectedLightgheadsHaveDifferentLightTypes(
            ObservableCollection<IOutputViewModel> selectedLightheads,
            ObservableCollection<CoreLighthead> coreLightheads)
        {
            var lightType = (LightType)0;
            for (var i = 0; i < selectedLightheads.Count; i++)
            {
                foreach (var t in coreLightheads)
                {
                    var coreLighthead = t;
                    if (coreLighthead.BitmapIndex == selectedLightheads[i].BitmapIndex)
                    {
                        if (lightType != (LightType)0)
                        {
                            if (lightType != coreLighthead.LightType)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            lightType = coreLighthead.LightType;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares CruiseMode values directly. Unlike the pattern checks there is no null case,
        /// and an empty or single-item selection gives false.
        /// </summary>
        public static bool DoSelectedLightheadsHaveDifferentCruiseModes(
            ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            var uniqueCruiseModes =
                selectedLightheads.Select(lighthead => lighthead.CruiseMode)
                                  .Distinct();

            return uniqueCruiseModes.Count() > 1;
        }

        /// <summary>
        /// Same counting as the bar-pattern check, on FlashPattern.Delay. Example: delays 3, 3 and
        /// one output without a pattern give 1 + 1 = 2, so the selection counts as mixed even
        /// though every set delay agrees.
        /// </summary>
        public static bool DoSelectedLightheadsHaveDifferentDelays(
            ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            var expectedCount = HasNullPatterns(selectedLightheads) ? 1 : 0;
            var uniqueDelays =
                selectedLightheads.Where(lighthead => lighthead.FlashPattern != null)
                                  .Select(lighthead => lighthead.FlashPattern.Delay)
                                  .Distinct();

            expectedCount += uniqueDelays.Count();

            if (expectedCount <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares patterns by Id, not by Name as the bar-pattern check does. Outputs without a
        /// pattern again count as one extra distinct value.
        /// </summary>
        public static bool DoSelectedLightheadsHaveDifferentPatterns(
            ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            var expectedCount = HasNullPatterns(selectedLightheads) ? 1 : 0;
            var uniqueFlashPatterns =
                selectedLightheads.Where(lighthead => lighthead.FlashPattern != null)
                                  .Select(lighthead => lighthead.FlashPattern.Id)
                                  .Distinct();

            expectedCount += uniqueFlashPatterns.Count();

            if (expectedCount <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same counting on FlashPattern.Phase; UpdateActivePhase turns a true result into the 0
        /// sentinel.
        /// </summary>
        public static bool DoSelectedLightheadsHaveDifferentPhases(
            ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            var expectedCount = HasNullPatterns(selectedLightheads) ? 1 : 0;
            var uniquePhases =
                selectedLightheads.Where(lighthead => lighthead.FlashPattern != null)
                                  .Select(lighthead => lighthead.FlashPattern.Phase)
                                  .Distinct();

            expectedCount += uniquePhases.Count();

            if (expectedCount <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares PowerMode values directly; empty or single-valued selections give false.
        /// </summary>
        public static bool DoSelectedLightheadsHaveDifferentPowerModes(
            ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            var uniquePowerModes =
                selectedLightheads.Select(lighthead => lighthead.PowerMode)
                                  .Distinct();

            if (uniquePowerModes.Count() <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares OutputType values directly; UpdateActiveOutputType maps a true result to 0.
        /// </summary>
        static bool DoSelectedIOutputsHaveDifferentOutputTypes(
            ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            var uniqueOutputTypes =
                selectedIOutputs.Select(output => output.OutputType)
                                .Distinct();

            if (uniqueOutputTypes.Count() <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when at least one selected output has no FlashPattern; the pattern checks add this
        /// as one extra distinct value.
        /// </summary>
        static bool HasNullPatterns(
            ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            var nullPatterns = selectedLightheads.Where(lighthead => lighthead.FlashPattern == null);
            if (nullPatterns.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first pattern mask in the state, for the output's DeviceId, that
        /// PatternMaskInstruction.ArePropertiesEqual matches with instructionToMatch. Returns null
        /// when none does. The caller then either merges bits into the result or adds its own
        /// instruction.
        /// </summary>
        static PatternMaskInstruction FindMatchingPatternMaskConstrainedInstructionIndex(
            PatternMaskInstruction instructionToMatch,
            CoreState state,
            IOutputViewModel iOutputViewModel)
        {
            var instructions = state.Instructions.OfType<PatternMaskInstruction>()
                                          .Where(instruction =>
                                                  instruction.DeviceId == iOutputViewModel.DeviceId
                                                  && PatternMaskInstruction.ArePropertiesEqual(instruction, instructionToMatch));

            foreach (var instruction in instructions)
            {
                return instruction;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds every lighthead's CruiseMode from the active state's cruise-on instruction for
        /// deviceId. All modes are reset to 0 first, so with no instruction every lighthead ends at
        /// 0. More than one instruction for the device throws ArgumentException, after the reset
        /// has already been applied.
        /// </summary>
        public static void ParseCruiseInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> lightheadViewModels)
        {
            foreach (var lightheadViewModel in lightheadViewModels)
            {
                lightheadViewModel.CruiseMode = (CruiseMode)0;
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }

            var cruiseOnInstructions = activeInputViewModel.ActiveStateViewModel.State
                                                          .Instructions.OfType<CruiseOnInstruction>()
                                                          .Where(instruction => instruction.DeviceId == deviceId);

            if (cruiseOnInstructions.Count() == 0)
            {
                return;
            }
            if (cruiseOnInstructions.Count() > 1)
            {
                throw new ArgumentException(Strings.DuplicateCruiseOnInstructionsFound);
            }

            foreach (var instruction in cruiseOnInstructions)
            {
                // BitArray reads the bitmap least significant bit first, so bit n is bit n % 8 of
                // byte n / 8. Example: BitmapIndex 10 is bit 2 of byte 1. An index beyond the
                // bitmap's bits makes Get throw ArgumentOutOfRangeException.
                var bitArray = new BitArray(instruction.Bitmap.ToArray());

                // The loop variable is cast, so every element of lightheadViewModels must be a
                // LightheadViewModel or the loop throws InvalidCastException. Lightheads whose bit
                // is low keep the reset mode 0 but still raise notifications.
                foreach (LightheadViewModel lighthead in lightheadViewModels)
                {
                    if (!lighthead.BitmapIndex.Equals(InvalidHardwareMap))
                    {
                        if (bitArray.Get(lighthead.BitmapIndex))
                        {
                            lighthead.CruiseMode = CruiseMode.CoreCruise;
                        }
                    }
                    lighthead.ThrowAllOnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Refreshes patterns, cruise modes and power modes in that order, and each parse resets
        /// its own property first. A null input leaves all lightheads untouched. A duplicate
        /// cruise-on instruction throws before ParsePowerInstructions runs, leaving power modes as
        /// they were.
        /// </summary>
        public static void ParseLightingInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> lightheadViewModels)
        {
            if (activeInputViewModel == null)
            {
                return;
            }

            ParsePatternInstructions(activeInputViewModel, deviceId, lightheadViewModels);
            ParseCruiseInstructions(activeInputViewModel, deviceId, lightheadViewModels);
            ParsePowerInstructions(activeInputViewModel, deviceId, lightheadViewModels);
        }

        /// <summary>
        /// Rebuilds every lighthead's FlashPattern from the pattern masks of deviceId. All patterns
        /// are cleared first. Without an On instruction for the device, none are restored, even if
        /// masks exist. Unlike the cruise and power parses, several masks are allowed, each
        /// covering its own bits. If two masks share a bit, the later one in the list wins.
        /// </summary>
        public static void ParsePatternInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> lightheadViewModels)
        {
            foreach (var lightheadViewModel in lightheadViewModels)
            {
                lightheadViewModel.FlashPattern = null;
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }

            if (!activeInputViewModel.ActiveStateViewModel.State.HasOnInstruction(deviceId))
            {
                return;
            }

            var patternMaskInstructions = activeInputViewModel.ActiveStateViewModel.State
                                                          .Instructions.OfType<PatternMaskInstruction>()
                                                          .Where(instruction => instruction.DeviceId == deviceId);

            if (patternMaskInstructions.Count() == 0)
            {
                return;
            }

            foreach (var instruction in patternMaskInstructions)
            {
                var bitArray = new BitArray(instruction.Bitmap.ToArray());

                // This loop variable is not cast, so any IOutputViewModel is accepted here.
                foreach (var lighthead in lightheadViewModels)
                {
                    if (!lighthead.BitmapIndex.Equals(InvalidHardwareMap))
                    {
                        if (bitArray.Get(lighthead.BitmapIndex))
                        {
                            // The pattern is looked up by the mask's Pattern id, and then Phase
                            // and Delay are overwritten with the mask's own values. So two
                            // lightheads with the same pattern can hold different phases and
                            // delays.
                            lighthead.FlashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternId)instruction.Pattern);
                            lighthead.FlashPattern.Phase = instruction.Phase;
                            lighthead.FlashPattern.Delay = instruction.Delay;
                        }
                    }
                    lighthead.ThrowAllOnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Same scheme as ParseCruiseInstructions, for low power. Every PowerMode is reset to 0. A
        /// single low-power instruction for deviceId sets CoreLowPower on lightheads whose bit is
        /// high. A second instruction throws ArgumentException after the reset.
        /// </summary>
        public static void ParsePowerInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> lightheadViewModels)
        {
            foreach (var lightheadViewModel in lightheadViewModels)
            {
                lightheadViewModel.PowerMode = (PowerMode)0;
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }

            var lowPowerInstructions = activeInputViewModel.ActiveStateViewModel.State
                                                           .Instructions.OfType<LowPowerInstruction>()
                                                           .Where(instruction => instruction.DeviceId == deviceId);

            if (lowPowerInstructions.Count() == 0)
            {
                return;
            }
            if (lowPowerInstructions.Count() > 1)
            {
                throw new ArgumentException(Strings.DuplicateLowPowerInstructionsFound);
            }

            foreach (var instruction in lowPowerInstructions)
            {
                var bitArray = new BitArray(instruction.Bitmap.ToArray());

                // As in the cruise parse, every element must be a LightheadViewModel for this
                // cast.
                foreach (LightheadViewModel lighthead in lightheadViewModels)
                {
                    if (!lighthead.BitmapIndex.Equals(InvalidHardwareMap))
                    {
                        if (bitArray.Get(lighthead.BitmapIndex))
                        {
                            lighthead.PowerMode = PowerMode.CoreLowPower;
                        }
                    }
                    lighthead.ThrowAllOnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Moves one output into a fresh pattern mask in every state except the active state of the
        /// active input. This applies to each state that holds a mask for the output's device with
        /// the output's bit high. The output's bit, and its dual port bit, is cleared from that
        /// mask, and the mask is dropped if no bit remains. The output is then placed in a mask
        /// with the same pattern, delay and phase, merging into an existing equal mask when one is
        /// found.
        /// </summary>
        private static void UpdateAllPatternMaskInstructions(
            CenComConfiguration configuration,
            InputViewModel activeInputViewModel,
            IOutputViewModel iOutputViewModel,
            OutputType outputType)
        {
            var lightheadViewModel = iOutputViewModel as LightheadViewModel;
            // A state is skipped only when both its input's PhysicalId and its Index match the
            // active ones, so states with the same index on other inputs are included. The query
            // yields a state once per matching mask, and ToList fixes the list before the loop
            // edits instructions.
            var states = (from input in configuration.Controller.Inputs
                          from state in input.States
                          where !input.PhysicalId.Equals(activeInputViewModel.PhysicalId)
                                || state.Index != activeInputViewModel.ActiveStateViewModel.Index
                          from instruction in state.Instructions.OfType<PatternMaskInstruction>()
                          where instruction.DeviceId == iOutputViewModel.DeviceId
                          where instruction.IsBitHigh(iOutputViewModel.BitmapIndex)
                          select state).ToList();

            foreach (var state in states)
            {
                var patternMasks = (from instruction in state.Instructions.OfType<PatternMaskInstruction>()
                                    where instruction.DeviceId == iOutputViewModel.DeviceId
                                    where instruction.IsBitHigh(iOutputViewModel.BitmapIndex)
                                    select instruction).ToList();
                // Exactly one mask per state may hold the output's bit. Zero or several throw
                // ArgumentException, which stops the whole update part way, with earlier states
                // already changed.
                if (patternMasks.Count() != 1)
                {
                    throw new ArgumentException(Strings.OutputParameter);
                }

                // patternMasks is materialised with ToList, so the Remove and Add below do not
                // change the collection this loop enumerates.
                foreach (var patternMask in patternMasks)
                {
                    // Clearing comes first so that the emptiness check below sees the mask without
                    // this output.
                    patternMask.UpdateBitmap(iOutputViewModel.BitmapIndex, false);
                    if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                    {
                        patternMask.UpdateBitmap(lightheadViewModel.DualPortIndex, false);
                    }

                    // Any high bit keeps the mask. When every bit is low, the mask is removed from
                    // the state, so no empty mask is left behind.
                    var bitArray = new BitArray(patternMask.Bitmap.ToArray());
                    var bits = bitArray.Cast<bool>();
                    var contains = bits.Contains(true);
                    if (!contains)
                    {
                        state.Instructions.Remove(patternMask);
                    }

                    // A 64-bit mask holding only this output's bit, plus the dual port bit for
                    // dual-port light types. Indices must be below 64, or Set throws
                    // ArgumentOutOfRangeException.
                    var selectedForUpdate = new BitArray(64);
                    selectedForUpdate.Set(iOutputViewModel.BitmapIndex, true);
                    if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                    {
                        selectedForUpdate.Set(lightheadViewModel.DualPortIndex, true);
                    }
                    var selectedForUpdateAsBytes = new Collection<byte>(selectedForUpdate.ToByteArray());
                    // Pattern, delay and phase are copied from the old mask. The duty-cycle
                    // argument is computed again here for this output from the old pattern id, not
                    // copied.
                    var instructionToMatch = new PatternMaskInstruction(iOutputViewModel.DeviceId,
                                                                        patternMask.Pattern,
                                                                        patternMask.Delay,
                                                                        patternMask.Phase,
                                                                        iOutputViewModel.GetPotentialMaxOnTimLowPowerDutyCycle((FlashPatternId)patternMask.Pattern),
                                                                        selectedForUpdateAsBytes);

                    // When an equal mask already exists in this state, the output's bits are set
                    // on it instead of adding a second mask with the same properties.
                    var existingInstructionIndex = FindMatchingPatternMaskConstrainedInstructionIndex(instructionToMatch, state, iOutputViewModel);
                    if (existingInstructionIndex == null)
                    {
                        state.Instructions.Add(instructionToMatch);
                    }
                    else
                    {
                        existingInstructionIndex.UpdateBitmap(iOutputViewModel.BitmapIndex, true);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            existingInstructionIndex.UpdateBitmap(lightheadViewModel.DualPortIndex, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each selected output, sets or clears its bits in the active state's cruise-on
        /// instruction for deviceId, then stores cruiseMode on the view model. Only CoreCruise sets
        /// the bits; any other mode, 0 included, clears them. Dual-port light types send both
        /// BitmapIndex and DualPortIndex in one call.
        /// </summary>
        public static void UpdateCruiseInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            CruiseMode cruiseMode)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                var coreLightheadViewModel = lightheadViewModel as LightheadViewModel;
                var isCruiseOnInstruction = (cruiseMode == CruiseMode.CoreCruise);
                var selectedIndices = new Collection<byte> {
                    lightheadViewModel.BitmapIndex
                };

                if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                {
                    selectedIndices.Add(coreLightheadViewModel.DualPortIndex);
                }
                
                activeInputViewModel.ActiveStateViewModel.State.UpdateCruiseOnInstruction(deviceId,
                    isCruiseOnInstruction,
                    selectedIndices);

                lightheadViewModel.CruiseMode = cruiseMode;
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Changes the delay of each selected output that has a pattern, keeping its pattern and
        /// phase. InvalidDelay, the mixed-selection value, changes nothing. Outputs without a
        /// pattern are skipped, though every selected output still raises notifications. For each
        /// output the bit is removed from the mask carrying the old delay and set on the mask
        /// carrying the new one, first at BitmapIndex and then at DualPortIndex for dual-port light
        /// types.
        /// </summary>
        public static void UpdateFlashPatternInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            Delay delay)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                var coreLightheadViewModel = lightheadViewModel as LightheadViewModel;
                if (delay != InvalidDelay && lightheadViewModel.FlashPattern != null)
                {
                    var pattern = lightheadViewModel.FlashPattern.Id;
                    var delayByte = (byte)delay;
                    var secondaryDelay = lightheadViewModel.FlashPattern.Delay;
                    var phase = lightheadViewModel.FlashPattern.Phase;

                    // Remove runs before add. When the new delay equals the old one, the two calls
                    // carry the same arguments apart from the flag, so the last call, the add,
                    // decides the final state and the bit stays set.
                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(
                        deviceId,
                        lightheadViewModel.BitmapIndex,
                        false,
                        pattern,
                        phase,
                        secondaryDelay,
                        lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(lightheadViewModel.FlashPattern.Id));

                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(
                        deviceId,
                        lightheadViewModel.BitmapIndex,
                        true,
                        pattern,
                        phase,
                        delayByte,
                        lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(lightheadViewModel.FlashPattern.Id));

                    if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                    {
                        activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(
                            deviceId,
                            coreLightheadViewModel.DualPortIndex,
                            false,
                            pattern,
                            phase,
                            secondaryDelay,
                            lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(lightheadViewModel.FlashPattern.Id));

                        activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(
                            deviceId,
                            coreLightheadViewModel.DualPortIndex,
                            true,
                            pattern,
                            phase,
                            delayByte,
                            lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(lightheadViewModel.FlashPattern.Id));
                    }

                    // The view model then gets a clone of its pattern with the kept phase and the
                    // new delay, matching the mask it now sits in.
                    lightheadViewModel.FlashPattern = lightheadViewModel.FlashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Phase = phase;
                    lightheadViewModel.FlashPattern.Delay = delayByte;
                }
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets OutputType on each selected output whose type is 0 or differs from outputType. It
        /// then rewrites that output's pattern masks in every other state through
        /// UpdateAllPatternMaskInstructions. Outputs already of the requested non-zero type are
        /// left alone.
        /// </summary>
        public static void UpdateFlashPatternInstructions(
            CenComConfiguration configuration,
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            OutputType outputType)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                if (lightheadViewModel.OutputType == 0 || lightheadViewModel.OutputType != outputType)
                {
                    // outputType is reassigned here, and the new value carries over to later
                    // outputs in the loop. Example: when called with 0, the first output that has
                    // a pattern turns outputType into FPOutput. Later outputs are then compared
                    // against FPOutput and set to it. Outputs before it that have no pattern keep
                    // type 0.
                    outputType = outputType == 0 && lightheadViewModel.FlashPattern != null ? OutputType.FPOutput : outputType;
                    lightheadViewModel.OutputType = outputType;
                    UpdateAllPatternMaskInstructions(configuration, activeInputViewModel, lightheadViewModel, outputType);
                    lightheadViewModel.ThrowAllOnPropertyChanged();
                }

            }
        }

        /// <summary>
        /// Phase counterpart of the delay overload. Outputs without a pattern are skipped, and a
        /// phase of 0 changes nothing. The bit moves from the mask with the old phase to the mask
        /// with the new phase, at BitmapIndex and, for dual-port types, at DualPortIndex. The view
        /// model then gets a clone with the new phase. Remove again comes before add, so an
        /// unchanged phase leaves the bit set.
        /// </summary>
        public static void UpdateFlashPatternInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            Phase phase)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                var coreLightheadViewModel = lightheadViewModel as LightheadViewModel;
                if ((byte)phase != InvalidPhase && lightheadViewModel.FlashPattern != null)
                {
                    var pattern = lightheadViewModel.FlashPattern.Id;
                    var delay = lightheadViewModel.FlashPattern.Delay;
                    var phaseByte = (byte)phase;
                    var originalPhase = lightheadViewModel.FlashPattern.Phase;

                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(
                        deviceId,
                        lightheadViewModel.BitmapIndex,
                        false,
                        pattern,
                        originalPhase,
                        delay,
                        lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(lightheadViewModel.FlashPattern.Id));

                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(
                        deviceId,
                        lightheadViewModel.BitmapIndex,
                        true,
                        pattern,
                        phaseByte,
                        delay,
                        lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(lightheadViewModel.FlashPattern.Id));

                    if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                    {

                        activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(
                            deviceId,
                            coreLightheadViewModel.DualPortIndex,
                            false,
                            pattern,
                            originalPhase,
                            delay,
                            lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(lightheadViewModel.FlashPattern.Id));

                        activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(
                            deviceId,
                            coreLightheadViewModel.DualPortIndex,
                            true,
                            pattern,
                            phaseByte,
                            delay,
                            lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(lightheadViewModel.FlashPattern.Id));
                    }

                    lightheadViewModel.FlashPattern = lightheadViewModel.FlashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Delay = delay;
                    lightheadViewModel.FlashPattern.Phase = phaseByte;
                }
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Applies, replaces or removes a pattern on each selected output, chosen by whether
        /// flashPattern and the output's current pattern are null. Null over a pattern removes it.
        /// A pattern over none adds it. A pattern over a pattern replaces it. Null over none
        /// changes no instruction. After the case, an output in a lighting group (LightingGroup not
        /// -1) has its group updated, and notifications are raised. delay and phase are ref so the
        /// add case can hand back the values it chose.
        /// </summary>
        public static void UpdateFlashPatternInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            ObservableCollection<IOutputViewModel> lightheadViewModels,
            CoreFlashPattern flashPattern,
            ref Delay delay,
            ref Phase phase)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                var coreLightheadViewModel = lightheadViewModel as LightheadViewModel;
                if (flashPattern == null && lightheadViewModel.FlashPattern != null)
                {
                    // Remove case
                    var originalPatternId = lightheadViewModel.FlashPattern.Id;
                    var originalPhase = lightheadViewModel.FlashPattern.Phase;
                    var originalDelay = lightheadViewModel.FlashPattern.Delay;

                    // Dual-port light types take both of their indices out of the On instruction
                    // and out of the pattern mask.
                    var selectedIndices = new Collection<byte>
                    {
                        lightheadViewModel.BitmapIndex
                    };

                    if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                    {
                        selectedIndices.Add(coreLightheadViewModel.DualPortIndex);
                    }

                    // Set "on instruction" to false
                    activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(deviceId, false, false, selectedIndices);

                    // Remove the "pattern mask instruction" matching the selected outputs, pattern, delay, and phase constraints.
                    activeInputViewModel.ActiveStateViewModel.State
                                        .UpdatePatternMaskInstruction(deviceId,
                                                                      lightheadViewModel.BitmapIndex,
                                                                      false,
                                                                      originalPatternId,
                                                                      originalPhase,
                                                                      (byte)originalDelay,
                                                                      lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(
                                                                          lightheadViewModel.FlashPattern.Id));

                    if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                    {
                        activeInputViewModel.ActiveStateViewModel.State
                                            .UpdatePatternMaskInstruction(deviceId,
                                                                          coreLightheadViewModel.DualPortIndex,
                                                                          false,
                                                                          originalPatternId,
                                                                          originalPhase,
                                                                          (byte)originalDelay,
                                                                          lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(
                                                                              lightheadViewModel.FlashPattern.Id));
                    }

                    // The pattern is cleared only now. The mask calls above still read
                    // FlashPattern.Id for the duty-cycle argument and would throw
                    // NullReferenceException once it became null.
                    lightheadViewModel.FlashPattern = null;
                }
                else if (flashPattern != null && lightheadViewModel.FlashPattern == null)
                {
                    // Add case
                    var phaseToApply = (byte)((byte)phase == InvalidPhase ? Phase.On : phase);
                    // Sentinels become defaults: InvalidPhase gives Phase.On and InvalidDelay
                    // gives 0; otherwise the caller's values are used. Example: delay InvalidDelay
                    // and phase 0 give delay 0 and Phase.On.
                    var delayToApply = delay == InvalidDelay ? (byte)0 : (byte)delay;

                    var selectedIndices = new Collection<byte>
                    {
                        lightheadViewModel.BitmapIndex
                    };

                    if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                    {
                        selectedIndices.Add(coreLightheadViewModel.DualPortIndex);
                    }

                    // Set "on instruction" to true
                    activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(deviceId, false, true, selectedIndices);

                    // The new pattern goes into the mask for its id, phase and delay, and the
                    // duty-cycle argument is computed from the new pattern id.
                    activeInputViewModel.ActiveStateViewModel.State
                                        .UpdatePatternMaskInstruction(deviceId,
                                                                      lightheadViewModel.BitmapIndex,
                                                                      true,
                                                                      flashPattern.Id,
                                                                      phaseToApply,
                                                                      delayToApply,
                                                                      lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(
                                                                          flashPattern.Id));

                    if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                    {
                        activeInputViewModel.ActiveStateViewModel.State
                                            .UpdatePatternMaskInstruction(deviceId,
                                                                          coreLightheadViewModel.DualPortIndex,
                                                                          true,
                                                                          flashPattern.Id,
                                                                          phaseToApply,
                                                                          delayToApply,
                                                                          lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(
                                                                              flashPattern.Id));
                    }

                    lightheadViewModel.FlashPattern = flashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Phase = phaseToApply;
                    lightheadViewModel.FlashPattern.Delay = delayToApply;

                    // The chosen values are written back, so later outputs in this loop and the
                    // caller reuse them. Example: the first output turns InvalidDelay into 0, so
                    // every later added output also gets delay 0.
                    delay = (Delay)delayToApply;
                    phase = (Phase)phaseToApply;
                }
                else if (flashPattern != null && lightheadViewModel.FlashPattern != null)
                {
                    // Replace case
                    var originalPatternId = lightheadViewModel.FlashPattern.Id;
                    // The replace case keeps the output's own phase and delay. The ref delay and
                    // phase are neither read nor written here.
                    var originalPhase = lightheadViewModel.FlashPattern.Phase;
                    var originalDelay = lightheadViewModel.FlashPattern.Delay;

                    var selectedIndices = new Collection<byte>
                    {
                        lightheadViewModel.BitmapIndex
                    };

                    if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                    {
                        selectedIndices.Add(coreLightheadViewModel.DualPortIndex);
                    }

                    // Set "on instruction" to true
                    activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(deviceId, false, true, selectedIndices);

                    // Removing from the old mask comes before the add. When the new pattern has
                    // the same id, both calls carry the same arguments apart from the flag, so the
                    // bit ends up set.
                    activeInputViewModel.ActiveStateViewModel.State
                                        .UpdatePatternMaskInstruction(deviceId,
                                                                      lightheadViewModel.BitmapIndex,
                                                                      false,
                                                                      originalPatternId,
                                                                      originalPhase,
                                                                      originalDelay,
                                                                      lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(
                                                                          lightheadViewModel.FlashPattern.Id));

                    activeInputViewModel.ActiveStateViewModel.State
                                        .UpdatePatternMaskInstruction(deviceId,
                                                                      lightheadViewModel.BitmapIndex,
                                                                      true,
                                                                      flashPattern.Id,
                                                                      originalPhase,
                                                                      originalDelay,
                                                                      lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(
                                                                          flashPattern.Id));

                    if (coreLightheadViewModel != null && coreLightheadViewModel.DualPortLightTypeCollection.Contains(coreLightheadViewModel.LightingType))
                    {
                        activeInputViewModel.ActiveStateViewModel.State
                                            .UpdatePatternMaskInstruction(deviceId,
                                                                          coreLightheadViewModel.DualPortIndex,
                                                                          false,
                                                                          originalPatternId,
                                                                          originalPhase,
                                                                          originalDelay,
                                                                          lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(
                                                                              lightheadViewModel.FlashPattern.Id));

                        activeInputViewModel.ActiveStateViewModel.State
                                            .UpdatePatternMaskInstruction(deviceId,
                                                                          coreLightheadViewModel.DualPortIndex,
                                                                          true,
                                                                          flashPattern.Id,
                                                                          originalPhase,
                                                                          originalDelay,
                                                                          lightheadViewModel.GetPotentialMaxOnTimLowPowerDutyCycle(
                                                                              flashPattern.Id));
                    }

                    // The view model gets a clone of the new pattern carrying the old phase and
                    // delay, matching the mask just added.
                    lightheadViewModel.FlashPattern = flashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Phase = originalPhase;
                    lightheadViewModel.FlashPattern.Delay = originalDelay;
                }

                // Runs after the output's own pattern is updated, because
                // UpdateGroupedLightheadOffPattern reads the selected output's FlashPattern to
                // decide what the rest of the group gets. No clearedFlashPattern is passed, so
                // after a removal the group members' patterns are cleared.
                if (coreLightheadViewModel != null && coreLightheadViewModel.LightingGroup != -1)
                {
                    UpdateGroupedLightheadOffPattern(activeInputViewModel,
                                                    deviceId,
                                                    lightheadViewModel,
                                                    lightheadViewModels);
                }

                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// The dual port is added only for a LightheadViewModel; the power mode is set on every
        /// selected output.
        /// </summary>
        public static void UpdatePowerInstructions(
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            PowerMode powerMode)
        {
            foreach (var outputViewModel in selectedLightheads)
            {
                var lightheadViewModel = outputViewModel as LightheadViewModel;
                // hasLowPowerInstruction is true only for CoreLowPower, so any other mode clears
                // the output's low-power bits. One UpdateLowPowerInstruction call is made per
                // output.
                var hasLowPowerInstruction = (powerMode == PowerMode.CoreLowPower);
                var selectedIndices = new Collection<byte> {
                    outputViewModel.BitmapIndex
                };

                if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                {
                    selectedIndices.Add(lightheadViewModel.DualPortIndex);
                }

                activeInputViewModel.ActiveStateViewModel.State
                                    .UpdateLowPowerInstruction(deviceId,
                                                              hasLowPowerInstruction,
                                                              selectedIndices);

                outputViewModel.PowerMode = powerMode;
                outputViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Gives every other light in the selected light's group the off pattern with phase 1 and
        /// delay 0, or clears its pattern when the selected light has none. Bar patterns with a
        /// style other than None leave the group alone. A caller that has just cleared the
        /// selected light's pattern passes it as clearedFlashPattern; its style and id are then
        /// read in place of the (now empty) pattern of the light.
        /// </summary>
        public static void UpdateGroupedLightheadOffPattern(
            InputViewModel activeInputViewModel,
            byte deviceId,
            IOutputViewModel selectedOutputViewModel,
            ObservableCollection<IOutputViewModel> lightheadViewModels,
            CoreFlashPattern clearedFlashPattern = null)
        {
            // Only a LightheadViewModel has a lighting group; any other output returns at once.
            var selectedLightViewModel = selectedOutputViewModel as LightheadViewModel;
            if (selectedLightViewModel == null)
            {
                return;
            }

            var selectedFlashPattern = clearedFlashPattern ?? selectedLightViewModel.FlashPattern;
            // The default pattern for the group is the NoPattern entry; the check below can put
            // the selected pattern itself in its place.
            var offFlashPattern = PatternReader.GetFlashPatternCloneById(FlashPatternId.NoPattern) as CoreFlashPattern;
            var barPattern = selectedFlashPattern as BarPattern;

            // Do nothing if the selected light has a nonsolid style flash pattern applied
            if (barPattern != null && barPattern.Style != BarPatternStyle.None)
            {
                return;
            }

            // A selected pattern whose Id is 255 is given to the group in place of NoPattern, and
            // is cloned for each member below.
            if (selectedFlashPattern != null && (int)selectedFlashPattern.Id == 255)
            {
                offFlashPattern = selectedFlashPattern;
            }

            // Members are the other LightheadViewModels in lightheadViewModels with the same
            // group, told apart by BitmapIndex. A selected output in group -1 gets no members.
            var associatedLightheadViewModels =
                lightheadViewModels.OfType<LightheadViewModel>()
                                   .Where(light => light.LightingGroup == selectedLightViewModel.LightingGroup
                                                   && light.BitmapIndex != selectedLightViewModel.BitmapIndex
                                                   && light.LightingGroup != -1);

            foreach (var lightheadViewModel in associatedLightheadViewModels)
            {
                // A member's current pattern is first taken out of its mask. This uses the
                // member's own pattern, phase and delay, and the duty cycle from its Lighthead for
                // that pattern, so the member never stays in its old mask.
                if (lightheadViewModel.FlashPattern != null)
                {
                    activeInputViewModel.ActiveStateViewModel.State
                    .UpdatePatternMaskInstruction(deviceId,
                                                  lightheadViewModel.BitmapIndex,
                                                  false,
                                                  lightheadViewModel.FlashPattern.Id,
                                                  lightheadViewModel.FlashPattern.Phase,
                                                  lightheadViewModel.FlashPattern.Delay,
                                                  lightheadViewModel.Lighthead.GetMaxOnTimeLowPowerDutyCycle(
                                                      lightheadViewModel.FlashPattern.Id));
                }

                // The branch reads the light's own FlashPattern, not selectedFlashPattern. In
                // either branch the members' On instruction bits are not touched here; only their
                // masks and view models change.
                if (selectedLightViewModel.FlashPattern != null)
                {
                    // The mask and the view model are given matching pattern, phase and delay, and
                    // each member is assigned offFlashPattern.Clone().
                    activeInputViewModel.ActiveStateViewModel.State
                    .UpdatePatternMaskInstruction(deviceId,
                                                  lightheadViewModel.BitmapIndex,
                                                  true,
                                                  offFlashPattern.Id,
                                                  1,
                                                  0,
                                                  lightheadViewModel.Lighthead.GetMaxOnTimeLowPowerDutyCycle(offFlashPattern.Id));

                    lightheadViewModel.FlashPattern = offFlashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Phase = 1;
                    lightheadViewModel.FlashPattern.Delay = 0;
                }
                else
                {
                    lightheadViewModel.FlashPattern = null;
                }

                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Unchecks every other selected LightheadViewModel in the same group as
        /// selectedOutputViewModel, leaving one checked output per group. Outputs are only
        /// unchecked, not taken out of selectedLightheads, and group -1 matches nothing.
        /// </summary>
        public static void UpdateSelectedGroupedLights(
            ObservableCollection<IOutputViewModel> selectedLightheads,
            IOutputViewModel selectedOutputViewModel)
        {
            var selectedLightViewModel = selectedOutputViewModel as LightheadViewModel;
            if (selectedLightViewModel == null)
            {
                return;
            }

            // ToList takes a snapshot, so the Where below runs over a fixed list.
            var selectedLightheadsViewModels = selectedLightheads.OfType<LightheadViewModel>().ToList();

            var associatedLightheadViewModels =
                selectedLightheadsViewModels.Where(lightViewModel =>
                                                   lightViewModel.LightingGroup == selectedLightViewModel.LightingGroup
                                                   && lightViewModel.BitmapIndex != selectedLightViewModel.BitmapIndex
                                                   && lightViewModel.LightingGroup != -1);

            foreach (var lightheadViewModel in associatedLightheadViewModels)
            {
                lightheadViewModel.IsChecked = false;
            }
        }

        /// <summary>
        /// Reports the shared CruiseMode of the selection, or 0 when it is empty or mixed. With one
        /// item, that item's mode is reported.
        /// </summary>
        public static void UpdateActiveCruiseMode(
            ref CruiseMode activeCruiseMode,
            ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            if (selectedLightheads.Count() == 0 || DoSelectedLightheadsHaveDifferentCruiseModes(selectedLightheads))
            {
                activeCruiseMode = 0;
                return;
            }

            activeCruiseMode = selectedLightheads[0].CruiseMode;
        }

        /// <summary>
        /// Reports the shared delay, or InvalidDelay when the selection is empty, mixed or has no
        /// pattern. Because unpatterned outputs count as a distinct value, a selection where only
        /// some outputs have patterns also gives InvalidDelay.
        /// </summary>
        public static void UpdateActiveDelay(ref Delay activeDelay, ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            if (selectedLightheads.Count == 0)
            {
                activeDelay = InvalidDelay;
                return;
            }

            if (DoSelectedLightheadsHaveDifferentDelays(selectedLightheads))
            {
                activeDelay = InvalidDelay;
                return;
            }

            // After the mixed check, a null first pattern means that no selected output has a
            // pattern.
            if (selectedLightheads[0].FlashPattern == null)
            {
                activeDelay = InvalidDelay;
                return;
            }

            activeDelay = (Delay)selectedLightheads[0].FlashPattern.Delay;
        }

        /// <summary>
        /// Same rules as UpdateActiveDelay, with 0 (InvalidPhase) as the result for empty, mixed or
        /// patternless selections.
        /// </summary>
        public static void UpdateActivePhase(ref Phase activePhase, ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            if (selectedLightheads.Count() == 0)
            {
                activePhase = 0;
                return;
            }

            if (DoSelectedLightheadsHaveDifferentPhases(selectedLightheads))
            {
                activePhase = 0;
                return;
            }

            if (selectedLightheads[0].FlashPattern == null)
            {
                activePhase = 0;
                return;
            }

            activePhase = (Phase)selectedLightheads[0].FlashPattern.Phase;
        }

        /// <summary>
        /// Picks the entry of availableFlashPatterns whose Id matches the selection's shared
        /// pattern. The result is null for an empty, mixed or patternless selection. When no entry,
        /// or more than one, has that Id, activeFlashPattern keeps the value it had on entry.
        /// </summary>
        public static void UpdateActiveFlashPatternComboBox(
            ref CoreFlashPattern activeFlashPattern,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            IEnumerable<CoreFlashPattern> availableFlashPatterns)
        {
            if (selectedLightheads.Count() == 0)
            {
                activeFlashPattern = null;
                return;
            }

            if (DoSelectedLightheadsHaveDifferentPatterns(selectedLightheads))
            {
                activeFlashPattern = null;
                return;
            }

            if (selectedLightheads[0].FlashPattern == null)
            {
                activeFlashPattern = null;
                return;
            }

            // The list's own entry is returned, not the output's pattern, which carries the
            // output's own Phase and Delay.
            var patterns = availableFlashPatterns.Where(pattern => pattern.Id == selectedLightheads[0].FlashPattern.Id);

            if (patterns.Count() == 1)
            {
                activeFlashPattern = patterns.ElementAt(0);
            }
        }

        /// <summary>
        /// Shared PowerMode of the selection, or 0 when it is empty or mixed.
        /// </summary>
        public static void UpdateActivePowerMode(ref PowerMode activePowerMode, ObservableCollection<IOutputViewModel> selectedLightheads)
        {
            if (selectedLightheads.Count() == 0 || DoSelectedLightheadsHaveDifferentPowerModes(selectedLightheads))
            {
                activePowerMode = 0;
                return;
            }

            activePowerMode = selectedLightheads[0].PowerMode;
        }

        /// <summary>
        /// Works like UpdateActiveFlashPatternComboBox but matches by Name, the key the bar-pattern
        /// check compares. With no single Name match, activeBarPattern is left as it was.
        /// </summary>
        public static void UpdateActiveBarPatternComboBox(
            ref BarPattern activeBarPattern,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            Collection<BarPattern> availableBarPatterns)
        {
            if (selectedLightheads.Count() == 0)
            {
                activeBarPattern = null;
                return;
            }

            if (DoSelectedLightheadsHaveDifferentBarPatterns(selectedLightheads))
            {
                activeBarPattern = null;
                return;
            }

            if (selectedLightheads[0].FlashPattern == null)
            {
                activeBarPattern = null;
                return;
            }

            var barPatterns = availableBarPatterns.Where(pattern => pattern.Name == selectedLightheads[0].FlashPattern.Name);

            if (barPatterns.Count() == 1)
            {
                activeBarPattern = barPatterns.ElementAt(0);
            }
        }

        /// <summary>
        /// Colour of the first selected output's core lighthead, or 0 for an empty or mixed
        /// selection. The loop keeps the last core lighthead with a matching BitmapIndex. With
        /// none, activeLightheadColor keeps its value on entry.
        /// </summary>
        public static void UpdateActiveColor(ref LightheadColors activeLightheadColor, ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<CoreLighthead> coreLightheads)
        {
            if (selectedIOutputs.Count() == 0)
            {
                activeLightheadColor = (LightheadColors)0;
                return;
            }

            if (DoSelectedLightheadsHaveDifferentColors(selectedIOutputs, coreLightheads))
            {
                activeLightheadColor = (LightheadColors)0;
                return;
            }

            foreach (var coreLighthead in coreLightheads)
            {
                if (coreLighthead.BitmapIndex == selectedIOutputs[0].BitmapIndex)
                {
                    activeLightheadColor = coreLighthead.Color;
                }
            }
        }

        /// <summary>
        /// Same lookup as UpdateActiveColor, for LightType. A first output without a core lighthead
        /// leaves activeLightType unchanged.
        /// </summary>
        public static void UpdateActiveLightType(ref LightType activeLightType, ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<CoreLighthead> coreLightheads)
        {
            if (selectedIOutputs.Count() == 0)
            {
                activeLightType = (LightType)0;
                return;
            }

            if (DoSelectedLightgheadsHaveDifferentLightTypes(selectedIOutputs, coreLightheads))
            {
                activeLightType = (LightType)0;
                return;
            }

            foreach (var coreLighthead in coreLightheads)
            {
                if (coreLighthead.BitmapIndex == selectedIOutputs[0].BitmapIndex)
                {
                    activeLightType = coreLighthead.LightType;
                }
            }
        }

        /// <summary>
        /// Shared OutputType of the selection, or 0 when it is empty or mixed.
        /// </summary>
        public static void UpdateActiveOutputType(ref OutputType activeOutputType, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (selectedIOutputs.Count() == 0)
            {
                activeOutputType = 0;
                return;
            }

            if (DoSelectedIOutputsHaveDifferentOutputTypes(selectedIOutputs))
            {
                activeOutputType = 0;
                return;
            }

            activeOutputType = selectedIOutputs[0].OutputType;
        }

        /// <summary>
        /// Applies a bar pattern across whole bar locations rather than single outputs. It first
        /// gathers the locations of the selected outputs and, for a styled bar pattern, those of
        /// their group members. Then, for every enabled lighthead at each location, it removes any
        /// current pattern and adds the pattern worked out for that lighthead's place. Each
        /// selected output must be a LightheadViewModel, since it is cast directly.
        /// </summary>
        public static void UpdateBarPatternInstructions(
            CenComConfiguration configuration,
            InputViewModel activeInputViewModel,
            byte deviceId,
            ObservableCollection<IOutputViewModel> selectedLightheads,
            ObservableCollection<IOutputViewModel> lightheadViewModels,
            CoreFlashPattern flashPattern,
            PortMappingTableKey mappingKey)
        {
            // delay and phase are passed by ref to every UpdateFlashPatternInstructions call
            // below, so they carry over between lightheads. delay starts at InvalidDelay; the
            // first add turns it into 0 and writes 0 back, so every later lighthead also gets 0.
            // phase starts at Phase.On and is changed by Mirror patterns.
            var delay = InvalidDelay;
            var phase = Phase.On;

            // Group members at CenterLeft or CenterRight under one of the three trio mapping keys
            // are remembered in groupBarLocations. Lightheads at those locations are later forced
            // to the off pattern.
            var tripleBarStyles = new List<BarLocation> { BarLocation.CenterLeft, BarLocation.CenterRight };
            var tripleBarBarMapKeys = new List<PortMappingTableKey> { PortMappingTableKey.BarTrioUpperPorts, PortMappingTableKey.BarTrioMiddlePorts, PortMappingTableKey.BarTrioLowerPorts };

            var barLocations = new List<BarLocation>();
            var groupBarLocations = new List<BarLocation>();

            var barPattern = flashPattern as BarPattern;

            foreach (var output in selectedLightheads)
            {
                var lightViewModel = (LightheadViewModel)output;
                var lightBarLocation = BarMapping.GetLightheadLocation(mappingKey, lightViewModel.BitmapIndex);
                // Each location is kept once, and BarLocation.Invalid, for an output outside the
                // mapping, is dropped.
                if (lightBarLocation != BarLocation.Invalid && !barLocations.Contains(lightBarLocation))
                {
                    barLocations.Add(lightBarLocation);
                }

                // Group members are added only for a bar pattern with a style other than None and
                // an output in a group. This is the same case in which
                // UpdateGroupedLightheadOffPattern leaves the group alone.
                if (lightViewModel.LightingGroup != -1 && barPattern != null && barPattern.Style != BarPatternStyle.None)
                {
                    var associatedLightheadViewModels =
                        lightheadViewModels.OfType<LightheadViewModel>()
                                           .Where(light => light.LightingGroup == lightViewModel.LightingGroup
                                                && light.BitmapIndex != lightViewModel.BitmapIndex
                                                && light.LightingGroup != -1);

                    foreach (var associatedLightheadViewModel in associatedLightheadViewModels)
                    {
                        var associatedLightheadLocation = BarMapping.GetLightheadLocation(mappingKey, associatedLightheadViewModel.BitmapIndex);
                        if (associatedLightheadLocation != BarLocation.Invalid && !barLocations.Contains(associatedLightheadLocation))
                        {
                            barLocations.Add(associatedLightheadLocation);
                            if (tripleBarStyles.Contains(associatedLightheadLocation) && tripleBarBarMapKeys.Contains(mappingKey))
                            {
                                groupBarLocations.Add(associatedLightheadLocation);
                            }
                        }
                    }
                }
            }

            foreach (var barLocation in barLocations)
            {
                // lightheadBytes lists the bitmap indices mapped to this location, and lampCount
                // is their number capped at 8. Example: 5 indices give 5; 12 give 8.
                var lightheadBytes = BarMapping.GetBarMapping(mappingKey, barLocation, true).ToList();
                var lampCount = lightheadBytes != null && lightheadBytes.Count() <= 8 ? lightheadBytes.Count() : 8;
                // Lightheads at this location are found in the full list, so unselected ones are
                // rewritten too; disabled lightheads are skipped.
                var selectedLightheadViewModels = lightheadViewModels.OfType<LightheadViewModel>().Where(light => lightheadBytes.Contains(light.BitmapIndex));
                foreach (var lightheadViewModel in selectedLightheadViewModels)
                {
                    if (lightheadViewModel.IsEnabled)
                    {
                        // A current pattern is first removed through the remove case, which also
                        // clears the patterns of the lighthead's group when it has one. So the
                        // call below takes the add case whenever flashPattern is not null.
                        if (lightheadViewModel.FlashPattern != null)
                        {
                            UpdateFlashPatternInstructions(
                                activeInputViewModel,
                                deviceId,
                                new ObservableCollection<IOutputViewModel> { lightheadViewModel },
                                lightheadViewModels,
                                null,
                                ref delay,
                                ref phase);
                        }

                        // Mirror patterns take their phase from the lighthead's position in
                        // lightheadBytes. When the pattern has a LampCount, it is swapped for the
                        // catalogue bar pattern with the same Name and lampCount. If none exists,
                        // flashPattern becomes null and the call below adds nothing, leaving the
                        // lighthead without a pattern.
                        if (barPattern != null && barPattern.Type == BarPatternType.Mirror)
                        {
                            phase = BarPatternInstructionHelper.GetPhase(lightheadBytes, lightheadViewModel.BitmapIndex);
                            if (barPattern.LampCount != null)
                            {
                                var patternWithLampCount = PatternReader.BarPatterns.FirstOrDefault(pattern => pattern.Name == barPattern.Name
                                                                                                                      && pattern.LampCount == lampCount);

                                // flashPattern stays overwritten for later lightheads, but
                                // barPattern keeps the original, so each lookup starts again from
                                // it.
                                flashPattern = patternWithLampCount;
                            }
                        }
                        else if (barPattern != null && barPattern.Type == BarPatternType.Quadrant)
                        {
                            // Quadrant patterns get a style from the mapping key, group, location
                            // and lamp count. They are replaced by the GetQuadrantPattern result
                            // when a Section is set, and they always use Phase.On.
                            var barStyle = BarPatternInstructionHelper.GetBarPatternStyle(mappingKey, lightheadViewModel.LightingGroup, barLocation, barPattern.LampCount);

                            if (barPattern.Section != null)
                            {
                                flashPattern = BarPatternInstructionHelper.GetQuadrantPattern(barPattern, barStyle, lightheadBytes, lightheadViewModel.BitmapIndex);
                            }

                            phase = Phase.On;
                        }

                        // With the lighthead now patternless, a non-null flashPattern goes through
                        // the add case with the shared delay and phase.
                        UpdateFlashPatternInstructions(
                            activeInputViewModel,
                            deviceId,
                            new ObservableCollection<IOutputViewModel> { lightheadViewModel },
                            lightheadViewModels,
                            flashPattern,
                            ref delay,
                            ref phase);

                        // Lightheads at a remembered trio location end on the off pattern,
                        // overriding the pattern just added.
                        if (groupBarLocations.Contains(barLocation))
                        {
                            UpdateGroupedLightheadOffPatternTrio(
                                        activeInputViewModel,
                                        deviceId,
                                        lightheadViewModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives one lighthead the NoPattern off pattern with phase 1 and delay 0, taking it out of
        /// its current mask first. A lighthead with no pattern is left as it is. Both mask calls
        /// take the duty cycle from GetMaxOnTimeLowPowerDutyCycle without a pattern argument.
        /// </summary>
        static void UpdateGroupedLightheadOffPatternTrio(
            InputViewModel activeInputViewModel,
            byte deviceId,
            IOutputViewModel lightheadViewModel)
        {
            var offFlashPattern = PatternReader.GetFlashPatternCloneById(FlashPatternId.NoPattern) as CoreFlashPattern;

            if (lightheadViewModel.FlashPattern != null)
            {
                // The removal uses the lighthead's current pattern, phase and delay, so it runs
                // before FlashPattern is replaced at the end.
                activeInputViewModel.ActiveStateViewModel.State
                .UpdatePatternMaskInstruction(deviceId,
                                              lightheadViewModel.BitmapIndex,
                                              false,
                                              lightheadViewModel.FlashPattern.Id,
                                              lightheadViewModel.FlashPattern.Phase,
                                              lightheadViewModel.FlashPattern.Delay,
                                              lightheadViewModel.GetMaxOnTimeLowPowerDutyCycle());
            }

            if (lightheadViewModel.FlashPattern != null)
            {
                activeInputViewModel.ActiveStateViewModel.State
                .UpdatePatternMaskInstruction(deviceId,
                                              lightheadViewModel.BitmapIndex,
                                              true,
                                              offFlashPattern.Id,
                                              1,
                                              0,
                                              lightheadViewModel.GetMaxOnTimeLowPowerDutyCycle());

                lightheadViewModel.FlashPattern = offFlashPattern.Clone() as CoreFlashPattern;
                lightheadViewModel.FlashPattern.Phase = 1;
                lightheadViewModel.FlashPattern.Delay = 0;
            }

            lightheadViewModel.ThrowAllOnPropertyChanged();
        }

        /// <summary>
        /// Adds or removes the pair of Set instructions for device 11 that target the controller's
        /// low-power macro location on a photocell input. Nothing happens when the configuration or
        /// the input is null, or when the macro location equals InvalidHardwareMap.
        /// </summary>
        public static void UpdatePhotocellInstructions(CenComConfiguration configuration, InputViewModel photocellInputViewModel, byte deviceId, bool buildInstructions)
        {
            if (configuration == null)
            {
                return;
            }

            if (photocellInputViewModel == null)
            {
                return;
            }

            var lowPowerLocation = configuration.Controller.GetMacroLocation(Macro.LowPower);

            if (lowPowerLocation.Equals(InvalidHardwareMap))
            {
                return;
            }

            // Matches Set instructions for device 11 whose InputNumber is the low-power location,
            // across every state of the input. The query is lazy and is evaluated again wherever
            // it is used below.
            var lowPowerSetInstructions = (from state in photocellInputViewModel.StateViewModels
                                           from instruction in state.Instructions.OfType<SetInstruction>()
                                           where instruction.DeviceId == 11
                                           where instruction.InputNumber == lowPowerLocation
                                           select instruction);

            if (buildInstructions)
            {
                // Instructions are added only when none match, so repeated calls do not duplicate
                // them; if even one matches, nothing is added. State 0 gets the value 1 and state
                // 1 the value 0, so the input must have at least two states.
                if (lowPowerSetInstructions.Count() == 0)
                {
                    photocellInputViewModel.StateViewModels[0].Instructions.Add(new SetInstruction(11, lowPowerLocation, 1));
                    photocellInputViewModel.StateViewModels[1].Instructions.Add(new SetInstruction(11, lowPowerLocation, 0));
                }
            }
            else
            {
                // Removes every matching Set instruction from every state of the input; other
                // instructions stay.
                foreach (var stateViewModel in photocellInputViewModel.StateViewModels)
                {
                    var instructions = stateViewModel.Instructions;
                    instructions.RemoveAny(instruction => lowPowerSetInstructions.OfType<InstructionBase>().Contains(instruction));
                }
            }
        }
    }
}
