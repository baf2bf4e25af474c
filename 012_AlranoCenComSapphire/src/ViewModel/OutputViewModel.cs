/*
 * Wraps a CoreOutput model for WPF binding. Most properties read and write straight through to the
 * wrapped output and raise change notifications for themselves and for the display properties
 * derived from them, such as the text and visibility properties. The view model holds its own
 * state only for selection, lamp state and the on/off toggles. It subscribes to the current flash
 * pattern's state event so that pattern timing drives LampState and, through it, SimulatorBrush.
 * ThrowAllOnPropertyChanged lets callers refresh bindings after the model has changed underneath.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;

using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;

using Alrano.Infrastructure;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Output;
using Alrano.Core.ViewModel;
using Alrano.WPF;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    public class OutputViewModel : ViewModelBase, IOutputViewModel
    {
        #region Fields

        /// <summary>
        /// The model this view model wraps; every model-backed property dereferences it, so the
        /// constructor rejects null.
        /// </summary>
        private CoreOutput _output;

        private bool _isChecked;
        /// <summary>
        /// Set only from the flash pattern event handler or the setter, and drives SimulatorBrush.
        /// </summary>
        private PatternLampState _lampState;

        private bool _offIsChecked;

        private bool _onIsChecked;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised by the IsChecked setter on every change, to true or to false; the args carry this
        /// view model.
        /// </summary>
        public event EventHandler<OutputSelectedEventArgs> OutputSelectedEvent;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Chains to the main constructor with a device id of 11.
        /// </summary>
        public OutputViewModel(CoreOutput output)
            : this(output, 11)
        {
        }

        public OutputViewModel(CoreOutput output, byte deviceId)
        {
            // The exception's parameter name comes from the Strings resources.
            if (output == null)
            {
                throw new ArgumentNullException(Strings.OutputParameter);
            }
            else
            {
                _output = output;
                // DeviceId has a private setter and is assigned only here, so it is fixed for the
                // object's lifetime.
                DeviceId = deviceId;
            }
        }

        #endregion Constructors

        #region Properties

        public byte BitmapIndex
        {
            get
            {
                return _output.BitmapIndex;
            }
        }

        public CruiseMode CruiseMode
        {
            get
            {
                return _output.CruiseMode;
            }
            set
            {
                // The equality guard skips notifications when nothing changed; CruiseText and
                // CruiseVisibility derive from CruiseMode, so they are raised with it.
                if (value == _output.CruiseMode)
                {
                    return;
                }
                else
                {
                    _output.CruiseMode = value;

                    OnPropertyChanged("CruiseMode");
                    OnPropertyChanged("CruiseText");
                    OnPropertyChanged("CruiseVisibility");
                }
            }
        }

        public byte DeviceId
        {
            get;
            private set;
        }

        public CoreFlashPattern FlashPattern
        {
            get
            {
                return _output.FlashPattern;
            }
            set
            {
                // Only a pattern assigned through this setter gets subscribed; the constructor
                // does not subscribe to the pattern the output already holds.
                if (value != _output.FlashPattern)
                {
                    // Detach from the old pattern before the swap, or its state events would keep
                    // changing this lamp after it is replaced.
                    if (_output.FlashPattern != null)
                    {
                        _output.FlashPattern.PatternStateEvent -= OutputPattern_PatternStateEvent;
                    }

                    _output.FlashPattern = value;

                    if (_output.FlashPattern != null)
                    {
                        _output.FlashPattern.PatternStateEvent += OutputPattern_PatternStateEvent;
                    }

                    OnPropertyChanged("FlashPattern");
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;

                    // The event fires before PropertyChanged, and after the field update, so
                    // handlers read the new IsChecked value.
                    if (OutputSelectedEvent != null)
                    {
                        OutputSelectedEvent(this, new OutputSelectedEventArgs(this));
                    }

                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public PatternLampState LampState
        {
            get
            {
                return _lampState;
            }
            set
            {
                if (value != _lampState)
                {
                    _lampState = value;

                    OnPropertyChanged("LampState");
                    // SimulatorBrush is computed from LampState, so bindings to the brush must be
                    // told as well.
                    OnPropertyChanged("SimulatorBrush");
                }
            }
        }

        public int Left
        {
            get
            {
                return _output.Left;
            }
            set
            {
                if (value != _output.Left)
                {
                    _output.Left = value;

                    OnPropertyChanged("Left");
                }
            }
        }

        /// <summary>
        /// Asks the model for the duty cycle under a different pattern id without changing the
        /// assigned FlashPattern, so a caller can check a pattern before switching to it.
        /// </summary>
        public byte GetPotentialMaxOnTimLowPowerDutyCycle(FlashPatternId futureFlashPatternId)
        {
            return _output.GetMaxOnTimeLowPowerDutyCycle(futureFlashPatternId);
        }

        public byte GetMaxOnTimeLowPowerDutyCycle()
        {
            // Requires a non-null FlashPattern; with none assigned, reading Id throws
            // NullReferenceException.
            return _output.GetMaxOnTimeLowPowerDutyCycle(FlashPattern.Id);
        }

        public OutputType OutputType
        {
            get
            {
                return _output.OutputType;
            }
            set
            {
                if (value != _output.OutputType)
                {
                    _output.OutputType = value;

                    OnPropertyChanged("OutputType");
                    OnPropertyChanged("OutputTypeText");
                }
            }
        }

        public PowerMode PowerMode
        {
            get
            {
                return _output.PowerMode;
            }
            set
            {
                if (value != _output.PowerMode)
                {
                    _output.PowerMode = value;

                    OnPropertyChanged("PowerMode");
                    OnPropertyChanged("PowerText");
                    OnPropertyChanged("PowerVisibility");
                }
            }
        }

        public SolidColorBrush SimulatorBrush
        {
            get
            {
                // Off gives red with alpha 25 of 255, about 10 percent opacity. Every other state
                // gives fully opaque red. A new brush is built on each read.
                switch (LampState)
                {
                    case PatternLampState.Off:
                        return new SolidColorBrush(Color.FromArgb(25, Colors.Red.R, Colors.Red.G, Colors.Red.B));

                    default:
                        return new SolidColorBrush(Color.FromArgb(byte.MaxValue, Colors.Red.R, Colors.Red.G, Colors.Red.B));
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Raises 13 property names for the model-backed and derived properties. Left, Top,
        /// LampState, SimulatorBrush, Name and the toggle flags are not among them.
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

        /// <summary>
        /// A sender that is not a CoreFlashPattern is ignored.
        /// </summary>
        internal void OutputPattern_PatternStateEvent(object sender, PatternStateEventArgs e)
        {
            var pattern = sender as CoreFlashPattern;

            if (pattern != null)
            {
                // The reported state is applied first. While the pattern is Timing it is then
                // inverted: any non-Off state becomes Off, and Off becomes On. For example,
                // e.State On while Timing sets LampState to On, then to Off, raising notifications
                // both times. When the pattern is not Timing, e.State stands as it is.
                LampState = e.State;

                if (pattern.State == PatternTimerState.Timing &&
                    LampState != PatternLampState.Off)
                {
                    LampState = PatternLampState.Off;
                }
                else if (pattern.State == PatternTimerState.Timing)
                {
                    LampState = PatternLampState.On;
                }
            }
        }

        /// <summary>
        /// Formats the bitmap index as two upper-case hex digits using the invariant culture; index
        /// 10 with description "Beacon" gives "[0x0A] - Beacon".
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "[0x{0}] - {1}",
                _output.BitmapIndex.ToString("X2", CultureInfo.InvariantCulture),
                _output.Description);
        }

        #endregion Methods

        #region Sapphire Properties

        public int Top
        {
            get
            {
                return _output.Top;
            }
            set
            {
                if (value != _output.Top)
                {
                    _output.Top = value;

                    OnPropertyChanged("Top");
                }
            }
        }

        public string ConnectorDesignator
        {
            get
            {
                return _output.ConnectorDesignator;
            }
        }

        public string CruiseText
        {
            get
            {
                // Cruise and Off have labels; any other mode yields an empty string, which
                // CruiseVisibility hides.
                switch (CruiseMode)
                {
                    case CruiseMode.Cruise:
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
                // Reads the model directly and collapses for exactly the modes that CruiseText
                // maps to an empty string.
                if (_output.CruiseMode != CruiseMode.Cruise && _output.CruiseMode != CruiseMode.Off)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public string Description
        {
            get
            {
                return _output.Description;
            }
            set
            {
                if (value != _output.Description)
                {
                    _output.Description = value;

                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Both turn-on and turn-off start enabled; these flags live only in the view model and are
        /// not stored on the output.
        /// </summary>
        private bool _enableTurnOff = true;
        public bool EnableTurnOff
        {
            get
            {
                return _enableTurnOff;
            }
            set
            {
                if (value != _enableTurnOff)
                {
                    _enableTurnOff = value;
                    OnPropertyChanged("EnableTurnOff");
                }
            }
        }

        private bool _enableTurnOn = true;
        public bool EnableTurnOn
        {
            get
            {
                return _enableTurnOn;
            }
            set
            {
                if (value != _enableTurnOn)
                {
                    _enableTurnOn = value;
                    OnPropertyChanged("EnableTurnOn");
                }
            }
        }

        public Visibility IconVisibility
        {
            get
            {
                // The null check must come first so that Icon is never read from a missing
                // pattern.
                if (FlashPattern == null)
                {
                    return Visibility.Collapsed;
                }
                else if (FlashPattern.Icon == null)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Returns the same value as Description but has no setter, and the Description setter
        /// raises only "Description", not "Name".
        /// </summary>
        public string Name
        {
            get
            {
                return _output.Description;
            }
        }

        public bool OffIsChecked
        {
            get
            {
                return _offIsChecked;
            }
            set
            {
                // Unlike OnIsChecked, this is written as an early return; the behavior is the
                // same, with a notification only on change.
                if (_offIsChecked == value)
                {
                    return;
                }

                _offIsChecked = value;

                OnPropertyChanged("OffIsChecked");
            }
        }

        public bool OnIsChecked
        {
            get
            {
                return _onIsChecked;
            }
            set
            {
                if (value != _onIsChecked)
                {
                    _onIsChecked = value;

                    OnPropertyChanged("OnIsChecked");
                }
            }
        }

        public string OutputTypeText
        {
            get
            {
                // Halogen, LED and Relay have labels; any other type yields an empty string.
                switch (OutputType)
                {
                    case OutputType.Halogen:
                        return "Halogen";

                    case OutputType.LED:
                        return "LED";

                    case OutputType.Relay:
                        return "Relay";

                    default:
                        return string.Empty;
                }
            }
        }

        public string PowerText
        {
            get
            {
                // Hi and Lo map to "HIGH" and "LOW"; any other mode yields an empty string, which
                // PowerVisibility hides.
                switch (PowerMode)
                {
                    case PowerMode.Hi:
                        return "HIGH";

                    case PowerMode.Lo:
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
                // Collapses for exactly the modes that PowerText leaves blank.
                if (_output.PowerMode != PowerMode.Lo && _output.PowerMode != PowerMode.Hi)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public string ToolTip
        {
            get
            {
                // Builds four lines: description, connector, current draw and wire colour. The
                // last uses Append, so there is no trailing newline. The values are formatted with
                // the current culture, unlike ToString, which uses the invariant culture.
                var sb = new StringBuilder();

                sb.AppendLine(_output.Description);
                sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "Connector: {0}", _output.ConnectorDesignator));
                sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "Current: {0}", _output.CurrentDraw));
                // GetDescription is called on the model's WireColor value to give the text shown
                // to the user.
                sb.Append(string.Format(CultureInfo.CurrentCulture, "WireColor: {0}", _output.WireColor.GetDescription()));

                return sb.ToString();
            }
        }

        #endregion Sapphire Properties
    }
}
