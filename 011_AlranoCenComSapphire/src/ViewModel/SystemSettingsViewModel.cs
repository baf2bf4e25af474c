/*
 * Exposes two controller settings for a settings screen and writes every change straight into the
 * owner's configuration. The first setting is a backlight intensity kept on input 52, and the
 * second is a shutdown delay kept as the hold time of input 29. The constructor reads the current
 * hold time into the shutdown selection. The backlight getters read input 52's states back into
 * cached fields. Each change to input 52 ends by re-initializing the owner's matching input view
 * model so that its state views reflect the rebuilt instructions.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Alrano.CenCom.Sapphire.Model;
using Alrano.Controllers;
using Alrano.Infrastructure;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    public class SystemSettingsViewModel : ViewModelBase
    {
        #region Constants...

        /// <summary>
        /// Display labels that double as switch keys: GetShutdownTime and
        /// UpdateSelectedShutdownTime map each one to a single hold-time value, so editing a label
        /// here changes both directions of the mapping.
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

        #endregion

        #region Fields...

        /// <summary>
        /// Taken from the owner in the constructor and shared with it, so every edit below changes
        /// the owner's configuration object.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        private bool _disposed;
        private ProgramViewModel _owner;

        #endregion

        public Visibility SystemBacklightIntensityVisibility
        {
            get { return GetSystemBacklightIntensityVisibility(); }
        }

        /// <summary>
        /// Hidden for every control head except NinthGenerationControlHead.
        /// </summary>
        private Visibility GetSystemBacklightIntensityVisibility()
        {
            if (_configuration.Controller.ControlHeadIdentifier != ControlHeadIdentifier.NinthGenerationControlHead)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        #region ActiveSystemBacklightIntensity

        /// <summary>
        /// Starts at 100 and goes back to 100 when the backlight setting is turned off; the
        /// HasSystemBacklightIntensity getter overwrites it with the stored value.
        /// </summary>
        private int _activeSystemBacklightIntensity = 100;

        public int ActiveSystemBacklightIntensity
        {
            get { return _activeSystemBacklightIntensity; }
            // Rebuilds input 52 on every assignment, even an unchanged one. Convert.ToByte throws
            // OverflowException outside 0–255, so an out-of-range value leaves the field and the
            // notifications untouched. BacklightOrbOpacity is raised because it derives from this
            // value.
            set
            {
                AddSystemBacklightIntensity(Convert.ToByte(value));
                _activeSystemBacklightIntensity = value;
                OnPropertyChanged("ActiveSystemBacklightIntensity");
                OnPropertyChanged("BacklightOrbOpacity");
            }
        }

        /// <summary>
        /// Wipes input 52 and rebuilds it as a trigger input. State 0 gets an instruction with 0xFF
        /// and state 1 gets the chosen intensity, both aimed at the control head device identifier.
        /// Clearing first keeps repeated calls from stacking instructions. The final call refreshes
        /// the owner's view of input 52, which must exist in InputViewModels.
        /// </summary>
        private void AddSystemBacklightIntensity(byte intensity)
        {
            _configuration.Controller.ClearInput(52, EnumHelper.GetDescription(Abbreviation.REGBL),
                Abbreviation.REGBL.ToString());
            _configuration.Controller.Inputs[52].Name =
                EnumHelper.GetDescription(Abbreviation.REGBL);
            _configuration.Controller.Inputs[52].Abbreviation = Abbreviation.REGBL.ToString();
            _configuration.Controller.Inputs[52].InputMode = InputMode.Trigger;
            _configuration.Controller.Inputs[52].States[0].Instructions.Add(
                new BacklightIntensityInstruction((byte) _configuration.Controller.ControlHeadDeviceIdentifier, 0xFF));
            _configuration.Controller.Inputs[52].States[1].Instructions.Add(
                new BacklightIntensityInstruction((byte) _configuration.Controller.ControlHeadDeviceIdentifier,
                    intensity));
            _owner.InputViewModels[52].InitializeStateViewModels();
        }

        #endregion

        #region AvailableShutdownTimes

        public Collection<string> AvailableShutdownTimes
        {
            get
            {
                // Built fresh on each read, in ascending order, from the same constants the
                // switches use.
                return new Collection<string>
                {
                    shutdownTime0, shutdownTime1, shutdownTime5, shutdownTime10, shutdownTime20, shutdownTime30,
                    shutdownTime60, shutdownTime120, shutdownTime180, shutdownTime240
                };
            }
        }

        #endregion

        #region BacklightOrbOpacity

        public double BacklightOrbOpacity
        {
            // Maps intensity linearly onto opacity: 0 gives 0.5, 100 gives 1.0, and 255 would give
            // about 1.78.
            get { return ((double) ActiveSystemBacklightIntensity / 200.0) + 0.5; }
        }

        #endregion

        #region HasSystemBacklightIntensity

        private bool _hasSystemBacklightIntensity;

        public bool HasSystemBacklightIntensity
        {
            // The getter has side effects. When input 52 has at least three states, it reads the
            // intensity from state 1 and caches it with the flag. With fewer states it returns
            // false and leaves the cached flag unchanged.
            get { return GetSystemBacklightIntensityStatus(); }
            set
            {
                // Compares against the cached field, which only this setter or a true result from
                // the getter updates.
                if (value == _hasSystemBacklightIntensity) return;
                SetSystemBacklightIntensityInstructions(value);
                _hasSystemBacklightIntensity = value;
                OnPropertyChanged("HasSystemBacklightIntensity");
            }
        }

        #endregion

        #region SelectedShutdownTime

        private string _selectedShutdownTime;

        public string SelectedShutdownTime
        {
            get { return _selectedShutdownTime; }
            set
            {
                // A null from the binding is ignored. An unrecognised string matches no case in
                // UpdateSelectedShutdownTime, so the hold time stays the same while the label is
                // still stored.
                if (value == null) return;
                if (value == _selectedShutdownTime) return;
                UpdateSelectedShutdownTime(value);
                _selectedShutdownTime = value;
                OnPropertyChanged("SelectedShutdownTime");
            }
        }

        #endregion

        #region Constructors...

        public SystemSettingsViewModel(ProgramViewModel owner)
        {
            _owner = owner;
            // Requires an owner whose Configuration is already set; a null owner throws here.
            _configuration = _owner.Configuration;
            // Runs once, so a later change to input 29's hold time made elsewhere is not reflected
            // in SelectedShutdownTime.
            GetShutdownTime();
        }

        #endregion

        #region Methods...

        private bool GetSystemBacklightIntensityStatus()
        {
            var temporaryBacklightIntensity = 100;
            var status = false;

            if (_configuration.Controller.Inputs[52].States.Count >= 3)
            {
                temporaryBacklightIntensity =
                    _configuration.Controller.Inputs[52].States[1].GetBacklightIntensity(
                        (byte) _configuration.Controller.ControlHeadDeviceIdentifier);
                status = true;
                _activeSystemBacklightIntensity = temporaryBacklightIntensity;
                _hasSystemBacklightIntensity = status;
            }
            return status;
        }

        private void GetShutdownTime()
        {
            // Any hold time outside the ten listed values leaves _selectedShutdownTime null. For
            // example, 100 selects "1 minute" and 24000 selects "4 hours".
            var holdTime = _configuration.Controller.Inputs[29].HoldTime;

            switch (holdTime)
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
            }
        }

        private void SetSystemBacklightIntensityInstructions(bool value)
        {
            // Turning the setting on re-applies the current intensity through the same rebuild
            // used by the ActiveSystemBacklightIntensity setter.
            if (value == true)
            {
                AddSystemBacklightIntensity(Convert.ToByte(ActiveSystemBacklightIntensity));
            }
            else
            {
                // Turning it off clears input 52 and reloads it through LoadBacklightAlrano, then
                // refreshes the owner's view. Only the raw field is reset to 100, so the setter's
                // rebuild is bypassed. BacklightOrbOpacity gets no change notification here.
                _configuration.Controller.ClearInput(52, EnumHelper.GetDescription(Abbreviation.REGBL),
                    Abbreviation.REGBL.ToString());
                _configuration.Controller.LoadBacklightAlrano(52);
                _owner.InputViewModels[52].InitializeStateViewModels();
                _activeSystemBacklightIntensity = 100;
                OnPropertyChanged("ActiveSystemBacklightIntensity");
            }
        }

        private void UpdateSelectedShutdownTime(string value)
        {
            // This is the inverse of GetShutdownTime: each label writes the hold time that
            // GetShutdownTime maps back to it, so a round trip returns the same label.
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
            }
        }

        #endregion

        #region Disposer...

        protected override void Dispose(bool disposing)
        {
            // Only marks the instance as disposed; the base class still receives every call,
            // including repeated ones.
            if (_disposed == false)
            {
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
