/*
 * Edits two system settings of the shared configuration's controller: backlight intensity, kept as
 * instructions on input 52, and shutdown time, kept as the HoldTime of input 29. The constructor
 * takes the configuration from the owning ProgramViewModel and turns the current HoldTime into one
 * of ten labels; choosing a label writes the matching HoldTime back. Turning the backlight setting
 * on, or setting an intensity, rebuilds input 52 with an off state and an on state carrying the
 * intensity, then has the owner's view model for input 52 rebuild its states. Reading
 * HasSystemBacklightIntensity inspects input 52 and may overwrite the cached intensity; the
 * intensity control shows only on an Edge head.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Alrano.CenCom.Sapphire.Model;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.Infrastructure;
using Alrano.Core.ViewModel;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// ViewModel that provides context for the system settings View.
    /// </summary>
    public class SystemSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Each label is shown in AvailableShutdownTimes and used as a key in GetShutdownTime and
        /// UpdateSelectedShutdownTime; HoldTime goes 100 per minute, so 30 minutes is 3000, with
        /// Instant as 1.
        /// </summary>
        private const string shutdownTime0 = "Instant";
        private const string shutdownTime1 = "1 minute";
        private const string shutdownTime5 = "5 minutes";
        private const string shutdownTime10 = "10 minutes";
        private const string shutdownTime20 = "20 minutes";
        private const string shutdownTime30 = "30 minutes";
        private const string shutdownTime60 = "1 hour";
        private const string shutdownTime120 = "2 hours";
        private const string shutdownTime180 = "3 hours";
        private const string shutdownTime240 = "4 hours";
        /// <summary>
        /// Captured once from the owner in the constructor; a configuration later replaced on the
        /// owner is not seen here.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        private bool _disposed;
        /// <summary>
        /// Supplies the configuration and the InputViewModels list whose entry 52 is refreshed
        /// after input 52 changes.
        /// </summary>
        private ProgramViewModel _owner;
        /// <summary>
        /// Cache compared by the HasSystemBacklightIntensity setter; the getter recomputes from
        /// input 52 and sets this only when it finds the setting on.
        /// </summary>
        private bool _hasSystemBacklightIntensity;
        /// <summary>
        /// Until a value is set or read from input 52, 100 stands for "not set"; on an Edge head
        /// the getter turns it into 20.
        /// </summary>
        private int _activeSystemBacklightIntensity = 100;
        /// <summary>
        /// Once true, the Edge getter no longer turns 100 into 20, so a real intensity of 100 set
        /// by the user or read from input 52 stays 100.
        /// </summary>
        private bool _isSystemBacklightIntensityKnown;
        /// <summary>
        /// Stays null when the HoldTime read at construction is not one of the ten listed values.
        /// </summary>
        private string _selectedShutdownTime;

        /// <summary>
        /// Indicates visibility state of the backlight control.
        /// </summary>
        public Visibility SystemBacklightIntensityVisibility
        {
            get
            {
                return GetSystemBacklightIntensityVisibility();
            }
        }

        /// <summary>
        /// Gets the visibility based on the control head identifier.
        /// </summary>
        /// <returns>A <see cref="Visibility"/>.</returns>
        private Visibility GetSystemBacklightIntensityVisibility()
        {
            // Any head other than Edge collapses the control, removing it from layout.
            if (_configuration.Controller.ControlHeadIdentifier != ControlHeadIdentifier.Edge)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// Gets or sets the overall system backlight intensity.
        /// </summary>
        public int ActiveSystemBacklightIntensity
        {
            get
            {
                if (_configuration.Controller.ControlHeadIdentifier == ControlHeadIdentifier.Edge)
                {
                    // This getter changes the field, so the first read on an Edge head replaces
                    // an unset 100 with 20.
                    if (!_isSystemBacklightIntensityKnown && _activeSystemBacklightIntensity == 100)
                    {
                        _activeSystemBacklightIntensity = 20;
                    }
                }

                return _activeSystemBacklightIntensity;
            }

            set
            {
                // Convert.ToByte throws OverflowException outside 0 to 255 before input 52 or any
                // field changes; there is no equality check, so every set rebuilds input 52.
                AddSystemBacklightIntensity(System.Convert.ToByte(value));
                _activeSystemBacklightIntensity = value;
                _isSystemBacklightIntensityKnown = true;
                // Opacity is derived from the intensity, so both notifications are raised.
                OnPropertyChanged("ActiveSystemBacklightIntensity");
                OnPropertyChanged("BacklightOrbOpacity");
            }
        }

        private void AddSystemBacklightIntensity(byte intensity)
        {
            // Relies on input 52 having states 0 and 1 after ClearInput; state 0 gets intensity 0
            // and state 1 the chosen intensity.
            _configuration.Controller.ClearInput(52, Alrano.WPF.EnumHelper.GetDescription(Abbreviation.IdentifierZero), Abbreviation.IdentifierZero.ToString());
            _configuration.Controller.Inputs[52].Name = Alrano.WPF.EnumHelper.GetDescription(Abbreviation.IdentifierZero);
            _configuration.Controller.Inputs[52].Abbreviation = Abbreviation.IdentifierZero.ToString();
            _configuration.Controller.Inputs[52].InputMode = InputMode.IlluminationMainEdge;
            _configuration.Controller.Inputs[52].States[0].Instructions.Add(new BacklightIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier, 0));
            _configuration.Controller.Inputs[52].States[1].Instructions.Add(new BacklightIntensityInstruction((byte)_configuration.Controller.ControlHeadDeviceIdentifier, intensity));
            // The owner's view model for input 52 rebuilds its state view models from the changed
            // input.
            _owner.InputViewModels[52].InitializeStateViewModels();
        }

        /// <summary>
        /// Gets a list of shutdown times that are valid.
        /// </summary>
        public Collection<string> AvailableShutdownTimes
        {
            get
            {
                // A new collection is built on every read, in the order the labels are declared.
                return new Collection<string>()
                {
                    shutdownTime0,
                    shutdownTime1,
                    shutdownTime5,
                    shutdownTime10,
                    shutdownTime20,
                    shutdownTime30,
                    shutdownTime60,
                    shutdownTime120,
                    shutdownTime180,
                    shutdownTime240
                };
            }
        }

        /// <summary>
        /// Backlight orb brightess
        /// </summary>
        public double BacklightOrbOpacity
        {
            get
            {
                // Opacity is 0.5 plus intensity/200: 100 gives 1.0, 20 gives 0.6, 0 gives 0.5;
                // reading it goes through the intensity getter, which may change the field on an
                // Edge head.
                return ((double)ActiveSystemBacklightIntensity / 200) + .5;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the CenCom Sapphire project has backlight intensity enabled.
        /// </summary>
        public bool HasSystemBacklightIntensity
        {
            get
            {
                // Not a plain field read: the check may overwrite the cached intensity and flags.
                return GetSystemBacklightIntensityStatus();
            }

            set
            {
                if (value == _hasSystemBacklightIntensity)
                {
                    return;
                }

                // Input 52 is rewritten before the cache and notification change.
                SetSystemBacklightIntensityInstructions(value);
                _hasSystemBacklightIntensity = value;
                OnPropertyChanged("HasSystemBacklightIntensity");
            }
        }

        /// <summary>
        /// Gets or sets the selected shutdown time.
        /// </summary>
        public string SelectedShutdownTime
        {
            get
            {
                return _selectedShutdownTime;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                if (value == _selectedShutdownTime)
                {
                    return;
                }

                // HoldTime is written first; a string that is not one of the ten labels leaves
                // HoldTime unchanged but is still stored and announced.
                UpdateSelectedShutdownTime(value);
                _selectedShutdownTime = value;
                OnPropertyChanged("SelectedShutdownTime");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemSettingsViewModel"/> class.
        /// </summary>
        /// <param name="owner"><see cref="ProgramViewModel"/>.</param>
        public SystemSettingsViewModel(ProgramViewModel owner)
        {
            _owner = owner;
            // owner must not be null, and its configuration must already have a controller with
            // input 29, which GetShutdownTime reads here.
            _configuration = _owner.Configuration;
            GetShutdownTime();
        }

        private bool GetSystemBacklightIntensityStatus()
        {
            int intensity = 100;
            bool status = false;

            // Fewer than three states on input 52 counts as the setting being on, with the
            // intensity read from state 1 for the control head device; for example two states with
            // 40 in state 1 give true and cache 40. With three or more states it returns false and
            // changes no field.
            if (_configuration.Controller.Inputs[52].States.Count < 3)
            {
                intensity = _configuration.Controller.Inputs[52].States[1].GetBacklightIntensity((byte)_configuration.Controller.ControlHeadDeviceIdentifier);
                status = true;
                _activeSystemBacklightIntensity = intensity;
                _isSystemBacklightIntensityKnown = true;
                _hasSystemBacklightIntensity = status;
            }

            return status;
        }

        private void GetShutdownTime()
        {
            int shutdownTime = _configuration.Controller.Inputs[29].HoldTime;

            // Example: a HoldTime of 6000 selects 1 hour; an unlisted value such as 250 leaves the
            // selection unset.
            switch (shutdownTime)
            {
                case 1:
                    _selectedShutdownTime = shutdownTime0;
                    break;

                case 100:
                    _selectedShutdownTime = shutdownTime1;
                    break;

                case 500:
                    _selectedShutdownTime = shutdownTime5;
                    break;

                case 1000:
                    _selectedShutdownTime = shutdownTime10;
                    break;

                case 2000:
                    _selectedShutdownTime = shutdownTime20;
                    break;

                case 3000:
                    _selectedShutdownTime = shutdownTime30;
                    break;

                case 6000:
                    _selectedShutdownTime = shutdownTime60;
                    break;

                case 12000:
                    _selectedShutdownTime = shutdownTime120;
                    break;

                case 18000:
                    _selectedShutdownTime = shutdownTime180;
                    break;

                case 24000:
                    _selectedShutdownTime = shutdownTime240;
                    break;

                default:
                    break;
            }
        }

        private void SetSystemBacklightIntensityInstructions(bool value)
        {
            // Turning on writes the current intensity through the getter, so on an Edge head with
            // no known value 20 is used.
            if (value)
            {
                AddSystemBacklightIntensity(System.Convert.ToByte(ActiveSystemBacklightIntensity));
            }
            else
            {
                // Turning off clears input 52, calls LoadBacklightAlrano on it, refreshes its view
                // model, then resets the cached intensity to 20 on Edge and 100 otherwise.
                _configuration.Controller.ClearInput(52, Alrano.WPF.EnumHelper.GetDescription(Abbreviation.IdentifierZero), Abbreviation.IdentifierZero.ToString());
                _configuration.Controller.LoadBacklightAlrano(52);
                _owner.InputViewModels[52].InitializeStateViewModels();
                if (_configuration.ControlHeadIdentifier == ControlHeadIdentifier.Edge)
                {
                    _activeSystemBacklightIntensity = 20;
                }
                else
                {
                    _activeSystemBacklightIntensity = 100;
                }

                // Only the intensity notification is raised here; the HasSystemBacklightIntensity
                // setter raises its own.
                OnPropertyChanged("ActiveSystemBacklightIntensity");
            }
        }

        private void UpdateSelectedShutdownTime(string value)
        {
            // Matches on the same constants GetShutdownTime produces, so a label read at
            // construction maps back to the same HoldTime.
            switch (value)
            {
                case shutdownTime0:
                    _configuration.Controller.Inputs[29].HoldTime = 1;
                    break;

                case shutdownTime1:
                    _configuration.Controller.Inputs[29].HoldTime = 100;
                    break;

                case shutdownTime5:
                    _configuration.Controller.Inputs[29].HoldTime = 500;
                    break;

                case shutdownTime10:
                    _configuration.Controller.Inputs[29].HoldTime = 1000;
                    break;

                case shutdownTime20:
                    _configuration.Controller.Inputs[29].HoldTime = 2000;
                    break;

                case shutdownTime30:
                    _configuration.Controller.Inputs[29].HoldTime = 3000;
                    break;

                case shutdownTime60:
                    _configuration.Controller.Inputs[29].HoldTime = 6000;
                    break;

                case shutdownTime120:
                    _configuration.Controller.Inputs[29].HoldTime = 12000;
                    break;

                case shutdownTime180:
                    _configuration.Controller.Inputs[29].HoldTime = 18000;
                    break;

                case shutdownTime240:
                    _configuration.Controller.Inputs[29].HoldTime = 24000;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Store dispose.
        /// </summary>
        /// <param name="disposing">a bool the communicates to dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // Nothing of its own is released; disposing only records the flag and defers to the
            // base class.
            if (!_disposed)
            {
                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
