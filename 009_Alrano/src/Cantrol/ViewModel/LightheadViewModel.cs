using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Core.ViewModel;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.WPF;

namespace Alrano.Cantrol.ViewModel
{
    /// <summary>
    /// View model representation of the lighthead for ListBox display.
    /// </summary>
    public class LightheadViewModel : ViewModelBase, IOutputViewModel, ILayout
    {
        /// <summary>
        /// Stores the lighthead associated with the view model.
        /// </summary>
        private CoreLighthead _lighthead = null;

        /// <summary>
        /// Stores whether the lighthead's cable is on the drivers' side.
        /// </summary>
        private bool _driversSideCable;

        /// <summary>
        /// Stores whether the lighthead is checked.
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// Stores the lighthead's state for display.
        /// </summary>
        private PatternLampState _lampState;

        /// <summary>
        /// Stores whether the lighthead is enabled.
        /// </summary>
        private bool _isEnabled;

        private bool _flashPatternOverrideIsChecked;
        private bool _hasCruiseRule;
        private bool _hasPatternRule;
        private bool _hasPowerRule;

        #region Events

        /// <summary>
        /// Raised when a lighthead is checked.
        /// </summary>
        public event EventHandler<LightheadSelectedEventArgs> LightheadSelectedEvent;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets the output's bitmap index.
        /// </summary>
        public byte BitmapIndex
        {
            get { return _lighthead.BitmapIndex; }
        }

        /// <summary>
        /// Gets or sets the lighthead's device Id.
        /// </summary>
        public byte DeviceId
        {
            get; private set;
        }

        /// <summary>
        /// Gets or sets the flash pattern that corresponds to the emitter.
        /// </summary>
        public CoreFlashPattern FlashPattern
        {
            get { return _lighthead.FlashPattern; }
            set
            {
                // Assigning the pattern already attached does nothing, so the pattern-state
                // handler is never subscribed twice to one pattern.
                if (value == _lighthead.FlashPattern)
                {
                    return;
                }

                // The handler is detached from the old pattern before the swap; otherwise the old
                // pattern's timer would keep driving this lighthead's LampState.
                if (_lighthead.FlashPattern != null)
                {
                    _lighthead.FlashPattern.PatternStateEvent -= OutputPattern_PatternStateEvent;
                }

                _lighthead.FlashPattern = value;

                // A null pattern is allowed and leaves the lighthead with no handler attached.
                if (_lighthead.FlashPattern != null)
                {
                    _lighthead.FlashPattern.PatternStateEvent += OutputPattern_PatternStateEvent;
                }

                OnPropertyChanged(nameof(FlashPattern));
            }
        }

        /// <summary>
        /// Gets the potential max on time low power duty cycle based on a specified flash pattern id.
        /// </summary>
        public byte GetPotentialMaxOnTimeLowPowerDutyCycle(FlashPatternId futureFlashPatternId)
        {
            // This asks about a pattern id that need not be assigned yet, so limits can be checked
            // before the user commits to a change.
            return _lighthead.GetMaxOnTimeLowPowerDutyCycle(futureFlashPatternId);
        }

        /// <summary>
        /// Gets he max on time low power duty cycle of this lighthead's flash pattern.
        /// </summary>
        public byte GetMaxOnTimeLowPowerDutyCycle()
        {
            // FlashPattern must not be null here; a lighthead with no pattern throws rather than
            // returning a duty cycle.
            return _lighthead.GetMaxOnTimeLowPowerDutyCycle(FlashPattern.Id);
        }

        /// <summary>
        /// Gets or sets if the emitter is checked.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value == _isChecked)
                {
                    return;
                }

                _isChecked = value;

                // The selection event fires on both checking and unchecking; handlers must read
                // IsChecked to tell which.
                LightheadSelectedEvent?.Invoke(this, new LightheadSelectedEventArgs(this));

                OnPropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// Gets or sets the output's lamp state.
        /// </summary>
        public PatternLampState LampState
        {
            get { return _lampState; }
            set
            {
                if (value == _lampState)
                {
                    return;
                }

                _lampState = value;

                OnPropertyChanged(nameof(LampState));
                // SimulatorBrush is derived from LampState, so its change is raised here as well.
                OnPropertyChanged(nameof(SimulatorBrush));
            }
        }

