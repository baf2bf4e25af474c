/*
 * Keeps a state's instruction list and the output view models consistent while light outputs are
 * programmed. Update methods take an output's bit out of its current pattern, cruise or power
 * instruction and drop that instruction once its bitmap is empty. They then merge the bit into an
 * instruction with equal properties and equal rules, or append the rules plus a new instruction.
 * Parse methods rebuild each output's settings and rule flags from the instructions, and
 * UpdateActive methods reduce a selection to one control value. Rule edits open a modal window and
 * reapply its rules to each other selected output with the matching setting.
 */
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.ViewModel;
using Alrano.Cantrol.View;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.WPF;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using Alrano.IO.FlashPattern;
using Alrano.Cantrol.Enums;
using Alrano.Utilities.ExtensionMethods;
using System.Windows;

namespace Alrano.Cantrol.Model
{
    /// <summary>
    /// No state is kept between calls; every method works only on its arguments. Throughout, an
    /// output that is a LightheadViewModel whose LightingType is in its DualPortLightTypeCollection
    /// has its DualPortIndex bit set and cleared together with its BitmapIndex bit. Both positions
    /// therefore always land in the same instruction.
    /// </summary>
    public static class ProgrammingHelper
    {
        #region Public Methods

        /// <summary>
        /// Two rule lists match when they have the same count and each pair at the same position
        /// yields the same Bytes() sequence. Order matters: [A, B] and [B, A] differ even though
        /// they hold the same members. Because bytes are compared rather than references, two
        /// distinct instruction objects with identical content count as equal. A null list makes
        /// the LINQ Count() call throw ArgumentNullException.
        /// </summary>
        public static bool AreRulesEqual(Collection<InstructionBase> rulesA, Collection<InstructionBase> rulesB)
        {
            // A length mismatch is settled here, before any Bytes() serialization is done.
            if (rulesA.Count() != rulesB.Count())
            {
                return false;
            }

            // If the count is 0 for both rules sets, it is assumed that the empty instructions are
            // arranged in the same order because they were both constructed by calling
            // ToCollection<InstructionBase>() on the same ObservableCollection<IOutputViewModel>
            // selectedIOutputs instance (which, while it can have unselected items toggle their
            // positions, the order of the selected items in the selected collection stays the same).
            if (rulesA.Count() == 0 && rulesB.Count() == 0)
            {
                return true;
            }

            // Position-by-position comparison; the first pair whose byte sequences differ ends the
            // loop with false.
            for (int i = 0; i < rulesA.Count(); i++)
            {
                if (!rulesA[i].Bytes().SequenceEqual(rulesB[i].Bytes()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The selection is emptied first and unconditionally, so it is cleared even when
        /// iOutputViewModels is null. After that, each checked output is unchecked and raises its
        /// change notifications so that bound controls refresh.
        /// </summary>
        public static void ClearSelectedIOutputs(ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<IOutputViewModel> iOutputViewModels)
        {
            selectedIOutputs.Clear();

            if (iOutputViewModels == null)
            {
                return;
            }

            // Only outputs whose IsChecked is exactly true are visited. The filter is evaluated
            // lazily while IsChecked is being changed, which works because only item properties
            // change here, not the collection itself.
            foreach (var lh in iOutputViewModels.Where(checkedLighthead => checkedLighthead.IsChecked == true))
            {
                lh.IsChecked = false;
                // The notification is raised per output, right after its flag changes.
                lh.ThrowAllOnPropertyChanged();
            }
        }

        #endregion Public Methods

        #region Private Methods

        #region Instruction Creation

        /// <summary>
        /// Uses the output's current CruiseMode. UpdateCruiseRuleInstructions relies on this,
        /// because there the output keeps its mode and only its rules change.
        /// </summary>
        private static void CreateNewCruiseInstruction(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel)
        {
            CreateNewCruiseInstruction(activeInputViewModel, rules, iOutputViewModel, iOutputViewModel.CruiseMode);
        }

        /// <summary>
        /// Appends the rule instructions, if any, to the active state's list, then a CruiseOff or
        /// CruiseOn instruction for this device. That instruction holds just the output's bit, plus
        /// the dual-port bit where it applies. The switch has cases only for Off and On; callers
        /// pass one of these.
        /// </summary>
        private static void CreateNewCruiseInstruction(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel, CruiseMode cruiseMode)
        {
            // The as-cast yields null for other IOutputViewModel implementations, which then never
            // get a dual-port bit.
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

            // rules may be null, in which case only the instruction is added. The rules are
            // appended before the instruction, so they sit directly ahead of it in the list.
            if (rules != null)
            {
                foreach (var instruction in rules)
                {
                    activeInputViewModel.ActiveStateViewModel.Instructions.Add(instruction);
                }
            }

            switch (cruiseMode)
            {
                case CruiseMode.Off:
                    // GetSingleBitHighBitmap gives a fresh 64-bit mask with only BitmapIndex set;
                    // for example, index 3 yields a mask with just bit 3 high.
                    CruiseOffInstruction cruiseOffInstruction = new CruiseOffInstruction(iOutputViewModel.DeviceId, GetSingleBitHighBitmap(iOutputViewModel.BitmapIndex));
                    // For dual-port light types, the second bitmap position DualPortIndex is set
                    // in the same instruction, so both ports share the cruise state.
                    if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                    {
                        cruiseOffInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                    }
                    activeInputViewModel.ActiveStateViewModel.Instructions.Add(cruiseOffInstruction);
                    break;
                case CruiseMode.On:
                    CruiseOnInstruction cruiseOnInstruction = new CruiseOnInstruction(iOutputViewModel.DeviceId, GetSingleBitHighBitmap(iOutputViewModel.BitmapIndex));
                    if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                    {
                        cruiseOnInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                    }
                    activeInputViewModel.ActiveStateViewModel.Instructions.Add(cruiseOnInstruction);
                    break;
            }
        }

        /// <summary>
        /// Builds the pattern mask from the output's current FlashPattern (Id, Delay, Phase) and
        /// from GetMaxOnTimeLowPowerDutyCycle(), so the output must already have a non-null
        /// FlashPattern. UpdatePatternRuleInstructions calls this when only the rules of an already
        /// patterned output change.
        /// </summary>
        private static void CreateNewPatternMaskInstruction(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel)
        {
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

            if (rules != null)
            {
                foreach (var instruction in rules)
                {
                    activeInputViewModel.ActiveStateViewModel.Instructions.Add(instruction);
                }
            }

            // The mask is 64 bits wide. BitArray.Set throws ArgumentOutOfRangeException for a
            // BitmapIndex or DualPortIndex of 64 or more.
            BitArray bitmap = new BitArray(64);

            bitmap.Set(iOutputViewModel.BitmapIndex, true);

            if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
            {
                bitmap.Set(lightheadViewModel.DualPortIndex, true);
            }

            // ToByteArray converts the bits to bytes for the instruction constructor, which takes
            // a Collection<byte>.
            Collection<byte> bitmapCollection = new Collection<byte>(bitmap.ToByteArray());

            activeInputViewModel.ActiveStateViewModel.Instructions.Add(new PatternMaskInstruction(iOutputViewModel.DeviceId, iOutputViewModel.FlashPattern.Id, iOutputViewModel.FlashPattern.Delay, iOutputViewModel.FlashPattern.Phase, iOutputViewModel.GetMaxOnTimeLowPowerDutyCycle(), bitmapCollection));
        }

        /// <summary>
        /// Overload for callers that have already built the PatternMaskInstruction and may be
        /// working on any CoreState, not only the active one; UpdateAllPatternMaskInstructions
        /// passes other states. It appends the rules and then patternMaskInstruction exactly as
        /// given.
        /// </summary>
        private static void CreateNewPatternMaskInstruction(CoreState state, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel, PatternMaskInstruction patternMaskInstruction)
        {
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

            if (rules != null)
            {
                foreach (var instruction in rules)
                {
                    // As in the other creation helpers, rules are added ahead of the instruction
                    // they belong to.
                    state.Instructions.Add(instruction);
                }
            }

            BitArray bitmap = new BitArray(64);

            bitmap.Set(iOutputViewModel.BitmapIndex, true);

            if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
            {
                bitmap.Set(lightheadViewModel.DualPortIndex, true);
            }

            Collection<byte> bitmapCollection = new Collection<byte>(bitmap.ToByteArray());

            // The instruction added is the caller's object, so later bit updates on it are visible
            // to the caller.
            state.Instructions.Add(patternMaskInstruction);
        }

        private static void CreateNewPowerInstruction(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel)
        {
            // Uses the output's current PowerMode, for rule edits that keep the mode and only swap
            // the rules.
            CreateNewPowerInstruction(activeInputViewModel, rules, iOutputViewModel, iOutputViewModel.PowerMode);
        }

        /// <summary>
        /// Same layout as the cruise version: optional rules, then a HighPower or LowPower
        /// instruction with the output's bit and any dual-port bit. The switch covers only High and
        /// Low; callers pass one of these.
        /// </summary>
        private static void CreateNewPowerInstruction(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel, PowerMode powerMode)
        {
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

            if (rules != null)
            {
                foreach (var instruction in rules)
                {
                    activeInputViewModel.ActiveStateViewModel.Instructions.Add(instruction);
                }
            }

            switch (powerMode)
            {
                case PowerMode.High:
                    // The new power instruction starts with only this output's bit high; other
                    // outputs join it later through SetBit.
                    HighPowerInstruction highPowerInstruction = new HighPowerInstruction(iOutputViewModel.DeviceId, GetSingleBitHighBitmap(iOutputViewModel.BitmapIndex));
                    if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                    {
                        highPowerInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                    }
                    activeInputViewModel.ActiveStateViewModel.Instructions.Add(highPowerInstruction);
                    break;
                case PowerMode.Low:
                    LowPowerInstruction lowPowerInstruction = new LowPowerInstruction(iOutputViewModel.DeviceId, GetSingleBitHighBitmap(iOutputViewModel.BitmapIndex));
                    if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                    {
                        lowPowerInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                    }
                    activeInputViewModel.ActiveStateViewModel.Instructions.Add(lowPowerInstruction);
                    break;
            }
        }

        /// <summary>
        /// Handles an output that sits in no single cruise instruction. Only cruise instructions of
        /// the requested kind for this device that have no rule (HasRule is false at their list
        /// index) are considered. The rule-free outputs of a device share one such instruction:
        /// zero matches creates it, and one match gets this output's bits added. Two or more break
        /// that rule and throw ArgumentException. CruiseMode.None matches no case and changes
        /// nothing.
        /// </summary>
        private static void CreateOrUpdateRuleFreeCruiseInstruction(InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel, CruiseMode cruiseMode)
        {
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

            switch (cruiseMode)
            {
                case CruiseMode.Off:
                    // The query is deferred, so each Count() and ElementAt(0) call re-runs it,
                    // including the IndexOf and HasRule lookups.
                    var offInstruction =
                        from instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseOffInstruction>()
                        where
                        instruction.DeviceId == iOutputViewModel.DeviceId &&
                        !activeInputViewModel.ActiveStateViewModel.State.HasRule(activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction))
                        select instruction;
                    // No rule-free instruction of this kind exists yet for the device, so one is
                    // created with only this output's bits.
                    if (offInstruction.Count() == 0)
                    {
                        CruiseOffInstruction newOffInstruction = new CruiseOffInstruction(iOutputViewModel.DeviceId, GetSingleBitHighBitmap(iOutputViewModel.BitmapIndex));
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            newOffInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                        }
                        activeInputViewModel.ActiveStateViewModel.Instructions.Add(newOffInstruction);
                    }
                    else if (offInstruction.Count() == 1)
                    {
                        // SetBit changes the existing instruction in place, so the state's list
                        // already reflects the change without re-inserting it.
                        offInstruction.ElementAt(0).SetBit(iOutputViewModel.BitmapIndex, true);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            offInstruction.ElementAt(0).SetBit(lightheadViewModel.DualPortIndex, true);
                        }
                    }
                    else
                    {
                        // More than one rule-free instruction of the same kind for one device is
                        // treated as invalid input rather than being merged.
                        throw new ArgumentException(Cantrol.Properties.Strings.DuplicateCruiseOffInstructionsFound);
                    }
                    break;
                case CruiseMode.On:
                    var onInstruction =
                        from instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseOnInstruction>()
                        where
                        instruction.DeviceId == iOutputViewModel.DeviceId &&
                        !activeInputViewModel.ActiveStateViewModel.State.HasRule(activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction))
                        select instruction;
                    if (onInstruction.Count() == 0)
                    {
                        CruiseOnInstruction newOnInstruction = new CruiseOnInstruction(iOutputViewModel.DeviceId, GetSingleBitHighBitmap(iOutputViewModel.BitmapIndex));
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            newOnInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                        }
                        activeInputViewModel.ActiveStateViewModel.Instructions.Add(newOnInstruction);
                    }
                    else if (onInstruction.Count() == 1)
                    {
                        onInstruction.ElementAt(0).SetBit(iOutputViewModel.BitmapIndex, true);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            onInstruction.ElementAt(0).SetBit(lightheadViewModel.DualPortIndex, true);
                        }
                    }
                    else
                    {
                        throw new ArgumentException(Cantrol.Properties.Strings.DuplicateCruiseOnInstructionsFound);
                    }
                    break;
            }
        }

        /// <summary>
        /// Power counterpart of CreateOrUpdateRuleFreeCruiseInstruction. It works on HighPower or
        /// LowPower instructions without rules and uses the same zero, one or many handling.
        /// PowerMode.None matches no case and does nothing.
        /// </summary>
        private static void CreateOrUpdateRuleFreePowerInstruction(InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel, PowerMode powerMode)
        {
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

            switch (powerMode)
            {
                case PowerMode.High:
                    var highInstruction = 
                        from instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<HighPowerInstruction>()
                        where 
                        instruction.DeviceId == iOutputViewModel.DeviceId && 
                        !activeInputViewModel.ActiveStateViewModel.State.HasRule(activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction)) 
                        select instruction;
                    // As with cruise, the deferred query is re-evaluated on each Count() and
                    // ElementAt(0).
                    if (highInstruction.Count() == 0)
                    {
                        HighPowerInstruction newHighInstruction = new HighPowerInstruction(iOutputViewModel.DeviceId, GetSingleBitHighBitmap(iOutputViewModel.BitmapIndex));
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            newHighInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                        }
                        activeInputViewModel.ActiveStateViewModel.Instructions.Add(newHighInstruction);
                    }
                    else if (highInstruction.Count() == 1)
                    {
                        highInstruction.ElementAt(0).SetBit(iOutputViewModel.BitmapIndex, true);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            highInstruction.ElementAt(0).SetBit(lightheadViewModel.DualPortIndex, true);
                        }
                    }
                    else
                    {
                        // Duplicate rule-free high-power instructions for one device abort the
                        // whole update with ArgumentException.
                        throw new ArgumentException(Cantrol.Properties.Strings.DuplicateHighPowerInstructionsFound);
                    }
                    break;
                case PowerMode.Low:
                    var lowInstruction =
                        from instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<LowPowerInstruction>()
                        where
                        instruction.DeviceId == iOutputViewModel.DeviceId &&
                        !activeInputViewModel.ActiveStateViewModel.State.HasRule(activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction))
                        select instruction;
                    if (lowInstruction.Count() == 0)
                    {
                        LowPowerInstruction newLowInstruction = new LowPowerInstruction(iOutputViewModel.DeviceId, GetSingleBitHighBitmap(iOutputViewModel.BitmapIndex));
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            newLowInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                        }
                        activeInputViewModel.ActiveStateViewModel.Instructions.Add(newLowInstruction);
                    }
                    else if (lowInstruction.Count() == 1)
                    {
                        lowInstruction.ElementAt(0).SetBit(iOutputViewModel.BitmapIndex, true);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            lowInstruction.ElementAt(0).SetBit(lightheadViewModel.DualPortIndex, true);
                        }
                    }
                    else
                    {
                        throw new ArgumentException(Cantrol.Properties.Strings.DuplicateLowPowerInstructionsFound);
                    }
                    break;
            }
        }

        #endregion Instruction Creation

        /// <summary>
        /// A missing pattern counts as one extra distinct value. Patterns named X and X plus one
        /// output without a pattern give 1 + 1 = 2, which is reported as different; outputs that
        /// all lack a pattern give 1 + 0 = 1, reported as the same. Bar patterns are compared by
        /// Name, not by Id.
        /// </summary>
        private static bool DoSelectedIOutputsHaveDifferentBarPatterns(ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            int nullTypeCount = HasNullPatterns(selectedIOutputs) ? 1 : 0;
            var barPatternNames = selectedIOutputs.Where(lighthead => lighthead.FlashPattern != null).Select(lighthead => lighthead.FlashPattern.Name).Distinct();

            if ((nullTypeCount + barPatternNames.Count()) > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up each selected output's core lighthead by BitmapIndex. The first color that is
        /// not None becomes the reference, and any later matched head with another color returns
        /// true at once. A head whose Color is None leaves the reference unset, so [None, Red]
        /// reports the same while [Red, None] reports different. Outputs with no matching core head
        /// are ignored, and an empty selection returns false.
        /// </summary>
        private static bool DoSelectedIoutputsHaveDifferentColors(ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<CoreLighthead> coreLightheads)
        {
            LightheadColors colorType = LightheadColors.None;

            for (int i = 0; i < selectedIOutputs.Count; i++)
            {
                foreach (CoreLighthead head in coreLightheads)
                {
                    if (head.BitmapIndex == selectedIOutputs[i].BitmapIndex)
                    {
                        // LightheadColors.None marks that no reference color has been taken yet.
                        if (colorType != LightheadColors.None)
                        {
                            if (colorType != head.Color)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            colorType = head.Color;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as the color check, but over LightType, with LightType.None as the marker for
        /// no reference yet. [None, Led] reports the same, while [Led, None] reports different.
        /// </summary>
        private static bool DoSelectedIoutputsHaveDifferentLightTypes(ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<CoreLighthead> coreLightheads)
        {
            LightType lightType = LightType.None;

            for (int i = 0; i < selectedIOutputs.Count; i++)
            {
                foreach (CoreLighthead head in coreLightheads)
                {
                    if (head.BitmapIndex == selectedIOutputs[i].BitmapIndex)
                    {
                        if (lightType != LightType.None)
                        {
                            if (lightType != head.LightType)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            lightType = head.LightType;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Here None is an ordinary value with no special case: [On, None] gives two distinct modes
        /// and returns true, and an empty selection gives zero modes and returns false.
        /// </summary>
        private static bool DoSelectedIOutputsHaveDifferentCruiseModes(ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            var cruiseModes = selectedIOutputs.Select(lighthead => lighthead.CruiseMode).Distinct();

            if (cruiseModes.Count() <= 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delays of patterned outputs plus one for any output without a pattern. Delays 2 and 2
        /// give 1 and report the same; delay 2 plus one unpatterned output gives 2 and reports
        /// different.
        /// </summary>
        private static bool DoSelectedIOutputsHaveDifferentDelays(ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            int nullTypeCount = HasNullPatterns(selectedIOutputs) ? 1 : 0;
            var delays = selectedIOutputs.Where(lighthead => lighthead.FlashPattern != null).Select(lighthead => lighthead.FlashPattern.Delay).Distinct();

            if ((nullTypeCount + delays.Count()) <= 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares pattern Ids, so two patterns with the same Id but different phase or delay
        /// count as the same pattern here.
        /// </summary>
        private static bool DoSelectedIOutputsHaveDifferentPatterns(ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            int nullTypeCount = HasNullPatterns(selectedIOutputs) ? 1 : 0;
            var patternIds = selectedIOutputs.Where(lighthead => lighthead.FlashPattern != null).Select(lighthead => lighthead.FlashPattern.Id).Distinct();

            if ((nullTypeCount + patternIds.Count()) <= 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every distinct OutputType counts, NotPresent included.
        /// </summary>
        private static bool DoSelectedIOutputsHaveDifferentOutputTypes(ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            var outputTypes = selectedIOutputs.Select(output => output.OutputType).Distinct();

            if (outputTypes.Count() <= 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Phase values of patterned outputs, with an unpatterned output adding one, the same way
        /// the delay check does.
        /// </summary>
        private static bool DoSelectedIOutputsHaveDifferentPhases(ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            int nullTypeCount = HasNullPatterns(selectedIOutputs) ? 1 : 0;
            var phases = selectedIOutputs.Where(lighthead => lighthead.FlashPattern != null).Select(lighthead => lighthead.FlashPattern.Phase).Distinct();

            if ((nullTypeCount + phases.Count()) <= 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Distinct power modes; None counts like any other mode.
        /// </summary>
        private static bool DoSelectedIOutputsHaveDifferentPowerModes(ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            var powerModes = selectedIOutputs.Select(lighthead => lighthead.PowerMode).Distinct();

            if (powerModes.Count() <= 1)
            {
                return false;
            }

            return true;
        }

        #region Edit Rules Commands

        /// <summary>
        /// Throws ArgumentException unless param is an IOutputViewModel. The command is enabled
        /// only for an output that is not unchecked and has a cruise mode other than None, because
        /// GetCruiseInstructionIndex can locate an instruction only for On or Off.
        /// </summary>
        public static bool EditCruiseRuleCommandCanExecute(object param)
        {
            if (!(param is IOutputViewModel))
            {
                throw new ArgumentException(Cantrol.Properties.Strings.Parameter);
            }

            IOutputViewModel lighthead = (IOutputViewModel)param;

            // Only an explicit false blocks the command; any other IsChecked value goes on to the
            // mode check.
            if (lighthead.IsChecked == false)
            {
                return false;
            }

            if (lighthead.CruiseMode != CruiseMode.None)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the rules dialog for the cruise instruction holding the clicked output and applies
        /// the edited rules first to that output, then to each other selected output that has a
        /// cruise mode. Each output moves to an instruction whose rules equal the edited ones only
        /// when its current rules differ. Rule flags for all outputs are refreshed at the end.
        /// </summary>
        public static void EditCruiseRuleCommandExecuted(object param, InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels, CantrolConfiguration configuration, IRuleViewModel viewModelBase, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (!(param is IOutputViewModel))
            {
                throw new ArgumentException(Cantrol.Properties.Strings.Parameter);
            }

            IOutputViewModel clickedIOutput = (IOutputViewModel)param;
            // Index of the single cruise instruction holding the clicked output's bit, or -1 when
            // none or several hold it.
            int index = GetCruiseInstructionIndex(activeInputViewModel, clickedIOutput);

            // These rules are both the dialog's starting point and the baseline for the
            // AreRulesEqual check after it closes.
            Collection<InstructionBase> originalRules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);

            // The dialog binds to this property, because viewModelBase becomes its DataContext.
            viewModelBase.RulesWindowViewModel = new RulesWindowViewModel(configuration, originalRules, selectedIOutputs);

            // ShowDialog blocks until the window closes. The window is owned by the main window
            // and centred on it.
            new RulesWindow()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = viewModelBase
            }.ShowDialog();

            // The edited rules are read back from the dialog's view model once it has closed.
            Collection<InstructionBase> updatedRules = viewModelBase.RulesWindowViewModel.GetInstructions(11);

            // Equal rules leave the instruction list untouched, so reopening the dialog and
            // closing it without edits changes nothing.
            if (!AreRulesEqual(originalRules, updatedRules))
            {
                UpdateCruiseRuleInstructions(activeInputViewModel, clickedIOutput, index, updatedRules);
            }

            // The same edited rules are pushed to the other selected outputs. Indexes are looked
            // up again for each output, because the previous update may have removed or appended
            // instructions and shifted positions.
            foreach (IOutputViewModel iOutput in selectedIOutputs)
            {
                // Outputs with no cruise mode are skipped, since they have no cruise instruction
                // to carry rules.
                if (iOutput != clickedIOutput && iOutput.CruiseMode != CruiseMode.None)
                {
                    index = GetCruiseInstructionIndex(activeInputViewModel, iOutput);
                    originalRules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);
                    if (!AreRulesEqual(originalRules, updatedRules))
                    {
                        UpdateCruiseRuleInstructions(activeInputViewModel, iOutput, index, updatedRules);
                    }
                }
            }

            // Recomputes HasCruiseRule for every output, not only the selected ones.
            ParseCruiseRuleInstructions(activeInputViewModel, iOutputViewModels);
        }

        /// <summary>
        /// Same contract as the cruise check: a non-output param throws, and the command is enabled
        /// for an output that is not unchecked and has a FlashPattern.
        /// </summary>
        public static bool EditPatternRuleCommandCanExecute(object param)
        {
            if (!(param is IOutputViewModel))
            {
                throw new ArgumentException(Cantrol.Properties.Strings.Parameter);
            }

            IOutputViewModel lighthead = (IOutputViewModel)param;

            if (lighthead.IsChecked == false)
            {
                return false;
            }

            if (lighthead.FlashPattern != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pattern version of the rule editor. It locates the pattern mask holding each output's
        /// bit, reads the edited rules back after the modal dialog, and moves each affected output
        /// to a mask with those rules. Selected outputs without a pattern are left alone.
        /// </summary>
        public static void EditPatternRuleCommandExecuted(object param, InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels, CantrolConfiguration configuration, IRuleViewModel viewModelBase, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (!(param is IOutputViewModel))
            {
                throw new ArgumentException(Cantrol.Properties.Strings.Parameter);
            }

            IOutputViewModel clickedIOutput = (IOutputViewModel)param;
            int index = GetPatternInstructionIndex(activeInputViewModel, clickedIOutput);

            Collection<InstructionBase> originalRules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);

            viewModelBase.RulesWindowViewModel = new RulesWindowViewModel(configuration, originalRules, selectedIOutputs);

            new RulesWindow()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = viewModelBase
            }.ShowDialog();

            // Like the cruise and power editors, this reads the rule list back from the dialog's
            // view model, but with its own argument value.
            Collection<InstructionBase> updatedRules = viewModelBase.RulesWindowViewModel.GetInstructions(15);

            if (!AreRulesEqual(originalRules, updatedRules))
            {
                UpdatePatternRuleInstructions(activeInputViewModel, clickedIOutput, index, updatedRules);
            }

            // Pattern indexes are re-resolved per output for the same reason as in the cruise
            // editor: earlier moves can shift list positions.
            foreach (IOutputViewModel iOutput in selectedIOutputs)
            {
                if (iOutput != clickedIOutput && iOutput.FlashPattern != null)
                {
                    index = GetPatternInstructionIndex(activeInputViewModel, iOutput);
                    originalRules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);
                    if (!AreRulesEqual(originalRules, updatedRules))
                    {
                        UpdatePatternRuleInstructions(activeInputViewModel, iOutput, index, updatedRules);
                    }
                }
            }

            // HasPatternRule is refreshed for all outputs after all moves are done.
            ParsePatternRuleInstructions(activeInputViewModel, iOutputViewModels);
        }

        /// <summary>
        /// A non-output param throws; the command is enabled for an output that is not unchecked
        /// and whose PowerMode is not None.
        /// </summary>
        public static bool EditPowerRuleCommandCanExecute(object param)
        {
            if (!(param is IOutputViewModel))
            {
                throw new ArgumentException(Cantrol.Properties.Strings.Parameter);
            }

            IOutputViewModel lighthead = (IOutputViewModel)param;

            if (lighthead.IsChecked == false)
            {
                return false;
            }

            if (lighthead.PowerMode != PowerMode.None)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Power version of the rule editor. It shares the cruise editor's flow of snapshotting
        /// rules, showing the modal dialog, reading the edited rules, and moving each selected
        /// output with a power mode whose rules differ.
        /// </summary>
        public static void EditPowerRuleCommandExecuted(object param, InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels, CantrolConfiguration configuration, IRuleViewModel viewModelBase, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (!(param is IOutputViewModel))
            {
                throw new ArgumentException(Cantrol.Properties.Strings.Parameter);
            }

            IOutputViewModel clickedIOutput = (IOutputViewModel)param;
            int index = GetPowerInstructionIndex(activeInputViewModel, clickedIOutput);

            Collection<InstructionBase> originalRules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);

            viewModelBase.RulesWindowViewModel = new RulesWindowViewModel(configuration, originalRules, selectedIOutputs);

            new RulesWindow()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = viewModelBase
            }.ShowDialog();

            // The edited rules are taken from the dialog's view model after it closes.
            Collection<InstructionBase> updatedRules = viewModelBase.RulesWindowViewModel.GetInstructions(11);

            if (!AreRulesEqual(originalRules, updatedRules))
            {
                UpdatePowerRuleInstructions(activeInputViewModel, clickedIOutput, index, updatedRules);
            }

            // Each other selected output with a power mode is compared against the edited rules
            // and moved only when they differ.
            foreach (IOutputViewModel iOutput in selectedIOutputs)
            {
                if (iOutput != clickedIOutput && iOutput.PowerMode != PowerMode.None)
                {
                    index = GetPowerInstructionIndex(activeInputViewModel, iOutput);
                    originalRules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);

                    if (!AreRulesEqual(originalRules, updatedRules))
                    {
                        UpdatePowerRuleInstructions(activeInputViewModel, iOutput, index, updatedRules);
                    }
                }
            }

            ParsePowerRuleInstructions(activeInputViewModel, iOutputViewModels);
        }

        #endregion Edit Rules Commands

        #region Matching Instructions

        /// <summary>
        /// Matches against the output's current CruiseMode.
        /// </summary>
        private static int FindMatchingCruiseConstrainedInstructionIndex(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel)
        {
            return FindMatchingCruiseConstrainedInstructionIndex(activeInputViewModel, rules, iOutputViewModel, iOutputViewModel.CruiseMode);
        }

        /// <summary>
        /// Returns the list index of the first cruise instruction of the requested kind for the
        /// output's device whose rule list equals rules under AreRulesEqual, or -1. The
        /// instruction's bitmap plays no part, so an instruction holding other outputs is a valid
        /// match. CruiseMode.None always yields -1.
        /// </summary>
        private static int FindMatchingCruiseConstrainedInstructionIndex(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel, CruiseMode cruiseMode)
        {
            // IndexOf is taken from the live list, so the result is valid only until the list
            // changes again.
            switch (cruiseMode)
            {
                case CruiseMode.Off:
                    foreach (var instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseOffInstruction>().Where(instruction => instruction.DeviceId == iOutputViewModel.DeviceId))
                    {
                        Collection<InstructionBase> rulesA = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction));
                        if (AreRulesEqual(rules, rulesA))
                        {
                            return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction);
                        }
                    }
                    break;
                case CruiseMode.On:
                    foreach (var instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseOnInstruction>().Where(instruction => instruction.DeviceId == iOutputViewModel.DeviceId))
                    {
                        Collection<InstructionBase> rulesA = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction));
                        if (AreRulesEqual(rules, rulesA))
                        {
                            return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction);
                        }
                    }
                    break;
            }

            return -1;
        }

        /// <summary>
        /// A pattern mask is reused only when it belongs to the same device,
        /// PatternMaskInstruction.ArePropertiesEqual accepts it against instructionToMatch, and its
        /// rules equal rules. The first such instruction wins; -1 means none qualifies.
        /// </summary>
        private static int FindMatchingPatternMaskConstrainedInstructionIndex(PatternMaskInstruction instructionToMatch, CoreState state, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel)
        {
            // The where-filter runs first, so GetRulesCopy is called only for property-matching
            // candidates.
            foreach (var instruction in state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == iOutputViewModel.DeviceId && PatternMaskInstruction.ArePropertiesEqual(instruction, instructionToMatch)))
            {
                Collection<InstructionBase> rulesA = state.GetRulesCopy(state.Instructions.IndexOf(instruction));

                if (AreRulesEqual(rules, rulesA))
                {
                    return state.Instructions.IndexOf(instruction);
                }
            }

            return -1;
        }

        /// <summary>
        /// Uses the output's present PowerMode; the mode is unchanged when only rules are edited.
        /// </summary>
        private static int FindMatchingPowerConstrainedInstructionIndex(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel)
        {
            return FindMatchingPowerConstrainedInstructionIndex(activeInputViewModel, rules, iOutputViewModel, iOutputViewModel.PowerMode);
        }

        /// <summary>
        /// Index of the first HighPower or LowPower instruction for the device whose rules equal
        /// rules, or -1, including for PowerMode.None. Bitmaps are not compared.
        /// </summary>
        private static int FindMatchingPowerConstrainedInstructionIndex(InputViewModel activeInputViewModel, Collection<InstructionBase> rules, IOutputViewModel iOutputViewModel, PowerMode powerMode)
        {
            switch (powerMode)
            {
                case PowerMode.High:
                    foreach (var instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<HighPowerInstruction>().Where(instruction => instruction.DeviceId == iOutputViewModel.DeviceId))
                    {
                        Collection<InstructionBase> rulesA = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction));
                        if (AreRulesEqual(rules, rulesA))
                        {
                            return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction);
                        }
                    }
                    break;
                case PowerMode.Low:
                    foreach (var instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<LowPowerInstruction>().Where(instruction => instruction.DeviceId == iOutputViewModel.DeviceId))
                    {
                        Collection<InstructionBase> rulesA = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction));
                        if (AreRulesEqual(rules, rulesA))
                        {
                            return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instruction);
                        }
                    }
                    break;
            }

            return -1;
        }

        #endregion Matching Instructions

        /// <summary>
        /// Gives the bitmap indexes at a bar location for a device. For the lightbar's device id,
        /// the lightbar's own list is used, including indexes without outputs. Otherwise the first
        /// accessory whose DeviceId, cast to byte, equals deviceId is used. If neither matches, the
        /// static BarMapping for mappingKey with corners is returned.
        /// </summary>
        private static List<byte> GetBitmapIndexCollection(CantrolConfiguration configuration, PortMappingTableKey mappingKey, BarLocation location, byte deviceId)
        {
            if (configuration.Controller.Lightbar.DeviceId == deviceId)
            {
                // Duplicates are removed from the device lists, so each index appears once when
                // counting lamps.
                return configuration.Controller.Lightbar.GetBitmapIndexCollection(location, includeBitmapIndexesWithoutOutputs: true).RemoveDuplicates().ToList();
            }
            else if ((configuration.Controller.AccessoryOne != null) && (((byte)configuration.Controller.AccessoryOne.DeviceId) == deviceId))
            {
                return configuration.Controller.AccessoryOne.GetBitmapIndexCollection(location).RemoveDuplicates().ToList();
            }
            else if ((configuration.Controller.AccessoryTwo != null) && (((byte)configuration.Controller.AccessoryTwo.DeviceId) == deviceId))
            {
                return configuration.Controller.AccessoryTwo.GetBitmapIndexCollection(location).RemoveDuplicates().ToList();
            }

            // Fallback when no configured device matches deviceId; this list is used as BarMapping
            // returns it.
            return BarMapping.GetBarMapping(mappingKey, location, withCorners: true).ToList();
        }

        /// <summary>
        /// Returns the index of the one cruise instruction of the output's current mode that has
        /// the output's bit high for its device. It returns -1 for CruiseMode.None, when no
        /// instruction holds the bit, or when several do. Callers treat -1 as "use the rule-free
        /// path" or "no rule".
        /// </summary>
        private static int GetCruiseInstructionIndex(InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel)
        {
            switch (iOutputViewModel.CruiseMode)
            {
                case CruiseMode.Off:
                    var offInstructions = activeInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseOffInstruction>().Where(instruction => instruction.IsBitHigh(iOutputViewModel.BitmapIndex) && instruction.DeviceId == iOutputViewModel.DeviceId);

                    // Requiring exactly one match keeps the result unambiguous; duplicate holders
                    // also give -1.
                    if (offInstructions.Count() == 1)
                    {
                        return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(offInstructions.ElementAt(0));
                    }

                    break;
                case CruiseMode.On:
                    var onInstructions = activeInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseOnInstruction>().Where(instruction => instruction.IsBitHigh(iOutputViewModel.BitmapIndex) && instruction.DeviceId == iOutputViewModel.DeviceId);

                    if (onInstructions.Count() == 1)
                    {
                        return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(onInstructions.ElementAt(0));
                    }

                    break;
            }

            return -1;
        }

        /// <summary>
        /// Finds where an output sits on the bar. The lightbar's device asks the lightbar itself.
        /// An InnerEdge mapping key asks the first accessory that is an InnerEdge, preferring
        /// AccessoryOne, and gives BarLocation.None when neither is. Any other key falls back to
        /// the static BarMapping table.
        /// </summary>
        private static BarLocation GetOutputLocation(CantrolConfiguration configuration, IOutputViewModel outputViewModel, PortMappingTableKey mappingKey, byte deviceId)
        {
            if (configuration.Controller.Lightbar.DeviceId == deviceId)
            {
                return configuration.Controller.Lightbar.GetLightheadLocation(outputViewModel.BitmapIndex);
            }
            else if (mappingKey == PortMappingTableKey.InnerEdge)
            {
                // The as-casts give null for accessories of other types, so only InnerEdge
                // accessories are asked.
                InnerEdge accessoryOne = configuration.Controller.AccessoryOne as InnerEdge;
                InnerEdge accessoryTwo = configuration.Controller.AccessoryTwo as InnerEdge;

                if (accessoryOne != null)
                {
                    return accessoryOne.GetLightheadLocation(outputViewModel.BitmapIndex);
                }
                else if (accessoryTwo != null)
                {
                    return accessoryTwo.GetLightheadLocation(outputViewModel.BitmapIndex);
                }

                // No InnerEdge accessory is configured, so the output has no location and
                // UpdateBarPatternInstructions skips it.
                return BarLocation.None;
            }

            return BarMapping.GetLightheadLocation(mappingKey, outputViewModel.BitmapIndex);
        }

        /// <summary>
        /// Returns the index of the single pattern mask for the output's device with its bit high,
        /// or -1 for none or several. A BitmapIndex of byte.MaxValue is excluded before IsBitHigh
        /// is asked about it.
        /// </summary>
        private static int GetPatternInstructionIndex(InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel)
        {
            var patternMaskInstructions = activeInputViewModel.ActiveStateViewModel.Instructions.OfType<PatternMaskInstruction>().Where(instruction => iOutputViewModel.BitmapIndex != byte.MaxValue && instruction.IsBitHigh(iOutputViewModel.BitmapIndex) && instruction.DeviceId == iOutputViewModel.DeviceId);

            if (patternMaskInstructions.Count() == 1)
            {
                return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(patternMaskInstructions.ElementAt(0));
            }

            return -1;
        }

        private static int GetPowerInstructionIndex(InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel)
        {
            switch (iOutputViewModel.PowerMode)
            {
                case PowerMode.High:
                    var highInstructions = activeInputViewModel.ActiveStateViewModel.Instructions.OfType<HighPowerInstruction>().Where(instruction => instruction.IsBitHigh(iOutputViewModel.BitmapIndex) && instruction.DeviceId == iOutputViewModel.DeviceId);

                    if (highInstructions.Count() == 1)
                    {
                        return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(highInstructions.ElementAt(0));
                    }

                    break;
                case PowerMode.Low:
                    var lowInstructions = activeInputViewModel.ActiveStateViewModel.Instructions.OfType<LowPowerInstruction>().Where(instruction => instruction.IsBitHigh(iOutputViewModel.BitmapIndex) && instruction.DeviceId == iOutputViewModel.DeviceId);

                    if (lowInstructions.Count() == 1)
                    {
                        return activeInputViewModel.ActiveStateViewModel.Instructions.IndexOf(lowInstructions.ElementAt(0));
                    }

                    break;
            }

            return -1;
        }

        /// <summary>
        /// Builds a 64-bit mask with just bitmapIndex set and returns its bytes; for example, index
        /// 10 gives a mask with only bit 10 high. An index of 64 or more makes BitArray.Set throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static Collection<byte> GetSingleBitHighBitmap(byte bitmapIndex)
        {
            BitArray bitmap = new BitArray(64, false);
            bitmap.Set(bitmapIndex, true);

            return new Collection<byte>(bitmap.ToByteArray());
        }

        /// <summary>
        /// True when at least one selected output has no FlashPattern; an empty selection gives
        /// false.
        /// </summary>
        private static bool HasNullPatterns(ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (selectedIOutputs.Where(lighthead => lighthead.FlashPattern == null).Count() <= 0)
            {
                return false;
            }

            return true;
        }

        #region Update UI

        /// <summary>
        /// Rebuilds each output's CruiseMode from the active state. Every output is first reset to
        /// None, then set On from CruiseOn instructions for deviceId, then Off from CruiseOff
        /// instructions. Off is applied second, so an output whose bit is high in both ends up Off.
        /// Final notifications come from ParseCruiseRuleInstructions.
        /// </summary>
        public static void ParseCruiseInstructions(InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels, byte deviceId)
        {
            // The reset covers all outputs, so an output found in no instruction keeps None.
            foreach (var lighthead in iOutputViewModels)
            {
                lighthead.CruiseMode = CruiseMode.None;
                lighthead.ThrowAllOnPropertyChanged();
            }

            foreach (var instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseOnInstruction>().Where(instruction => instruction.DeviceId == deviceId))
            {
                // new BitArray(byte[]) numbers bits from the least significant bit of the first
                // byte upward.
                BitArray bitmap = new BitArray(instruction.Bitmap.ToArray());

                foreach (var lh in iOutputViewModels)
                {
                    // An index of 255 is skipped before Get, which throws for an index past the
                    // bitmap's length. The DeviceId test repeats the instruction filter for each
                    // output.
                    if (lh.BitmapIndex != 255 && lh.DeviceId == instruction.DeviceId && bitmap.Get(lh.BitmapIndex))
                    {
                        lh.CruiseMode = CruiseMode.On;
                    }
                }
            }

            // Processed after the On pass on purpose: a later assignment replaces an earlier one.
            foreach (var instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseOffInstruction>().Where(instruction => instruction.DeviceId == deviceId))
            {
                BitArray bitmap = new BitArray(instruction.Bitmap.ToArray());

                foreach (var lh in iOutputViewModels)
                {
                    if (lh.BitmapIndex != 255 && lh.DeviceId == instruction.DeviceId && bitmap.Get(lh.BitmapIndex))
                    {
                        lh.CruiseMode = CruiseMode.Off;
                    }
                }
            }

            // Recomputes HasCruiseRule now that the modes are current, because
            // GetCruiseInstructionIndex reads CruiseMode.
            ParseCruiseRuleInstructions(activeInputViewModel, iOutputViewModels);
        }

        /// <summary>
        /// Sets HasCruiseRule for each output from HasRule on the one cruise instruction holding
        /// it. Outputs found in no instruction or in several get false.
        /// </summary>
        private static void ParseCruiseRuleInstructions(InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels)
        {
            foreach (var lh in iOutputViewModels)
            {
                int index = GetCruiseInstructionIndex(activeInputViewModel, lh);

                if (index == -1)
                {
                    lh.HasCruiseRule = false;
                }
                else
                {
                    // HasRule is asked with the list index found just above.
                    lh.HasCruiseRule = activeInputViewModel.ActiveStateViewModel.State.HasRule(index);
                }
                lh.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilds each output's FlashPattern from the pattern masks for deviceId. Each hit gets a
        /// fresh object from PatternReader for the instruction's pattern id, with the instruction's
        /// phase and delay, and a later mask holding the same bit overwrites an earlier one.
        /// Outputs in no mask keep the null set by the reset loop.
        /// </summary>
        public static void ParsePatternInstructions(InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels, byte deviceId)
        {
            foreach (var iOutput in iOutputViewModels)
            {
                iOutput.FlashPattern = null;
                iOutput.ThrowAllOnPropertyChanged();
            }

            // Instructions are visited in list order; with duplicates, the last matching mask
            // decides an output's pattern.
            foreach (var instruction in activeInputViewModel.ActiveStateViewModel.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == deviceId))
            {
                BitArray bitmap = new BitArray(instruction.Bitmap.ToArray());

                foreach (var lh in iOutputViewModels)
                {
                    if (lh.BitmapIndex != 255 && lh.DeviceId == instruction.DeviceId && bitmap.Get(lh.BitmapIndex))
                    {
                        // The instruction's Pattern value is cast to FlashPatternId for the
                        // lookup; phase and delay are then taken from the instruction, not from
                        // the catalogue entry.
                        lh.FlashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternId)instruction.Pattern);
                        lh.FlashPattern.Phase = instruction.Phase;
                        lh.FlashPattern.Delay = instruction.Delay;
                    }

                    // Raised for every output once per instruction, whether or not that output
                    // changed.
                    lh.ThrowAllOnPropertyChanged();
                }
            }

            // Runs after the patterns are set, because GetPatternInstructionIndex needs each
            // output's bit state in the current instructions.
            ParsePatternRuleInstructions(activeInputViewModel, iOutputViewModels);


        }

        /// <summary>
        /// Sets HasPatternRule from HasRule on the single pattern mask holding each output; -1 from
        /// the lookup means false.
        /// </summary>
        private static void ParsePatternRuleInstructions(InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels)
        {
            foreach (var lh in iOutputViewModels)
            {
                int index = GetPatternInstructionIndex(activeInputViewModel, lh);
                if (index == -1)
                {
                    lh.HasPatternRule = false;
                }
                else
                {
                    lh.HasPatternRule = activeInputViewModel.ActiveStateViewModel.State.HasRule(index);
                }
                lh.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilds each output's PowerMode: reset to None, then Low from LowPower instructions for
        /// deviceId, then High from HighPower ones. High is applied last, so an output in both ends
        /// up High. Rule flags are refreshed at the end.
        /// </summary>
        public static void ParsePowerInstructions(InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels, byte deviceId)
        {
            foreach (var lighthead in iOutputViewModels)
            {
                lighthead.PowerMode = PowerMode.None;
                lighthead.ThrowAllOnPropertyChanged();
            }

            // Deferred query; Count() and the loop each enumerate the instruction list.
            var lowPowerInstructions = activeInputViewModel.ActiveStateViewModel.Instructions.OfType<LowPowerInstruction>().Where(instruction => instruction.DeviceId == deviceId);

            if (lowPowerInstructions.Count() > 0)
            {
                foreach (var lowPowerInstruction in lowPowerInstructions)
                {
                    BitArray bitmap = new BitArray(lowPowerInstruction.Bitmap.ToArray());

                    foreach (var lh in iOutputViewModels)
                    {
                        if (lh.BitmapIndex != 255 && lh.DeviceId == lowPowerInstruction.DeviceId && bitmap.Get(lh.BitmapIndex))
                        {
                            lh.PowerMode = PowerMode.Low;
                        }
                    }
                }
            }

            // Applied after the low-power pass, so High overrides Low for the same bit.
            var highPowerInstructions = activeInputViewModel.ActiveStateViewModel.Instructions.OfType<HighPowerInstruction>().Where(instruction => instruction.DeviceId == deviceId);

            if (highPowerInstructions.Count() > 0)
            {
                foreach (var highPowerInstruction in highPowerInstructions)
                {
                    BitArray bitmap = new BitArray(highPowerInstruction.Bitmap.ToArray());

                    foreach (var lh in iOutputViewModels)
                    {
                        if (lh.BitmapIndex != 255 && lh.DeviceId == highPowerInstruction.DeviceId && bitmap.Get(lh.BitmapIndex))
                        {
                            lh.PowerMode = PowerMode.High;
                        }
                    }
                }
            }

            // GetPowerInstructionIndex reads the freshly set PowerMode, so this call must come
            // after the two passes.
            ParsePowerRuleInstructions(activeInputViewModel, iOutputViewModels);
        }

        /// <summary>
        /// Sets HasPowerRule from HasRule on the single power instruction holding each output;
        /// outputs with no mode or an ambiguous holder get false.
        /// </summary>
        private static void ParsePowerRuleInstructions(InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels)
        {
            foreach (var lh in iOutputViewModels)
            {
                int index = GetPowerInstructionIndex(activeInputViewModel, lh);
                if (index == -1)
                {
                    lh.HasPowerRule = false;
                }
                else
                {
                    lh.HasPowerRule = activeInputViewModel.ActiveStateViewModel.State.HasRule(index);
                }
                lh.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Chooses the bar pattern shown for the selection. The result is null for an empty
        /// selection, a mixed selection, or a first output without a pattern. Otherwise it is the
        /// available bar pattern whose Name equals the first output's pattern name. If zero or
        /// several share that name, activeBarPattern keeps the value the caller passed in.
        /// </summary>
        public static void UpdateActiveBarPatternComboBox(ref BarPattern activeBarPattern, ObservableCollection<IOutputViewModel> selectedIOutputs, Collection<BarPattern> availableBarPatterns)
        {
            if (selectedIOutputs.Count == 0)
            {
                activeBarPattern = null;
                return;
            }

            if (DoSelectedIOutputsHaveDifferentBarPatterns(selectedIOutputs))
            {
                activeBarPattern = null;
                return;
            }

            // After the mixed check this only happens when every selected output lacks a pattern.
            if (selectedIOutputs[0].FlashPattern == null)
            {
                activeBarPattern = null;
                return;
            }

            var patterns = from pattern in availableBarPatterns where pattern.Name == selectedIOutputs[0].FlashPattern.Name select pattern;

            // Exactly one name match is required; this is the only branch that writes a non-null
            // value.
            if (patterns.Count() == 1)
            {
                activeBarPattern = patterns.ElementAt(0);
            }
        }

        /// <summary>
        /// CruiseMode.None stands for an empty or mixed selection; otherwise all outputs share the
        /// first output's mode.
        /// </summary>
        public static void UpdateActiveCruiseMode(ref CruiseMode activeCruiseMode, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (selectedIOutputs.Count == 0 || DoSelectedIOutputsHaveDifferentCruiseModes(selectedIOutputs))
            {
                activeCruiseMode = CruiseMode.None;
                return;
            }

            activeCruiseMode = selectedIOutputs[0].CruiseMode;
        }

        /// <summary>
        /// Delay.None is the neutral result for an empty selection, mixed delays, or no pattern.
        /// Otherwise the first output's stored delay byte is cast to Delay.
        /// </summary>
        public static void UpdateActiveDelay(ref Delay activeDelay, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (selectedIOutputs.Count == 0)
            {
                activeDelay = Delay.None;
                return;
            }

            if (DoSelectedIOutputsHaveDifferentDelays(selectedIOutputs))
            {
                activeDelay = Delay.None;
                return;
            }

            if (selectedIOutputs[0].FlashPattern == null)
            {
                activeDelay = Delay.None;
                return;
            }

            // The mixed check passed, so every patterned output has this delay.
            activeDelay = (Delay)selectedIOutputs[0].FlashPattern.Delay;
        }

        /// <summary>
        /// Like the bar-pattern version, but it matches on pattern Id rather than Name. It leaves
        /// activeFlashPattern unchanged when zero or several available patterns carry that Id.
        /// </summary>
        public static void UpdateActiveFlashPattern(ref CoreFlashPattern activeFlashPattern, ObservableCollection<IOutputViewModel> selectedIOutputs, IEnumerable<CoreFlashPattern> availableFlashPatterns)
        {
            if (selectedIOutputs.Count == 0)
            {
                activeFlashPattern = null;
                return;
            }

            if (DoSelectedIOutputsHaveDifferentPatterns(selectedIOutputs))
            {
                activeFlashPattern = null;
                return;
            }

            if (selectedIOutputs[0].FlashPattern == null)
            {
                activeFlashPattern = null;
                return;
            }

            // availableFlashPatterns is enumerated by both Count() and ElementAt(0).
            var patterns = from pattern in availableFlashPatterns where pattern.Id == selectedIOutputs[0].FlashPattern.Id select pattern;

            if (patterns.Count() == 1)
            {
                activeFlashPattern = patterns.ElementAt(0);
            }
        }

        /// <summary>
        /// LightheadColors.None for an empty or mixed selection. Otherwise the color of the core
        /// lighthead whose BitmapIndex equals the first output's. If several heads match, the last
        /// wins; if none matches, the caller's value stays as it was.
        /// </summary>
        public static void UpdateActiveColor(ref LightheadColors activeLightheadColor, ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<CoreLighthead> coreLightheads)
        {
            if (selectedIOutputs.Count == 0)
            {
                activeLightheadColor = LightheadColors.None;
                return;
            }
            if (DoSelectedIoutputsHaveDifferentColors(selectedIOutputs, coreLightheads))
            {
                activeLightheadColor = LightheadColors.None;
                return;
            }

            // Only the first selected output is looked up, since the mixed check has already
            // compared the rest.
            foreach (CoreLighthead head in coreLightheads)
            {
                if (head.BitmapIndex == selectedIOutputs[0].BitmapIndex)
                {
                    activeLightheadColor = head.Color;
                }
            }
        }

        /// <summary>
        /// Same rules as UpdateActiveColor, applied to LightType with LightType.None as the neutral
        /// value.
        /// </summary>
        public static void UpdateActiveLightType(ref LightType activeLightType, ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<CoreLighthead> coreLightheads)
        {
            if (selectedIOutputs.Count == 0)
            {
                activeLightType = LightType.None;
                return;
            }
            if (DoSelectedIoutputsHaveDifferentLightTypes(selectedIOutputs, coreLightheads))
            {
                activeLightType = LightType.None;
                return;
            }

            foreach (CoreLighthead head in coreLightheads)
            {
                if (head.BitmapIndex == selectedIOutputs[0].BitmapIndex)
                {
                    activeLightType = head.LightType;
                }
            }
        }

        /// <summary>
        /// OutputType.NotPresent is the neutral value for an empty or mixed selection.
        /// </summary>
        public static void UpdateActiveOutputType(ref OutputType activeOutputType, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (selectedIOutputs.Count == 0)
            {
                activeOutputType = OutputType.NotPresent;
                return;
            }

            if (DoSelectedIOutputsHaveDifferentOutputTypes(selectedIOutputs))
            {
                activeOutputType = OutputType.NotPresent;
                return;
            }

            activeOutputType = selectedIOutputs[0].OutputType;
        }

        /// <summary>
        /// Phase.Wig is the neutral value here; UpdatePatternInstructions maps Wig to Standard
        /// before writing instructions. It is returned for an empty selection, mixed phases, or a
        /// first output without a pattern.
        /// </summary>
        public static void UpdateActivePhase(ref Phase activePhase, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (selectedIOutputs.Count == 0)
            {
                activePhase = Phase.Wig;
                return;
            }

            if (DoSelectedIOutputsHaveDifferentPhases(selectedIOutputs))
            {
                activePhase = Phase.Wig;
                return;
            }

            if (selectedIOutputs[0].FlashPattern == null)
            {
                activePhase = Phase.Wig;
                return;
            }

            // The stored phase byte is cast back to the Phase enum.
            activePhase = (Phase)(selectedIOutputs[0].FlashPattern.Phase);
        }

        /// <summary>
        /// PowerMode.None stands for an empty or mixed selection.
        /// </summary>
        public static void UpdateActivePowerMode(ref PowerMode activePowerMode, ObservableCollection<IOutputViewModel> selectedIOutputs)
        {
            if (selectedIOutputs.Count == 0 || DoSelectedIOutputsHaveDifferentPowerModes(selectedIOutputs))
            {
                activePowerMode = PowerMode.None;
                return;
            }

            activePowerMode = selectedIOutputs[0].PowerMode;
        }

        #endregion Update UI

        #region Instruction Updates

        /// <summary>
        /// After an output-type change, rewrites this output's pattern masks in every state except
        /// the active state of the active input. The active state is handled by
        /// UpdatePatternInstructions. In each state, the output leaves its mask and rejoins a mask
        /// with the same pattern, delay and phase, but with the duty cycle recomputed. The output's
        /// OutputType has already been set by the caller, so that recomputation sees the new type.
        /// </summary>
        private static void UpdateAllPatternMaskInstructions(CantrolConfiguration configuration, InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel, OutputType outputType)
        {
            // The query pairs every input with each of its states, drops the active input's active
            // state, and keeps states holding a mask for this device with the output's bit high. A
            // state appears once per such mask.
            var patternMaskInstructions = configuration.Controller.Inputs.SelectMany(input => input.States, (input, state) => new { input, state })
                .Where(e => !(e.input.PhysicalId.Equals(activeInputViewModel.PhysicalId) && (e.state.Index == activeInputViewModel.ActiveStateViewModel.Index)))
                .SelectMany(e => e.state.Instructions.OfType<PatternMaskInstruction>(), (e, instruction) => new { e, instruction })
                .Where(e => e.instruction.DeviceId == iOutputViewModel.DeviceId && e.instruction.IsBitHigh(iOutputViewModel.BitmapIndex))
                .Select(e => e.e.state)
                .ToList();

            foreach (var state in patternMaskInstructions)
            {

                // Deferred query over the state's current instructions, re-run by Count() and
                // ElementAt(0).
                var instructions = state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == iOutputViewModel.DeviceId && instruction.IsBitHigh(iOutputViewModel.BitmapIndex));

                // Exactly one mask per state may hold the output; none or several throw
                // ArgumentException.
                if (instructions.Count() != 1)
                {
                    throw new ArgumentException(Cantrol.Properties.Strings.OutputParameter);
                }

                // The index is taken before any change, because the rules are looked up and the
                // instruction removed by this position.
                int index = state.Instructions.IndexOf(instructions.ElementAt(0));

                Collection<InstructionBase> rules = new Collection<InstructionBase>();

                PatternMaskInstruction originalInstruction = instructions.ElementAt(0);
                // UpdateBitmap clears the output's bit in place, before the rules are copied and
                // before any removal.
                originalInstruction.UpdateBitmap(iOutputViewModel.BitmapIndex, false);

                // Copied while the instruction is still in the list, so the output keeps its rules
                // even if the instruction is removed next.
                rules = state.GetRulesCopy(index);

                // True when any bit is still set; a mask left empty is removed together with its
                // rules.
                bool rulesActive = new BitArray(originalInstruction.Bitmap.ToArray()).Cast<bool>().Contains(true);
                if (!rulesActive)
                {
                    state.RemoveRulesAndInstruction(index);
                }

                // The output's own bit only; this path sets no dual-port bit.
                BitArray newBitArray = new BitArray(64);
                newBitArray.Set(iOutputViewModel.BitmapIndex, true);
                Collection<byte> newBitmap = new Collection<byte>(newBitArray.ToByteArray());

                // Keeps the old pattern, delay and phase, but takes the duty cycle from
                // GetPotentialMaxOnTimeLowPowerDutyCycle for that pattern id.
                PatternMaskInstruction newInstruction = new PatternMaskInstruction(iOutputViewModel.DeviceId,
                                                        originalInstruction.Pattern, originalInstruction.Delay, originalInstruction.Phase,
                                                        iOutputViewModel.GetPotentialMaxOnTimeLowPowerDutyCycle((FlashPatternId)originalInstruction.Pattern),
                                                        newBitmap);

                // Looks for a mask in the same state with equal properties and equal rules to
                // merge into.
                int matchingIndex = FindMatchingPatternMaskConstrainedInstructionIndex(newInstruction, state, rules, iOutputViewModel);

                if (matchingIndex == -1)
                {
                    CreateNewPatternMaskInstruction(state, rules, iOutputViewModel, newInstruction);
                }
                else
                {
                    // On a match the output's bit is added to that mask, and newInstruction is
                    // discarded.
                    var matchedInstruction = state.Instructions[matchingIndex] as PatternMaskInstruction;

                    matchedInstruction.UpdateBitmap(iOutputViewModel.BitmapIndex, true);
                }
            }
        }

        /// <summary>
        /// Applies a flash or bar pattern across bar locations. First it collects the locations of
        /// the selected lights and, for a valid bar pattern, of the other members of their lighting
        /// groups. Then, for every enabled light at those locations, it clears the light's current
        /// pattern and writes the pattern chosen for its position. Grouped lights at A4 or B4 on
        /// the listed controllers are switched to Off afterwards.
        /// </summary>
        public static void UpdateBarPatternInstructions(CantrolConfiguration configuration, InputViewModel activeInputViewModel, byte deviceId, ObservableCollection<IOutputViewModel> selectedLightheads, ObservableCollection<IOutputViewModel> lightheadViewModels, CoreFlashPattern flashPattern, PortMappingTableKey mappingKey)
        {
            // phase and delay are passed by ref and rewritten by each UpdatePatternInstructions
            // call. Later lights therefore start from values left by earlier calls unless the
            // directional or quadrant branch resets phase.
            Phase phase = Phase.Standard;
            Delay delay = Delay.None;
            // Locations whose grouped lights get the Off pattern after the bar pattern is written.
            List<BarLocation> barStripLocations = new List<BarLocation>{BarLocation.A4, BarLocation.B4};
            // Mapping keys for which the A4/B4 grouping rule applies.
            List<PortMappingTableKey> quadBarControllers = new List<PortMappingTableKey>{PortMappingTableKey.BarMapping2, PortMappingTableKey.BarMapping4, PortMappingTableKey.BarMapping6};
            List<BarLocation> quadLocations = new List<BarLocation>();
            List<BarLocation> groupedLights = new List<BarLocation>();
            // null when a plain flash pattern is passed; the bar-specific branches below then do
            // nothing.
            BarPattern barPattern = flashPattern as BarPattern;

            foreach (var lh in selectedLightheads)
            {
                // Direct cast: a selected output that is not a LightheadViewModel throws
                // InvalidCastException.
                LightheadViewModel lightViewModel = (LightheadViewModel)lh;
                BarLocation barLocation = GetOutputLocation(configuration, lightViewModel, mappingKey, deviceId);
                // Locations are kept unique, so each one is processed once even when several
                // selected lights share it.
                if ((barLocation != BarLocation.None) && (!quadLocations.Contains(barLocation)))
                {
                    quadLocations.Add(barLocation);
                }

                // Group members are added only when the light is in a group (not -1) and a bar
                // pattern whose Style is not Invalid is being applied.
                if ((lightViewModel.LightingGroup != -1) && (barPattern != null) && (barPattern.Style != BarPatternStyle.Invalid))
                {
                    // Other members of the same lighting group, excluding the light itself.
                    foreach (LightheadViewModel light in lightheadViewModels.OfType<LightheadViewModel>().Where(
                        light => (light.LightingGroup == lightViewModel.LightingGroup) && (light.BitmapIndex != lightViewModel.BitmapIndex) && (light.LightingGroup != -1)))
                    {
                        BarLocation barStrip = GetOutputLocation(configuration, light, mappingKey, deviceId);

                        if ((barStrip != BarLocation.None) && (!quadLocations.Contains(barStrip)))
                        {
                            quadLocations.Add(barStrip);
                            // Only group members reached through grouping are recorded here; a
                            // location added directly from the selection is never marked.
                            if (barStripLocations.Contains(barStrip) && quadBarControllers.Contains(mappingKey))
                            {
                                groupedLights.Add(barStrip);
                            }
                        }
                    }
                }
            }

            // The pattern is written per location, covering every light at it, not only the
            // selected ones.
            foreach (BarLocation quad in quadLocations)
            {
                // Bitmap indexes at this location for the device, used both to pick lights and to
                // size the pattern.
                List<byte> lightheadBytes = GetBitmapIndexCollection(configuration, mappingKey, quad, deviceId);
                // Lamp count is the number of indexes, capped at 8: 5 indexes give 5 and 12 give
                // 8. A null list also gives 8.
                int lampCount = ((lightheadBytes != null) && (lightheadBytes.Count() <= 8)) ? lightheadBytes.Count() : 8;

                // Lights are picked by BitmapIndex membership in the location's list.
                foreach (LightheadViewModel light in lightheadViewModels.OfType<LightheadViewModel>().Where(light => lightheadBytes.Contains(light.BitmapIndex)))
                {
                    // Disabled lights are left as they are.
                    if (light.IsEnabled == true)
                    {
                        OutputType outputType = light.OutputType;

                        // A light that already has a pattern is cleared first, by applying a null
                        // pattern as a Pattern change. This takes its bit out of its current mask
                        // and switches its On bit off before the new pattern is written.
                        if (light.FlashPattern != null)
                        {
                            // A fresh one-element collection is passed, so only this light is
                            // updated.
                            UpdatePatternInstructions(configuration, activeInputViewModel, new ObservableCollection<IOutputViewModel> { light }, lightheadViewModels, null, ref phase, ref delay, ref outputType, (PatternChangeType.Pattern), false);
                        }

                        // Directional bar patterns take the phase from the light's position within
                        // the location's index list.
                        if ((barPattern != null) && (barPattern.Type == BarPatternType.Directional))
                        {
                            phase = BarPatternInstructionHelper.GetPhase(lightheadBytes, light.BitmapIndex);

                            // With a LampCount set, the catalogue entry with the same name and the
                            // computed lamp count is used. FirstOrDefault gives null when none
                            // exists, and the following call then applies no pattern.
                            if (barPattern.LampCount != null)
                            {
                                // flashPattern is reassigned here and stays reassigned for the
                                // following lights and locations.
                                flashPattern = PatternReader.BarPatterns.FirstOrDefault(pattern => (pattern.Name == barPattern.Name) && (pattern.LampCount == lampCount));
                            }
                        }
                        else if ((barPattern != null) && (barPattern.Type == BarPatternType.Quadrant))
                        {
                            // The quadrant style comes from the mapping key, the light's group,
                            // the location and the pattern's lamp count.
                            BarPatternStyle barPatternStyle = BarPatternInstructionHelper.GetBarPatternStyle(mappingKey, light.LightingGroup, quad, barPattern.LampCount);

                            // With a Section, the per-light quadrant pattern replaces flashPattern
                            // for this and later lights.
                            if (barPattern.Section != null)
                            {
                                flashPattern = BarPatternInstructionHelper.GetQuadrantPattern(barPattern, barPatternStyle, lightheadBytes, light.BitmapIndex);
                            }

                            // Quadrant patterns always use the standard phase.
                            phase = Phase.Standard;
                        }

                        // Writes the chosen pattern, phase and delay for this light as a Pattern
                        // change, without the override.
                        UpdatePatternInstructions(configuration, activeInputViewModel, new ObservableCollection<IOutputViewModel> { light }, lightheadViewModels, flashPattern, ref phase, ref delay, ref outputType, (PatternChangeType.Pattern), false);

                        // Lights at locations reached through grouping are then switched to the
                        // Off pattern.
                        if (groupedLights.Contains(quad))
                        {
                            UpdateGroupedLightheadOffPatternTrio(activeInputViewModel, light.DeviceId, light);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets a cruise mode on each selected output whose mode differs. An output in a single
        /// cruise instruction leaves it, and the emptied instruction is removed. Unless the new
        /// mode is None, the output joins an instruction of the new kind with the same rules, or a
        /// new one is created with those rules. Outputs found in no single instruction go to the
        /// device's rule-free instruction instead.
        /// </summary>
        public static void UpdateCruiseInstructions(InputViewModel activeInputViewModel, CruiseMode cruiseMode, ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<IOutputViewModel> iOutputViewModels)
        {
            foreach (IOutputViewModel iOutputViewModel in selectedIOutputs)
            {
                LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

                // Outputs already in the requested mode are skipped entirely.
                if (iOutputViewModel.CruiseMode != cruiseMode)
                {
                    // Uses the output's old CruiseMode, which has not yet been replaced.
                    int index = GetCruiseInstructionIndex(activeInputViewModel, iOutputViewModel);

                    if (index == -1)
                    {
                        // With no single holding instruction, the output joins the rule-free
                        // instruction. For CruiseMode.None that helper adds nothing, so only the
                        // mode property changes.
                        CreateOrUpdateRuleFreeCruiseInstruction(activeInputViewModel, iOutputViewModel, cruiseMode);
                    }
                    else
                    {
                        // Cast to the interface so On and Off instructions are handled alike.
                        ICruiseInstruction instruction = activeInputViewModel.ActiveStateViewModel.Instructions[index] as ICruiseInstruction;

                        // The bits are cleared in place on the old instruction.
                        instruction.SetBit(iOutputViewModel.BitmapIndex, false);

                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            instruction.SetBit(lightheadViewModel.DualPortIndex, false);
                        }

                        // The rules are copied before a possible removal, so the output keeps them
                        // when it moves to the new mode's instruction.
                        Collection<InstructionBase> rules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);

                        // Any remaining high bit means other outputs still use this instruction.
                        bool instructionHasAnyBitsSet = new BitArray(instruction.Bitmap.ToArray()).Cast<bool>().Contains(true);

                        if (!instructionHasAnyBitsSet)
                        {
                            // Removing the last output also drops the instruction's rules, which
                            // is why they were copied above.
                            activeInputViewModel.ActiveStateViewModel.State.RemoveRulesAndInstruction(index);
                        }

                        // With None the output is left in no cruise instruction.
                        if (cruiseMode != CruiseMode.None)
                        {
                            // The explicit mode is passed, because the output's CruiseMode
                            // property still holds the old value.
                            int matchingIndex = FindMatchingCruiseConstrainedInstructionIndex(activeInputViewModel, rules, iOutputViewModel, cruiseMode);

                            if (matchingIndex == -1)
                            {
                                // Appends the copied rules and a fresh instruction of the new
                                // kind.
                                CreateNewCruiseInstruction(activeInputViewModel, rules, iOutputViewModel, cruiseMode);
                            }
                            else
                            {
                                // Reuses an instruction of the new kind with equal rules and adds
                                // this output's bits.
                                instruction = activeInputViewModel.ActiveStateViewModel.Instructions[matchingIndex] as ICruiseInstruction;

                                instruction.SetBit(iOutputViewModel.BitmapIndex, true);

                                if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                                {
                                    instruction.SetBit(lightheadViewModel.DualPortIndex, true);
                                }
                            }
                        }
                    }

                    // The mode property is set only after the instruction work, so the lookups
                    // above saw the old mode.
                    iOutputViewModel.CruiseMode = cruiseMode;
                }
            }

            // HasCruiseRule is refreshed for all outputs once the loop is done.
            ParseCruiseRuleInstructions(activeInputViewModel, iOutputViewModels);
        }

        /// <summary>
        /// Moves one output from the cruise instruction at index to one whose rules equal newRules,
        /// keeping its cruise mode. The output's bits are cleared in the old instruction, and the
        /// instruction is removed if empty. The output is then added to a matching instruction, or
        /// a new one is created with these rules.
        /// </summary>
        private static void UpdateCruiseRuleInstructions(InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel, int index, Collection<InstructionBase> newRules)
        {
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;
            Collection<InstructionBase> rules = new Collection<InstructionBase>();

            // Each new rule is passed through Clone(), and the Clone() results are what get
            // inserted.
            foreach (InstructionBase instruction in newRules)
            {
                rules.Add(instruction.Clone() as InstructionBase);
            }

            // index must point at a cruise instruction, as found by GetCruiseInstructionIndex.
            ICruiseInstruction origInstruction = activeInputViewModel.ActiveStateViewModel.Instructions[index] as ICruiseInstruction;

            origInstruction.SetBit(iOutputViewModel.BitmapIndex, false);

            if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
            {
                origInstruction.SetBit(lightheadViewModel.DualPortIndex, false);
            }

            // An instruction with no bits left is removed together with its rules.
            bool rulesActive = new BitArray(origInstruction.Bitmap.ToArray()).Cast<bool>().Contains(true);

            if (!rulesActive)
            {
                activeInputViewModel.ActiveStateViewModel.State.RemoveRulesAndInstruction(index);
            }

            // Matching uses the output's unchanged CruiseMode, so the target is of the same kind
            // as the source.
            int matchingIndex = FindMatchingCruiseConstrainedInstructionIndex(activeInputViewModel, rules, iOutputViewModel);

            if (matchingIndex == -1)
            {
                CreateNewCruiseInstruction(activeInputViewModel, rules, iOutputViewModel);
            }
            else
            {
                ICruiseInstruction matchedInstruction = activeInputViewModel.ActiveStateViewModel.Instructions[matchingIndex] as ICruiseInstruction;

                matchedInstruction.SetBit(iOutputViewModel.BitmapIndex, true);

                if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                {
                    matchedInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                }
            }
        }

        /// <summary>
        /// Handles the lighting group of an output that has no valid bar pattern. For every other
        /// light in the same group, the light's current pattern mask bit is cleared. If the
        /// selected output has a pattern, the light is switched on with the Off pattern at phase 1
        /// and delay 0; otherwise its pattern is cleared and its On bit switched off. Outputs that
        /// are not LightheadViewModel are ignored.
        /// </summary>
        public static void UpdateGroupedLightheadOffPattern(InputViewModel activeInputViewModel, IOutputViewModel selectedOutputViewModel, ObservableCollection<IOutputViewModel> iOutputViewModels)
        {
            LightheadViewModel selectedLightheadViewModel = selectedOutputViewModel as LightheadViewModel;
            if (selectedLightheadViewModel == null)
            {
                return;
            }
            // Default pattern given to the other group members.
            CoreFlashPattern offClone = PatternReader.GetFlashPatternCloneById(FlashPatternId.Off);
            BarPattern barPattern = selectedLightheadViewModel.FlashPattern as BarPattern;

            // A valid bar pattern manages group members itself in UpdateBarPatternInstructions, so
            // nothing is done here.
            if ((barPattern != null) && (barPattern.Style != BarPatternStyle.Invalid))
            {
                return;
            }

            // When the selected output's pattern is NoChange, that pattern is given to the group
            // instead of Off.
            if ((selectedLightheadViewModel.FlashPattern != null) && (selectedLightheadViewModel.FlashPattern.Id == FlashPatternId.NoChange))
            {
                offClone = selectedLightheadViewModel.FlashPattern;
            }

            // Members of the same group other than the selected light; an ungrouped selection (-1)
            // matches none.
            foreach (LightheadViewModel light in iOutputViewModels.OfType<LightheadViewModel>().Where(
                light => (light.LightingGroup == selectedLightheadViewModel.LightingGroup) && (light.BitmapIndex != selectedLightheadViewModel.BitmapIndex) && (light.LightingGroup != -1)))
            {
                // The light's existing pattern is removed from its mask using its current id,
                // phase, delay and duty cycle.
                if (light.FlashPattern != null)
                {
                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(selectedLightheadViewModel.DeviceId, light.BitmapIndex, false, light.FlashPattern.Id, light.FlashPattern.Phase, light.FlashPattern.Delay, light.GetMaxOnTimeLowPowerDutyCycle());
                }

                // The selected output's pattern decides whether group members are switched on or
                // off.
                if (selectedLightheadViewModel.FlashPattern != null)
                {
                    // The On bit is set for the group member's BitmapIndex, under the selected
                    // output's device id.
                    activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(selectedLightheadViewModel.DeviceId, true, light.BitmapIndex);
                    light.FlashPattern = offClone.Clone() as CoreFlashPattern;
                    light.FlashPattern.Phase = 1;
                    light.FlashPattern.Delay = 0;
                    // Adds the light to a mask with the Off (or NoChange) id, phase 1 and delay 0,
                    // matching the view model values set just above.
                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(selectedLightheadViewModel.DeviceId, light.BitmapIndex, true, offClone.Id, 1, 0, light.GetMaxOnTimeLowPowerDutyCycle());
                }
                else
                {
                    // Without a pattern on the selected output, the group members end with no
                    // pattern and their On bit cleared.
                    light.FlashPattern = null;
                    activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(selectedLightheadViewModel.DeviceId, false, light.BitmapIndex);
                }

                // Notifications are raised per group member after its changes.
                light.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Switches one light to the Off pattern at phase 1 and delay 0. Its existing mask entry is
        /// removed first. A light without a pattern is left unchanged apart from the notification.
        /// </summary>
        private static void UpdateGroupedLightheadOffPatternTrio(InputViewModel activeInputViewModel, byte deviceId, IOutputViewModel lightheadViewModel)
        {
            CoreFlashPattern offClone = PatternReader.GetFlashPatternCloneById(FlashPatternId.Off);

            // The current pattern's mask entry is removed before the Off pattern is added.
            if (lightheadViewModel.FlashPattern != null)
            {
                activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, false, lightheadViewModel.FlashPattern.Id, lightheadViewModel.FlashPattern.Phase, lightheadViewModel.FlashPattern.Delay, lightheadViewModel.GetMaxOnTimeLowPowerDutyCycle());
            }

            // The same null check as above, so the Off pattern is applied only to lights that had
            // a pattern.
            if (lightheadViewModel.FlashPattern != null)
            {
                lightheadViewModel.FlashPattern = offClone.Clone() as CoreFlashPattern;
                lightheadViewModel.FlashPattern.Phase = 1;
                lightheadViewModel.FlashPattern.Delay = 0;
                activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lightheadViewModel.BitmapIndex, true, offClone.Id, 1, 0, lightheadViewModel.GetMaxOnTimeLowPowerDutyCycle());
            }

            // Raised even when nothing changed.
            lightheadViewModel.ThrowAllOnPropertyChanged();
        }

        /// <summary>
        /// Central pattern editor for the active state. The change type decides what is taken from
        /// the call and what is kept from each output. Outputs that would not change are skipped. A
        /// pattern change may update the On instruction. Patterns listed in TAPatterns are written
        /// into single-byte instructions; all others go into pattern masks, matched by properties
        /// and rules. Afterwards the caller's ref values are updated from the selection.
        /// </summary>
        public static void UpdatePatternInstructions(CantrolConfiguration configuration, InputViewModel activeInputViewModel, ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<IOutputViewModel> iOutputViewModels, CoreFlashPattern flashPattern, ref Phase referencePhase, ref Delay referenceDelay, ref OutputType outputType, PatternChangeType changeType, bool flashPatternOverrideChecked)
        {
            // Neutral inputs are normalized: Phase.Wig becomes Standard and Delay.None becomes
            // NoChange. phase and delay carry over between outputs, so an output without a pattern
            // reuses the values left by the previous output.
            Phase phase = referencePhase == Phase.Wig ? Phase.Standard : referencePhase;
            Delay delay = referenceDelay == Delay.None ? Delay.NoChange : referenceDelay;

            foreach (IOutputViewModel lh in selectedIOutputs)
            {
                LightheadViewModel lightheadViewModel = lh as LightheadViewModel;

                // Bar patterns skip the per-change-type handling and keep the caller's type, phase
                // and delay for every output.
                if (!(flashPattern is BarPattern))
                {
                    // For an output-type change, outputs already of the target type (and not
                    // NotPresent) are skipped.
                    if (changeType == PatternChangeType.OutputType)
                    {
                        if ((lh.OutputType != OutputType.NotPresent) && (lh.OutputType == outputType))
                        {
                            continue;
                        }

                        // NotPresent is promoted to Flash when a pattern is supplied. outputType
                        // is the caller's ref variable, so the promoted value holds for the rest
                        // of the loop.
                        outputType = ((outputType == OutputType.NotPresent) && (flashPattern != null)) ? OutputType.Flash : outputType;
                    }
                    else
                    {
                        // For other change types the output keeps its own type. This overwrites
                        // the ref value, which is recomputed from the whole selection after the
                        // loop.
                        outputType = lh.OutputType;
                    }

                    // A phase change skips outputs whose pattern already has the target phase.
                    if (changeType == PatternChangeType.Phase)
                    {
                        if ((lh.FlashPattern != null) && (lh.FlashPattern.Phase == (byte)phase))
                        {
                            continue;
                        }

                        phase = ((phase == Phase.Wig) && (flashPattern != null)) ? Phase.Standard : phase;
                    }
                    else
                    {
                        // Outside a phase change, the output keeps its current phase when it has a
                        // pattern. For example, an output at phase 2 is rewritten with phase 2
                        // even if the caller passed another phase.
                        phase = (Phase)((lh.FlashPattern == null) ? (byte)phase : lh.FlashPattern.Phase);
                    }

                    // A delay change skips outputs whose pattern already has the target delay.
                    if (changeType == PatternChangeType.Delay)
                    {
                        if ((lh.FlashPattern != null) && (lh.FlashPattern.Delay == (byte)delay))
                        {
                            continue;
                        }

                        delay = ((delay == Delay.None) && (flashPattern != null)) ? Delay.NoChange : delay;
                    }
                    else
                    {
                        // Outside a delay change, the output's own delay is kept when it has a
                        // pattern, as for phase.
                        delay = (lh.FlashPattern == null) ? delay : (Delay)lh.FlashPattern.Delay;
                    }
                }
                else
                {
                    // Bar patterns map Wig and None to their concrete defaults when a pattern is
                    // given.
                    phase = ((phase == Phase.Wig) && (flashPattern != null)) ? Phase.Standard : phase;
                    delay = ((delay == Delay.None) && (flashPattern != null)) ? Delay.NoChange : delay;
                }

                // Skips an output whose pattern id, phase, delay and output type already match the
                // target, so nothing is rewritten. Output-type changes always proceed.
                if (flashPattern != null && lh.FlashPattern != null && changeType != PatternChangeType.OutputType && lh.FlashPattern.Id == flashPattern.Id && lh.FlashPattern.Phase == (byte)phase && lh.FlashPattern.Delay == (byte)delay && lh.OutputType == outputType)
                {
                    continue;
                }
                
                

                // A pattern change without the override box also updates the state's On
                // instruction for the output and its dual port: off when the pattern is removed,
                // on when one is set.
                if ((changeType == PatternChangeType.Pattern) && !flashPatternOverrideChecked)
                {
                    if (flashPattern == null)
                    {
                        activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(lh.DeviceId, false, lh.BitmapIndex);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(lh.DeviceId, false, lightheadViewModel.DualPortIndex);
                        }
                    }
                    else
                    {
                        activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(lh.DeviceId, true, lh.BitmapIndex);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            activeInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(lh.DeviceId, true, lightheadViewModel.DualPortIndex);
                        }
                    }
                }

                // Ids of the patterns PatternReader lists in TAPatterns; entries that are not
                // CoreFlashPattern give null ids.
                List<FlashPatternId?> patternIds = PatternReader.TAPatterns.Select(p => (p as CoreFlashPattern)?.Id).ToList();

                // These patterns are written through SingleBytePatternInstruction entries instead
                // of masks. The branch is taken when the new pattern is one of them, or when the
                // current one is and the call either supplies a pattern or is not a pattern
                // change.
                if (((flashPattern != null) && (patternIds.Contains(flashPattern.Id))) || ((lh.FlashPattern != null) && (patternIds.Contains(lh.FlashPattern.Id)) && ((flashPattern != null) || (changeType != PatternChangeType.Pattern))))
                {
                    // The new pattern is used for a pattern change or when the output has none;
                    // otherwise the output's own pattern is reused. The branch condition ensures
                    // flashPattern is non-null whenever it is chosen here.
                    CoreFlashPattern clone = (changeType == PatternChangeType.Pattern) || (lh.FlashPattern == null) ? flashPattern.Clone() as CoreFlashPattern : lh.FlashPattern.Clone() as CoreFlashPattern;
                    lh.OutputType = outputType;
                    // Scans the whole active instruction list by position, so entries can be
                    // replaced in place.
                    for (int i = 0; i < activeInputViewModel.ActiveStateViewModel.Instructions.Count; i++)
                    {
                        SingleBytePatternInstruction instruction = activeInputViewModel.ActiveStateViewModel.Instructions[i] as SingleBytePatternInstruction;
                        if (instruction != null)
                        {
                            // Matches single-byte instructions for this device whose OutputNumber
                            // equals the output's BitmapIndex; outputs with BitmapIndex 255 never
                            // match.
                            if (!(lh.BitmapIndex == Byte.MaxValue) && (instruction.OutputNumber == lh.BitmapIndex) && (instruction.DeviceId == lh.DeviceId))
                            {
                                // The replacement keeps the old instruction's delay, output
                                // number, pattern and phase; only the duty cycle is recomputed for
                                // the clone's id.
                                activeInputViewModel.ActiveStateViewModel.Instructions[i] = new SingleBytePatternInstruction(instruction.DeviceId, instruction.Delay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(clone.Id), instruction.OutputNumber, instruction.Pattern, instruction.Phase);
                            }
                        }
                    }
                    // The view model takes the clone together with the resolved phase and delay.
                    lh.FlashPattern = clone;
                    lh.FlashPattern.Phase = (byte)phase;
                    lh.FlashPattern.Delay = (byte)delay;
                }
                else
                {
                    // Pattern-mask path: find the one mask holding the output's bit, if any; rules
                    // stay empty when there is none.
                    int index = GetPatternInstructionIndex(activeInputViewModel, lh);
                    Collection<InstructionBase> rules = new Collection<InstructionBase>();

                    if (index != -1)
                    {
                        PatternMaskInstruction instruction = activeInputViewModel.ActiveStateViewModel.Instructions[index] as PatternMaskInstruction;

                        // The output's bits are cleared in place, before the rules are copied and
                        // before a possible removal.
                        instruction.UpdateBitmap(lh.BitmapIndex, false);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            instruction.UpdateBitmap(lightheadViewModel.DualPortIndex, false);
                        }
                        // Copying the rules here lets them follow the output to its new mask even
                        // when the old one is removed.
                        rules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);

                        // A mask with no bits left is removed together with its rules.
                        bool rulesActive = new BitArray(instruction.Bitmap.ToArray()).Cast<bool>().Contains(true);
                        if (!rulesActive)
                        {
                            activeInputViewModel.ActiveStateViewModel.State.RemoveRulesAndInstruction(index);
                        }
                    }

                    // A new mask is built when a pattern is supplied, or when a phase, delay or
                    // type change hits an output that already has a pattern. A pattern change with
                    // a null flashPattern therefore leaves the output without a pattern.
                    if ((flashPattern != null) || ((changeType != PatternChangeType.Pattern) && (lh.FlashPattern != null)))
                    {
                        // Non-pattern changes reuse the output's own pattern; pattern changes use
                        // the supplied one.
                        CoreFlashPattern clone = (changeType != PatternChangeType.Pattern) && (lh.FlashPattern != null) ? lh.FlashPattern.Clone() as CoreFlashPattern : flashPattern.Clone() as CoreFlashPattern;
                        lh.OutputType = outputType;

                        // A fresh 64-bit mask with the output's bit and, for dual-port types, its
                        // second bit.
                        BitArray bitmap = new BitArray(64);
                        bitmap.Set(lh.BitmapIndex, true);

                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            bitmap.Set(lightheadViewModel.DualPortIndex, true);
                        }

                        Collection<byte> bitmapCollection = new Collection<byte>(bitmap.ToByteArray());

                        // The target instruction: pattern id, delay and phase as bytes, and the
                        // duty cycle for that pattern id.
                        PatternMaskInstruction newInstruction = new PatternMaskInstruction(lh.DeviceId, clone.Id, (byte)delay, (byte)phase, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(clone.Id), bitmapCollection);

                        // The rules must match too, so an output keeps its rules when it moves to
                        // a different mask.
                        int matchingIndex = FindMatchingPatternMaskConstrainedInstructionIndex(newInstruction, activeInputViewModel.ActiveStateViewModel.State, rules, lh);

                        if (matchingIndex == -1)
                        {
                            // With no match, the copied rules and the new instruction are appended
                            // to the active state.
                            CreateNewPatternMaskInstruction(activeInputViewModel.ActiveStateViewModel.State, rules, lh, newInstruction);
                        }
                        else
                        {
                            // With a match, the bits are added to the existing mask, and
                            // newInstruction is discarded.
                            PatternMaskInstruction instruction = activeInputViewModel.ActiveStateViewModel.Instructions[matchingIndex] as PatternMaskInstruction;
                            instruction.UpdateBitmap(lh.BitmapIndex, true);
                            if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                            {
                                instruction.UpdateBitmap(lightheadViewModel.DualPortIndex, true);
                            }
                        }

                        // The view model is updated to the values just written into the
                        // instructions.
                        lh.FlashPattern = clone;
                        lh.FlashPattern.Phase = (byte)phase;
                        lh.FlashPattern.Delay = (byte)delay;
                    }
                    else
                    {
                        // No pattern remains; only the output type is stored.
                        lh.FlashPattern = null;
                        lh.OutputType = outputType;
                    }
                }

                // An output-type change is pushed into every other state that holds this output in
                // a pattern mask.
                if (changeType == PatternChangeType.OutputType)
                {
                    UpdateAllPatternMaskInstructions(configuration, activeInputViewModel, lh, outputType);
                }

                // Grouped outputs (LightingGroup not -1) then update the rest of their group.
                if ((lightheadViewModel != null) && (lightheadViewModel.LightingGroup != -1))
                {
                    UpdateGroupedLightheadOffPattern(activeInputViewModel, lh, iOutputViewModels);
                }
            }

            // HasPatternRule is refreshed for all outputs after the instruction changes.
            ParsePatternRuleInstructions(activeInputViewModel, iOutputViewModels);

            // outputType is written back as the single type shared by the selection, or NotPresent
            // when the types differ.
            var outputTypes = selectedIOutputs.Select(iOutput => iOutput.OutputType).Distinct();
            outputType = (outputTypes.Count() == 1) ? (OutputType)outputTypes.ElementAt(0) : OutputType.NotPresent;

            // After a pattern change, the caller's phase and delay become the value all patterned
            // selected outputs share. When none or several values occur, a fixed fallback is cast
            // instead.
            if (changeType == PatternChangeType.Pattern)
            {
                var patternPhases = selectedIOutputs.Where(iOutput => iOutput.FlashPattern != null).Select(iOutput => iOutput.FlashPattern.Phase).Distinct();
                referencePhase = (Phase)((patternPhases.Count() == 1) ? (byte)patternPhases.ElementAt(0) : 0);
                var patternDelays = selectedIOutputs.Where(iOutput => iOutput.FlashPattern != null).Select(iOutput => iOutput.FlashPattern.Delay).Distinct();
                referenceDelay = (Delay)((patternDelays.Count() == 1) ? (byte)patternDelays.ElementAt(0) : 256);
            }
        }

        /// <summary>
        /// Changes the delay of each selected output that has a pattern, unless the requested delay
        /// is None. The output's mask entry with the old delay is removed and one with the new
        /// delay is added. The dual-port bit is moved the same way. The view model's pattern is
        /// then replaced with the new delay.
        /// </summary>
        public static void UpdateFlashPatternInstructions(InputViewModel activeInputViewModel, byte deviceId, ObservableCollection<IOutputViewModel> selectedLightheads, Delay delay)
        {
            foreach (IOutputViewModel lh in selectedLightheads)
            {
                LightheadViewModel lightheadViewModel = lh as LightheadViewModel;
                // Delay.None is treated as "no change", and outputs without a pattern are only
                // notified.
                if ((delay != Delay.None) && (lh.FlashPattern != null))
                {
                    FlashPatternId patternId = lh.FlashPattern.Id;
                    byte newDelay = (byte)delay;
                    byte origDelay = lh.FlashPattern.Delay;
                    byte phase = lh.FlashPattern.Phase;

                    // Removal uses the original delay and addition the new one; pattern id, phase
                    // and duty cycle stay the same for both calls.
                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lh.BitmapIndex, false, patternId, phase, origDelay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(lh.FlashPattern.Id));
                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lh.BitmapIndex, true, patternId, phase, newDelay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(lh.FlashPattern.Id));
                    if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                    {
                        activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lightheadViewModel.DualPortIndex, false, patternId, phase, origDelay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(lh.FlashPattern.Id));
                        activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lightheadViewModel.DualPortIndex, true, patternId, phase, newDelay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(lh.FlashPattern.Id));
                    }

                    // The pattern is replaced by its Clone() result before Phase and Delay are
                    // written.
                    lh.FlashPattern = lh.FlashPattern.Clone() as CoreFlashPattern;
                    lh.FlashPattern.Phase = phase;
                    lh.FlashPattern.Delay = newDelay;
                }

                lh.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Phase counterpart of the delay overload. Phase.Wig means no change, and each patterned
        /// output's mask entry moves from the old phase to the new one, together with its dual-port
        /// bit.
        /// </summary>
        public static void UpdateFlashPatternInstructions(InputViewModel activeInputViewModel, byte deviceId, ObservableCollection<IOutputViewModel> selectedLightheads, Phase phase)
        {
            foreach (IOutputViewModel lh in selectedLightheads)
            {
                LightheadViewModel lightheadViewModel = lh as LightheadViewModel;
                // Outputs without a pattern, or a Wig request, only raise notifications.
                if ((phase != Phase.Wig) && (lh.FlashPattern != null))
                {
                    FlashPatternId patternId = lh.FlashPattern.Id;
                    byte delay = lh.FlashPattern.Delay;
                    byte newPhase = (byte)phase;
                    byte origPhase = lh.FlashPattern.Phase;

                    // The old-phase entry is removed before the new-phase entry is added; delay
                    // and duty cycle are unchanged.
                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lh.BitmapIndex, false, patternId, origPhase, delay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(lh.FlashPattern.Id));
                    activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lh.BitmapIndex, true, patternId, newPhase, delay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(lh.FlashPattern.Id));
                    if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                    {
                        activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lightheadViewModel.DualPortIndex, false, patternId, origPhase, delay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(lh.FlashPattern.Id));
                        activeInputViewModel.ActiveStateViewModel.State.UpdatePatternMaskInstruction(deviceId, lightheadViewModel.DualPortIndex, true, patternId, newPhase, delay, lh.GetPotentialMaxOnTimeLowPowerDutyCycle(lh.FlashPattern.Id));
                    }

                    // The clone receives the unchanged delay and the new phase.
                    lh.FlashPattern = lh.FlashPattern.Clone() as CoreFlashPattern;
                    lh.FlashPattern.Delay = delay;
                    lh.FlashPattern.Phase = newPhase;
                }

                lh.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the tri-state override checkbox to false, null (mixed) or true from the selected
        /// outputs. It returns without touching the value when the active input, its active state
        /// or the selection is null.
        /// </summary>
        internal static void UpdatePatternOverrideCheckBoxState(InputViewModel activeInputViewModel, ref bool? flashPatternOverrideIsChecked, ObservableCollection<IOutputViewModel> selectedIOutputViewModel)
        {
            if (activeInputViewModel == null)
            {
                return;
            }

            if (selectedIOutputViewModel == null)
            {
                return;
            }

            if (activeInputViewModel.ActiveStateViewModel == null)
            {
                return;
            }

            // Outputs that have a pattern and the override flag set; compared below against the
            // size of the whole selection.
            var flashPatternOverridesApplied = selectedIOutputViewModel.Where(light => light.FlashPattern != null && light.FlashPatternOverrideIsChecked);
            // True when at least one patterned output has the override set.
            bool flashPatternOverridesExist = selectedIOutputViewModel.Any(light => light.FlashPattern != null && light.FlashPatternOverrideIsChecked == true);

            // The OR predicate prevents checking the checkbox when there are outputs with no pattern assigned but also outputs with
            // the Off pattern, which does not have the "Overrides On Time" property.
            if (!(selectedIOutputViewModel.All(light => light.FlashPattern != null) && selectedIOutputViewModel.Any()) || (!flashPatternOverridesExist))
            {
                flashPatternOverrideIsChecked = false;
            }
            else if (flashPatternOverridesApplied.Count() != selectedIOutputViewModel.Count())
            {
                flashPatternOverrideIsChecked = null; // indeterminate state
            }
            else
            {
                // Every selected output has a pattern and every one has the override flag set.
                flashPatternOverrideIsChecked = true;
            }
        }

        /// <summary>
        /// For each output whose bit in onMask is clear, sets FlashPatternOverrideIsChecked to
        /// whether the output has a pattern other than Off. Outputs whose bit is set keep their
        /// flag. Null arguments throw ArgumentNullException before any output is touched.
        /// </summary>
        public static void UpdatePatternOverrideProperties(BitArray onMask, ObservableCollection<IOutputViewModel> iOutputViewModelCollection)
        {
            if (iOutputViewModelCollection == null)
            {
                throw new System.ArgumentNullException("iOutputViewModelCollection");
            }

            if (onMask == null)
            {
                throw new ArgumentNullException("onMask");
            }

            foreach (IOutputViewModel iOutputViewModel in iOutputViewModelCollection)
            {
                // An index of 255 is skipped before indexing, because BitArray's indexer throws
                // for an index past onMask's length.
                if (iOutputViewModel.BitmapIndex != 255 && !onMask[iOutputViewModel.BitmapIndex])
                {
                    iOutputViewModel.FlashPatternOverrideIsChecked = iOutputViewModel.FlashPattern != null && iOutputViewModel.FlashPattern.Id != FlashPatternId.Off;
                }
            }
        }

        /// <summary>
        /// Moves one output from the pattern mask at index to a mask with the same properties and
        /// rules equal to newRules. The old mask loses the output's bits and is removed if empty.
        /// With no matching mask, a new one is built from the output's current pattern.
        /// </summary>
        private static void UpdatePatternRuleInstructions(InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel, int index, Collection<InstructionBase> newRules)
        {
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;
            Collection<InstructionBase> rules = new Collection<InstructionBase>();

            // Each new rule goes in as its Clone() result.
            foreach (InstructionBase instruction in newRules)
            {
                rules.Add(instruction.Clone() as InstructionBase);
            }

            // index must point at a PatternMaskInstruction, as returned by
            // GetPatternInstructionIndex.
            PatternMaskInstruction origInstruction = activeInputViewModel.ActiveStateViewModel.Instructions[index] as PatternMaskInstruction;
            origInstruction.UpdateBitmap(iOutputViewModel.BitmapIndex, false);
            if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
            {
                origInstruction.UpdateBitmap(lightheadViewModel.DualPortIndex, false);
            }

            // A mask left with no bits is removed along with its rules.
            bool rulesActive = new BitArray(origInstruction.Bitmap.ToArray()).Cast<bool>().Contains(true);
            if (!rulesActive)
            {
                activeInputViewModel.ActiveStateViewModel.State.RemoveRulesAndInstruction(index);
            }

            // origInstruction still carries the old pattern settings, so it serves as the matching
            // template even after it has been removed from the list.
            int matchingIndex = FindMatchingPatternMaskConstrainedInstructionIndex(origInstruction, activeInputViewModel.ActiveStateViewModel.State, rules, iOutputViewModel);

            if (matchingIndex == -1)
            {
                // The new mask is built from the output's current FlashPattern and duty cycle.
                CreateNewPatternMaskInstruction(activeInputViewModel, rules, iOutputViewModel);
            }
            else
            {
                PatternMaskInstruction matchedInstruction = activeInputViewModel.ActiveStateViewModel.Instructions[matchingIndex] as PatternMaskInstruction;
                matchedInstruction.UpdateBitmap(iOutputViewModel.BitmapIndex, true);
                if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                {
                    matchedInstruction.UpdateBitmap(lightheadViewModel.DualPortIndex, true);
                }
            }
        }

        /// <summary>
        /// Power counterpart of UpdateCruiseInstructions. Each selected output whose mode differs
        /// leaves its single power instruction, which is removed if empty. For High or Low it then
        /// joins an instruction with the same rules or a new one. Outputs in no single instruction
        /// go to the device's rule-free instruction.
        /// </summary>
        public static void UpdatePowerInstructions(InputViewModel activeInputViewModel, PowerMode powerMode, ObservableCollection<IOutputViewModel> selectedIOutputs, ObservableCollection<IOutputViewModel> iOutputViewModels)
        {
            foreach (IOutputViewModel iOutputViewModel in selectedIOutputs)
            {
                LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

                // Outputs already in the requested power mode are skipped.
                if (iOutputViewModel.PowerMode != powerMode)
                {
                    // The lookup uses the old PowerMode, because the property is updated only at
                    // the end.
                    int index = GetPowerInstructionIndex(activeInputViewModel, iOutputViewModel);

                    if (index == -1)
                    {
                        // For PowerMode.None this helper adds nothing, so only the property
                        // changes.
                        CreateOrUpdateRuleFreePowerInstruction(activeInputViewModel, iOutputViewModel, powerMode);
                    }
                    else
                    {
                        IPowerInstruction instruction = activeInputViewModel.ActiveStateViewModel.Instructions[index] as IPowerInstruction;
                        instruction.SetBit(iOutputViewModel.BitmapIndex, false);
                        if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                        {
                            instruction.SetBit(lightheadViewModel.DualPortIndex, false);
                        }

                        Collection<InstructionBase> rules = activeInputViewModel.ActiveStateViewModel.State.GetRulesCopy(index);

                        // The rules were copied just above, before this check may remove the
                        // instruction.
                        bool instructionHasAnyBitsSet = new BitArray(instruction.Bitmap.ToArray()).Cast<bool>().Contains(true);

                        if (!instructionHasAnyBitsSet)
                        {
                            activeInputViewModel.ActiveStateViewModel.State.RemoveRulesAndInstruction(index);
                        }

                        // With None the output is left in no power instruction.
                        if (powerMode != PowerMode.None)
                        {
                            int matchingIndex = FindMatchingPowerConstrainedInstructionIndex(activeInputViewModel, rules, iOutputViewModel, powerMode);

                            if (matchingIndex == -1)
                            {
                                CreateNewPowerInstruction(activeInputViewModel, rules, iOutputViewModel, powerMode);
                            }
                            else
                            {
                                instruction = activeInputViewModel.ActiveStateViewModel.Instructions[matchingIndex] as IPowerInstruction;
                                instruction.SetBit(iOutputViewModel.BitmapIndex, true);
                                if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                                {
                                    instruction.SetBit(lightheadViewModel.DualPortIndex, true);
                                }
                            }
                        }
                    }

                    // Set after the instruction work, so earlier lookups used the previous mode.
                    iOutputViewModel.PowerMode = powerMode;
                }
            }

            // HasPowerRule is refreshed for all outputs once.
            ParsePowerRuleInstructions(activeInputViewModel, iOutputViewModels);
        }

        /// <summary>
        /// Moves one output from the power instruction at index to one of the same mode whose rules
        /// equal newRules. An emptied source instruction is removed, and a new instruction with
        /// cloned rules is created when none matches.
        /// </summary>
        private static void UpdatePowerRuleInstructions(InputViewModel activeInputViewModel, IOutputViewModel iOutputViewModel, int index, Collection<InstructionBase> newRules)
        {
            LightheadViewModel lightheadViewModel = iOutputViewModel as LightheadViewModel;

            Collection<InstructionBase> rules = new Collection<InstructionBase>();

            foreach (InstructionBase instruction in newRules)
            {
                rules.Add(instruction.Clone() as InstructionBase);
            }

            // index must point at a HighPower or LowPower instruction, as found by
            // GetPowerInstructionIndex.
            IPowerInstruction origInstruction = activeInputViewModel.ActiveStateViewModel.Instructions[index] as IPowerInstruction;

            origInstruction.SetBit(iOutputViewModel.BitmapIndex, false);
            if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
            {
                origInstruction.SetBit(lightheadViewModel.DualPortIndex, false);
            }

            bool rulesActive = new BitArray(origInstruction.Bitmap.ToArray()).Cast<bool>().Contains(true);

            if (!rulesActive)
            {
                activeInputViewModel.ActiveStateViewModel.State.RemoveRulesAndInstruction(index);
            }

            // Matching uses the output's unchanged PowerMode, so the target is of the same kind as
            // the source.
            int matchingIndex = FindMatchingPowerConstrainedInstructionIndex(activeInputViewModel, rules, iOutputViewModel);

            if (matchingIndex == -1)
            {
                CreateNewPowerInstruction(activeInputViewModel, rules, iOutputViewModel);
            }
            else
            {
                IPowerInstruction matchedInstruction = activeInputViewModel.ActiveStateViewModel.Instructions[matchingIndex] as IPowerInstruction;
                matchedInstruction.SetBit(iOutputViewModel.BitmapIndex, true);
                if (lightheadViewModel != null && lightheadViewModel.DualPortLightTypeCollection.Contains(lightheadViewModel.LightingType))
                {
                    matchedInstruction.SetBit(lightheadViewModel.DualPortIndex, true);
                }
            }
        }

        #endregion Instruction Updates

        #endregion Private Methods
    }
}
