/*
 * Backs a properties panel for the owner's active input. It exposes visibility and enablement
 * flags worked out from the input's physical id, its input mode and the control head type. It also
 * exposes three intensity settings (backlight, cruise, indicator), each stored as an intensity
 * instruction in the active state. The constructor subscribes to the owner's PropertyChanged, and
 * whenever the active input changes every derived property is announced again so the view reads it
 * fresh; Dispose removes that subscription. Rule editing takes the rules off one intensity
 * instruction, shows a modal rules window bound to this instance, then inserts the edited
 * instructions back at that instruction's position.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Cantrol.View;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.WPF;
using InputMode = Alrano.IO.Enums.InputMode;

namespace Alrano.Cantrol.ViewModel
{
    public class PropertiesViewModel : ViewModelBase, IRuleViewModel
    {
        /// <summary>
        /// Taken from the owner in the constructor. Its Controller supplies the device identifier
        /// for backlight and indicator instructions and the input classification checks.
        /// </summary>
        private readonly CantrolConfiguration _configuration;

        /// <summary>
        /// Makes Dispose unsubscribe from the owner only on its first call.
        /// </summary>
        private bool _disposed;
        private ProgramViewModel _owner;
        /// <summary>
        /// Created on the first read of AvailableAverages and reused afterwards.
        /// </summary>
        private Collection<int> _availableAverages;
        private ICommand _editRuleCommand;
        /// <summary>
        /// Cached flags that the setters compare against. The getters recompute them from the state
        /// on every read and overwrite them.
        /// </summary>
        private bool _hasCustomBacklightIntensity, _hasCustomCruiseIntensity, _hasCustomIndicatorIntensity;
        /// <summary>
        /// True when the state reports rules on the matching intensity instruction. Refreshed by
        /// UpdateHasIntensityRuleProperties and cleared when a custom intensity is switched off.
        /// </summary>
        private bool _hasBacklightIntensityRule, _hasCruiseIntensityRule, _hasIndicatorIntensityRule;        
        private ICommand _removeLabelCommand;
        private ICommand _setTripPointsCommand;

        /// <summary>
        /// Non-null only while EditRuleCommandExecuted is showing the rules dialog. The dialog uses
        /// this instance as its DataContext and reaches the editor through this property.
        /// </summary>
        public RulesWindowViewModel RulesWindowViewModel { get; set; }

        public int ActiveBacklightIntensity
        {
            get { return _activeBacklightIntensity; }
            set
            {
                // An unchanged value does nothing, so pushing the same number back from a binding
                // neither rewrites the instruction nor raises notifications.
                if (value != _activeBacklightIntensity)
                {
                    // The state is updated before the field. Convert.ToByte throws
                    // OverflowException for values outside 0..255, and in that case neither the
                    // field nor the notifications change.
                    ActiveInputViewModel.ActiveStateViewModel.State.UpdateBacklightIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier, Convert.ToByte(value));
                    _activeBacklightIntensity = value;
                    OnPropertyChanged(Constants.Properties.ActiveBacklightIntensity);
                    // BacklightOrbOpacity is computed from this value, so it must be announced
                    // along with it.
                    OnPropertyChanged(Constants.Properties.BacklightOrbOpacity);                    
                }
            }
        }
        /// <summary>
        /// Default used when the state has no backlight instruction. GetBacklightIntensityStatus
        /// and SetBacklightIntensityInstructions also restore it.
        /// </summary>
        private int _activeBacklightIntensity = 70;

        public int ActiveCruiseIntensity
        {
            get { return _activeCruiseIntensity; }
            set
            {
                if (value != _activeCruiseIntensity)
                {                    
                    // Cruise instructions use the fixed device id 14 rather than the controller's
                    // ControlHeadDeviceIdentifier. The same constant appears in every cruise call
                    // in this class, and they must agree for reads to find what was written.
                    ActiveInputViewModel.ActiveStateViewModel.State.UpdateCruiseIntensityInstruction((byte)14, Convert.ToByte(value));
                    _activeCruiseIntensity = value;
                    OnPropertyChanged(Constants.Properties.ActiveCruiseIntensity);
                    OnPropertyChanged(Constants.Properties.CruiseOrbOpacity);                    
                }
            }
        }
        /// <summary>
        /// Cruise default, restored whenever no cruise instruction exists or custom cruise is
        /// switched off.
        /// </summary>
        private int _activeCruiseIntensity = 21;

        public int ActiveIndicatorIntensity
        {
            get { return _activeIndicatorIntensity; }
            set
            {
                
                if (value != _activeIndicatorIntensity)
                {                    
                    // Uses the same device identifier as the backlight instruction, but through a
                    // separate Update call.
                    ActiveInputViewModel.ActiveStateViewModel.State.UpdateIndicatorIntensityInstruction((byte)(_configuration.Controller.ControlHeadDeviceIdentifier), Convert.ToByte(value));
                    _activeIndicatorIntensity = value;
                    OnPropertyChanged(Constants.Properties.ActiveIndicatorIntensity);
                    OnPropertyChanged(Constants.Properties.IndicatorOrbOpacity);                    
                }
            }
        }
        /// <summary>
        /// Indicator default, restored in the same places as the backlight default.
        /// </summary>
        private int _activeIndicatorIntensity = 70;

        public InputViewModel ActiveInputViewModel
        {
            // Not cached. Every property here reads whatever input the owner currently has active,
            // which is why owner_PropertyChanged only needs to re-raise notifications.
            get { return _owner.ActiveInputViewModel; }
        }

        public Visibility ActivityToneVisibility
        {
            get
            {
                // Collapsed only when the owner's head is the touch-screen identifier; visible for
                // every other head.
                return _owner.ControlHeadIdentifier == ControlHeadIdentifier.AlranoTouchScreen
                    ? Visibility.Collapsed
                    : Visibility.Visible;                
            }
        }

        public Visibility AnalogVisibility
        {
            get
            {
                // Shown only in Value mode; NonAnalogInputModesVisibility is its exact complement.
                return ActiveInputViewModel.InputMode == InputMode.Value
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Collection<int> AvailableAverages
        {
            get
            {
                return _availableAverages ??
                       (_availableAverages = InitializeAvailableAverages());
            }
        }        

        /// <summary>
        /// Static, so every instance shares the same CustomTime list.
        /// </summary>
        public static Collection<CustomTime> AvailableHoldTimes
        {
            get { return CustomTime.HoldTimes; }
        }        

        public static Collection<CustomTime> AvailableUpdateTimes
        {
            get { return CustomTime.UpdateTimes; }
        }        

        public double BacklightOrbOpacity
        {
            // The intensity is divided by 200.0, which is floating-point division, and 0.5 is
            // added. So 0 gives 0.5, 70 gives 0.85 and 100 gives 1.0.
            get { return ActiveBacklightIntensity/200.0 + .5; }
        }

        public double CruiseOrbOpacity
        {
            get { return ActiveCruiseIntensity/200.0 + .5; }
        }

        public ICommand EditRuleCommand
        {
            get
            {
                // Built once. Execute and CanExecute both expect the command parameter to be an
                // IntensityType value.
                return _editRuleCommand ??
                       (_editRuleCommand = new RelayCommand(param => EditRuleCommandExecuted(param), param => EditRuleCommandCanExecute(param)));
            }
        }

        public Visibility ElectricalConnectionVisibility
        {
            get
            {
                // Visible only for ids 32 through 35 inclusive. For any other id it is Hidden
                // rather than Collapsed, so the element keeps its layout space.
                return ActiveInputViewModel.PhysicalId < 32 || ActiveInputViewModel.PhysicalId > 35
                    ? Visibility.Hidden
                    : Visibility.Visible;
            }
        }        

        public bool HasCustomBacklightIntensity
        {
            // This getter is not a plain read. GetBacklightIntensityStatus reloads the intensity
            // from the state, updates the cached flag and raises ActiveBacklightIntensity.
            get { return GetBacklightIntensityStatus(); }
            set
            {
                // Compared with the cached flag, which the last getter call synchronised with the
                // state.
                if (value != _hasCustomBacklightIntensity)
                {
                    // Switching on writes an instruction with the current intensity. Switching off
                    // removes it and resets intensity and rule flag before the new flag is stored.
                    SetBacklightIntensityInstructions(value);
                    _hasCustomBacklightIntensity = value;
                    OnPropertyChanged(Constants.Properties.HasCustomBacklightIntensity);
                }
            }
        }

        public bool HasCustomCruiseIntensity
        {
            get { return GetCruiseIntensityStatus(); }
            set
            {
                if (value != _hasCustomCruiseIntensity)
                {
                    SetCruiseIntensityInstructions(value);                    
                    _hasCustomCruiseIntensity = value;
                    OnPropertyChanged(Constants.Properties.HasCustomCruiseIntensity);                    
                }
            }
        }

        public bool HasCustomIndicatorIntensity
        {
            get { return GetIndicatorIntensityStatus(); }
            set
            {
                if (value != _hasCustomIndicatorIntensity)
                {
                    SetIndicatorIntensityInstructions(value);                    
                    _hasCustomIndicatorIntensity = value;
                    OnPropertyChanged(Constants.Properties.HasCustomIndicatorIntensity);                    
                }
            }
        }

        /// <summary>
        /// Plain notifying property. Its value comes from UpdateHasBacklightIntensityRule or from
        /// switching off custom backlight.
        /// </summary>
        public bool HasBacklightIntensityRule
        {
            get { return _hasBacklightIntensityRule; }
            set
            {
                if (value != _hasBacklightIntensityRule)
                {
                    _hasBacklightIntensityRule = value;
                    OnPropertyChanged(Constants.Properties.HasBacklightIntensityRule);
                }
            }
        }

        public bool HasCruiseIntensityRule
        {
            get { return _hasCruiseIntensityRule; }
            set
            {
                if (value != _hasCruiseIntensityRule)
                {
                    _hasCruiseIntensityRule = value;
                    OnPropertyChanged(Constants.Properties.HasCruiseIntensityRule);
                }
            }
        }

        public bool HasIndicatorIntensityRule
        {
            get { return _hasIndicatorIntensityRule; }
            set
            {
                if (value != _hasIndicatorIntensityRule)
                {
                    _hasIndicatorIntensityRule = value;
                    OnPropertyChanged(Constants.Properties.HasIndicatorIntensityRule);
                }
            }
        }

        /// <summary>
        /// Only the 6-series head can return true, for ids 16 through 22 inclusive. Every id on any
        /// other head returns false. This is a local check, separate from
        /// Controller.IsRotaryKnobInput used by SwitchTypesEnabled.
        /// </summary>
        private bool IsRotaryKnobInput(byte physicalId)
        {
            var isRotaryKnob = false;
            if (_owner.ControlHeadIdentifier == ControlHeadIdentifier.Alrano6Series)
            {
                switch (physicalId)
                {
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                        isRotaryKnob = true;
                        break;                        
                }
            }

            return isRotaryKnob;
        }

        public bool ImageLabelSelectionEnabled
        {
            get
            {
                // Reads the head identifier from the configuration, not the owner. Each case caps
                // the id at 22 except one that allows up to 24, and three heads also exclude one
                // id. For example, id 12 on the 900 touch head gives false, id 23 on a default
                // head gives false, and id 23 on the 6500D gives true.
                switch (_configuration.ControlHeadIdentifier)
                {
                    case ControlHeadIdentifier.Alrano900Touch:
                        return !ActiveInputViewModel.PhysicalId.Equals(12) && ActiveInputViewModel.PhysicalId <= 22;                                                                
                    case ControlHeadIdentifier.Alrano9700D:
                        return !ActiveInputViewModel.PhysicalId.Equals(14) && ActiveInputViewModel.PhysicalId <= 22;
                    case ControlHeadIdentifier.Alrano6Series:
                        return !IsRotaryKnobInput(ActiveInputViewModel.PhysicalId) && ActiveInputViewModel.PhysicalId <= 22;                                                
                    case ControlHeadIdentifier.Alrano6500D:
                        return ActiveInputViewModel.PhysicalId <= 24;
                    default:
                        return ActiveInputViewModel.PhysicalId <= 22;
                }                
            }            
        }

        public double IndicatorOrbOpacity
        {
            // Same mapping as the other orbs: 70 gives 0.85.
            get { return ActiveIndicatorIntensity/200.0 + .5; }
        }

        public Collection<ImageLabel> Labels
        {
            get
            {
                // Three head types use the knob label list; every other head gets the general
                // list.
                return _configuration.ControlHeadIdentifier == ControlHeadIdentifier.Alrano6Series ||
                       _configuration.ControlHeadIdentifier == ControlHeadIdentifier.Alrano6500D ||
                       _configuration.ControlHeadIdentifier == ControlHeadIdentifier.Alrano9700D
                           ? ImageLabel.KnobImageLabels
                           : ImageLabel.ImageLabels;                

            }
        }

        public bool NameChangeEnabled
        {
            // Accessory inputs cannot be renamed.
            get { return !_configuration.Controller.IsInputAccessory(ActiveInputViewModel.PhysicalId); }
        }

        public Visibility NonAnalogInputModesVisibility
        {
            get
            {
                // Visible for every mode except Value.
                return ActiveInputViewModel.InputMode != InputMode.Value
                       ? Visibility.Visible
                       : Visibility.Collapsed;
            }
        }

        public ICommand RemoveLabelCommand
        {
            // No CanExecute is supplied, so the command stays enabled.
            get { return _removeLabelCommand ?? (_removeLabelCommand = new RelayCommand(param => RemoveLabelCommandExecuted())); }
        }

        public ICommand SetTripPointsCommand
        {
            get { return _setTripPointsCommand ?? (_setTripPointsCommand = new RelayCommand(param => SetTripPointsCommandExecuted())); }
        }

        public bool SwitchTypesEnabled
        {
            get
            {
                // Enabled only when none of the four controller classifications applies to the
                // active input's id.
                return !_configuration.Controller.IsSlideSwitchInput(ActiveInputViewModel.PhysicalId) &&
                       !_configuration.Controller.IsPushToTalk(ActiveInputViewModel.PhysicalId) &&
                       !_configuration.Controller.IsRotaryKnobInput(ActiveInputViewModel.PhysicalId) &&
                       !_configuration.Controller.IsInputAccessory(ActiveInputViewModel.PhysicalId);
            }
        }

        public PropertiesViewModel(ProgramViewModel owner)
        {
            // Checked before anything is stored or subscribed, so a failed construction leaves no
            // handler on any owner.
            if (owner == null)
                throw new ArgumentNullException(Strings.OwnerParameter);

            _owner = owner;
            // The owner holds a reference to this handler until Dispose removes it.
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
        }

        private bool EditRuleCommandCanExecute(object param)
        {
            // Any parameter that is not an IntensityType, including null, throws instead of
            // returning false.
            if (!(param is IntensityType))
                throw new ArgumentException(Strings.Parameter);

            // Returns false before any state lookup when there is no controller, because every
            // lookup below dereferences it.
            if (_configuration.Controller == null)
                return false;

            // Editing is possible only when the state already holds the matching intensity
            // instruction. Any other enum value returns false.
            switch ((IntensityType)param)
            {
                case IntensityType.Backlight:                                        
                    return ActiveInputViewModel.ActiveStateViewModel.State.HasBacklightIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier);                    
                case IntensityType.Cruise:
                    return ActiveInputViewModel.ActiveStateViewModel.State.HasCruiseIntensityInstruction((byte)14);                    
                case IntensityType.Indicator:                    
                    return ActiveInputViewModel.ActiveStateViewModel.State.HasIndicatorIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier);                    
                default:
                    return false;
            }
        }
        
        private void EditRuleCommandExecuted(object param)
        {
            if (!(param is IntensityType))
                throw new ArgumentException(Strings.Parameter);

            var type = (IntensityType) param;

            // The window is created before the index check. If no single instruction is found, the
            // method returns and the window is never shown.
            var window = new RulesWindow
                             {
                                 Owner = Application.Current.MainWindow,
                                 WindowStartupLocation = WindowStartupLocation.CenterOwner                                 
                             };

            // -1 when the instruction is missing or appears more than once (see
            // GetIntensityInstructionIndex).
            var index = GetIntensityInstructionIndex(type);
            if (index == -1)
                return;

            //remove all existing rules for this instruction
            var instructions = ActiveInputViewModel.ActiveStateViewModel.State.RemoveRules(index);

            RulesWindowViewModel = new RulesWindowViewModel(_configuration, instructions, type.GetDescription());

            // The view binds through this instance, which is why RulesWindowViewModel is assigned
            // before the dialog opens.
            window.DataContext = this;
            // Blocks until the dialog closes; everything after it runs on the edited result.
            window.ShowDialog();

            // The edited rules are collected as one list joined with the Or relationship.
            var existingInstructions = RulesWindowViewModel.GetInstructions(GlobalRulesRelationship.Or);

            // Looked up again from the current instruction list after the dialog, not reused from
            // before it. A -1 here returns without inserting and leaves RulesWindowViewModel set.
            index = GetIntensityInstructionIndex(type);
            if (index == -1)
                return;

            foreach (var instruction in existingInstructions)
            {
                // Inserted one after another starting at index, so they end up ahead of the
                // intensity instruction. With index 3 and two instructions, they land at 3 and 4,
                // and the instruction moves to 5.
                ActiveInputViewModel.ActiveStateViewModel.Instructions.Insert(index++, instruction);    
            }            

            // Refreshes the three rule flags from the state now that rules may have been added or
            // removed.
            UpdateHasIntensityRuleProperties();

            // Cleared so the property is null again once the edit is over.
            RulesWindowViewModel = null;
        }

        /// <summary>
        /// Writes the backing fields directly, not through the setters, so reading the state never
        /// writes an instruction back. For example, an instruction holding 40 sets the intensity to
        /// 40 and the flag to true; no instruction resets both to 70 and false.
        /// </summary>
        private bool GetBacklightIntensityStatus()
        {
            var value = ActiveInputViewModel.ActiveStateViewModel.State.HasBacklightIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier);
            if (value)
            {
                _activeBacklightIntensity = ActiveInputViewModel.ActiveStateViewModel.State.GetBacklightIntensity((byte) _configuration.Controller.ControlHeadDeviceIdentifier);
                _hasCustomBacklightIntensity = true;                
            }
            else
            {
                _activeBacklightIntensity = 70;
                _hasCustomBacklightIntensity = false;                
            }

            // Raised in both branches so the slider shows either the loaded value or the default.
            OnPropertyChanged(Constants.Properties.ActiveBacklightIntensity);
            return value;
        }

        private bool GetCruiseIntensityStatus()
        {
            // Looks up the fixed cruise id 14, matching the id used when writing.
            var value = ActiveInputViewModel.ActiveStateViewModel.State.HasCruiseIntensityInstruction((byte)14);
            if (value)
            {
                _activeCruiseIntensity = ActiveInputViewModel.ActiveStateViewModel.State.GetCruiseIntensity((byte)14);
                _hasCustomCruiseIntensity = true;                
            }
            else
            {
                _activeCruiseIntensity = 21;
                _hasCustomCruiseIntensity = false;                
            }

            OnPropertyChanged(Constants.Properties.ActiveCruiseIntensity);
            return value;
        }

        private bool GetIndicatorIntensityStatus()
        {            
            var value = ActiveInputViewModel.ActiveStateViewModel.State.HasIndicatorIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier);
            if (value)
            {
                _activeIndicatorIntensity = ActiveInputViewModel.ActiveStateViewModel.State.GetIndicatorIntensity((byte) _configuration.Controller.ControlHeadDeviceIdentifier);
                _hasCustomIndicatorIntensity = true;                
            }
            else
            {
                _activeIndicatorIntensity = 70;
                _hasCustomIndicatorIntensity = false;                
            }

            OnPropertyChanged(Constants.Properties.ActiveIndicatorIntensity);
            return value;
        }

        /// <summary>
        /// Returns the position of the instruction of the requested type in the active state's
        /// list, but only when exactly one exists. With zero or several matches, or any other enum
        /// value, it returns -1, which callers must check.
        /// </summary>
        private int GetIntensityInstructionIndex(IntensityType type)
        {
            switch (type)
            {
                case IntensityType.Backlight:
                    // The Select is an identity projection. The query is enumerated again by
                    // Count, ElementAt and IndexOf.
                    var k = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<BacklightIntensityInstruction>().Select(instruction => instruction);
                    if (k.Count() == 1)
                    {
                        return ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(k.ElementAt(0));
                    }
                    break;
                case IntensityType.Cruise:
                    var j = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<CruiseIntensityInstruction>().Select(instruction => instruction);
                    if (j.Count() == 1)
                    {
                        return ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(j.ElementAt(0));
                    }
                    break;
                case IntensityType.Indicator:
                    var i = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<IndicatorIntensityInstruction>().Select(instruction => instruction);
                    if (i.Count() == 1)
                    {
                        return ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(i.ElementAt(0));
                    }
                    break;
            }

            return -1;
        }

        private static Collection<int> InitializeAvailableAverages()
        {
            // Values 1 through 10, in ascending order.
            return new Collection<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };            
        }        

        /// <summary>
        /// Runs after the active input changes. It recomputes the rule flags, then announces every
        /// derived property. The HasCustom notifications make bound views read those getters again,
        /// which reloads each intensity from the new input's state.
        /// </summary>
        private void ParseInstructions()
        {
            UpdateHasIntensityRuleProperties();
            OnPropertyChanged(Constants.Properties.AnalogVisibility);
            OnPropertyChanged(Constants.Properties.ElectricalConnectionVisibility);
            OnPropertyChanged(Constants.Properties.HasCustomBacklightIntensity);
            OnPropertyChanged(Constants.Properties.HasCustomCruiseIntensity);
            OnPropertyChanged(Constants.Properties.HasCustomIndicatorIntensity);
            OnPropertyChanged(Constants.Properties.ImageLabelSelectionEnabled);
            OnPropertyChanged(Constants.Properties.NameChangeEnabled);
            OnPropertyChanged(Constants.Properties.NonAnalogInputModesVisibility);
            OnPropertyChanged(Constants.Properties.SwitchTypesEnabled);
        }


        private void RemoveLabelCommandExecuted()
        {
            // Acts on whatever input is active when the command runs.
            ActiveInputViewModel.RemoveImageLabel();
        }

        private void SetBacklightIntensityInstructions(bool value)
        {
            if (value)
            {
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateBacklightIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier, Convert.ToByte(ActiveBacklightIntensity));
            }
            else
            {                
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveBacklightIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier);                
                _activeBacklightIntensity = 70;
                // Goes through the property, so a flag that was already false raises no
                // notification.
                HasBacklightIntensityRule = false;
                OnPropertyChanged(Constants.Properties.ActiveBacklightIntensity);                
            }
        }

        private void SetCruiseIntensityInstructions(bool value)
        {
            if (value)
            {
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateCruiseIntensityInstruction((byte)14, Convert.ToByte(ActiveCruiseIntensity));
            }
            else
            {                
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveCruiseIntensityInstruction((byte)14);                
                _activeCruiseIntensity = 21;
                // Has the same effect as the unconditional assignments in the backlight and
                // indicator versions, since the setter ignores equal values.
                if (HasCruiseIntensityRule)
                    HasCruiseIntensityRule = false;                
                OnPropertyChanged(Constants.Properties.ActiveCruiseIntensity);                
            }
        }

        private void SetIndicatorIntensityInstructions(bool value)
        {
            if (value)
            {
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateIndicatorIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier, Convert.ToByte(ActiveIndicatorIntensity));
            }
            else
            {                
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveIndicatorIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier);                
                _activeIndicatorIntensity = 70;
                HasIndicatorIntensityRule = false;
                OnPropertyChanged(Constants.Properties.ActiveIndicatorIntensity);                
            }
        }

        private void SetTripPointsCommandExecuted()
        {
            // The trip point editor binds to the active input itself rather than to this view
            // model.
            var window = new TripPointEditorWindow
                             {
                                 Owner = Application.Current.MainWindow,
                                 WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                 DataContext = ActiveInputViewModel
                             };

            window.ShowDialog();                                        
        }

        private void UpdateHasBacklightIntensityRule()
        {
            var index = GetIntensityInstructionIndex(IntensityType.Backlight);
            // The index can be -1; the state's HasRule receives it unchanged.
            HasBacklightIntensityRule = ActiveInputViewModel.ActiveStateViewModel.State.HasRule(index);            
        }

        private void UpdateHasCruiseIntensityRule()
        {
            var index = GetIntensityInstructionIndex(IntensityType.Cruise);
            HasCruiseIntensityRule = ActiveInputViewModel.ActiveStateViewModel.State.HasRule(index);            
        }

        private void UpdateHasIndicatorIntensityRule()
        {
            var index = GetIntensityInstructionIndex(IntensityType.Indicator);
            HasIndicatorIntensityRule = ActiveInputViewModel.ActiveStateViewModel.State.HasRule(index);            
        }

        private void UpdateHasIntensityRuleProperties()
        {
            // Each refresh looks up its own instruction index, so the three are independent and
            // their order does not matter.
            UpdateHasBacklightIntensityRule();
            UpdateHasCruiseIntensityRule();
            UpdateHasIndicatorIntensityRule();
        }


        void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of active input matters here. It is re-announced because this class's
            // ActiveInputViewModel simply passes the owner's through.
            if (e.PropertyName == Constants.Properties.ActiveInputViewModel)
            {
                OnPropertyChanged(Constants.Properties.ActiveInputViewModel);
                ParseInstructions();
            }            
        }

        /// <summary>
        /// Detaches from the owner's PropertyChanged only on an explicit dispose. The base class is
        /// called on every invocation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _owner.PropertyChanged -= owner_PropertyChanged;                    
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
