/*
 * Backs a tone-selection view by reading tone and override instructions from the owner's active
 * input and from the fixed inputs 25, 26 and 27. It exposes them as bindable names and modes, and
 * writes user changes back as instructions on the controller configuration. Each time the owner
 * reports a new ActiveInputViewModel, ParseToneInstructions reloads the backing fields directly,
 * without going through the setters. Setters go the other way: they first call an Update method
 * that edits instructions, and only then store the new value and raise PropertyChanged. What is
 * offered, shown and written depends on the macro of the active input.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls.Primitives;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Siren;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.Core.ViewModel;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// Holds a subscription to the owner's PropertyChanged event for its whole life; Dispose
    /// removes it.
    /// </summary>
    public class TonesColumnViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Requires a non-null owner. The configuration is read from it once here and kept, while
        /// ActiveInputViewModel is fetched from the owner on every access.
        /// </summary>
        public TonesColumnViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            // This subscription is what makes ParseToneInstructions run whenever the owner's
            // active input changes.
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Adds set instructions for inputs 25 and 26 with value 0 to state 0 of the given input.
        /// Byte.MaxValue is the value GetMacroLocation gives when the macro has no input, so then
        /// nothing is touched. Only the Momentary branch of UpdateManualOverrideMode adds these;
        /// the other modes remove them through the matching Remove method.
        /// </summary>
        private void AddOffInstructionsToManualStateZero(byte manualLocation)
        {
            if (!manualLocation.Equals(Byte.MaxValue))
            {
                _configuration.Controller.Inputs[manualLocation].States[0].AddSetInstruction(25, 0);
                _configuration.Controller.Inputs[manualLocation].States[0].AddSetInstruction(26, 0);
            }
        }

        /// <summary>
        /// Adds the same instructions as AddOffInstructionsToManualStateZero, but on the input
        /// carrying the HornRing macro, so in Momentary mode both inputs carry them together.
        /// </summary>
        private void AddOffInstructionsToHornRingStateZero(byte hornRingLocation)
        {
            if (!hornRingLocation.Equals(Byte.MaxValue))
            {
                _configuration.Controller.Inputs[hornRingLocation].States[0].AddSetInstruction(25, 0);
                _configuration.Controller.Inputs[hornRingLocation].States[0].AddSetInstruction(26, 0);
            }
        }

        /// <summary>
        /// Gives the three override inputs their tones in state 1: overrideTone 12 on input 25,
        /// airHornTone 10 on input 26, and nonSpecificTone on input 27. UpdateManualOverrideMode
        /// calls this only when leaving OverrideMode.None, and before it sets input modes, because
        /// the InputMode overload checks input 25 for a tone instruction and falls back to None if
        /// there is none.
        /// </summary>
        private void AddToneInstructionsToOverrides(byte manualLocation)
        {
            byte overrideTone = 12;
            byte airHornTone = 10;
            byte nonSpecificTone = 1;

            _configuration.Controller.Inputs[25].States[1].UpdateToneInstruction(overrideTone);
            _configuration.Controller.Inputs[26].States[1].UpdateToneInstruction(airHornTone);

            // With nonSpecificTone at 1, input 27 gets an override tone instruction rather than a
            // plain one. The manual input's state 0 also gets a set instruction for input 27 with
            // value 0, matching the tone-index-1 path of UpdateOverrideToneInstruction for
            // Impulse.
            if (nonSpecificTone == 1)
            {
                if (!manualLocation.Equals(Byte.MaxValue))
                {
                    _configuration.Controller.Inputs[manualLocation].States[0].AddSetInstruction(27, 0);
                }

                _configuration.Controller.Inputs[27].States[1].AddOverrideToneInstruction(nonSpecificTone);
            }
            else
            {
                _configuration.Controller.Inputs[27].States[1].UpdateToneInstruction(nonSpecificTone);
            }
        }

        /// <summary>
        /// Builds the list offered for SirenTone from the controller's SirenSequences, chosen by
        /// the active input's macro. For example, Impulse offers sequences 10, 4 and 9 in that
        /// order, and SirenInactive and HornRing offer the same four. A macro not listed gets only
        /// sequence 0.
        /// </summary>
        private SirenSequenceCollection GetAvailableSequences()
        {
            SirenSequenceCollection availableSequences = new SirenSequenceCollection();

            switch (ActiveInputViewModel.Input.GetMacro())
            {
                case Macro.ControlMessaging:
                    availableSequences.Add(_configuration.Controller.SirenSequences[1]);
                    break;
                case Macro.SirenSelect:
                    // SirenSelect returns the controller's own SirenSequences object in place of
                    // the new collection, so the full list is offered.
                    availableSequences = _configuration.Controller.SirenSequences;
                    break;
                case Macro.FourToneCycle:
                    availableSequences.Add(_configuration.Controller.SirenSequences[13]);
                    break;
                case Macro.Ascending:
                    availableSequences.Add(_configuration.Controller.SirenSequences[11]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[2]);
                    break;
                case Macro.Descending:
                    availableSequences.Add(_configuration.Controller.SirenSequences[12]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[3]);
                    break;
                case Macro.Impulse:
                    availableSequences.Add(_configuration.Controller.SirenSequences[10]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[4]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[9]);
                    break;
                case Macro.SirenInactive:
                    availableSequences.Add(_configuration.Controller.SirenSequences[1]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[6]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[5]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[9]);
                    break;
                case Macro.HornRing:
                    availableSequences.Add(_configuration.Controller.SirenSequences[1]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[6]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[5]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[9]);
                    break;
                default:
                    availableSequences.Add(_configuration.Controller.SirenSequences[0]);
                    break;
            }

            return availableSequences;
        }

        /// <summary>
        /// Builds the list offered for OverrideTone. Only Ascending, Descending and Impulse get
        /// real choices; these are the same macros for which GetOverrideToneVisibility shows the
        /// control and UpdateOverrideToneInstruction writes anything. Every other macro gets just
        /// sequence 0.
        /// </summary>
        private SirenSequenceCollection GetAvailableOverrideSequences()
        {
            SirenSequenceCollection availableSequences = new SirenSequenceCollection();

            switch (ActiveInputViewModel.Input.GetMacro())
            {
                case Macro.Ascending:
                    availableSequences.Add(_configuration.Controller.SirenSequences[12]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[3]);
                    break;
                case Macro.Descending:
                    availableSequences.Add(_configuration.Controller.SirenSequences[10]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[4]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[9]);
                    break;
                case Macro.Impulse:
                    availableSequences.Add(_configuration.Controller.SirenSequences[1]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[6]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[5]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[9]);
                    availableSequences.Add(_configuration.Controller.SirenSequences[10]);
                    break;
                default:
                    availableSequences.Add(_configuration.Controller.SirenSequences[0]);
                    break;
            }

            return availableSequences;
        }

        /// <summary>
        /// Shows the override-tone control only for the three macros whose override tone is kept on
        /// input 25, 26 or 27.
        /// </summary>
        private Visibility GetOverrideToneVisibility()
        {
            Macro currentMacro = ActiveInputViewModel.Input.GetMacro();

            switch (currentMacro)
            {
                case Macro.Ascending:
                case Macro.Descending:
                case Macro.Impulse:
                    return Visibility.Visible;
                default:
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Override mode is editable only while the active input carries SirenInactive, the one
        /// macro for which ParseToneInstructions reads the mode from input 25.
        /// </summary>
        private Visibility GetOverrideModeVisibility()
        {
            Macro currentMacro = ActiveInputViewModel.Input.GetMacro();

            switch (currentMacro)
            {
                case Macro.SirenInactive:
                    return Visibility.Visible;
                default:
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads the active input's instructions and the override inputs into the backing fields,
        /// then raises change notifications for every tone-related property. Fields are assigned
        /// directly rather than through the setters, so reading adds or removes no instructions.
        /// Byte.MaxValue from any index lookup means no such instruction was found, and it shows as
        /// Strings.None.
        /// </summary>
        internal void ParseToneInstructions()
        {
            byte toneIndex = Byte.MaxValue;
            byte overrideIndex = Byte.MaxValue;
            Macro macro = ActiveInputViewModel.Input.GetMacro();

            // Cleared first, so only the SirenInactive case, through ParseCycleHandsfree, can set
            // it again.
            _cycleHandsFree = false;

            switch (macro)
            {
                // ControlMessaging keeps its tone as an override tone instruction, which is how
                // UpdateSirenToneInstruction writes it, so the override lookup is used here.
                case Macro.ControlMessaging:
                {
                    toneIndex = ActiveInputViewModel.Input.States[1].GetOverrideToneInstructionIndex();

                    _overrideMode = OverrideMode.None;
                    _overrideTone = Strings.None;
                    break;
                }
                // Ascending, Descending and Impulse read their override tone from state 1 of
                // inputs 25, 26 and 27 respectively, the inputs UpdateOverrideToneInstruction
                // writes to. These cases leave _overrideMode as it was.
                case Macro.Ascending:
                {
                    toneIndex = ActiveInputViewModel.Input.States[1].GetToneInstructionIndex();
                    overrideIndex = _configuration.Controller.Inputs[25].States[1].GetToneInstructionIndex();
                    _overrideTone = overrideIndex.Equals(Byte.MaxValue) ? Strings.None : _configuration.Controller.SirenSequences[overrideIndex].Name;

                    break;
                }
                case Macro.Descending:
                {
                    toneIndex = ActiveInputViewModel.Input.States[1].GetToneInstructionIndex();
                    overrideIndex = _configuration.Controller.Inputs[26].States[1].GetToneInstructionIndex();
                    _overrideTone = overrideIndex.Equals(Byte.MaxValue) ? Strings.None : _configuration.Controller.SirenSequences[overrideIndex].Name;

                    break;
                }
                case Macro.Impulse:
                {
                    toneIndex = ActiveInputViewModel.Input.States[1].GetToneInstructionIndex();
                    overrideIndex = _configuration.Controller.Inputs[27].States[1].GetToneInstructionIndex();

                    // Input 27 may hold either kind of instruction, since
                    // UpdateOverrideToneInstruction writes an override tone instruction for tone
                    // index 1 and a plain tone instruction otherwise. The plain one is tried
                    // first.
                    if (overrideIndex.Equals(Byte.MaxValue))
                    {
                        overrideIndex = _configuration.Controller.Inputs[27].States[1].GetOverrideToneInstructionIndex();
                    }

                    _overrideTone = overrideIndex.Equals(Byte.MaxValue) ? Strings.None : _configuration.Controller.SirenSequences[overrideIndex].Name;
                    break;
                }
                case Macro.SirenInactive:
                {
                    toneIndex = ActiveInputViewModel.Input.States[1].GetToneInstructionIndex();
                    // Input 25's mode goes through the InputMode overload, which maps it to an
                    // OverrideMode and also writes that mode back to inputs 25, 26 and 27. This is
                    // the one place where this read changes the configuration, and it leaves the
                    // three inputs aligned to input 25.
                    InputMode manualOverrideMode = _configuration.Controller.Inputs[25].InputMode;
                    UpdateManualOverrideMode(manualOverrideMode);
                    _overrideTone = Strings.None;
                    ParseCycleHandsfree();
                    break;
                }
                case Macro.HornRing:
                {
                    // Mirrors UpdateSirenToneInstruction, which keeps tone index 1 as an override
                    // tone instruction and other indexes as plain tone instructions. This case
                    // leaves _overrideMode and _overrideTone unchanged.
                    toneIndex = ActiveInputViewModel.Input.States[1].GetToneInstructionIndex();

                    if (toneIndex.Equals(Byte.MaxValue))
                    {
                        toneIndex = ActiveInputViewModel.Input.States[1].GetOverrideToneInstructionIndex();
                    }

                    break;
                }
                default:
                {
                    toneIndex = ActiveInputViewModel.Input.States[1].GetToneInstructionIndex();

                    _overrideMode = OverrideMode.None;
                    _overrideTone = Strings.None;
                    break;
                }
            }

            // For example, a tone index of 4 shows SirenSequences[4].Name, and Byte.MaxValue shows
            // Strings.None.
            _sirenTone = toneIndex.Equals(Byte.MaxValue) ? Strings.None : _configuration.Controller.SirenSequences[toneIndex].Name;
            // The mode control is enabled only when an override tone was found; an override tone
            // of Strings.None disables it.
            _overrideModeEnabled = _overrideTone != Strings.None;

            // These notifications are needed because the fields were written directly.
            // CycleHandsFree and the two visibility properties also change with the macro.
            OnPropertyChanged("CycleHandsFree");
            OnPropertyChanged("OverrideTone");
            OnPropertyChanged("OverrideToneVisibility");
            OnPropertyChanged("OverrideMode");
            OnPropertyChanged("OverrideModeEnabled");
            OnPropertyChanged("OverrideModeVisibility");
            OnPropertyChanged("SirenTone");
        }

        /// <summary>
        /// Undoes AddOffInstructionsToManualStateZero; used when the override mode becomes
        /// EightSecond, Toggle or None.
        /// </summary>
        private void RemoveOffInstructionsFromMaualStateZero(byte manualLocation)
        {
            if (!manualLocation.Equals(Byte.MaxValue))
            {
                _configuration.Controller.Inputs[manualLocation].States[0].RemoveSetInstruction(25, 0);
                _configuration.Controller.Inputs[manualLocation].States[0].RemoveSetInstruction(26, 0);
            }
        }

        /// <summary>
        /// Undoes AddOffInstructionsToHornRingStateZero under the same three modes.
        /// </summary>
        private void RemoveOffInstructionsFromHornRingStateZero(byte hornRingLocation)
        {
            if (!hornRingLocation.Equals(Byte.MaxValue))
            {
                _configuration.Controller.Inputs[hornRingLocation].States[0].RemoveSetInstruction(25, 0);
                _configuration.Controller.Inputs[hornRingLocation].States[0].RemoveSetInstruction(26, 0);
            }
        }

        /// <summary>
        /// Cycle hands-free reads as whether the SirenInactive input's state 1 has an activate
        /// instruction for 23, the instruction UpdateCycleHandsfreeInstruction adds and removes.
        /// When no input carries SirenInactive, it reads as false.
        /// </summary>
        private void ParseCycleHandsfree()
        {
            byte inputLocation = _configuration.Controller.GetMacroLocation(Macro.SirenInactive);

            if (inputLocation.Equals(Byte.MaxValue))
            {
                _cycleHandsFree = false;
                return;
            }

            _cycleHandsFree = _configuration.Controller.Inputs[inputLocation].States[1].HasActivateInstruction(23);
        }

        /// <summary>
        /// Writes CycleHandsFree to the SirenInactive input's state 1. It does nothing when there
        /// is no FourToneSecure input, because the if instruction needs that input's location.
        /// Turning it on adds an if instruction on the secure input's state 1 followed by an
        /// activate instruction for 23; turning it off removes only the activate instruction.
        /// </summary>
        private void UpdateCycleHandsfreeInstruction(Boolean value)
        {
            byte secureLocation = _configuration.Controller.GetMacroLocation(Macro.FourToneSecure);
            byte sirenInactiveLocation = _configuration.Controller.GetMacroLocation((Macro.SirenInactive));

            if (secureLocation.Equals(Byte.MaxValue))
            {
                return;
            }

            if (value)
            {
                _configuration.Controller.Inputs[sirenInactiveLocation].States[1].AddIfInstruction(secureLocation, 1);
                _configuration.Controller.Inputs[sirenInactiveLocation].States[1].AddActivateInstruction(23);
            }
            else
            {
                _configuration.Controller.Inputs[sirenInactiveLocation].States[1].RemoveActivateInstruction(23);
            }
        }

        /// <summary>
        /// Applies an override mode chosen in the view. Tones are added to the override inputs only
        /// when coming from None, because the other modes already have them. Momentary adds the off
        /// instructions to the SirenInactive and HornRing inputs' state 0, while EightSecond and
        /// Toggle remove them. Each mode then sets the input mode of 25, 26 and 27 through the
        /// InputMode overload, after the tones are in place for its input 25 check.
        /// </summary>
        private void UpdateManualOverrideMode(OverrideMode newMode, OverrideMode oldMode)
        {
            byte sirenInactiveLocation = _configuration.Controller.GetMacroLocation(Macro.SirenInactive);
            byte hornRingLocation = _configuration.Controller.GetMacroLocation(Macro.HornRing);

            switch (newMode)
            {
                case OverrideMode.EightSecond:
                    if (oldMode.Equals(OverrideMode.None))
                    {
                        AddToneInstructionsToOverrides(sirenInactiveLocation);
                    }
                    RemoveOffInstructionsFromMaualStateZero(sirenInactiveLocation);
                    RemoveOffInstructionsFromHornRingStateZero(hornRingLocation);
                    UpdateManualOverrideMode(InputMode.EightSecond);

                    break;
                case OverrideMode.Momentary:
                    if (oldMode.Equals(OverrideMode.None))
                    {
                        AddToneInstructionsToOverrides(sirenInactiveLocation);
                    }

                    AddOffInstructionsToManualStateZero(sirenInactiveLocation);
                    AddOffInstructionsToHornRingStateZero(hornRingLocation);
                    UpdateManualOverrideMode(InputMode.Momentary);

                    break;
                case OverrideMode.Toggle:
                    if (oldMode.Equals(OverrideMode.None))
                    {
                        AddToneInstructionsToOverrides(sirenInactiveLocation);
                    }

                    RemoveOffInstructionsFromMaualStateZero(sirenInactiveLocation);
                    RemoveOffInstructionsFromHornRingStateZero(hornRingLocation);
                    UpdateManualOverrideMode(InputMode.Latching);
                    break;
                // None strips everything the other modes and AddToneInstructionsToOverrides added:
                // the off instructions, the set instruction for input 27 with value 0, and the
                // tone and override tone instructions on inputs 25, 26 and 27. The inputs are left
                // in Momentary mode; the mode is set while input 25 still has its tone, and the
                // setter then stores None.
                case OverrideMode.None:
                    RemoveOffInstructionsFromMaualStateZero(sirenInactiveLocation);
                    RemoveOffInstructionsFromHornRingStateZero(hornRingLocation);
                    _configuration.Controller.Inputs[sirenInactiveLocation].States[0].RemoveSetInstruction(27, 0);
                    UpdateManualOverrideMode(InputMode.Momentary);

                    _configuration.Controller.Inputs[25].States[1].RemoveToneInstruction(_configuration.Controller.Inputs[25].GetMacro());
                    _configuration.Controller.Inputs[26].States[1].RemoveToneInstruction(_configuration.Controller.Inputs[26].GetMacro());
                    _configuration.Controller.Inputs[27].States[1].RemoveToneInstruction(_configuration.Controller.Inputs[27].GetMacro());
                    _configuration.Controller.Inputs[27].States[1].RemoveOverrideToneInstruction(_configuration.Controller.Inputs[27].GetMacro());
                    break;
            }
        }

        /// <summary>
        /// Maps an InputMode to its OverrideMode: Latching becomes Toggle, and Continuous or any
        /// unknown mode becomes None. It forces None when input 25's state 1 has no tone
        /// instruction, then gives inputs 25, 26 and 27 the same input mode. When the OverrideMode
        /// setter is the caller, the setter assigns _overrideMode afterwards, so the value set here
        /// lasts only when ParseToneInstructions is the caller.
        /// </summary>
        private void UpdateManualOverrideMode(InputMode mode)
        {
            switch (mode)
            {
                case InputMode.Latching:
                    _overrideMode = OverrideMode.Toggle;
                    break;
                case InputMode.Momentary:
                    _overrideMode = OverrideMode.Momentary;
                    break;
                case InputMode.EightSecond:
                    _overrideMode = OverrideMode.EightSecond;
                    break;
                case InputMode.Continuous:
                default:
                    _overrideMode = OverrideMode.None;
                    break;
            }

            if (_configuration.Controller.Inputs[25].States[1].GetToneInstructionIndex().Equals(Byte.MaxValue))
            {
                _overrideMode = OverrideMode.None;
            }

            _configuration.Controller.Inputs[25].InputMode = mode;
            _configuration.Controller.Inputs[26].InputMode = mode;
            _configuration.Controller.Inputs[27].InputMode = mode;
        }

        /// <summary>
        /// Writes the chosen siren tone to state 1 of the active input. GetSirenToneIndex turns the
        /// name into an index; an index of 0 removes the tone instruction and does nothing else. A
        /// null or empty name throws, although the SirenTone setter already filters out null.
        /// </summary>
        private void UpdateSirenToneInstruction(String sirenTone)
        {
            if (String.IsNullOrEmpty(sirenTone))
            {
                throw new ArgumentNullException(Strings.SirenToneParameter);
            }

            byte sirenToneIndex = _configuration.Controller.GetSirenToneIndex(sirenTone);
            // When a FourToneSecure input exists, SirenInactive and HornRing tones are preceded by
            // an if instruction on that input's state 0.
            byte safeLocation = _configuration.Controller.GetMacroLocation(Macro.FourToneSecure);
            Macro macro = ActiveInputViewModel.Input.GetMacro();

            if (sirenToneIndex.Equals(0))
            {
                ActiveInputViewModel.Input.States[1].RemoveToneInstruction(macro);
                return;
            }

            switch (macro)
            {
                case Macro.ControlMessaging:
                {
                    ActiveInputViewModel.Input.States[1].UpdateOverrideToneInstruction(sirenToneIndex);
                    break;
                }
                case Macro.SirenInactive:
                {
                    if (!safeLocation.Equals(Byte.MaxValue))
                    {
                        ActiveInputViewModel.Input.States[1].AddIfInstruction(safeLocation, 0);
                    }

                    ActiveInputViewModel.Input.States[1].UpdateToneInstruction(sirenToneIndex);
                    break;
                }
                // HornRing keeps tone index 1 as an override tone instruction and any other index
                // as a plain tone instruction. It removes the other kind first, so only one
                // remains; ParseToneInstructions reads them back plain first.
                case Macro.HornRing:
                {
                    if (sirenToneIndex.Equals(1))
                    {
                        ActiveInputViewModel.Input.States[1].RemoveToneInstruction(macro);
                        if (!safeLocation.Equals(Byte.MaxValue))
                        {
                            ActiveInputViewModel.Input.States[1].AddIfInstruction(safeLocation, 0);
                        }
                        ActiveInputViewModel.Input.States[1].AddOverrideToneInstruction(sirenToneIndex);
                    }
                    else
                    {
                        ActiveInputViewModel.Input.States[1].RemoveOverrideToneInstruction(ActiveInputViewModel.Input.GetMacro());
                        if (!safeLocation.Equals(Byte.MaxValue))
                        {
                            ActiveInputViewModel.Input.States[1].AddIfInstruction(safeLocation, 0);
                        }
                        ActiveInputViewModel.Input.States[1].AddToneInstruction(sirenToneIndex);
                    }
                    break;
                }
                default:
                {
                    ActiveInputViewModel.Input.States[1].UpdateToneInstruction(sirenToneIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the override tone for the active input's macro to input 25, 26 or 27. Macros
        /// other than Ascending, Descending and Impulse fall through the switch with no change,
        /// although the OverrideTone setter still stores the name. Unlike
        /// UpdateSirenToneInstruction, an index of 0 is passed on as it is.
        /// </summary>
        private void UpdateOverrideToneInstruction(String sirenTone)
        {
            if (String.IsNullOrEmpty(sirenTone))
            {
                throw new ArgumentNullException(Strings.SirenToneParameter);
            }

            byte toneIndex = _configuration.Controller.GetSirenToneIndex(sirenTone);
            Macro macro = ActiveInputViewModel.Input.GetMacro();

            switch (macro)
            {
                case Macro.Ascending:
                {
                    _configuration.Controller.Inputs[25].States[1].UpdateToneInstruction(toneIndex);
                    break;
                }
                case Macro.Descending:
                {
                    _configuration.Controller.Inputs[26].States[1].UpdateToneInstruction(toneIndex);
                    break;
                }
                case Macro.Impulse:
                {
                    byte sirenInactiveLocation = _configuration.Controller.GetMacroLocation(Macro.SirenInactive);

                    // Tone index 1 is kept on input 27 as an override tone instruction, together
                    // with a set instruction for input 27 with value 0 on the SirenInactive
                    // input's state 0. Any other index swaps both back to a plain tone
                    // instruction. Each branch removes the other kind first, so input 27 holds
                    // just one.
                    if (toneIndex.Equals(1))
                    {
                        if (!sirenInactiveLocation.Equals(Byte.MaxValue))
                        {
                            _configuration.Controller.Inputs[sirenInactiveLocation].States[0].AddSetInstruction(27, 0);
                        }
                        _configuration.Controller.Inputs[27].States[1].RemoveToneInstruction(_configuration.Controller.Inputs[27].GetMacro());
                        _configuration.Controller.Inputs[27].States[1].UpdateOverrideToneInstruction(toneIndex);
                    }
                    else
                    {
                        if (!sirenInactiveLocation.Equals(Byte.MaxValue))
                        {
                            _configuration.Controller.Inputs[sirenInactiveLocation].States[0].RemoveSetInstruction(27, 0);
                        }
                        _configuration.Controller.Inputs[27].States[1].RemoveOverrideToneInstruction(_configuration.Controller.Inputs[27].GetMacro());
                        _configuration.Controller.Inputs[27].States[1].UpdateToneInstruction(toneIndex);

                    }

                    break;
                }
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Only a change of active input matters here: the derived properties are re-announced, and
        /// ParseToneInstructions reloads the fields from the new input.
        /// </summary>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
                OnPropertyChanged("AvailableSequences");
                OnPropertyChanged("AvailableOverrideSequences");
                OnPropertyChanged("ToneSelectionText");
                ParseToneInstructions();
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// Removes the owner subscription so the owner no longer calls into this object. _disposed
        /// makes later calls skip the unsubscribe, and the base Dispose runs on every call.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                    {
                        _owner.PropertyChanged -= owner_PropertyChanged;
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Taken from the owner once in the constructor.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        private Boolean _disposed;
        private ProgramViewModel _owner;
        private Boolean _cycleHandsFree;
        private OverrideMode _overrideMode;
        /// <summary>
        /// Derived from _overrideTone in ParseToneInstructions; the setter changes only this flag.
        /// </summary>
        private Boolean _overrideModeEnabled;
        /// <summary>
        /// _overrideTone and _sirenTone hold a sequence name or Strings.None.
        /// </summary>
        private String _overrideTone;
        private String _sirenTone;

        #endregion

        #region Properties

        /// <summary>
        /// Read through the owner on every access, so it follows the owner's current selection.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// Rebuilt on each get, so the view sees a new list only when PropertyChanged is raised for
        /// it.
        /// </summary>
        public SirenSequenceCollection AvailableOverrideSequences
        {
            get { return GetAvailableOverrideSequences(); }
        }

        public SirenSequenceCollection AvailableSequences
        {
            get { return GetAvailableSequences(); }
        }

        /// <summary>
        /// The instruction is written before the field changes, so if
        /// UpdateCycleHandsfreeInstruction throws, the field keeps its old value.
        /// </summary>
        public Boolean CycleHandsFree
        {
            get { return _cycleHandsFree; }
            set
            {
                if (value == _cycleHandsFree)
                {
                    return;
                }

                UpdateCycleHandsfreeInstruction(value);
                _cycleHandsFree = value;
                OnPropertyChanged("CycleHandsFree");
            }
        }

        /// <summary>
        /// Passes the old mode so UpdateManualOverrideMode knows whether override tones must be
        /// added; the assignment after the call decides the stored value.
        /// </summary>
        public OverrideMode OverrideMode
        {
            get { return _overrideMode; }
            set
            {
                if (value == _overrideMode)
                {
                    return;
                }

                UpdateManualOverrideMode(value, _overrideMode);
                _overrideMode = value;
                OnPropertyChanged("OverrideMode");
            }
        }

        /// <summary>
        /// A flag for the view only; setting it writes no instructions.
        /// </summary>
        public Boolean OverrideModeEnabled
        {
            get { return _overrideModeEnabled; }
            set
            {
                if (value == _overrideModeEnabled)
                {
                    return;
                }

                _overrideModeEnabled = value;
                OnPropertyChanged("OverrideModeEnabled");
            }
        }

        public Visibility OverrideModeVisibility
        {
            get { return GetOverrideModeVisibility(); }
        }

        /// <summary>
        /// Null is ignored, so a cleared selection in a bound list changes nothing. An equal name
        /// is also skipped, which avoids rewriting instructions.
        /// </summary>
        public String OverrideTone
        {
            get { return _overrideTone; }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (value == _overrideTone)
                {
                    return;
                }

                UpdateOverrideToneInstruction(value);
                _overrideTone = value;
                OnPropertyChanged("OverrideTone");
            }
        }

        public Visibility OverrideToneVisibility
        {
            get { return GetOverrideToneVisibility(); }
        }
        
        /// <summary>
        /// Same guards as OverrideTone. An empty string passes them and makes
        /// UpdateSirenToneInstruction throw before the field changes.
        /// </summary>
        public String SirenTone
        {
            get { return _sirenTone; }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (value == _sirenTone)
                {
                    return;
                }

                UpdateSirenToneInstruction(value);
                _sirenTone = value;
                OnPropertyChanged("SirenTone");
            }
        }

        /// <summary>
        /// Heading text chosen by macro. SirenInactive and HornRing share one heading, matching the
        /// four sequences they share in GetAvailableSequences.
        /// </summary>
        public String ToneSelectionText
        {
            get
            {
                if (ActiveInputViewModel.Input.GetMacro().Equals(Macro.SirenInactive) ||
                    ActiveInputViewModel.Input.GetMacro().Equals(Macro.HornRing))
                {
                    return "Siren Inactive Tone Selection";
                }
                
                return "Tone Selection";
            }
        }

        #endregion
    }
}
