/*
 * Wraps one CoreOutput model for WPF binding: most properties read and write straight through to
 * the model and raise PropertyChanged both for themselves and for the text and visibility
 * properties derived from them. The current flash pattern's PatternStateEvent drives LampState,
 * which in turn drives SimulatorBrush. The FlashPattern setter moves that subscription from the
 * old pattern to the new one, but the constructor does not subscribe, so LoadPatternStateEvent
 * must be called for a pattern the model already holds. Changing IsChecked raises
 * OutputSelectedEvent, and ThrowAllOnPropertyChanged re-reads most bindings after the model has
 * been changed elsewhere.
 */
using System;
using System.Globalization;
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
using Alrano.IO.Output;
using Alrano.WPF;

namespace Alrano.Cantrol.ViewModel
{
    public class OutputViewModel : ViewModelBase, IOutputViewModel
    {
        #region Private Members

        /// <summary>
        /// The one-argument constructor uses DefaultDeviceId, and DeviceDescription compares
        /// DeviceId with the two accessory ids to choose its label.
        /// </summary>
        private const byte DefaultDeviceId = 14;
        private const byte Accessory1DeviceId = 24;
        private const byte Accessory2DeviceId = 25;

        /// <summary>
        /// Backing model, never null once constructed because the constructor throws on null;
        /// setters write into it directly, so any other holder of the same CoreOutput sees the
        /// changes.
        /// </summary>
        private CoreOutput _output;
        private bool _isEnabled;
        private bool _flashPatternOverrideIsChecked;
        private bool _hasCruiseRule;
        private bool _hasPatternRule;
        private bool _hasPowerRule;
        private bool _isChecked;
        /// <summary>
        /// Changed only through LampState, which the pattern event handler sets; it starts at the
        /// enum's default value.
        /// </summary>
        private PatternLampState _lampState;
 
        #endregion

        #region Public Members
        /// <summary>
        /// Raised from the IsChecked setter, only on a real change, for both checking and
        /// unchecking, and before IsChecked's own PropertyChanged.
        /// </summary>
        public event EventHandler<OutputSelectedEventArgs> OutputSelectedEvent;
        #region Is Enabled Property
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Unlike the other setters there is no equality check, so PropertyChanged fires on
                // every assignment, including the one in the constructor.
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        #endregion
        #region Bitmap Index Property
        public byte BitmapIndex
        {
            get { return _output.BitmapIndex; }
        }
        #endregion
        #region Cruise Mode Property
        public CruiseMode CruiseMode
        {
            get { return _output.CruiseMode; }
            set
            {
                // CruiseText and CruiseVisibility are computed from CruiseMode, so they are raised
                // too.
                if (value == _output.CruiseMode) return;
                _output.CruiseMode = value;
                OnPropertyChanged("CruiseMode");
                OnPropertyChanged("CruiseText");
                OnPropertyChanged("CruiseVisibility");
            }
        }
        #endregion
        #region Expansion Device Id
        public byte DeviceId { get; private set; }
        #endregion
        #region Flash Pattern Property
        public CoreFlashPattern FlashPattern
        {
            get { return _output.FlashPattern; }
            set
            {
                // Returning early on the same instance keeps the handler from being added twice;
                // otherwise the old pattern is detached before the new one is attached, so only
                // the current pattern can change LampState. IconVisibility and ToolTip are
                // refreshed by ThrowAllOnPropertyChanged, not here.
                if (value == _output.FlashPattern) return;
                if (_output.FlashPattern != null) _output.FlashPattern.PatternStateEvent -= OutputPattern_PatternStateEvent;
                _output.FlashPattern = value;
                if (_output.FlashPattern != null) _output.FlashPattern.PatternStateEvent += OutputPattern_PatternStateEvent;
                OnPropertyChanged("FlashPattern");
            }
        }
        #endregion
        #region Flash Pattern Override Is Enabled
        public bool FlashPatternOverrideIsEnabled
        {
            // False when there is no pattern; otherwise the result comes from CoreFlashPattern's
            // inequality against the pattern PatternReader returns for FlashPatternId.Disabled. No
            // PropertyChanged is raised for this property.
            get { return _output.FlashPattern != null && _output.FlashPattern != PatternReader.GetFlashPatternCloneById(FlashPatternId.Disabled); }
        }
        #endregion
        #region Flash Pattern Override Is Checked
        public bool FlashPatternOverrideIsChecked
        {
            get { return _flashPatternOverrideIsChecked; }
            set
            {
                _flashPatternOverrideIsChecked = value;
                OnPropertyChanged("FlashPatternOverrideIsChecked");
            }
        }
        #endregion
        #region Get Potential Max OnTime LowPower Duty Cycle
        /// <summary>
        /// Lets a caller ask about a pattern id before assigning it; the model computes the value
        /// from the id alone.
        /// </summary>
        public byte GetPotentialMaxOnTimeLowPowerDutyCycle(FlashPatternId futureFlashPatternId)
        {
            return _output.GetMaxOnTimeLowPowerDutyCycle(futureFlashPatternId);
        }
        /// <summary>
        /// Reads FlashPattern.Id, so this needs a pattern to be set.
        /// </summary>
        public byte GetMaxOnTimeLowPowerDutyCycle()
        {
            return _output.GetMaxOnTimeLowPowerDutyCycle(FlashPattern.Id);
        }
        #endregion
        #region Has Cruise Rule Property
        public bool HasCruiseRule
        {
            get { return _hasCruiseRule; }
            set
            {
                // Repeated equal values raise nothing; the two rule flags below follow the same
                // pattern.
                if (value == _hasCruiseRule)
                    return;

                _hasCruiseRule = value;
                OnPropertyChanged("HasCruiseRule");
            }
        }
        #endregion
        #region Has Pattern Rule Property
        public bool HasPatternRule
        {
            get { return _hasPatternRule; }
            set
            {
                if (value == _hasPatternRule)
                    return;

                _hasPatternRule = value;
                OnPropertyChanged("HasPatternRule");
            }
        }
        #endregion
        #region Has Power Rule Property
        public bool HasPowerRule
        {
            get { return _hasPowerRule; }
            set
            {
                if (value == _hasPowerRule)
                    return;

                _hasPowerRule = value;
                OnPropertyChanged("HasPowerRule");
            }
        }
        #endregion
        #region Is Checked Property
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Only a real change reaches the event, so setting the same value from a handler
                // cannot loop.
                if (value == _isChecked) return;
                _isChecked = value;