        /// <summary>
        /// Gets or sets what type of output this is.
        /// </summary>
        public OutputType OutputType
        {
            get { return _lighthead.OutputType; }
            set
            {
                if (value == _lighthead.OutputType)
                {
                    return;
                }

                _lighthead.OutputType = value;

                OnPropertyChanged(nameof(OutputType));
            }
        }

        /// <summary>
        /// Gets or sets the power mode of the lighthead.
        /// </summary>
        public PowerMode PowerMode
        {
            get { return _lighthead.PowerMode; }
            set
            {
                if (value == _lighthead.PowerMode)
                {
                    return;
                }

                _lighthead.PowerMode = value;

                OnPropertyChanged(nameof(PowerMode));
                // LowPowerVisibility is derived from PowerMode and needs its own notification.
                OnPropertyChanged(nameof(LowPowerVisibility));
            }
        }

        /// <summary>
        /// Gets the code simulator brush color.
        /// </summary>
        public SolidColorBrush SimulatorBrush
        {
            get
            {
                // The simulator always draws in red whatever the lighthead colour: alpha 25 of 255
                // (about 10%) when off, full alpha for any other state.
                switch (LampState)
                {
                    case PatternLampState.Off:
                        return new SolidColorBrush(System.Windows.Media.Color.FromArgb(25, Colors.Red.R, Colors.Red.G, Colors.Red.B));
                    default:
                        return new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, Colors.Red.R, Colors.Red.G, Colors.Red.B));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the flash pattern override is checked.
        /// </summary>
        public bool FlashPatternOverrideIsChecked
        {
            get { return _flashPatternOverrideIsChecked; }
            set
            {
                _flashPatternOverrideIsChecked = value;
                OnPropertyChanged(nameof(FlashPatternOverrideIsChecked));
            }
        }

        /// <summary>
        /// Gets or sets whether a rule covers the lighthead's cruise mode.
        /// </summary>
        public bool HasCruiseRule
        {
            get { return _hasCruiseRule; }
            set
            {
                if (value == _hasCruiseRule)
                {
                    return;
                }

                _hasCruiseRule = value;
                OnPropertyChanged(nameof(HasCruiseRule));
            }
        }

        /// <summary>
        /// Gets or sets whether a rule covers the lighthead's pattern.
        /// </summary>
        public bool HasPatternRule
        {
            get { return _hasPatternRule; }
            set
            {
                if (value == _hasPatternRule)
                {
                    return;
                }

                _hasPatternRule = value;
                OnPropertyChanged(nameof(HasPatternRule));
            }
        }

        /// <summary>
        /// Gets or sets whether a rule covers the lighthead's power mode.
        /// </summary>
        public bool HasPowerRule
        {
            get { return _hasPowerRule; }
            set
            {
                if (value == _hasPowerRule)
                {
                    return;
                }

                _hasPowerRule = value;
                OnPropertyChanged(nameof(HasPowerRule));
            }
        }

        /// <summary>
        /// Gets the lighthead's name in the rules window's list of selected items.
        /// </summary>
        public string RuleDescription
        {
            get { return ToString(); }
        }

        /// <summary>
        /// Gets the lighthead's ta location.
        /// </summary>
        public TALocation TALocation
        {
            get { return _lighthead.TALocation; }
        }

        #endregion Properties

        /// <summary>
        /// Raises property changed notifications for the lighthead's display properties.
        /// </summary>
        public void ThrowAllOnPropertyChanged()
        {
            OnPropertyChanged(nameof(CruiseMode));
            OnPropertyChanged(nameof(CruiseOnVisibility));
            OnPropertyChanged(nameof(FlashPattern));
            OnPropertyChanged(nameof(IconVisibility));
            OnPropertyChanged(nameof(IsChecked));
            OnPropertyChanged(nameof(LowPowerVisibility));
            OnPropertyChanged(nameof(PowerMode));
            OnPropertyChanged(nameof(ToolTip));
        }

        #region Properties

        /// <summary>
        /// Gets the lighthead's color.
        /// </summary>
        public SolidColorBrush Color
        {
            get { return _lighthead.DrawingColor; }
        }

        /// <summary>
        /// Gets the cruise cruise on icon's visibility.
        /// </summary>
        public Visibility CruiseOnVisibility
        {
            get { return _lighthead.CruiseMode == CruiseMode.On ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets or sets the lighthead's cruise mode.
        /// </summary>
        public CruiseMode CruiseMode
        {
            get { return _lighthead.CruiseMode; }
            set
            {
                if (value == _lighthead.CruiseMode)
                {
                    return;
                }

                _lighthead.CruiseMode = value;

                OnPropertyChanged(nameof(CruiseMode));
                OnPropertyChanged(nameof(CruiseOnVisibility));
            }
        }

        /// <summary>
        /// Gets the lighthead's dual port index.
        /// </summary>
        public byte DualPortIndex
        {
            get { return _lighthead.DualPortIndex; }
        }

        /// <summary>
        /// Gets a collection of Led Light Type values associated with dual port lightheads.
        /// </summary>
        public Collection<LightType> DualPortLightTypeCollection
        {
            // A new collection is built on every read. These types carry a second port index,
            // which the tooltip shows next to BitmapIndex.
            get { return new Collection<LightType> { LightType.TalonII, LightType.TalonIIS, LightType.TalonX }; }
        }

        /// <summary>
        /// Gets the output's icon visibility.
        /// </summary>
        public Visibility IconVisibility
        {
            get
            {
                // A lighthead without a pattern, or with a pattern that has no icon, shows no
                // icon.
                if (FlashPattern == null) { return Visibility.Collapsed; }
                if (FlashPattern.Icon == null) { return Visibility.Collapsed; }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets if the configuration is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled)
                {
                    return;
                }

                _isEnabled = value;

                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Gets the lighthead.
        /// </summary>
        public CoreLighthead Lighthead
        {
            get { return _lighthead; }
        }

        /// <summary>
        /// Gets or sets the border color of the lightheads for view only purposes.
        /// </summary>
        public SolidColorBrush LightheadBorderColor { get; set; }

        /// <summary>
        /// Gets the lightheads lighting group.
        /// </summary>
        public int LightingGroup
        {
            get { return _lighthead.LightingGroup; }
        }

        /// <summary>
        /// Gets the lightheads led light type.
        /// </summary>
        public LightType LightingType
        {
            get { return _lighthead.LightType; }
        }

        /// <summary>
        /// Gets the low power visibility.
        /// </summary>
        public Visibility LowPowerVisibility
        {
            get { return _lighthead.PowerMode == PowerMode.LowPower ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Gets the lighthead's tool tip.
        /// </summary>
        public string ToolTip
        {
            get { return GetToolTip(); }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initialiazes a new instance of LightheadViewModel
        /// </summary>
        public LightheadViewModel(CoreLighthead lighthead, byte deviceId) : this(lighthead, deviceId, false) { }

        /// <summary>
        /// Initialiazes a new instance of LightheadViewModel
        /// </summary>
        public LightheadViewModel(CoreLighthead lighthead, byte deviceId, bool driversSideCable)
        {
            if (lighthead == null) { throw new ArgumentNullException(Strings.LightheadParameter); }

            _lighthead = lighthead;
            DeviceId = deviceId;
            _driversSideCable = driversSideCable;
            // A lighthead whose colour is LightheadColors.NULL starts disabled; this is only
            // evaluated here, so later colour edits do not re-enable it.
            IsEnabled = _lighthead.Color != LightheadColors.NULL;

            LightheadBorderColor = Brushes.Black;
            // A transparent lighthead would be invisible against the black border, so it gets a
            // gray border instead.
            if (lighthead.DrawingColor.Color == Brushes.Transparent.Color)
            {
                LightheadBorderColor = Brushes.Gray;
            }
        }


        #endregion Constructors

        #region Methods

        /// <summary>
        /// Allows user to modify light basic properties.
        /// </summary>
        internal void EditLightProperties(object param)
        {
            // Both checks run independently; a parameter of any other type is ignored without
            // notice.
            if (param is LightheadColors)
            {
                _lighthead.Color = (LightheadColors)param;

                OnPropertyChanged(nameof(Color));
            }
            if (param is LightType)
            {
                _lighthead.LightType = (LightType)param;

                OnPropertyChanged(nameof(ToolTip));
            }
        }

        /// <summary>
        /// Gets the phase as a string.
        /// </summary>
        private static string GetPhase(byte phase)
        {
            switch (phase)
            {
                case 0x01:
                    return "0";
                case 0x02:
                    return "45";
                case 0x04:
                    return "90";
                case 0x08:
                    return "135";
                case 0x10:
                    return "180";
                case 0x20:
                    return "225";
                case 0x40:
                    return "270";
                case 0x80:
                    return "315";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Gets the tooltip associated with the lighthead.
        /// </summary>
        private string GetToolTip()
        {
            var pattern = "N/A";
            var phase = "N/A";
            var delay = "N/A";

            if (_lighthead.FlashPattern != null)
            {
                pattern = _lighthead.FlashPattern.Name;
                phase = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}°", GetPhase(_lighthead.FlashPattern.Phase));
                delay = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}ms", _lighthead.FlashPattern.Delay.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }

            var stringBuilder = new StringBuilder();

            // Only these two light types include the TA location in brackets.
            if (_lighthead.LightType == LightType.TalonR || _lighthead.LightType == LightType.TalonII)
            {
                stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "LightType: {0} ({1})", _lighthead.LightType.GetDescription(), _lighthead.TALocation.ToString()));
            }
            else
            {
                stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "LightType: {0}", _lighthead.LightType.GetDescription()));
            }

            if (DualPortLightTypeCollection.Contains(_lighthead.LightType))
            {
                stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "BitmapIndex: 0x{0}/0x{1}", _lighthead.BitmapIndex.ToString("X2", System.Globalization.CultureInfo.CurrentCulture), _lighthead.DualPortIndex.ToString("X2", System.Globalization.CultureInfo.CurrentCulture)));
            }
            else
            {
                stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "BitmapIndex: 0x{0}", _lighthead.BitmapIndex.ToString("X2", System.Globalization.CultureInfo.CurrentCulture)));
            }

            stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Pattern: {0}", pattern));
            stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Phase: {0}", phase));
            stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Delay: {0}", delay));
            stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "PowerMode: {0}", _lighthead.PowerMode.ToString()));
            stringBuilder.AppendLine(String.Format(System.Globalization.CultureInfo.CurrentCulture, "CruiseMode: {0}", _lighthead.CruiseMode.ToString()));
            // The last line uses Append, not AppendLine, so the tooltip has no trailing newline.
            stringBuilder.Append(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Drivers Side Cable: {0}", _driversSideCable ? "Yes" : "No"));

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The pattern's reported state is applied first, then overridden while the pattern timer
        /// is in HeadOff.
        /// </summary>
        internal void OutputPattern_PatternStateEvent(object sender, PatternStateEventArgs e)
        {
            var flashPattern = sender as CoreFlashPattern;

            if (flashPattern != null)
            {
                LampState = e.State;

                // In HeadOff, any non-off lamp is forced off.
                if (flashPattern.State == PatternTimerState.HeadOff &&
                    LampState != PatternLampState.Off)
                {
                    LampState = PatternLampState.Off;
                    return;
                }

                // This is reached only when HeadOff is active and the lamp is already off, so the
                // lamp is turned on. Successive HeadOff events therefore alternate the lamp
                // between off and on.
                if (flashPattern.State == PatternTimerState.HeadOff)
                {
                    LampState = PatternLampState.On;
                }
            }
        }

        public override string ToString()
        {
            if (_lighthead != null)
            {
                return String.Format(System.Globalization.CultureInfo.InvariantCulture, "BitmapIndex: 0x{0}", _lighthead.BitmapIndex.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                return this.GetType().ToString();
            }
        }

        #endregion Methods

        public double Angle
        {
            // The angle is exposed as a double for binding but stored as an int, so fractional
            // angles are truncated in both directions.
            get { return (int)_lighthead.Angle; }
            // Unlike Left and Top, Angle, Height and Width raise a change notification even when
            // the value is unchanged.
            set { _lighthead.Angle = (int)value; OnPropertyChanged(nameof(Angle)); }
        }
        public int Height
        {
            get { return _lighthead.Height; }
            set { _lighthead.Height = value; OnPropertyChanged(nameof(Height)); }
        }
        public int Left
        {
            get { return _lighthead.Left; }
            set
            {
                if (value == _lighthead.Left)
                {
                    return;
                }

                _lighthead.Left = value;

                OnPropertyChanged(nameof(Left));
            }
        }
        public int Top
        {
            get { return _lighthead.Top; }
            set
            {
                if (value == _lighthead.Top)
                {
                    return;
                }

                _lighthead.Top = value;

                OnPropertyChanged(nameof(Top));
            }
        }
        public int Width
        {
            get { return _lighthead.Width; }
            set { _lighthead.Width = value; OnPropertyChanged(nameof(Width)); }
        }
    }
}
