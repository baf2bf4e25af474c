/*
 * Edits the set-on and set-off instructions in state 1 of the input that the owning
 * ProgramViewModel marks active, with one pair per listed input, plus two hands free settings.
 * Check box commands and the hands free setters first write instructions into the model. They then
 * call ParseSetInstructions, which reads the instructions back into the InputViewModel flags and
 * the two backing fields. Hands free activation is a set-on of the HandsFreeActivate macro
 * location plus a set-on of GeneralPurpose23; standby pairs that same set-on with a set-off of
 * GeneralPurpose23. The object listens to the owner's PropertyChanged until Dispose detaches it.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Using Statements

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.Controllers;
    using Alrano.Infrastructure;
    using Alrano.IO.Enums;
    using Alrano.IO.Input;

    #endregion Using Statements

    /// <summary>
    /// Handles the set on / set off programming of the buttons for the active input,
    /// including the hands free activation and standby settings.
    /// </summary>
    public class ButtonsColumnViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Taken once from the owner at construction; every macro location lookup and every
        /// controller-wide input read goes through it.
        /// </summary>
        private readonly Alrano.CenCom.Sapphire.Model.CenComConfiguration _configuration;
        private bool _disposed;
        /// <summary>
        /// Supplies the active input and the input list; its PropertyChanged subscription is
        /// removed in Dispose.
        /// </summary>
        private ProgramViewModel _owner;
        /// <summary>
        /// Created lazily by InputsCollectionView and reused afterwards, so the Filter is attached
        /// only once.
        /// </summary>
        private ICollectionView _inputsCollectionView;

        /// <summary>
        /// Backing fields written by the setters and also, without raising PropertyChanged, by
        /// ParseSetInstructions.
        /// </summary>
        private bool _setHandsFreeActivation;
        private bool _setHandsFreeStandby;
        private ICommand _updateOffIsCheckedCommand;
        private ICommand _updateOnIsCheckedCommand;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the ButtonsColumnViewModel class.
        /// </summary>
        /// <param name="owner">Data property used in bindings.</param>
        public ButtonsColumnViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            // The event subscription keeps this object reachable from the owner until Dispose
            // removes the handler.
            _owner.PropertyChanged += this.owner_PropertyChanged;
            _configuration = owner.Configuration;
        }

        #endregion Public Constructors

        #region Public Properties

        public InputViewModel ActiveInputViewModel
        {
            get { return _owner.ActiveInputViewModel; }
        }

        public Visibility HandsFreeStateSettingVisibility
        {
            // Recomputed on every read, but it is only announced as changed when the active input
            // changes, in owner_PropertyChanged.
            get { return GetHandsFreeStateSettingVisibility(); }
        }

        public ICollectionView InputsCollectionView
        {
            get
            {
                if (_inputsCollectionView == null)
                {
                    // The owner's InputViewModels are placed in a new Collection, so the default
                    // view and its Filter belong to that wrapper rather than to any view of the
                    // owner's own collection.
                    _inputsCollectionView = CollectionViewSource.GetDefaultView(
                        new Collection<InputViewModel>(_owner.InputViewModels));
                    _inputsCollectionView.Filter = Filter;
                }

                return _inputsCollectionView;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the active input activates hands free.
        /// </summary>
        public bool SetHandsFreeActivation
        {
            get
            {
                return _setHandsFreeActivation;
            }

            set
            {
                if (value == _setHandsFreeActivation)
                {
                    return;
                }

                // Clearing standby through its setter removes its instructions and raises its
                // change. The standby setter only touches activation when it is set to true, so
                // this cannot loop back.
                if (value)
                {
                    // can't select both HF on and standby
                    SetHandsFreeStandby = false;
                }

                // The update ends in ParseSetInstructions, which rewrites both backing fields from
                // the model; the assignment below then forces this flag to the requested value.
                UpdateHandsFreeActivationStatus(value);
                _setHandsFreeActivation = value;
                OnPropertyChanged("SetHandsFreeActivation");
            }
        }

        public bool SetHandsFreeStandby
        {
            get
            {
                return _setHandsFreeStandby;
            }

            set
            {
                if (value == _setHandsFreeStandby)
                {
                    return;
                }

                // Mirror of the activation setter: turning standby on clears activation first, and
                // turning it off leaves the other flag alone.
                if (value)
                {
                    // can't select both HF on and standby
                    SetHandsFreeActivation = false;
                }

                // As with activation, the parse inside the update runs before the requested value
                // is stored.
                UpdateHandsFreeStandbyStatus(value);
                _setHandsFreeStandby = value;
                OnPropertyChanged("SetHandsFreeStandby");
            }
        }

        /// <summary>
        /// Gets command that updates the Off Is Checked boolean for a Siren Button.
        /// </summary>
        public ICommand UpdateOffIsCheckedCommand
        {
            get
            {
                if (_updateOffIsCheckedCommand == null)
                {
                    // Created on first read and reused; the command parameter must be the
                    // InputViewModel whose check box changed.
                    _updateOffIsCheckedCommand =
                        new RelayCommand(param => this.UpdateOffIsCheckedCommandExecuted(param));
                }

                return _updateOffIsCheckedCommand;
            }
        }

        /// <summary>
        /// Gets command that updates the On Is Checked boolean for a Siren Button.
        /// </summary>
        public ICommand UpdateOnIsCheckedCommand
        {
            get
            {
                if (_updateOnIsCheckedCommand == null)
                {
                    _updateOnIsCheckedCommand =
                        new RelayCommand(param => this.UpdateOnIsCheckedCommandExecuted(param));
                }

                return _updateOnIsCheckedCommand;
            }
        }
        
        #endregion Public Properties
        
        #region Internal Methods

        /// <summary>
        /// Requires a non-null ActiveInputViewModel. For each shown input, a set instruction with
        /// value 1 for its PhysicalId means set on and value 0 means set off. Finding both raises
        /// InvalidOperationException, and inputs already visited keep their new flags.
        /// </summary>
        internal void ParseSetInstructions()
        {
            // Iterates the filtered view, so only inputs with PhysicalId 0 to 17 get their flags
            // refreshed.
            foreach (InputViewModel input in this.InputsCollectionView)
            {
                input.IsSetOn = ActiveInputViewModel.Input.States[1].HasSetInstruction(input.PhysicalId, 1);
                bool isSetOff = ActiveInputViewModel.Input.States[1].HasSetInstruction(input.PhysicalId, 0);
                if (input.IsSetOn)
                {
                    // if on and off are both set, I need to throw an exception since the model shouldn't have been
                    // loaded one so the user has a chance to fix it without losing any data
                    if (isSetOff)
                    {
                        throw new InvalidOperationException(Strings.SetOnOffError);
                    }
                }

                input.IsSetOff = isSetOff;
            }

            // hf activation is really only valid for Red, Yelp and White inputs
            _setHandsFreeActivation = HasHandsfreeOnInstruction(ActiveInputViewModel.PhysicalId)
                && ActiveInputViewModel.Input.States[1].HasSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    1);
            // Both hands free flags need the HandsFreeActivate set-on on the active input.
            // GeneralPurpose23 set to 1 then means activation and set to 0 means standby, and
            // having both is rejected just like an input conflict.
            var setHfOff = HasHandsfreeOnInstruction(ActiveInputViewModel.PhysicalId)
                && ActiveInputViewModel.Input.States[1].HasSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    0);
            if (_setHandsFreeActivation)
            {
                // if on and off are both set, I need to throw an exception since the model shouldn't have been
                // loaded one so the user has a chance to fix it without losing any data
                if (setHfOff)
                {
                    throw new InvalidOperationException(Strings.SetOnOffError);
                }
            }

            // Fields are written directly, so nothing is raised here; owner_PropertyChanged raises
            // the two hands free properties after calling this.
            _setHandsFreeStandby = setHfOff;
        }

        #endregion Internal Methods
        
        #region Private Methods

        /// <summary>
        /// Hides anything that is not an InputViewModel and any input whose PhysicalId is outside 0
        /// to 17 inclusive; for example 17 is listed and 18 is not.
        /// </summary>
        private bool Filter(object item)
        {
            InputViewModel viewModel = item as InputViewModel;

            if (viewModel == null)
            {
                return false;
            }

            return viewModel.PhysicalId >= 0 && viewModel.PhysicalId <= 17;
        }

        /// <summary>
        /// Only the Red, Yelp and White physical inputs show the hands free setting; any other
        /// active input collapses it.
        /// </summary>
        private Visibility GetHandsFreeStateSettingVisibility()
        {
            switch (ActiveInputViewModel.PhysicalId)
            {
                case (int)HighPerformanceInput.Red:
                case (int)HighPerformanceInput.Yelp:
                case (int)HighPerformanceInput.White:
                    return Visibility.Visible;
                default:
                    return Visibility.Collapsed;
            }
        }

        private bool HasHandsfreeOnInstruction(byte physicalId)
        {
            // When GetMacroLocation gives 255, the method returns false without looking for a set
            // instruction at that location.
            var hfLocation = _configuration.Controller.GetMacroLocation(Macro.HandsFreeActivate);
            if (hfLocation.Equals(255))
            {
                return false;
            }
            
            // Looks in state 1 of the controller's own input at the given PhysicalId for a set-on
            // of the hands free location.
            return _configuration.Controller.Inputs[physicalId].States[1].HasSetInstruction(hfLocation, 1);
        }

        /// <summary>
        /// To turn on, the controller first adjusts siren instructions for the active input. The
        /// set-offs of the hands free location and GeneralPurpose23 are removed before the set-ons
        /// are added, so the final parse does not see on and off together.
        /// </summary>
        private void UpdateHandsFreeActivationStatus(bool value)
        {
            var handsFreeValue = _configuration.Controller.GetMacroLocation(Macro.HandsFreeActivate);
            var standByMuteValue = _configuration.Controller.GetMacroLocation(Macro.Mute);
            if (value)
            {
                _configuration.Controller.UpdateSirenInstructionsForHandsFreeActivation(
                    ActiveInputViewModel.PhysicalId);

                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(handsFreeValue, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    0);

                // Adds the set-on of the hands free location through the shared path, which may
                // also add the standby mute instructions when the active input is in siren mode.
                UpdateSetOnInstructions(value, handsFreeValue);

                // The Mute if-instruction is only added when the Mute location is not 255.
                if (!standByMuteValue.Equals(255))
                {
                    ActiveInputViewModel.Input.States[1].AddIfInstruction(standByMuteValue, 0);
                }

                ActiveInputViewModel.Input.States[1].AddSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    1);
            }
            else 
            {
                // Turning off removes the hands free set-on, the set-off at the Mute location and
                // the GeneralPurpose23 set-on; the GeneralPurpose23 set-off that standby uses is
                // left in place.
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(handsFreeValue, 1);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(standByMuteValue, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    1);
            }

            // Reloads every flag from the edited instructions, overwriting both hands free backing
            // fields before the calling setter stores its value.
            this.ParseSetInstructions();
        }

        /// <summary>
        /// Standby writes the same hands free set-on as activation but ends with GeneralPurpose23
        /// set to 0. Both GeneralPurpose23 instructions are removed first, so only that set-off
        /// remains.
        /// </summary>
        private void UpdateHandsFreeStandbyStatus(bool value)
        {
            var standByMuteValue = _configuration.Controller.GetMacroLocation(Macro.Mute);
            var handsFreeValue = _configuration.Controller.GetMacroLocation(Macro.HandsFreeActivate);
            if (value)
            {
                _configuration.Controller.UpdateSirenInstructionsForHandsFreeActivation(
                    ActiveInputViewModel.PhysicalId);

                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(handsFreeValue, 0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    0);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    1);

                if (!standByMuteValue.Equals(255))
                {
                    ActiveInputViewModel.Input.States[1].AddIfInstruction(standByMuteValue, 0);
                }

                ActiveInputViewModel.Input.States[1].AddSetInstruction(handsFreeValue, 1);

                if (!standByMuteValue.Equals(255))
                {
                    ActiveInputViewModel.Input.States[1].AddIfInstruction(standByMuteValue, 0);
                }

                ActiveInputViewModel.Input.States[1].AddSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    0);
            }
            else
            {
                // Turning standby off removes only the hands free set-on and the GeneralPurpose23
                // set-off, leaving any Mute instructions in place.
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(handsFreeValue, 1);
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(
                    (byte)HighPerformanceInput.GeneralPurpose23,
                    0);
            }

            this.ParseSetInstructions();
        }

        /// <summary>
        /// Check box handler for set off; any other parameter type raises ArgumentException. Set
        /// off wins over set on, and both instruction kinds are then rewritten from the two flags.
        /// </summary>
        private void UpdateOffIsCheckedCommandExecuted(object param)
        {
            if (!(param is InputViewModel))
            {
                throw new ArgumentException(Strings.InputViewModelParameter);
            }

            InputViewModel inputViewModel = (InputViewModel)param;

            // if set off is selected, we need to make sure they aren't also set on
            if (inputViewModel.IsSetOff)
            {
                inputViewModel.IsSetOn = false;
            }

            // A cleared set-on goes through the removal path of UpdateSetOnInstructions, which can
            // also switch hands free off and drop the standby mute set-off.
            UpdateSetOffInstructions(inputViewModel.IsSetOff, inputViewModel.PhysicalId);
            UpdateSetOnInstructions(inputViewModel.IsSetOn, inputViewModel.PhysicalId);
        }

        /// <summary>
        /// Mirror of UpdateOffIsCheckedCommandExecuted: checking set on clears set off, and as there
        /// the set off instruction is written first.
        /// </summary>
        private void UpdateOnIsCheckedCommandExecuted(object param)
        {
            if (!(param is InputViewModel))
            {
                throw new ArgumentException(Strings.InputViewModelParameter);
            }

            InputViewModel inputViewModel = (InputViewModel)param;

            // if set on is selected, we need to make sure they aren't also set off
            if (inputViewModel.IsSetOn)
            {
                inputViewModel.IsSetOff = false;
            }

            UpdateSetOffInstructions(inputViewModel.IsSetOff, inputViewModel.PhysicalId);
            UpdateSetOnInstructions(inputViewModel.IsSetOn, inputViewModel.PhysicalId);
        }

        /// <summary>
        /// inputNumber is the input or macro location being switched, and siren mode is judged from
        /// the active input's macro (Yelp, Hi or Lo). Example: with the active input on Yelp,
        /// StandbyMute set and Mute at location m, setting on input 5 adds an if-instruction for m
        /// with 0 and a set of 5 to 1. If input 5 has a tone instruction, it also adds a set of m
        /// to 0.
        /// </summary>
        private void UpdateSetOnInstructions(bool setOn, byte inputNumber)
        {
            bool isSirenMode = false;
            Macro macro = ActiveInputViewModel.Input.GetMacro();

            var muteLocation = _configuration.Controller.GetMacroLocation(Macro.Mute);
            isSirenMode = (macro == Macro.Yelp) ||
                          (macro == Macro.Hi) ||
                          (macro == Macro.Lo);

            if (setOn)
            {
                if (isSirenMode)
                {
                    if (_configuration.Controller.StandbyMute && !muteLocation.Equals(255))
                    {
                        ActiveInputViewModel.Input.States[1].AddIfInstruction(muteLocation, 0);
                    }
                }

                ActiveInputViewModel.Input.States[1].AddSetInstruction(inputNumber, 1);
                if (isSirenMode && _configuration.Controller.StandbyMute && !muteLocation.Equals(255) &&
                    _configuration.Controller.HasToneInstruction(inputNumber))
                {
                    ActiveInputViewModel.Input.States[1].AddSetInstruction(muteLocation, 0);
                    // Adding the mute set-off changes the model, so the flags are reloaded from
                    // it.
                    this.ParseSetInstructions();
                }
            }
            else
            {
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(inputNumber, 1);

                // Clearing set on for an input whose own macro is HandsFreeActivate also switches
                // off both hands free settings through their setters, but only in siren mode.
                var isHfSwitch = _configuration.Controller.Inputs[inputNumber].GetMacro() == Macro.HandsFreeActivate;
                if (isHfSwitch)
                {
                    // when user removes the hf switch, they should lose hf on
                    if (isSirenMode)
                    {
                        SetHandsFreeActivation = false;
                        SetHandsFreeStandby = false;
                    }
                }

                // The standby mute set-off is removed only in siren mode, with StandbyMute on and
                // a Mute location other than 255, and only once the active input has neither a
                // tone instruction nor a siren-input set-on instruction.
                if (isSirenMode && _configuration.Controller.StandbyMute && !muteLocation.Equals(255) && 
                    !_configuration.Controller.HasToneInstructionOrSetSirenInputOnInstruction(
                    ActiveInputViewModel.PhysicalId))
                {
                    ActiveInputViewModel.Input.States[1].RemoveSetInstruction(muteLocation, 0);
                    this.ParseSetInstructions();
                }
            }
        }

        /// <summary>
        /// Set off is stored as a set instruction with value 0 for the input, with no siren or mute
        /// handling.
        /// </summary>
        private void UpdateSetOffInstructions(bool setOff, byte inputNumber)
        {
            if (setOff)
            {
                ActiveInputViewModel.Input.States[1].AddSetInstruction(inputNumber, 0);
            }
            else
            {
                ActiveInputViewModel.Input.States[1].RemoveSetInstruction(inputNumber, 0);
            }
        }
        
        /// <summary>
        /// Only a change of ActiveInputViewModel matters. The parse must run before the hands free
        /// properties are raised so that bindings read the new values.
        /// </summary>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                this.OnPropertyChanged("ActiveInputViewModel");
                this.OnPropertyChanged("HandsFreeStateSettingVisibility");
                this.ParseSetInstructions();
                this.OnPropertyChanged("SetHandsFreeActivation");
                this.OnPropertyChanged("SetHandsFreeStandby");
            }
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Detaches from the owner only once; later calls only reach the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                    {
                        _owner.PropertyChanged -= this.owner_PropertyChanged;
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion Protected Methods
    }
}
