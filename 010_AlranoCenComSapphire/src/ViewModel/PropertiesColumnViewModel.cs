/*
 * Backs the properties panel for whichever input the owning ProgramViewModel has made active.
 * Plain settings such as enabled state, input mode and electrical connection pass straight through
 * to the active input. The cancel, flash, pause and activity-tone options are cached in fields and
 * stored as set, tone or activity-tone instructions. When the owner reports a new
 * ActiveInputViewModel, ParseInstructions rebuilds the cached fields from the input's States[1]
 * and re-raises the input-dependent properties. The cancel, flash-option and pause setters can
 * then ask the owner's ButtonsColumnViewModel to re-parse so that column stays in step. The owner
 * must have an active input before any input-dependent property is read.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.Core.ViewModel;
using Alrano.CenCom.Sapphire.Enums;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    public class PropertiesColumnViewModel : ViewModelBase
    {
        /// <summary>
        /// Taken from the owner once in the constructor. Its Controller supplies macro locations
        /// and the controller-wide standby-mute flag.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        private bool _disposed;
        /// <summary>
        /// Source of the active input. Its PropertyChanged is subscribed in the constructor and
        /// released in Dispose.
        /// </summary>
        private ProgramViewModel _owner;
        /// <summary>
        /// The cancel, flash, pause and tone fields are caches filled by ParseInstructions and kept
        /// in step by their setters; a get does not read them back from the input.
        /// </summary>
        private bool _cancelDirection;
        private bool _cancelFlash;
        /// <summary>
        /// Starts at the none option until the first parse.
        /// </summary>
        private string _selectedFlashOption = Strings.FlashOptionNone;
        private bool _pauseSiren;
        private bool _playActivityTone;

        /// <summary>
        /// Read through to the owner on every access, so it follows the owner as soon as it
        /// switches inputs.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get
            {
                return _owner.ActiveInputViewModel;
            }
        }

        public Collection<string> AvailableFlashOptions
        {
            get
            {
                // byte.MaxValue is treated as the macro having no location, and then only the none
                // option is offered. A new collection is built on every read.
                byte loc = _configuration.Controller.GetMacroLocation(Macro.TrafficFlash);

                if (loc.Equals(byte.MaxValue))
                {
                    return new Collection<string>
                           {
                                   Strings.FlashOptionNone
                           };
                }
                return new Collection<string>
                       {
                               Strings.FlashOptionNone, 
                               Strings.FlashOptionOne,
                               Strings.FlashOptionTwo,
                               Strings.FlashOptionThree
                       };
            }
        }

        public bool CancelDirection
        {
            get
            {
                return _cancelDirection;
            }

            set
            {
                if (value == _cancelDirection)
                {
                    return;
                }

                // Instructions are rewritten before the field is stored, so if that update throws,
                // the cached value and the notification stay unchanged.
                UpdateCancelDirectionInstructions(value);

                _cancelDirection = value;
                OnPropertyChanged("CancelDirection");
            }
        }

        public bool CancelFlash
        {
            get
            {
                return _cancelFlash;
            }

            set
            {
                if (value == _cancelFlash)
                {
                    return;
                }

                UpdateCancelFlashInstructions(value);

                _cancelFlash = value;
                OnPropertyChanged("CancelFlash");
            }
        }

        public Visibility CancelDirectionVisibility
        {
            get
            {
                // Only the four traffic inputs show the cancel-direction option.
                switch (ActiveInputViewModel.PhysicalId)
                {
                    case InputIndices.Traffic:
                    case InputIndices.Traffic1:
                    case InputIndices.Traffic2:
                    case InputIndices.Traffic3:
                        return Visibility.Visible;

                    default:
                        return Visibility.Collapsed;
                        
                }
            }
        }

        public Visibility CancelFlashVisibility
        {
            get
            {
                if (!ActiveInputViewModel.PhysicalId.Equals(InputIndices.FlashSwitch))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public ActivationType ElectricalConnection
        {
            get
            {
                return ActiveInputViewModel.Input.ActivationType;
            }

            set
            {
                // These pass-through setters write straight to the active input's model, with no
                // instruction bookkeeping and no re-parse.
                if(value==ActiveInputViewModel.Input.ActivationType)
                {
                    return;
                }

                ActiveInputViewModel.Input.ActivationType = value;
                OnPropertyChanged("ElectricalConnection");
            }
        }

        public Visibility ElectricalConnectionVisibility
        {
            get
            {
                return GetElectricalConnectionVisibility();
            }
        }

        public Visibility FlashOptionsVisibility
        {
            get
            {
                return GetFlashOptionsVisibility();
            }
        }

        public InputMode InputMode
        {
            get
            {
                return ActiveInputViewModel.Input.InputMode;
            }

            set
            {
                if(value==ActiveInputViewModel.Input.InputMode)
                {
                    return;
                }

                ActiveInputViewModel.Input.InputMode = value;
                OnPropertyChanged("InputMode");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return ActiveInputViewModel.Input.Enabled;
            }

            set
            {
                if (value == ActiveInputViewModel.Input.Enabled)
                {
                    return;
                }
                ActiveInputViewModel.Input.Enabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool PauseSiren
        {
            get
            {
                return _pauseSiren;
            }

            set
            {
                if (value == _pauseSiren)
                {
                    return;
                }

                UpdatePauseSirenInstructions(value);
                
                _pauseSiren = value;
                OnPropertyChanged("PauseSiren");
            }
        }

        public Visibility PauseSirenVisibility
        {
            get
            {
                // Shown only when the physical input is ParkKill and it still carries the ParkKill
                // macro; both conditions must hold.
                if (!ActiveInputViewModel.PhysicalId.Equals(InputIndices.ParkKill) || ActiveInputViewModel.Input.GetMacro()!=Macro.ParkKill)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool PlayActivityTone
        {
            get
            {
                return _playActivityTone;
            }

            set
            {
                if (value == _playActivityTone)
                {
                    return;
                }

                UpdateActivityToneInstructions(value);
                
                _playActivityTone = value;
                OnPropertyChanged("PlayActivityTone");
            }
        }

        public String SelectedFlashOption
        {
            get
            {
                return _selectedFlashOption;
            }

            set
            {
                // A null value is ignored, leaving both the cached option and the instructions as
                // they are.
                if (value == null)
                {
                    return;
                }

                if (value == _selectedFlashOption)
                {
                    return;
                }

                UpdateFlashOptionInstructions(value);

                _selectedFlashOption = value;
                OnPropertyChanged("SelectedFlashOption");
            }
        }

        public bool StandbyMuteEnabled
        {
            get
            {
                // This setting lives on the controller rather than on the active input, so all
                // inputs share it.
                return _configuration.Controller.StandbyMute;
            }

            set
            {
                if (value == _configuration.Controller.StandbyMute)
                {
                    return;
                }

                // Controller instructions are updated before the flag is flipped.
                UpdateStandbyMuteEnabled(value);
                _configuration.Controller.StandbyMute = value;
                OnPropertyChanged("StandbyMuteEnabled");
            }
        }

        public Visibility StandbyMuteVisibility
        {
            get
            {
                // Depends on the macro rather than the physical input, so any input mapped to
                // Standby shows the option.
                if(ActiveInputViewModel.Input.GetMacro()!=Macro.Standby)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool SwitchPropertiesEnabled
        {
            get
            {
                return GetSwitchPropertiesEnabled();
            }
        }

        public Visibility SwitchPropertiesVisibility
        {
            get
            {
                return GetSwitchPropertiesVisibility();
            }
        }

        /// <summary>
        /// Nothing is parsed here. The cached options keep their defaults until the owner next
        /// raises a change for ActiveInputViewModel.
        /// </summary>
        public PropertiesColumnViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
        }

        private Visibility GetElectricalConnectionVisibility()
        {
            // Only the two flash inputs and the first two park-kill inputs expose the electrical
            // connection choice.
            switch (ActiveInputViewModel.PhysicalId)
            {
                case InputIndices.FlashLeft:
                case InputIndices.FlashRight:
                case InputIndices.ParkKill:
                case InputIndices.ParkKill1:
                    return Visibility.Visible;
                
                default:
                    return Visibility.Collapsed;
            }
        }

        private Visibility GetFlashOptionsVisibility()
        {
            switch (ActiveInputViewModel.PhysicalId)
            {
                case InputIndices.Traffic1:
                case InputIndices.Traffic2:
                case InputIndices.Traffic3:
                    return Visibility.Visible;

                case InputIndices.ParkKill:
                    // The ParkKill input shows flash options only once a macro other than Blank is
                    // assigned.
                    return ActiveInputViewModel.Input.GetMacro() == Macro.Blank ? Visibility.Collapsed : Visibility.Visible;

                default:
                    return Visibility.Collapsed;
            }
        }

        private bool GetSwitchPropertiesEnabled()
        {

            // For ParkKill and ParkKill1, the switch properties are editable only while the macro
            // is Blank. For any other input they are editable unless the macro is one of those
            // listed. For example, Wail gives false and Slide1 gives true.
            switch (ActiveInputViewModel.PhysicalId)
            {
                
                case InputIndices.ParkKill:
                case InputIndices.ParkKill1:
                    return ActiveInputViewModel.Input.GetMacro()==Macro.Blank;                

                default:
                    switch(ActiveInputViewModel.Input.GetMacro())
                    {
                        case Macro.AirHorn:
                        case Macro.Gunlock2:
                        case Macro.Gunlock3:
                        case Macro.Gunlock4:
                        case Macro.HandsFree:
                        case Macro.Manual:
                        case Macro.Radio:
                        case Macro.Standby:
                        case Macro.Traffic:
                        case Macro.TrafficFlash:
                        case Macro.Tone3:
                        case Macro.Wail:
                        case Macro.Yelp:
                            return false;

                        default:
                            return true;
                    }
                    
            }
        }

        private Visibility GetSwitchPropertiesVisibility()
        {
            // Traffic inputs hide the switch properties, the reverse of CancelDirectionVisibility.
            switch (ActiveInputViewModel.PhysicalId)
            {
                case InputIndices.Traffic:
                case InputIndices.Traffic1:
                case InputIndices.Traffic2:
                case InputIndices.Traffic3:
                    return Visibility.Collapsed;

                default:
                    return Visibility.Visible;

            }
        }

        /// <summary>
        /// Rebuilds the cached options from the active input's States[1] by writing the fields
        /// directly, bypassing the setters, so no instructions are rewritten while loading. The
        /// final notification then refreshes the bindings.
        /// </summary>
        private void ParseInstructions()
        {
            byte trafficFlashLocation = _configuration.Controller.GetMacroLocation(Macro.TrafficFlash);
            byte trafficLocation = _configuration.Controller.GetMacroLocation(Macro.Traffic);

            // With no traffic-flash location, both flash options reset to their defaults.
            if (trafficFlashLocation.Equals(byte.MaxValue))
            {
                _selectedFlashOption = Strings.FlashOptionNone;
                _cancelFlash = false;
            }
            else
            {
                // Cancel-flash is read from value 0 only for the flash switch. For other inputs
                // the field keeps its previous value.
                if(ActiveInputViewModel.PhysicalId.Equals(InputIndices.FlashSwitch))
                {
                    _cancelFlash = ActiveInputViewModel.Input.States[1].HasSetInstruction(trafficFlashLocation, 0);
                }

                // Values 1, 2 and 3 are tested in that order and the first one present wins. For
                // example, if States[1] holds set instructions at the traffic-flash location with
                // values 2 and 3 but not 1, the option becomes two.
                if (ActiveInputViewModel.Input.States[1].HasSetInstruction(trafficFlashLocation, 1))
                {
                    _selectedFlashOption = Strings.FlashOptionOne;
                }
                else if (ActiveInputViewModel.Input.States[1].HasSetInstruction(trafficFlashLocation, 2))
                {
                    _selectedFlashOption = Strings.FlashOptionTwo;
                }
                else if (ActiveInputViewModel.Input.States[1].HasSetInstruction(trafficFlashLocation, 3))
                {
                    _selectedFlashOption = Strings.FlashOptionThree;
                }
                else
                {
                    _selectedFlashOption = Strings.FlashOptionNone;
                }
            }

            if (trafficLocation.Equals(byte.MaxValue))
            {   
                _cancelDirection = false;
            }
            else
            {
                // Cancel-direction is read only for slide-switch inputs, and other inputs leave
                // the field as it was.
                if (_configuration.Controller.IsSlideSwitchInput(ActiveInputViewModel.PhysicalId))
                {   
                    _cancelDirection = ActiveInputViewModel.Input.States[1].HasSetInstruction(trafficLocation, 0);
                }
            }

            // These two are read for every input, regardless of the locations found above.
            _playActivityTone = ActiveInputViewModel.Input.States[1].HasActivityToneInstruction();
            _pauseSiren = ActiveInputViewModel.Input.States[1].HasToneInstruction(0);
            ThrowAllOnPropertyChanged();
        }

        /// <summary>
        /// Raises a change for each input-dependent property, including the computed visibilities
        /// and the flash option list, so the panel re-reads the newly active input.
        /// </summary>
        private void ThrowAllOnPropertyChanged()
        {
            OnPropertyChanged("ActiveInputViewModel");
            OnPropertyChanged("AvailableFlashOptions");
            OnPropertyChanged("CancelDirection");
            OnPropertyChanged("CancelDirectionVisibility");
            OnPropertyChanged("CancelFlash");
            OnPropertyChanged("CancelFlashVisibility");
            OnPropertyChanged("ElectricalConnection");
            OnPropertyChanged("ElectricalConnectionVisibility");
            OnPropertyChanged("FlashOptionsVisibility");
            OnPropertyChanged("InputMode");
            OnPropertyChanged("IsEnabled");
            OnPropertyChanged("PauseSiren");
            OnPropertyChanged("PauseSirenVisibility");
            OnPropertyChanged("PlayActivityTone");
            OnPropertyChanged("SelectedFlashOption");
            OnPropertyChanged("StandbyMuteVisibility");
            OnPropertyChanged("SwitchPropertiesEnabled");
            OnPropertyChanged("SwitchPropertiesVisibility");
        }

        private void UpdateActivityToneInstructions(bool playActivityTone)
        {
            // Enabling adds an activity-tone instruction with the value 4000 to States[1];
            // disabling removes it.
            if (playActivityTone)
            {
                ActiveInputViewModel.Input.States[1].AddActivityToneInstruction(4000);
                return;
            }

            ActiveInputViewModel.Input.States[1].RemoveActivityToneInstruction();
        }

        private void UpdateCancelDirectionInstructions(bool value)
        {
            // Returns with no change and no re-parse when the traffic macro has no location.
            // Otherwise it adds or removes the set instruction with value 0 on the active state,
            // then re-parses the buttons column so it shows the change.
            byte loc = _configuration.Controller.GetMacroLocation(Macro.Traffic);

            if(loc.Equals(byte.MaxValue))
            {
                return;
            }

            if (value)
            {
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(loc, 0);
            }
            else
            {
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(loc, 0);
            }

            _owner.ButtonsColumnViewModel.ParseInstructions();
        }

        private void UpdateCancelFlashInstructions(bool value)
        {
            // Follows the same pattern as the cancel-direction update, keyed on the traffic-flash
            // macro location instead.
            byte loc = _configuration.Controller.GetMacroLocation(Macro.TrafficFlash);

            if (loc.Equals(byte.MaxValue))
            {
                return;
            }

            if (value)
            {
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(loc, 0);
            }
            else
            {
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(loc, 0);
            }

            _owner.ButtonsColumnViewModel.ParseInstructions();
        }

        private void UpdateFlashOptionInstructions(string option)
        {
            byte loc = _configuration.Controller.GetMacroLocation(Macro.TrafficFlash);

            if (loc.Equals(byte.MaxValue))
            {
                return;
            }

            // Clearing all three values first leaves at most one flash value on the state after
            // the add below.
            ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(loc, 1);
            ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(loc, 2);
            ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(loc, 3);

            // Option names are compared ignoring case. A string matching none of the four options
            // leaves the state with no flash value but still triggers a re-parse.
            if (String.Equals(option, Strings.FlashOptionNone, StringComparison.OrdinalIgnoreCase))
            {
                _owner.ButtonsColumnViewModel.ParseInstructions();
                return;
            }

            if (String.Equals(option, Strings.FlashOptionOne, StringComparison.OrdinalIgnoreCase))
            {
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(loc, 1);
            }
            else if (String.Equals(option, Strings.FlashOptionTwo, StringComparison.OrdinalIgnoreCase))
            {
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(loc, 2);
            }
            else if (String.Equals(option, Strings.FlashOptionThree, StringComparison.OrdinalIgnoreCase))
            {
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(loc, 3);
            }

            _owner.ButtonsColumnViewModel.ParseInstructions();
        }

        /// <summary>
        /// Adds a tone instruction that pauses the siren and removes the set instructions
        /// of the siren related switches, or removes the tone instruction again.
        /// </summary>
        /// <param name="value">Whether or not the siren should be paused.</param>
        private void UpdatePauseSirenInstructions(bool value)
        {
            if (value)
            {
                ActiveInputViewModel.ActiveStateViewModel.State.AddToneInstruction(0);
                byte standbyLocation = _configuration.Controller.GetMacroLocation(Macro.Standby);
                byte radioLocation = _configuration.Controller.GetMacroLocation(Macro.Radio);
                byte handsFreeLocation = _configuration.Controller.GetMacroLocation(Macro.HandsFree);
                byte wailLocation = _configuration.Controller.GetMacroLocation(Macro.Wail);
                byte yelpLocation = _configuration.Controller.GetMacroLocation(Macro.Yelp);
                byte tone3Location = _configuration.Controller.GetMacroLocation(Macro.Tone3);
                byte manualLocation = _configuration.Controller.GetMacroLocation(Macro.Manual);
                
                // These seven removals clear value 0 for each siren-related macro on States[1].
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(standbyLocation, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(radioLocation, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(handsFreeLocation, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(wailLocation, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(yelpLocation, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(tone3Location, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(manualLocation, 0);

                // The re-parse happens only in this branch, after the removals.
                _owner.ButtonsColumnViewModel.ParseInstructions();
                return;
            }

            ActiveInputViewModel.ActiveStateViewModel.State.RemoveToneInstruction(Macro.AirHorn);
        }

        private void UpdateStandbyMuteEnabled(bool value)
        {
            if(value)
            {
                // Adds or removes the controller's standby-mute instructions, then raises
                // InputMode so its binding re-reads the active input.
                _configuration.Controller.AddStandbyMuteInstructions();
            }
            else
            {
                _configuration.Controller.RemoveStandbyMuteInstructions();
            }

            OnPropertyChanged("InputMode");
        }

        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the active input triggers a re-parse; other owner properties are
            // ignored.
            if(e.PropertyName=="ActiveInputViewModel")
            {
                ParseInstructions();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The guard means repeated Dispose calls detach the handler only once, while
            // base.Dispose runs on every call.
            if (!_disposed)
            {
                if (disposing && _owner != null)
                {
                    _owner.PropertyChanged -= owner_PropertyChanged;
                }
                _disposed = true;
            }
            
            base.Dispose(disposing);
        }
    }
}