                if (OutputSelectedEvent != null)
                    OutputSelectedEvent(this, new OutputSelectedEventArgs(this));

                OnPropertyChanged("IsChecked");
            }
        }
        #endregion
        #region Lamp State Property
        public PatternLampState LampState
        {
            get { return _lampState; }
            set
            {
                // SimulatorBrush is computed from LampState, so it is raised alongside it.
                if (value == _lampState) return;

                _lampState = value;
                OnPropertyChanged("LampState");
                OnPropertyChanged("SimulatorBrush");
            }
        }
        #endregion
        #region Left Property
        public int Left
        {
            get { return _output.Left; }
            set
            {
                if (value == _output.Left) return;
                _output.Left = value;
                OnPropertyChanged("Left");
            }
        }
        #endregion
        #region Output Type Property
        public OutputType OutputType
        {
            get { return _output.OutputType; }
            set
            {
                if (value == _output.OutputType) return;
                _output.OutputType = value;
                OnPropertyChanged("OutputType");
                OnPropertyChanged("OutputTypeText");
            }
        }
        #endregion
        #region Power Mode Property
        public PowerMode PowerMode
        {
            get { return _output.PowerMode; }
            set
            {
                if (value == _output.PowerMode) return;
                _output.PowerMode = value;
                OnPropertyChanged("PowerMode");
                OnPropertyChanged("PowerText");
                OnPropertyChanged("PowerVisibility");
            }
        }
        #endregion
        #region Rule Description
        public string RuleDescription
        {
            get { return Description; }
        }
        #endregion
        #region Simulator Brush Property
        public SolidColorBrush SimulatorBrush
        {
            get
            {
                // Off gives red at alpha 25 out of 255, about 10% opacity; On and any other value
                // give fully opaque red. A new brush is made on every read.
                switch (LampState)
                {
                    case PatternLampState.Off:
                        return new SolidColorBrush(Color.FromArgb(25,
                            Colors.Red.R, Colors.Red.G, Colors.Red.B));
                    case PatternLampState.On:
                    default:
                        return new SolidColorBrush(Color.FromArgb(255,
                            Colors.Red.R, Colors.Red.G, Colors.Red.B));
                }
            }
        }
        #endregion
        #region Throw All OnPropertyChanged
        /// <summary>
        /// Covers the model-backed and derived properties a model change can affect; Left, Top,
        /// IsEnabled, LampState, SimulatorBrush, OutputColor and the rule flags are not raised
        /// here.
        /// </summary>
        public void ThrowAllOnPropertyChanged()
        {
            OnPropertyChanged("CruiseMode");
            OnPropertyChanged("CruiseText");
            OnPropertyChanged("CruiseVisibility");
            OnPropertyChanged("Description");
            OnPropertyChanged("FlashPattern");
            OnPropertyChanged("IconVisibility");
            OnPropertyChanged("IsChecked");
            OnPropertyChanged("OutputType");
            OnPropertyChanged("OutputTypeText");
            OnPropertyChanged("PowerMode");
            OnPropertyChanged("PowerText");
            OnPropertyChanged("PowerVisibility");
            OnPropertyChanged("ToolTip");
        }
        #endregion
        #region Top Property
        public int Top
        {
            get { return _output.Top; }
            set
            {
                if (value == _output.Top) return;
                _output.Top = value;
                OnPropertyChanged("Top");
            }
        }
        #endregion
        #endregion

        #region UI Properties
        public string ConnectorDesignator
        {
            get { return _output.ConnectorDesignator; }
        }
        public string CruiseText
        {
            get
            {
                // Values other than On and Off give an empty label, and CruiseVisibility collapses
                // in exactly those cases.
                switch (CruiseMode)
                {
                    case CruiseMode.On:
                        return "CRUISE";
                    case CruiseMode.Off:
                        return "OFF";
                    default:
                        return string.Empty;
                }
            }
        }
        public Visibility CruiseVisibility
        {
            get
            {
                // Visible only for On or Off, matching the non-empty cases of CruiseText.
                return (_output.CruiseMode != CruiseMode.On && _output.CruiseMode != CruiseMode.Off) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public string Description
        {
            get { return _output.Description; }
            set
            {
                if (value == _output.Description) return;
                _output.Description = value;
                OnPropertyChanged("Description");
            }
        }
        public Visibility IconVisibility
        {
            get
            {
                // Collapsed both with no pattern and with a pattern that has no icon.
                if (FlashPattern == null)
                    return Visibility.Collapsed;

                return (FlashPattern.Icon == null) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public SolidColorBrush OutputColor
        {
            get
            {
                // Fully transparent (alpha 00) for every connector but S, which gets an opaque
                // color.
                if (OwnerConnector != OutputConnector.S)
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00FFFFFF"));

                return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFD9A114"));
            }
        }
        public string OutputTypeText
        {
            get
            {
                // Short labels for display; output types not listed give an empty string.
                switch (OutputType)
                {
                    case OutputType.ExteriorFlashtube:
                        return "Ext Flsh";
                    case OutputType.Halogen:
                        return "Halogen";
                    case OutputType.Pioneer:
                        return "Pioneer";
                    case OutputType.Relay:
                        return "Relay";
                    case OutputType.Led:
                        return "LED";
                    default:
                        return string.Empty;
                }
            }
        }
        public OutputConnector OwnerConnector
        {
            get { return _output.OwnerConnector; }
        }
        public string PowerText
        {
            get
            {
                switch (PowerMode)
                {
                    case PowerMode.High:
                        return "HIGH";
                    case PowerMode.Low:
                        return "LOW";
                    default:
                        return string.Empty;
                }
            }
        }
        public Visibility PowerVisibility
        {
            get
            {
                // Visible only for Low or High, the same cases in which PowerText is not empty.
                return (_output.PowerMode != PowerMode.Low && _output.PowerMode != PowerMode.High) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public string ToolTip
        {
            // Built anew on every read, so it always shows the model's current values.
            get { return GetToolTip(); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Uses DefaultDeviceId when no device id is given.
        /// </summary>
        public OutputViewModel(CoreOutput output) : this(output, DefaultDeviceId)
        {
        }

        public OutputViewModel(CoreOutput output, byte deviceId)
        {
            // The parameter name comes from the resource strings. No pattern subscription happens
            // here; see LoadPatternStateEvent.
            if (output == null)
            {
                throw new ArgumentNullException(Strings.OutputParameter);
            }

            _output = output;
            DeviceId = deviceId;
            IsEnabled = true;
        }
        #endregion

        public string DeviceDescription
        {
            get
            {
                // For example DeviceId 24 gives "Device: Accessory 1: Expansion Module"; other ids
                // have no prefix, and the model part is the matching name in the DeviceId enum, or
                // empty when there is none.
                var name = DeviceId == Accessory1DeviceId
                    ? "Accessory 1: "
                    : DeviceId == Accessory2DeviceId
                        ? "Accessory 2: "
                        : string.Empty;
                var model = DeviceId == Accessory1DeviceId || DeviceId == Accessory2DeviceId
                    ? "Expansion Module"
                    : Enum.GetName(typeof(DeviceId), DeviceId)?.ToString(CultureInfo.CurrentCulture) ?? String.Empty;

                return string.Format(CultureInfo.CurrentCulture, "Device: {0}{1}", name, model);
            }
        }

        #region ToString
        public override string ToString()
        {
            // Invariant culture and two hex digits, so BitmapIndex 10 with description "Front"
            // gives "[0x0A] - Front".
            return string.Format(CultureInfo.InvariantCulture, "[0x{0}] - {1}", _output.BitmapIndex.ToString("X2", CultureInfo.InvariantCulture), _output.Description);
        }
        #endregion

        #region Private Methods
        #region GetToolTip
        private string GetToolTip()
        {
            // These stay "N/A" when the output has no flash pattern.
            var patternName = "N/A";
            var phase = "N/A";
            var delay = "N/A";
            if (_output.FlashPattern != null)
            {
                patternName = _output.FlashPattern.Name;
                // Phase is converted by Helpers.GetPhase and shown with a degree sign; delay is
                // shown in milliseconds.
                phase = string.Format(CultureInfo.CurrentCulture, "{0}°", Helpers.GetPhase(_output.FlashPattern.Phase));
                delay = string.Format(CultureInfo.CurrentCulture, "{0}ms", _output.FlashPattern.Delay.ToString(CultureInfo.CurrentCulture));
            }

            var builder = new StringBuilder();
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Name: {0}", _output.Description.ToString(CultureInfo.CurrentCulture)));
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "PIN: {0}", _output.ConnectorDesignator.ToString(CultureInfo.CurrentCulture)));
            // Outputs on connector M have no wire color line.
            if (_output.OwnerConnector != OutputConnector.M) builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Wire Color: {0}", EnumHelper.GetDescription(_output.WireColor)));
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "BitmapIndex: 0x{0}", _output.BitmapIndex.ToString("X2", CultureInfo.CurrentCulture)));
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "OutputType: {0}", EnumHelper.GetDescription(_output.OutputType)));
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Pattern: {0}", patternName));
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Phase: {0}", phase));
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "Delay: {0}", delay));
            builder.AppendLine(string.Format(CultureInfo.CurrentCulture, "PowerMode: {0}", _output.PowerMode.ToString()));
            // Append rather than AppendLine, so the tooltip does not end with a blank line.
            builder.Append(string.Format(CultureInfo.CurrentCulture, "CruiseMode: {0}", _output.CruiseMode.ToString()));

            return builder.ToString();
        }
        #endregion
        /// <summary>
        /// Subscribes to the pattern the model already holds, which the constructor does not do.
        /// There is no guard, so a second call adds a second handler and each event would then be
        /// handled twice, while the FlashPattern setter removes only one.
        /// </summary>
        public void LoadPatternStateEvent()
        {
            if (_output.FlashPattern == null)
            {
                return;
            }

            _output.FlashPattern.PatternStateEvent += OutputPattern_PatternStateEvent;
        }
        internal void OutputPattern_PatternStateEvent(object sender, PatternStateEventArgs e)
        {
            // Events from any sender that is not a CoreFlashPattern are ignored.
            var flashPattern = sender as CoreFlashPattern;
            if (flashPattern == null)
            {
                return;
            }
            LampState = e.State;

            // When the pattern is at TimeToStart the state just taken from the event is inverted:
            // On becomes Off and any other state becomes On. LampState can therefore change twice
            // in one event, raising PropertyChanged each time.
            if (flashPattern.State == PatternTimerState.TimeToStart)
            {
                LampState = (LampState != PatternLampState.Off) ? PatternLampState.Off : PatternLampState.On;
            }
        }
        #endregion

    }
}
