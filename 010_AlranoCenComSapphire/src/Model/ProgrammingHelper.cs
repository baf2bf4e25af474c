using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;

using Alrano.CenCom.Sapphire.ViewModel;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Instructions;
using Alrano.IO.Input;
using Alrano.IO.Output;

namespace Alrano.CenCom.Sapphire.Model
{
    /// <summary>
    /// Class to aide in programming tasks.
    /// </summary>
    public static class ProgrammingHelper
    {
        /// <summary>
        /// Deselects all selected lightheads from lightheadViewModels.
        ///
        /// Note - This method really only exists for the scenario when the user is switching between input code/configs. In that
        /// scenario, although we have an observablecollection of selected lightheads, they are not the same lighthead instances
        /// as the lightheadviewmodels collection. Therefore, we unselect the lighthead from the lightheadviewmodels as well to
        /// stay in sync.
        /// </summary>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        /// <param name="lightheadViewModels">A collection of lightheads that are being input programmed for the current output.</param>
        public static void ClearSelectedLightheads(ObservableCollection<LightheadViewModel> selectedLightheads, ObservableCollection<LightheadViewModel> lightheadViewModels)
        {
            // The selection is cleared even when lightheadViewModels is null.
            selectedLightheads.Clear();

            if (lightheadViewModels == null)
                return;

            var currentlySelectedLightheads = lightheadViewModels.Where(checkedLighthead => checkedLighthead.IsChecked);
            foreach (var lighthead in currentlySelectedLightheads)
            {
                lighthead.IsChecked = false;
                // Raising every property change makes bound controls show the unchecked state.
                lighthead.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// If there is more than 1 Cruise Mode (Disabled, Enabled) of lightheads selected, then return true; false otherwise.
        /// </summary>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static bool DoSelectedLightheadsHaveDifferentCruiseModes(ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            // If we have more than 1 cruise mode, return true.
            var cruiseModes = selectedLightheads.Select(lighthead => lighthead.CruiseMode).Distinct();
            if (cruiseModes.Count() > 1)
                return true;

            return false;
        }

        /// <summary>
        /// If there is more than 1 delay of lightheads selected, then return true; false otherwise.
        /// </summary>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static bool DoSelectedLightheadsHaveDifferentDelays(ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            // If we have more than 1 delay, return true.
            var troubleshooting = HasNullPatterns(selectedLightheads) ? 1 : 0;
            // Only lightheads that have a pattern give a delay; HasNullPatterns adds one more
            // distinct value when any pattern is missing.
            var flashPatterns = selectedLightheads.Where(lighthead => lighthead.FlashPattern != null).Select(lighthead => lighthead.FlashPattern.Delay).Distinct();
            troubleshooting = troubleshooting + flashPatterns.Count();
            if (troubleshooting > 1)
                return true;

            return false;
        }

        /// <summary>
        /// If there is more than 1 flash pattern of lightheads selected, then return true; false otherwise.
        /// </summary>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static bool DoSelectedLightheadsHaveDifferentPatterns(ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            // A lighthead without a pattern counts as one extra distinct value. For example, one
            // head with no pattern plus two heads sharing pattern id 5 gives 1 + 1 = 2, which is
            // mixed. All heads without a pattern give 1, which is not mixed, and an empty
            // selection gives 0.
            var troubleshooting = HasNullPatterns(selectedLightheads) ? 1 : 0;
            var flashPatterns = selectedLightheads.Where(lighthead => lighthead.FlashPattern != null).Select(lighthead => lighthead.FlashPattern.Id).Distinct();
            troubleshooting = troubleshooting + flashPatterns.Count();
            if (troubleshooting > 1)
                return true;

            return false;
        }

        /// <summary>
        /// If there is more than 1 phase of lightheads selected, then return true; false otherwise.
        /// </summary>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static bool DoSelectedLightheadsHaveDifferentPhases(ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            // If we have more than 1 phase, return true.
            var troubleshooting = HasNullPatterns(selectedLightheads) ? 1 : 0;
            // Only lightheads that have a pattern give a phase; HasNullPatterns adds one more
            // distinct value when any pattern is missing.
            var flashPatterns = selectedLightheads.Where(lighthead => lighthead.FlashPattern != null).Select(lighthead => lighthead.FlashPattern.Phase).Distinct();
            troubleshooting = troubleshooting + flashPatterns.Count();
            if (troubleshooting > 1)
                return true;

