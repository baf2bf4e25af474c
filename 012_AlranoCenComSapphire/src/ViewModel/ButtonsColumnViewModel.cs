/*
 * Shows one column of input buttons for the owner's active input and turns the user's checkbox and
 * toggle changes into set, if and tone instructions on that input's active state. The owner
 * supplies the active input, the input list and the shared configuration. A filtered collection
 * view limits the buttons to the physical ids the configured control head carries. Commands and
 * property setters add or remove instructions, then ParseInstructions reads the state back into
 * each button's IsSetOn/IsSetOff flags and the hands-free and tones properties. A change of the
 * owner's ActiveInputViewModel triggers the same reparse, so the view is reloaded from the newly
 * active input's state.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Namespaces

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Data;
    using System.Windows.Input;
    using Alrano.CenCom.Sapphire.Enums;
    using Alrano.CenCom.Sapphire.Model;
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.Controllers;
    using Alrano.Infrastructure;
    using Alrano.IO.Enums;
    using Alrano.IO.Input;
    using Alrano.Core.ViewModel;
    using Alrano.WPF;

    #endregion

    /// <summary>
    /// ViewModel for the column of buttons.
    /// This is used in a DataTemplate to generate
    /// each set of buttons within a StackPanel.
    /// </summary>
    public class ButtonsColumnViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Captured once from the owner in the constructor; the control head identifier, controller
        /// and its inputs are all read through it.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        /// <summary>
        /// Guards Dispose so the owner's event is unsubscribed at most once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Source of the active input and the input list; this object subscribes to its
        /// PropertyChanged and must be disposed to unsubscribe.
        /// </summary>
        private ProgramViewModel _owner;

        /// <summary>
        /// Created lazily on first read of InputsCollectionView and reused afterwards, so the
        /// Filter is attached only once.
        /// </summary>
        private ICollectionView _inputsCollectionView;
        /// <summary>
        /// Backing fields for the two hands-free toggles; the setters write them, and
        /// ParseInstructions also writes them directly from the parsed state without going through
        /// the setters.
        /// </summary>
        private bool _setHandsFreeActivation;
        private bool _setHandsFreeStandby;

        /// <summary>
        /// Created on first access and cached, so bindings get the same command instance each time.
        /// </summary>
        private ICommand _updateOffIsCheckedCommand;
        private ICommand _updateOnIsCheckedCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ButtonsColumnViewModel class.
        /// </summary>
        /// <param name="owner">The owning object.</param>
        /// <exception cref="System.ArgumentNullException">owner is null.</exception>
        public ButtonsColumnViewModel(ProgramViewModel owner)
        {
            // The owner is dereferenced immediately below, so a null owner is rejected before any
            // subscription is made.
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            // This subscription keeps this object reachable from the owner until Dispose removes
            // it.
            _owner.PropertyChanged += owner_PropertyChanged;

            _configuration = owner.Configuration;
        }

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// Gets the ActiveInputViewModel property.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            // Not cached: every read goes to the owner, so it follows the owner's current active
            // input.
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// Gets the InputsCollectionView property.
        /// </summary>
        public ICollectionView InputsCollectionView
        {
            get
            {
                // Create primary collection view
                if (_inputsCollectionView == null)
                {
                    // The view is built over a new Collection<InputViewModel> wrapping the owner's
                    // list, not over the owner's list itself.
                    var inputsCollection = new Collection<InputViewModel>(_owner.InputViewModels);
                    _inputsCollectionView = CollectionViewSource.GetDefaultView(inputsCollection);
                    // Filter runs for each item when the view is enumerated, so an unsupported
                    // control head identifier throws NotSupportedException at that point, for
                    // example during ParseInstructions.
                    _inputsCollectionView.Filter += Filter;
                }

                return _inputsCollectionView;
            }
        }

        /// <summary>
        /// Gets the IsEnabled property.
        /// </summary>
        public bool IsEnabled
        {
            // Starts enabled and switches to disabled when any one of four checks matches; for
            // example an active input named after Macro.Scene2 gives false regardless of its
            // PhysicalId.
            get
            {
                bool result = true;

                // A PhysicalId of 51 disables the column.
                if (ActiveInputViewModel.PhysicalId.Equals(51))
                {
                    result = false;
                }

                if (ActiveInputViewModel.Name == Macro.Scene1.ToString())
                {
                    result = false;
                }

                if (ActiveInputViewModel.Name == Macro.Scene2.ToString())
                {
                    result = false;
                }

                if (ActiveInputViewModel.Name == Macro.Scene3.ToString())
                {
                    result = false;
                }

                return result;
            }
        }

        /// <summary>
        /// Sets the hands free activation.
        /// </summary>
        public bool SetHandsFreeActivation
        {
            // Setting true clears SetHandsFreeStandby first, so at most one of the two hands-free
            // toggles is set through these setters.
            get { return _setHandsFreeActivation; }
            set
            {
                if (value == _setHandsFreeActivation)
                {
                    return;
                }

                if (value)
                {
                    // This nested setter runs UpdateHandsFreeStandbyStatus(false) before this
                    // setter's own update, so standby instructions are removed before activation
                    // instructions are added.
                    SetHandsFreeStandby = false;
                }

                // UpdateHandsFreeActivationStatus ends in ParseInstructions, which rewrites both
                // backing fields from the state; the assignment after it then stores the requested
                // value.
                UpdateHandsFreeActivationStatus(value);
                _setHandsFreeActivation = value;
                OnPropertyChanged("SetHandsFreeActivation");
            }
        }

        /// <summary>
        /// Sets the hands free standby.
        /// </summary>
        public bool SetHandsFreeStandby
        {
            // Mirror of SetHandsFreeActivation: setting true first clears activation through its
            // setter, which removes the activation instructions.
            get { return _setHandsFreeStandby; }
            set
            {
                if (value == _setHandsFreeStandby)
                {
                    return;
                }

                if (value)
                {
                    SetHandsFreeActivation = false;
                }

                UpdateHandsFreeStandbyStatus(value);
                _setHandsFreeStandby = value;
                OnPropertyChanged("SetHandsFreeStandby");
            }
        }

        /// <summary>
        /// Gets or sets SetTonesDeactivated property.
        /// </summary>
        public bool SetTonesDeactivated
        {
            // Reads and writes the active input's TonesDisabled flag directly; there is no backing
            // field.
            get { return ActiveInputViewModel.Input.TonesDisabled; }
            set
            {
                if (value == ActiveInputViewModel.Input.TonesDisabled)
                {
                    return;
                }

                // TonesDisabled is written before UpdateTonesDeactivatedStatus runs, so if the
                // active input is one of the PrimaryA to PrimaryD inputs, that method reads the
                // new flag for it.
                ActiveInputViewModel.Input.TonesDisabled = value;
                UpdateTonesDeactivatedStatus(value);
                OnPropertyChanged("SetTonesDeactivated");
            }
        }

        /// <summary>
        /// Gets UpdateOffIsChecked command.
        /// </summary>
        public ICommand UpdateOffIsCheckedCommand
        {
            get
            {
                if (_updateOffIsCheckedCommand == null)
                {
                    // The parameter is passed through untyped; UpdateOffIsCheckedCommandExecuted
                    // throws ArgumentException unless it is an InputViewModel.
                    _updateOffIsCheckedCommand = new RelayCommand(param => this.UpdateOffIsCheckedCommandExecuted(param));
                }

                return _updateOffIsCheckedCommand;
            }
        }

        /// <summary>
        /// Gets UpdateOnIsChecked command.
        /// </summary>
        public ICommand UpdateOnIsCheckedCommand
        {
            get
            {
                if (_updateOnIsCheckedCommand == null)
                {
                    _updateOnIsCheckedCommand = new RelayCommand(param => this.UpdateOnIsCheckedCommandExecuted(param));
                }

                return _updateOnIsCheckedCommand;
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Event Handlers

        /// <summary>
        /// Filter event.  This allows the collection view to be filtered
        /// into individual buttons.
        /// </summary>
        /// <param name="item">The control head button to filter.</param>
        /// <returns>True if the item is valid, and false otherwise.</returns>
        private bool Filter(object item)
        {
            // Items that are not InputViewModel are hidden rather than raising an error.
            InputViewModel inputViewModel = item as InputViewModel;

            if (inputViewModel == null)
            {
                return false;
            }

            // Filter button based on control head indentifier
            if (_configuration.ControlHeadIdentifier.Equals(ControlHeadIdentifier.CH1))
            {
                // CH1 contains inputs 3-11
                if ((inputViewModel.PhysicalId < 3) || (inputViewModel.PhysicalId > 11))
                {
                    return false;
                }
            }
            else if (_configuration.ControlHeadIdentifier.Equals(ControlHeadIdentifier.CH2) ||
                     _configuration.ControlHeadIdentifier.Equals(ControlHeadIdentifier.CH3) ||
                     _configuration.ControlHeadIdentifier.Equals(ControlHeadIdentifier.CH4))
            {
                // 2-4 contain inputs 0-17
                if ((inputViewModel.PhysicalId < 0) || (inputViewModel.PhysicalId > 17))
                {
                    return false;
                }
            }
            else if (_configuration.ControlHeadIdentifier.Equals(ControlHeadIdentifier.THH4))
            {
                // THH4 contains inputs 0-5
                if ((inputViewModel.PhysicalId < 0) || (inputViewModel.PhysicalId > 5))
                {
                    return false;
                }
            }
            else if (_configuration.ControlHeadIdentifier.Equals(ControlHeadIdentifier.TCH6))
            {
                // TCH6 shows inputs 0 to 22; for example PhysicalId 12 is shown under TCH6 and CH2
                // to CH4 but hidden under CH1 and THH4.
                if ((inputViewModel.PhysicalId < 0) || (inputViewModel.PhysicalId > 22))
                {
                    return false;
                }
            }
            else
            {
                // Any control head identifier not listed above throws instead of showing or hiding
                // the item.
                throw new NotSupportedException(Strings.InvalidControlHeadErrorMessage);
            }

            return true;
        }

        #region Hands Free Instructions

        /// <summary>
        /// Checks hands free on instruction.
        /// </summary>
        /// <returns>True if it has hands free on instruction.</returns>
        private bool HasHandsfreeOnInstruction()
        {
            // When GetMacroLocation returns 255, the method returns false without consulting the
            // state.
            byte location = _configuration.Controller.GetMacroLocation(Macro.HandsFree);
            if (location.Equals(255))
            {
                return false;
            }

            // Checks for a set instruction with value 1 at the hands-free location on the active
            // input's active state.
            return ActiveInputViewModel.ActiveStateViewModel.State.HasSetInstruction(location, 1);
        }

        #endregion

        /// <summary>
        /// Parses the instructions.
        /// Updates set on
        /// Updates set off.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Cannot have set on and set off.</exception>
        internal void ParseInstructions()
        {
            bool hasInstruction;
            // Only the inputs that pass Filter are visited, so buttons hidden for this control
            // head keep their previous IsSetOn/IsSetOff values.
            foreach (InputViewModel item in InputsCollectionView)
            {
                // Value 1 marks a set-on instruction and value 0 a set-off instruction for the
                // input's PhysicalId; an input carrying both is treated as inconsistent and
                // throws.
                item.IsSetOn = ActiveInputViewModel.ActiveStateViewModel.State.HasSetInstruction(item.PhysicalId, 1);
                hasInstruction = ActiveInputViewModel.ActiveStateViewModel.State.HasSetInstruction(item.PhysicalId, 0);
                if (item.IsSetOn)
                {
                    if (hasInstruction)
                    {
                        throw new InvalidOperationException(Strings.SetOnOffError);
                    }
                }

                // Assigned after the check, so a throwing input leaves IsSetOff unchanged while
                // IsSetOn has already been updated.
                item.IsSetOff = hasInstruction;
            }

            // Activation requires a set-on at the hands-free location plus a set-on at location
            // 23; standby requires the same hands-free set-on plus a set-off at 23. For example,
            // after UpdateHandsFreeStandbyStatus(true) adds the hands-free set-on and (23, 0),
            // this gives activation false and standby true.
            _setHandsFreeActivation = HasHandsfreeOnInstruction() && ActiveInputViewModel.ActiveStateViewModel.State.HasSetInstruction(23, 1);
            hasInstruction = HasHandsfreeOnInstruction() && ActiveInputViewModel.ActiveStateViewModel.State.HasSetInstruction(23, 0);
            if (_setHandsFreeActivation)
            {
                if (hasInstruction)
                {
                    throw new InvalidOperationException(Strings.SetOnOffError);
                }
            }

            // The backing fields are written directly so the setters' Update...Status calls, which
            // themselves call ParseInstructions, are not triggered again.
            _setHandsFreeStandby = hasInstruction;

            // Raised manually because the fields above bypassed the setters; SetTonesDeactivated
            // is included because the active input may have changed.
            OnPropertyChanged("SetHandsFreeActivation");
            OnPropertyChanged("SetHandsFreeStandby");
            OnPropertyChanged("SetTonesDeactivated");
        }

        /// <summary>
        /// Updates the complimentary set off instructions.
        /// </summary>
        /// <param name="inputViewModel">The input view model.</param>
        private void UpdateComplimentarySetOffInstructions(InputViewModel inputViewModel)
        {
            // Matches the input by comparing its Abbreviation with the macro's description text
            // and mirrors the input's IsSetOff onto a fixed location; GroupB1, GroupB2 and GroupB3
            // all map to location 27.
            if (inputViewModel.Abbreviation.Equals(EnumHelper.GetDescription(Macro.HandsFree)))
            {
                UpdateSetOffInstructions(inputViewModel.IsSetOff, 23);
            }

            if (inputViewModel.Abbreviation.Equals(EnumHelper.GetDescription(Macro.GroupA1)))
            {
                UpdateSetOffInstructions(inputViewModel.IsSetOff, 25);
            }

            if (inputViewModel.Abbreviation.Equals(EnumHelper.GetDescription(Macro.GroupA2)))
            {
                UpdateSetOffInstructions(inputViewModel.IsSetOff, 26);
            }

            if (inputViewModel.Abbreviation.Equals(EnumHelper.GetDescription(Macro.GroupB1)))
            {
                UpdateSetOffInstructions(inputViewModel.IsSetOff, 27);
            }

            if (inputViewModel.Abbreviation.Equals(EnumHelper.GetDescription(Macro.GroupB2)))
            {
                UpdateSetOffInstructions(inputViewModel.IsSetOff, 27);
            }

            if (inputViewModel.Abbreviation.Equals(EnumHelper.GetDescription(Macro.GroupB3)))
            {
                UpdateSetOffInstructions(inputViewModel.IsSetOff, 27);
            }
        }

        /// <summary>
        /// Updates the hands free activation status.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        private void UpdateHandsFreeActivationStatus(bool value)
        {
            // Both locations are read before branching; the standby-mute location is used only
            // when it is not 255.
            byte standbyMuteLocation = _configuration.Controller.GetMacroLocation(Macro.StandbyMute);
            byte handsFreeLocation = _configuration.Controller.GetMacroLocation(Macro.HandsFree);

            if (value)
            {
                // The controller's siren instructions are updated for the active input before its
                // own state is changed.
                _configuration.Controller.UpdateSirenInstructionsForHandsFreeActivation(ActiveInputViewModel.PhysicalId);
                // Any set-off at the hands-free location and at 23 is removed first, so the
                // set-ons added below do not leave an on/off pair that would make
                // ParseInstructions throw.
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(handsFreeLocation, 0);
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(23, 0);
                // Goes through UpdateSetOnInstructions, so the active input's macro rules for
                // standby-mute and the traffic advisor states also apply to the hands-free
                // location.
                UpdateSetOnInstructions(value, handsFreeLocation);

                if (!standbyMuteLocation.Equals(255))
                {
                    // The If instruction is added just before the (23, 1) set instruction, so the
                    // two are added in this order.
                    ActiveInputViewModel.ActiveStateViewModel.State.AddIfInstruction((byte)IfCondition.EqualTo, standbyMuteLocation, 0);
                }

                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(23, 1);
            }
            else
            {
                // Turning activation off removes the hands-free set-on, the standby-mute set-off
                // and the (23, 1) set-on without adding anything.
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(handsFreeLocation, 1);
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(standbyMuteLocation, 0);
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(23, 1);
            }

            // Reloads all flags from the modified state; through the setter this also overwrites
            // _setHandsFreeStandby.
            ParseInstructions();
        }

        /// <summary>
        /// Updates the hands free Standby status.
        /// </summary>
        /// <param name="value">Set value</param>
        private void UpdateHandsFreeStandbyStatus(bool value)
        {
            byte standbyMuteLocation = _configuration.Controller.GetMacroLocation(Macro.StandbyMute);
            byte handsFreeLocation = _configuration.Controller.GetMacroLocation(Macro.HandsFree);

            if (value)
            {
                // Same preparation as activation, but both values at location 23 are cleared,
                // since standby ends with a set-off there instead of a set-on.
                _configuration.Controller.UpdateSirenInstructionsForHandsFreeActivation(ActiveInputViewModel.PhysicalId);
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(handsFreeLocation, 0);
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(23, 0);
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(23, 1);

                if (!standbyMuteLocation.Equals(255))
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.AddIfInstruction((byte)IfCondition.EqualTo, standbyMuteLocation, 0);
                }

                // Unlike activation, the hands-free set-on is added directly here, not through
                // UpdateSetOnInstructions.
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(handsFreeLocation, 1);

                if (!standbyMuteLocation.Equals(255))
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.AddIfInstruction((byte)IfCondition.EqualTo, standbyMuteLocation, 0);
                }

                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(23, 0);
            }
            else
            {
                // Turning standby off removes the hands-free set-on and the (23, 0) set-off.
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(handsFreeLocation, 1);
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(23, 0);
            }

            ParseInstructions();
        }

        /// <summary>
        /// Updates the tones deactivated status.
        /// </summary>
        /// <param name="value">Tones deactivated</param>
        private void UpdateTonesDeactivatedStatus(bool value)
        {
            // The PrimaryA to PrimaryD locations are used as indexes into Controller.Inputs, and
            // state 1 of each of those inputs is edited.
            byte pTone1Location = _configuration.Controller.GetMacroLocation(Macro.PrimaryA);
            byte pTone2Location = _configuration.Controller.GetMacroLocation(Macro.PrimaryB);
            byte pTone3Location = _configuration.Controller.GetMacroLocation(Macro.PrimaryC);
            byte pTone4Location = _configuration.Controller.GetMacroLocation(Macro.PrimaryD);

            // The TonesDisabled flags are captured before any instruction changes and decide which
            // primary inputs get the (54, 0) set instruction re-added in either branch.
            bool isToneDisabled1 = _configuration.Controller.Inputs[pTone1Location].TonesDisabled;
            bool isToneDisabled2 = _configuration.Controller.Inputs[pTone2Location].TonesDisabled;
            bool isToneDisabled3 = _configuration.Controller.Inputs[pTone3Location].TonesDisabled;
            bool isToneDisabled4 = _configuration.Controller.Inputs[pTone4Location].TonesDisabled;

            if (value)
            {
                // Clears (54, 0) from every primary input first so the conditional additions below
                // do not leave it there for inputs whose tones are disabled.
                _configuration.Controller.Inputs[pTone1Location].States[1].RemoveSetInstruction(54, 0);
                _configuration.Controller.Inputs[pTone2Location].States[1].RemoveSetInstruction(54, 0);
                _configuration.Controller.Inputs[pTone3Location].States[1].RemoveSetInstruction(54, 0);
                _configuration.Controller.Inputs[pTone4Location].States[1].RemoveSetInstruction(54, 0);

                // Adds a tone instruction with argument 0 to state 1 of input 54, and a set-on for
                // 54 to the active input's current state.
                _configuration.Controller.Inputs[54].States[1].AddToneInstruction(0);
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(54, 1);
                if (!isToneDisabled1)
                {
                    _configuration.Controller.Inputs[pTone1Location].States[1].AddSetInstruction(54, 0);
                }

                if (!isToneDisabled2)
                {
                    _configuration.Controller.Inputs[pTone2Location].States[1].AddSetInstruction(54, 0);
                }

                if (!isToneDisabled3)
                {
                    _configuration.Controller.Inputs[pTone3Location].States[1].AddSetInstruction(54, 0);
                }

                if (!isToneDisabled4)
                {
                    _configuration.Controller.Inputs[pTone4Location].States[1].AddSetInstruction(54, 0);
                }
            }
            else
            {
                // Turning the option off removes only the active input's (54, 1); the tone
                // instruction added to input 54 is not removed here.
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(54, 1);

                if (!isToneDisabled1)
                {
                    _configuration.Controller.Inputs[pTone1Location].States[1].AddSetInstruction(54, 0);
                }

                if (!isToneDisabled2)
                {
                    _configuration.Controller.Inputs[pTone2Location].States[1].AddSetInstruction(54, 0);
                }

                if (!isToneDisabled3)
                {
                    _configuration.Controller.Inputs[pTone3Location].States[1].AddSetInstruction(54, 0);
                }

                if (!isToneDisabled4)
                {
                    _configuration.Controller.Inputs[pTone4Location].States[1].AddSetInstruction(54, 0);
                }
            }

            // Reparsing refreshes the checkbox flags and raises SetTonesDeactivated again.
            ParseInstructions();
        }

        /// <summary>
        /// UpdateIsCheckedCommand execute event.
        /// </summary>
        /// <param name="param">The set off checkbox param.</param>
        /// <exception cref="System.ArgumentException">If param is not InputViewModel.</exception>
        private void UpdateOffIsCheckedCommandExecuted(object param)
        {
            // The command parameter must be the InputViewModel bound to the clicked checkbox.
            if (!(param is InputViewModel))
            {
                throw new ArgumentException(Strings.InputViewModelParameter);
            }

            InputViewModel inputViewModel = (InputViewModel)param;
            // Acts on the current IsSetOff value: when it is true, IsSetOn is cleared so the input
            // never holds both a set-on and a set-off, which ParseInstructions would reject.
            if (inputViewModel.IsSetOff)
            {
                inputViewModel.IsSetOn = false;
            }

            // Both update calls run with the current flags so the state holds exactly the
            // instruction each flag shows; set-off is applied before set-on.
            UpdateSetOffInstructions(inputViewModel.IsSetOff, inputViewModel.PhysicalId);
            UpdateSetOnInstructions(inputViewModel.IsSetOn, inputViewModel.PhysicalId);
            // Called last so the fixed locations tied to hands-free and group macros follow the
            // same IsSetOff value.
            UpdateComplimentarySetOffInstructions(inputViewModel);
        }

        /// <summary>
        /// UpdateIsCheckedCommand execute event.
        /// </summary>
        /// <param name="param">The set on checkbox command.</param>
        /// <exception cref="System.ArgumentException">If param is not InputViewModel.</exception>
        private void UpdateOnIsCheckedCommandExecuted(object param)
        {
            if (!(param is InputViewModel))
            {
                throw new ArgumentException(Strings.InputViewModelParameter);
            }

            InputViewModel inputViewModel = (InputViewModel)param;
            // Mirror of the off handler: a checked set-on clears set-off before the instructions
            // are written.
            if (inputViewModel.IsSetOn)
            {
                inputViewModel.IsSetOff = false;
            }

            UpdateSetOffInstructions(inputViewModel.IsSetOff, inputViewModel.PhysicalId);
            UpdateSetOnInstructions(inputViewModel.IsSetOn, inputViewModel.PhysicalId);
            UpdateComplimentarySetOffInstructions(inputViewModel);
        }

        /// <summary>
        /// Updates the set on instructions.
        /// </summary>
        /// <param name="setOn">if set to <c>true</c> [set on].</param>
        /// <param name="inputNumber">The input number.</param>
        private void UpdateSetOnInstructions(bool setOn, byte inputNumber)
        {
            // hasAllStructures is true only when the active input's own macro is PrimaryB,
            // PrimaryC or PrimaryD, and it enables the standby-mute handling below.
            bool hasAllStructures = false;
            Macro inputMacro = ActiveInputViewModel.Input.GetMacro();

            hasAllStructures = inputMacro.Equals(Macro.PrimaryB) || inputMacro.Equals(Macro.PrimaryC) || inputMacro.Equals(Macro.PrimaryD);

            byte standbyMuteLocation = _configuration.Controller.GetMacroLocation(Macro.StandbyMute);

            if (setOn)
            {
                // Standby-mute handling needs three things: a qualifying macro, StandbyMute
                // enabled on the controller, and a location other than 255.
                if (hasAllStructures && _configuration.Controller.StandbyMute && !standbyMuteLocation.Equals(255))
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.AddIfInstruction((byte)IfCondition.EqualTo, standbyMuteLocation, 0);

                    if (inputMacro == Macro.TrafficAdvisor1 || inputMacro == Macro.TrafficAdvisor2)
                    {
                        ActiveInputViewModel.StateViewModels[2].State.AddIfInstruction((byte)IfCondition.EqualTo, standbyMuteLocation, 0);
                        ActiveInputViewModel.StateViewModels[3].State.AddIfInstruction((byte)IfCondition.EqualTo, standbyMuteLocation, 0);
                    }
                }

                // For TrafficAdvisor1 and TrafficAdvisor2 inputs, the set instruction is also
                // written to states 2 and 3, not only to the active state.
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(inputNumber, 1);
                if (inputMacro == Macro.TrafficAdvisor1 || inputMacro == Macro.TrafficAdvisor2)
                {
                    ActiveInputViewModel.StateViewModels[2].State.AddSetInstruction(inputNumber, 1);
                    ActiveInputViewModel.StateViewModels[3].State.AddSetInstruction(inputNumber, 1);
                }

                // A standby-mute set-off is added only when the target input has a tone
                // instruction; for example, setting on an input without a tone instruction from a
                // PrimaryB input adds the If and set-on but no standby-mute set-off.
                if (hasAllStructures && _configuration.Controller.StandbyMute && !standbyMuteLocation.Equals(255) && _configuration.Controller.HasToneInstruction(inputNumber))
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(standbyMuteLocation, 0);
                    if (inputMacro == Macro.TrafficAdvisor1 || inputMacro == Macro.TrafficAdvisor2)
                    {
                        ActiveInputViewModel.StateViewModels[2].State.AddSetInstruction(standbyMuteLocation, 0);
                        ActiveInputViewModel.StateViewModels[3].State.AddSetInstruction(standbyMuteLocation, 0);
                    }

                    // Reparsing here refreshes the flags because a standby-mute set-off was added
                    // to the state.
                    ParseInstructions();
                }
            }
            else
            {
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(inputNumber, 1);
                if (inputMacro == Macro.TrafficAdvisor1 || inputMacro == Macro.TrafficAdvisor2)
                {
                    ActiveInputViewModel.StateViewModels[2].State.RemoveSetInstruction(inputNumber, 1);
                    ActiveInputViewModel.StateViewModels[3].State.RemoveSetInstruction(inputNumber, 1);
                }

                // Looks up the target input's own macro, not the active input's, to detect the
                // hands-free input.
                bool isHandsFreeInput = _configuration.Controller.Inputs[inputNumber].GetMacro().Equals(Macro.HandsFree);
                if (isHandsFreeInput)
                {
                    if (hasAllStructures)
                    {
                        // Clearing through the setters runs the hands-free status updates for
                        // false, which remove the related instructions and reparse.
                        SetHandsFreeActivation = false;
                        SetHandsFreeStandby = false;
                    }
                }

                // The standby-mute set-off is removed only when the active input no longer has a
                // tone instruction or a siren-input set-on instruction that would still need it.
                if (hasAllStructures && _configuration.Controller.StandbyMute && !standbyMuteLocation.Equals(255) && !_configuration.Controller.HasToneInstructionOrSetSirenInputOnInstruction(ActiveInputViewModel.PhysicalId))
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(standbyMuteLocation, 0);
                    if (inputMacro == Macro.TrafficAdvisor1 || inputMacro == Macro.TrafficAdvisor2)
                    {
                        ActiveInputViewModel.StateViewModels[2].State.RemoveSetInstruction(standbyMuteLocation, 0);
                        ActiveInputViewModel.StateViewModels[3].State.RemoveSetInstruction(standbyMuteLocation, 0);
                    }

                    ParseInstructions();
                }
            }
        }

        /// <summary>
        /// Updates the set off instructions by deferring
        /// the task to the Input or Step object.
        /// </summary>
        /// <param name="setOff">if set to <c>true</c> [set off].</param>
        /// <param name="inputNumber">The input number.</param>
        private void UpdateSetOffInstructions(bool setOff, byte inputNumber)
        {
            // No standby-mute handling here: a set-off only adds or removes (inputNumber, 0),
            // mirrored into states 2 and 3 for traffic advisor inputs.
            Macro inputMacro = ActiveInputViewModel.Input.GetMacro();

            if (setOff)
            {
                ActiveInputViewModel.ActiveStateViewModel.State.AddSetInstruction(inputNumber, 0);
                if (inputMacro == Macro.TrafficAdvisor1 || inputMacro == Macro.TrafficAdvisor2)
                {
                    ActiveInputViewModel.StateViewModels[2].State.AddSetInstruction(inputNumber, 0);
                    ActiveInputViewModel.StateViewModels[3].State.AddSetInstruction(inputNumber, 0);
                }
            }
            else
            {
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveSetInstruction(inputNumber, 0);
                if (inputMacro == Macro.TrafficAdvisor1 || inputMacro == Macro.TrafficAdvisor2)
                {
                    ActiveInputViewModel.StateViewModels[2].State.RemoveSetInstruction(inputNumber, 0);
                    ActiveInputViewModel.StateViewModels[3].State.RemoveSetInstruction(inputNumber, 0);
                }
            }
        }

        /// <summary>
        /// Owner PropertyChanged event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event object.</param>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the active input matters; other owner properties are ignored.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                // ActiveInputViewModel and IsEnabled both read from the owner's active input, so
                // they are re-raised before the flags are reloaded from its state.
                OnPropertyChanged("ActiveInputViewModel");
                OnPropertyChanged("IsEnabled");
                ParseInstructions();
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name="disposing">If disposing is true.</param>
        protected override void Dispose(bool disposing)
        {
            // A second call skips the unsubscription but still reaches base.Dispose.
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

        #endregion
    }
}