            return false;
        }

        /// <summary>
        /// If there is more than 1 power mode (Enabled/Disabled) of lightheads selected, then return true; false otherwise.
        /// </summary>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static bool DoSelectedLightheadsHaveDifferentPowerModes(ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            // If we have more than 1 power mode, return true.
            var powerModes = selectedLightheads.Select(lighthead => lighthead.PowerMode).Distinct();
            if (powerModes.Count() > 1)
                return true;

            return false;
        }

        private static bool HasNullPatterns(ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            var numberOfNullPatterns = selectedLightheads.Where(lighthead => lighthead.FlashPattern == null);
            // True when at least one selected head has no pattern. An empty selection gives false.
            if (numberOfNullPatterns.Count() > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Parses the instructions that belong to the given input device id and updates all lighthead state properties.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions to parse.</param>
        /// <param name="deviceId">The device id of the instructions that need to be parsed.</param>
        /// <param name="lightheadViewModels">A collection of lightheads that are associated with the provided device id.</param>
        public static void ParseLightingInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> lightheadViewModels)
        {
            // With no active input the lightheads keep their current values. A null
            // lightheadViewModels makes the parse methods throw.
            if (activeInputViewModel == null)
                return;

            // Each parse resets and then sets only its own property, so the three calls do not
            // depend on each other's order.
            ParseLightbarPatternInstructions(activeInputViewModel, deviceId, lightheadViewModels);
            ParseLightbarCruiseInstructions(activeInputViewModel, deviceId, lightheadViewModels);
            ParseLightbarPowerInstructions(activeInputViewModel, deviceId, lightheadViewModels);
        }

        /// <summary>
        /// Parses the cruise instructions for all devices and updates the lightbar view models accordingly.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions to parse.</param>
        /// <param name="deviceId">The device id of the instructions that need to be parsed.</param>
        /// <param name="lightheadViewModels">A collection of lightheads that are associated with the provided device id.</param>
        private static void ParseLightbarCruiseInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> lightheadViewModels)
        {
            // Set all lighthead cruise states to off.
            foreach (var lighthead in lightheadViewModels)
            {
                // Cruise is disabled unless a CruiseOn instruction sets the head's bit, so a
                // missing instruction reads as disabled.
                lighthead.CruiseMode = CruiseMode.Disabled;
                lighthead.ThrowAllOnPropertyChanged();
            }

            var enableCruiseInstructions = activeInputViewModel.Input.States[1].Instructions.OfType<CruiseOnInstruction>().Where(instruction => instruction.DeviceId == deviceId);
            if (enableCruiseInstructions.Count() == 0)
                return;

            // At most one CruiseOn instruction is allowed for each device. Because of this, the
            // loop below runs once.
            if (enableCruiseInstructions.Count() > 1)
                throw new ArgumentException(Strings.DuplicateCruiseOnInstructionsFound);

            foreach (var enableCruise in enableCruiseInstructions)
            {
                var bitArray = new BitArray(enableCruise.Bitmap.ToArray());
                foreach (var lightVm in lightheadViewModels)
                {
                    // A BitmapIndex of 255 means the lighthead has no bit, so it is never matched.
                    // BitArray numbers bits from the lowest bit of byte 0 upward. For example,
                    // BitmapIndex 10 reads byte 1, bit 2 (value 4). An index beyond the bitmap
                    // length makes Get throw.
                    if (!lightVm.BitmapIndex.Equals(255) && bitArray.Get(lightVm.BitmapIndex))
                        lightVm.CruiseMode = CruiseMode.Enabled;
                    lightVm.ThrowAllOnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Parses the pattern instructions for all devices and updates the lightbar view models accordingly.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions to parse.</param>
        /// <param name="deviceId">The device id of the instructions that need to be parsed.</param>
        /// <param name="lightheadViewModels">A collection of lightheads that are associated with the provided device id.</param>
        private static void ParseLightbarPatternInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> lightheadViewModels)
        {
            // First remove all patterns from all lightheads. We're going to add the necessary ones below.
            foreach (var lighthead in lightheadViewModels)
            {
                // Clearing every pattern first means heads with no matching mask bit end up with
                // no pattern instead of keeping stale values.
                lighthead.FlashPattern = null;
                lighthead.ThrowAllOnPropertyChanged();
            }

            // Without an On instruction for this device, every lighthead stays without a pattern,
            // even if pattern mask instructions exist.
            var hasOnInstructions = activeInputViewModel.Input.States[1].HasOnInstruction(deviceId);
            if (!hasOnInstructions)
                return;

            var patternMaskInstructions = activeInputViewModel.Input.States[1].Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId);
            if (patternMaskInstructions.Count() == 0)
                return;

            // Several masks may exist, one for each pattern, phase and delay. If a head's bit is
            // set in more than one mask, the last mask wins.
            foreach (var enableMask in patternMaskInstructions)
            {
                var bitArray = new BitArray(enableMask.Bitmap.ToArray());
                foreach (var lightVm in lightheadViewModels)
                {
                    if (!lightVm.BitmapIndex.Equals(255) && bitArray.Get(lightVm.BitmapIndex))
                    {
                        // Phase and Delay are set on the pattern object this head holds. They come
                        // from the mask and not from the pattern definition.
                        lightVm.FlashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternId)enableMask.Pattern);
                        lightVm.FlashPattern.Phase = enableMask.Phase;
                        lightVm.FlashPattern.Delay = enableMask.Delay;
                    }
                    lightVm.ThrowAllOnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Parses the power mode instructions for all devices and updates the lightbar view models accordingly.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions to parse.</param>
        /// <param name="deviceId">The device id of the instructions that need to be parsed.</param>
        /// <param name="lightheadViewModels">A collection of lightheads that are associated with the provided device id.</param>
        private static void ParseLightbarPowerInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> lightheadViewModels)
        {
            // Set all lighthead power modes to full power.
            foreach (var lighthead in lightheadViewModels)
            {
                // Full power is the default. Only a bit set in a LowPower instruction turns it
                // off.
                lighthead.PowerMode = PowerMode.Enabled;
                lighthead.ThrowAllOnPropertyChanged();
            }

            var lowPowerInstructions = activeInputViewModel.Input.States[1].Instructions.OfType<LowPowerInstruction>().Where(instruction => instruction.DeviceId == deviceId);
            if (lowPowerInstructions.Count() == 0)
                return;

            // At most one LowPower instruction is allowed for each device. Because of this, the
            // loop below runs once.
            if (lowPowerInstructions.Count() > 1)
                throw new ArgumentException(Strings.DuplicateLowPowerInstructionsFound);

            foreach (var lowPower in lowPowerInstructions)
            {
                var bitArray = new BitArray(lowPower.Bitmap.ToArray());
                foreach (var lightVm in lightheadViewModels)
                {
                    if (!lightVm.BitmapIndex.Equals(255) && bitArray.Get(lightVm.BitmapIndex))
                        lightVm.PowerMode = PowerMode.Disabled;
                    lightVm.ThrowAllOnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Updates all the cruise instructions associated to the given device id for the given lighthead view models.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions that need to be updated.</param>
        /// <param name="deviceId">The device id which identifies which devices will be updated.</param>
        /// <param name="selectedLightheads">The lighthead view models who may need an update.</param>
        /// <param name="cruiseMode">The new cruise mode to be added to all the selected lighthead view models.</param>
        public static void UpdateCruiseInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> selectedLightheads, CruiseMode cruiseMode)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                var isCruiseEnabled = cruiseMode == CruiseMode.Enabled;
                // Any cruise mode other than Enabled is written to the instruction as disabled,
                // while the head takes the given value as is.
                activeInputViewModel.Input.States[1].UpdateCruiseOnInstruction(deviceId, isCruiseEnabled, new Collection<byte> { lightheadViewModel.BitmapIndex });

                // Load the new values to the lighthead itself.
                lightheadViewModel.CruiseMode = cruiseMode;
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Updates all the pattern mask instructions associated to the given device id for the given lighthead view models.<para/>
        /// Also sets the value to the flash pattern combobox on the lighthead control toolbar so that the user can see the data.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions that need to be updated.</param>
        /// <param name="deviceId">The device id which identifies which devices will be updated.</param>
        /// <param name="selectedLightheads">The lighthead view models who may need an update.</param>
        /// <param name="delay">The delay value to be changed to all the selected lighthead view model flash patterns.</param>
        public static void UpdateFlashPatternInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> selectedLightheads, Delay delay)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                // A Mixed delay, or a head without a pattern, writes nothing. The head still
                // raises its change notifications.
                if ((delay != Delay.Mixed) && (lightheadViewModel.FlashPattern != null))
                {
                    var singleDelayFlashPatternId = lightheadViewModel.FlashPattern.Id;
                    var singleDelayValue = (byte)delay;
                    var singleDelayPhaseValue = lightheadViewModel.FlashPattern.Delay;
                    var singleDelayPhaseValue2 = lightheadViewModel.FlashPattern.Phase;

                    // The duty cycle depends on the lighthead and the pattern id. Changing only
                    // the delay keeps the id, so one value serves both calls.
                    var disablePower = Alrano.IO.Output.OutputExtensions.GetMaxOnTimeLowPowerDutyCycle(lightheadViewModel.Lighthead, lightheadViewModel.FlashPattern);

                    // The head is first removed from the mask that holds its old phase and delay,
                    // then added to the mask with the new delay. Reversing the order, or leaving
                    // out the first call, would leave the head in two masks.
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, false, singleDelayFlashPatternId, singleDelayPhaseValue2, singleDelayPhaseValue, disablePower);
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, true, singleDelayFlashPatternId, singleDelayPhaseValue2, singleDelayValue, disablePower);

                    // A fresh clone is assigned instead of editing in place. This way any other
                    // reference to the previous pattern object keeps its old phase and delay.
                    lightheadViewModel.FlashPattern = lightheadViewModel.FlashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Phase = singleDelayPhaseValue2;
                    lightheadViewModel.FlashPattern.Delay = singleDelayValue;
                }

                // Load the new values to the lighthead itself.
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }
        /// <summary>
        /// Updates all the pattern mask instructions associated to the given device id for the given lighthead view models.<para/>
        /// Also sets the value to the flash pattern combobox on the lighthead control toolbar so that the user can see the data.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions that need to be updated.</param>
        /// <param name="deviceId">The device id which identifies which devices will be updated.</param>
        /// <param name="selectedLightheads">The lighthead view models who may need an update.</param>
        /// <param name="phase">The phase value to be changed to all the selected lighthead view model flash patterns.</param>
        public static void UpdateFlashPatternInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> selectedLightheads, Phase phase)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                // Phase is compared by its byte value. A Mixed phase, or a head without a pattern,
                // writes nothing.
                if (((byte)phase != (byte)Phase.Mixed) && (lightheadViewModel.FlashPattern != null))
                {
                    var singlePhaseFlashPatternId = lightheadViewModel.FlashPattern.Id;
                    var singlePhaseValue = lightheadViewModel.FlashPattern.Delay;
                    var singlePhaseValue2 = (byte)phase;
                    var singlePhaseValue3 = lightheadViewModel.FlashPattern.Phase;

                    var disablePower = Alrano.IO.Output.OutputExtensions.GetMaxOnTimeLowPowerDutyCycle(lightheadViewModel.Lighthead, lightheadViewModel.FlashPattern);

                    // The old mask is keyed by the current phase and delay. The new mask differs
                    // only in phase.
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, false, singlePhaseFlashPatternId, singlePhaseValue3, singlePhaseValue, disablePower);
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, true, singlePhaseFlashPatternId, singlePhaseValue2, singlePhaseValue, disablePower);

                    lightheadViewModel.FlashPattern = lightheadViewModel.FlashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Delay = singlePhaseValue;
                    lightheadViewModel.FlashPattern.Phase = singlePhaseValue2;
                }

                // Load the new values to the lighthead itself.
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Updates all the pattern mask instructions associated to the given device id for the given lighthead view models.<para/>
        /// Also sets the value to the flash pattern combobox on the lighthead control toolbar so that the user can see the data.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions that need to be updated.</param>
        /// <param name="deviceId">The device id which identifies which devices will be updated.</param>
        /// <param name="selectedLightheads">The lighthead view models who may need an update.</param>
        /// <param name="lightheadViewModels">A collection of all of the lightheads available on the current lightbar.</param>
        /// <param name="flashPattern">The flash pattern to be updated to all the selected lighthead view model flash patterns.</param>
        /// <param name="delay">The delay value to be changed to all the selected lighthead view model flash patterns.</param>
        /// <param name="phase">The phase value to be changed to all the selected lighthead view model flash patterns.</param>
        public static void UpdateFlashPatternInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> selectedLightheads, ObservableCollection<LightheadViewModel> lightheadViewModels, CoreFlashPattern flashPattern, ref Delay delay, ref Phase phase)
        {
            // Loop through all the selected lights to update the corresponding pattern mask instruction.
            foreach (var lightheadViewModel in selectedLightheads)
            {
                // Determine which mask instruction needs to be updated and update them.
                if (flashPattern == null && lightheadViewModel.FlashPattern != null)
                {
                    // If both the new pattern and the head's pattern are null, no branch runs and
                    // only the grouping update and the notifications happen.
                    var previousFlashPatternId    = lightheadViewModel.FlashPattern.Id;
                    var previousFlashPatternPhase = lightheadViewModel.FlashPattern.Phase;
                    var previousFlashPatternDelay = lightheadViewModel.FlashPattern.Delay;

                    // Turn off default lighting pattern if the flash pattern combobox gets set to none. FR 6.3 #3
                    activeInputViewModel.Input.States[1].UpdateOnInstruction(deviceId, false, false, new Collection<byte> { lightheadViewModel.BitmapIndex });

                    var disablePower = Alrano.IO.Output.OutputExtensions.GetMaxOnTimeLowPowerDutyCycle(lightheadViewModel.Lighthead, lightheadViewModel.FlashPattern);
                    // The duty cycle comes from the pattern being removed, because the mask to
                    // clear was written with that value.
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, false, previousFlashPatternId, previousFlashPatternPhase, previousFlashPatternDelay, disablePower);
                    lightheadViewModel.FlashPattern = null;
                }
                else if (flashPattern != null && lightheadViewModel.FlashPattern == null)
                {
                    // A Mixed phase or delay cannot be written to an instruction, so a lighthead
                    // that had no pattern starts at Phase.Square and delay 0 in that case. For
                    // example, selecting a pattern while the toolbar shows Mixed for both gives
                    // phase Square and delay 0.
                    var newPhase = (byte)((byte)phase == (byte)Phase.Mixed ? Phase.Square : phase);
                    var newDelay = delay == Delay.Mixed ? (byte)0 : (byte)delay;

                    // Turn on the default lighting pattern when a flash pattern gets chosen. FR 6.3 #3
                    activeInputViewModel.Input.States[1].UpdateOnInstruction(deviceId, false, true, new Collection<byte> { lightheadViewModel.BitmapIndex });

                    var disablePower = Alrano.IO.Output.OutputExtensions.GetMaxOnTimeLowPowerDutyCycle(lightheadViewModel.Lighthead, flashPattern);
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, true, flashPattern.Id, newPhase, newDelay, disablePower);
                    lightheadViewModel.FlashPattern = flashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Phase = newPhase;
                    lightheadViewModel.FlashPattern.Delay = newDelay;

                    // Writing the chosen values back through the ref parameters updates the
                    // caller's toolbar values. Later lightheads in the same selection then use
                    // these concrete values and not Mixed, so every head that gains a pattern in
                    // one call gets the same phase and delay.
                    delay = (Delay)newDelay;
                    phase = (Phase)newPhase;
                }
                else if (flashPattern != null && lightheadViewModel.FlashPattern != null)
                {
                    var previousFlashPatternId = lightheadViewModel.FlashPattern.Id;
                    var previousFlashPatternPhase = lightheadViewModel.FlashPattern.Phase;
                    var previousFlashPatternDelay = lightheadViewModel.FlashPattern.Delay;

                    // Disable the previous lighting pattern and enable the new one.
                    var disablePower = Alrano.IO.Output.OutputExtensions.GetMaxOnTimeLowPowerDutyCycle(lightheadViewModel.Lighthead, lightheadViewModel.FlashPattern);
                    var enablePower = Alrano.IO.Output.OutputExtensions.GetMaxOnTimeLowPowerDutyCycle(lightheadViewModel.Lighthead, flashPattern);
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, false, previousFlashPatternId, previousFlashPatternPhase, previousFlashPatternDelay, disablePower);
                    // When the pattern changes on a head that already had one, its phase and delay
                    // are kept and the delay and phase arguments are ignored. The duty cycle of
                    // the new mask comes from the new pattern.
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, true, flashPattern.Id, previousFlashPatternPhase, previousFlashPatternDelay, enablePower);
                    lightheadViewModel.FlashPattern = flashPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Phase = previousFlashPatternPhase;
                    lightheadViewModel.FlashPattern.Delay = previousFlashPatternDelay;
                }

                // Update all of the other lighthead pattern instructions if the selected lighthead has a light group.
                if (lightheadViewModel.LightingGroup != -1)
                {
                    // This runs for every grouped head in the selection, whichever branch above
                    // ran or if none did. Group members follow the state this head has after its
                    // update.
                    UpdateGroupedLightheadOffPattern(activeInputViewModel, deviceId, lightheadViewModel, lightheadViewModels);
                }

                // Load the new values to the lighthead itself.
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Updates all the low power instructions associated to the given device id for the given lighthead view models.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions that need to be updated.</param>
        /// <param name="deviceId">The device id which identifies which devices will be updated.</param>
        /// <param name="selectedLightheads">The lighthead view models who may need an update.</param>
        /// <param name="powerMode">The new power mode to be added to all the selected lighthead view models.</param>
        public static void UpdatePowerInstructions(InputViewModel activeInputViewModel, DeviceId deviceId, ObservableCollection<LightheadViewModel> selectedLightheads, PowerMode powerMode)
        {
            foreach (var lightheadViewModel in selectedLightheads)
            {
                var isPowerDisabled = powerMode == PowerMode.Disabled;
                // Only PowerMode.Disabled turns low power on. Any other value is written as not
                // low power, while the head takes the given value as is.
                activeInputViewModel.Input.States[1].UpdateLowPowerInstruction(deviceId, isPowerDisabled, new Collection<byte> { lightheadViewModel.BitmapIndex });

                // Load the new values to the lighthead itself.
                lightheadViewModel.PowerMode = powerMode;
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Helper method to update the pattern instructions for lightheads that are grouped together and share logic.
        /// </summary>
        /// <param name="activeInputViewModel">The active input view model that has the instructions that need to be updated.</param>
        /// <param name="deviceId">The device id which identifies which devices will be updated.</param>
        /// <param name="selectedLightViewModel">The currently selected lighthead view models whom may need an update on the other grouped heads.</param>
        /// <param name="lightheadViewModels">A collection of all of the lightheads available on the current lightbar.</param>
        private static void UpdateGroupedLightheadOffPattern(InputViewModel activeInputViewModel, DeviceId deviceId, LightheadViewModel selectedLightViewModel, ObservableCollection<LightheadViewModel> lightheadViewModels)
        {
            // Select the clone for update.
            var offPattern = PatternReader.GetFlashPatternCloneById(FlashPatternId.Off);
            // When the selected head's pattern has the Mixed id, the group members copy that
            // pattern object instead of Off. In every other case they are set to Off.
            if (selectedLightViewModel.FlashPattern != null && selectedLightViewModel.FlashPattern.Id == FlashPatternId.Mixed)
                offPattern = selectedLightViewModel.FlashPattern;

            // Group members are matched by BitmapIndex and not by instance, so the selected head
            // and any head sharing its BitmapIndex are skipped. Heads with group -1 are never
            // treated as grouped.
            var grouped = lightheadViewModels.Where(light => light.LightingGroup == selectedLightViewModel.LightingGroup && light.BitmapIndex != selectedLightViewModel.BitmapIndex && light.LightingGroup != -1);
            foreach (var lightheadViewModel in grouped)
            {
                if (lightheadViewModel.FlashPattern != null)
                {
                    // Each group member is first removed from the mask of its current pattern,
                    // phase and delay, using the duty cycle of that current pattern.
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, false, lightheadViewModel.FlashPattern.Id, lightheadViewModel.FlashPattern.Phase, lightheadViewModel.FlashPattern.Delay, lightheadViewModel.Lighthead.GetMaxOnTimeLowPowerDutyCycle(lightheadViewModel.FlashPattern));
                }

                if (selectedLightViewModel.FlashPattern != null)
                {
                    // The group member is then added to the Off (or Mixed) mask with phase 1 and
                    // delay 0 in the instruction. The view model gets Phase.Square and delay 0.
                    activeInputViewModel.Input.States[1].UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, true, offPattern.Id, 1, 0, lightheadViewModel.Lighthead.GetMaxOnTimeLowPowerDutyCycle(offPattern));
                    lightheadViewModel.FlashPattern = offPattern.Clone() as CoreFlashPattern;
                    lightheadViewModel.FlashPattern.Phase = (byte)Phase.Square;
                    lightheadViewModel.FlashPattern.Delay = 0;
                }
                else
                {
                    // If the selected head has no pattern, its group members end up with no
                    // pattern too. Nothing is added to any mask for them.
                    lightheadViewModel.FlashPattern = null;
                }

                // Load the new values to the lighthead itself.
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Selects the matching group lights. FR 4.5
        /// </summary>
        /// <param name="selectedLightheads">The collection of currently selected light heads <para/>(WARNING: this will be changed by this method)</param>
        /// <param name="selectedLightViewModel">The selected light view model to match all of the light group indexes to.</param>
        public static void UpdateSelectedGroupedLights(ObservableCollection<LightheadViewModel> selectedLightheads, LightheadViewModel selectedLightViewModel)
        {
            // The loop runs over a copy, so it is not broken if unchecking a head changes
            // selectedLightheads during the loop. This method unchecks the other selected members
            // of the given head's group.
            var grouped = from lightViewModel in selectedLightheads.ToList()
                          where lightViewModel.LightingGroup == selectedLightViewModel.LightingGroup &&
                                lightViewModel.BitmapIndex != selectedLightViewModel.BitmapIndex &&
                                lightViewModel.LightingGroup != -1
                          select lightViewModel;
            foreach (var lightViewModel in grouped)
            {
                lightViewModel.IsChecked = false;
            }
        }

        /// <summary>
        /// Updates the active cruise mode, which displays the cruise mode being used by the lightbar, to the appropriate state.
        /// </summary>
        /// <param name="activeCruiseMode">The property which is to be updated to the correct active state.</param>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static void UpdateActiveCruiseMode(ref CruiseMode activeCruiseMode, ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            // An empty selection also shows Mixed, so the caller never reads element 0 of an empty
            // collection.
            if (selectedLightheads.Count() == 0 || ProgrammingHelper.DoSelectedLightheadsHaveDifferentCruiseModes(selectedLightheads))
            {
                activeCruiseMode = CruiseMode.Mixed;
                return;
            }

            // All selected heads share this cruise mode, so the first one stands for all of them.
            activeCruiseMode = selectedLightheads[0].CruiseMode;
        }

        /// <summary>
        /// Updates the active delay, which displays the delay being used by the lightbar, to the appropriate state.
        /// </summary>
        /// <param name="activeDelay">The property which is to be updated to the correct active state.</param>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static void UpdateActiveDelay(ref Delay activeDelay, ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            if (selectedLightheads.Count() == 0)
            {
                activeDelay = Delay.Mixed;
                return;
            }

            if (ProgrammingHelper.DoSelectedLightheadsHaveDifferentDelays(selectedLightheads))
            {
                activeDelay = Delay.Mixed;
                return;
            }

            // Delays are not different here, so a first head without a pattern means no selected
            // head has one.
            if (selectedLightheads[0].FlashPattern == null)
            {
                activeDelay = Delay.Mixed;
                return;
            }

            // Every selected head shares this delay, so the first head stands for all of them. The
            // byte is cast to Delay unchecked.
            activeDelay = (Delay)selectedLightheads[0].FlashPattern.Delay;
        }
        /// <summary>
        /// Updates the active phase, which displays the phase being used by the lightbar, to the appropriate state.
        /// </summary>
        /// <param name="activePhase">The property which is to be updated to the correct active state.</param>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static void UpdateActivePhase(ref Phase activePhase, ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            if (selectedLightheads.Count() == 0)
            {
                activePhase = Phase.Mixed;
                return;
            }

            if (ProgrammingHelper.DoSelectedLightheadsHaveDifferentPhases(selectedLightheads))
            {
                activePhase = Phase.Mixed;
                return;
            }

            // Phases are not different here, so a first head without a pattern means no selected
            // head has one.
            if (selectedLightheads[0].FlashPattern == null)
            {
                activePhase = Phase.Mixed;
                return;
            }

            // Every selected head shares this phase, so the first head stands for all of them.
            activePhase = (Phase)selectedLightheads[0].FlashPattern.Phase;
        }

        /// <summary>
        /// Updates the active flash pattern combo box, which displays the flash pattern being used by the lightbar, to the appropriate state.
        /// </summary>
        /// <param name="activeFlashPattern">The property which is to be updated to the correct active state.</param>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        /// <param name="availableFlashPatterns">A collection of all flash patterns for the active lightbar.</param>
        public static void UpdateActiveFlashPatternComboBox(ref CoreFlashPattern activeFlashPattern, ObservableCollection<LightheadViewModel> selectedLightheads, Collection<CoreFlashPattern> availableFlashPatterns)
        {
            if (selectedLightheads.Count() == 0)
            {
                activeFlashPattern = null;
                return;
            }

            if (ProgrammingHelper.DoSelectedLightheadsHaveDifferentPatterns(selectedLightheads))
            {
                activeFlashPattern = null;
                return;
            }

            if (selectedLightheads[0].FlashPattern == null)
            {
                activeFlashPattern = null;
                return;
            }

            var patterns = availableFlashPatterns.Where(pattern => pattern.Id == selectedLightheads[0].FlashPattern.Id);
            // The shared pattern id must match exactly one available pattern. Zero or several
            // matches throw.
            if (patterns.Count() != 1)
            {
                throw new ArgumentException(Strings.FlashPatternNotFoundError);
            }

            // The instance is taken from availableFlashPatterns and not from the lighthead, so the
            // bound selection refers to an item of that list.
            activeFlashPattern = patterns.ElementAt(0);
        }

        /// <summary>
        /// Updates the active power mode, which displays the power mode being used by the lightbar, to the appropriate state.
        /// </summary>
        /// <param name="activePowerMode">The property which is to be updated to the correct active state.</param>
        /// <param name="selectedLightheads">A collection of lightheads that are currently selected.</param>
        public static void UpdateActivePowerMode(ref PowerMode activePowerMode, ObservableCollection<LightheadViewModel> selectedLightheads)
        {
            if (selectedLightheads.Count() == 0 || ProgrammingHelper.DoSelectedLightheadsHaveDifferentPowerModes(selectedLightheads))
            {
                activePowerMode = PowerMode.Mixed;
                return;
            }

            // All selected heads share this power mode, so the first one stands for all of them.
            activePowerMode = selectedLightheads[0].PowerMode;
        }
    }
}
