using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Infrastructure;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.Core.ViewModel;
using Alrano.WPF;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    public class LightheadViewModel : ViewModelBase, IOutputViewModel, ILayout
    {
        #region Event Handlers

        /// <summary>
        /// Raised from the IsChecked setter on every actual change of the checked state, with this
        /// view model as the argument.
        /// </summary>
        public event EventHandler<LightheadSelectedEventArgs> LightheadSelectedEvent;

        /// <summary>
        /// Mirrors the pattern timer into LampState. The state from the event is stored first, but
        /// while the pattern is Delaying it is inverted: any non-Off state becomes Off, and Off
        /// becomes Flashing. Senders that are not a CoreFlashPattern are ignored.
        /// </summary>
        internal void OutputPattern_PatternStateEvent(object sender, PatternStateEventArgs e)
        {
            var outputPattern = sender as CoreFlashPattern;
            if (outputPattern != null)
            {
                LampState = e.State;
                // Example: the event reports Flashing while the pattern is Delaying. LampState is
                // set to Off here and the method returns before the check below.
                if (outputPattern.State == PatternTimerState.Delaying && LampState != PatternLampState.Off)
                {
                    LampState = PatternLampState.Off;
                    return;
                }

                // This is reached while Delaying only when the event reported Off, so the lamp is
                // shown as Flashing.
                if (outputPattern.State == PatternTimerState.Delaying)
                {
                    LampState = PatternLampState.Flashing;
                }
            }
        }
        #endregion

        #region Member Variables

        /// <summary>
        /// The model this view model wraps. It is assigned once in the constructor and never null
        /// after that, so the members below read it without null checks.
        /// </summary>
        private CoreLighthead _lighthead;
        /// <summary>
        /// Only read when building the tool tip, where it shows as the "Left Side Cable" line.
        /// </summary>
        private bool _driversSideCable;
        private bool _isChecked;
        private PatternLampState _lampState;
        private bool _isEnabled;
        #endregion

        #region Constructors/Destructor
        /// <summary>
        /// Default constructor for the Lighthead class.
        /// This version accepts the actual lighthead and the
        /// device id of where it resides.
        /// </summary>
        /// <param name="lighthead">The lighthead to use</param>
        /// <param name="driversSideCable">Lighthead is on the drivers' side of the vehicle</param>
        public LightheadViewModel(CoreLighthead lighthead, bool driversSideCable)
            : this(lighthead, 0x10, driversSideCable)
        {
        }

        /// <summary>
        /// Creates a new instance of the Lighthead class for a lighthead that is not on the
        /// driver's side cable bundle (accessory lightheads).
        /// </summary>
        /// <param name="lighthead">Lighthead to use.  Cannot be null.</param>
        /// <param name="deviceId">Id of where the lightead resides</param>
        public LightheadViewModel(CoreLighthead lighthead, byte deviceId)
            : this(lighthead, deviceId, false)
        {
        }

        /// <summary>
        /// Creates a new instance of the Lighthead class
        /// This version accepts the actualo lighthead and the
        /// device ID of where it resides.
        /// </summary>
        /// <param name="lighthead">Lighthead to use.  Cannot be null.</param>
        /// <param name="deviceId">Id of where the lightead resides</param>
        /// <param name="driversSideCable">set to true if the lighthead will be wired on the driver's side cable bundle, otherwise set to false</param>
        public LightheadViewModel(CoreLighthead lighthead, byte deviceId, bool driversSideCable)
            : base()
        {
            // Every other member dereferences _lighthead, so a null lighthead is rejected here
            // rather than failing later.
            if (lighthead == null)
            {
                throw new ArgumentNullException(Strings.LightheadParameter);
            }

            _lighthead = lighthead;

            DeviceId = deviceId;

            _driversSideCable = driversSideCable;

            // A lighthead with color None starts disabled. The field already defaults to false, so
            // in that case the setter raises no notification.
            IsEnabled = _lighthead.Color != LightheadColors.None;

            LightheadBorderColor = Brushes.Black;

            // Only the Color values are compared, not the brush instances, so any transparent
            // drawing brush gets the gray border instead of black.
            if(lighthead.DrawingColor.Color == Brushes.Transparent.Color)
            {
                LightheadBorderColor = Brushes.Gray;
            }
        }

        /// <summary>
        /// Edits the lighthead color
        /// </summary>
        /// <param name="param">LightheadColors enum</param>
        internal void EditLightProperties(object param)
        {
            // The runtime type of param picks what is edited. A LightheadColors value sets the
            // color and a LightType value sets the type; any other object changes nothing.
            if (param is LightheadColors)
            {
                _lighthead.Color = (LightheadColors)param;

                // Color is a read-only view of DrawingColor, so bindings have to be told to read
                // it again.
                OnPropertyChanged("Color");
            }

            if (param is LightType)
            {
                _lighthead.LightType = (LightType)param;

                // LightType feeds the first line of the tool tip, which is only rebuilt when
                // ToolTip is read again.
                OnPropertyChanged("ToolTip");
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Calculates the phase of a pattern
        /// </summary>
        /// <param name="phase">Unscaled phase setting</param>
        /// <returns>The phase in degrees</returns>
        private static string GetPhase(byte phase)
        {
            // The phase is a single-bit flag, one bit for each 45° step. For example, 0x10 is bit
            // 4, so 4 × 45 gives "180". A value with no bit or with several bits set falls to the
            // default and reads as "0".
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
        /// Retrieves the info about a lighthead for displaying
        /// the tool tip in the control head and the designer.
        /// </summary>
        /// <returns>A formatted string with info about a lighthead</returns>
        private string GetToolTip()
        {
            // These placeholders stay in the text when no flash pattern is assigned.
            string pattern = "N/A";
            string phase = "N/A";
            string delay = "N/A";

            if (_lighthead.FlashPattern != null)
            {
                pattern = _lighthead.FlashPattern.Name;
                phase = string.Format(CultureInfo.CurrentCulture, "{0}°", GetPhase(_lighthead.FlashPattern.Phase));
                delay = string.Format(CultureInfo.CurrentCulture, "{0}ms", _lighthead.FlashPattern.Delay.ToString(CultureInfo.CurrentCulture));
            }

            StringBuilder sb = new StringBuilder();

            // For these two light types, the TA location is added in parentheses after the type
            // description.
            if(_lighthead.LightType == LightType.MirrorAlley || _lighthead.LightType == LightType.ModTAA)
            {
                sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "LightType: {0} ({1})", EnumHelper.GetDescription(_lighthead.LightType), _lighthead.TALocation.ToString()));
            }
            else
            {
                sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "LightType: {0}", EnumHelper.GetDescription(_lighthead.LightType)));
            }


            // Dual-port types show both port indices in hex. For example, BitmapIndex 10 and
            // DualPortIndex 11 give "BitmapIndex: 0x0A/0x0B".
            if (DualPortLightTypeCollection.Contains(_lighthead.LightType))
            {
                sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "BitmapIndex: 0x{0}/0x{1}", _lighthead.BitmapIndex.ToString("X2", CultureInfo.CurrentCulture), _lighthead.DualPortIndex.ToString("X2", CultureInfo.CurrentCulture)));
            }
            else
            {
                sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "BitmapIndex: 0x{0}", _lighthead.BitmapIndex.ToString("X2", CultureInfo.CurrentCulture)));
            }
            
            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "Pattern: {0}", pattern));
            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "Phase: {0}", phase));
            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "Delay: {0}", delay));
            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "PowerMode: {0}", _lighthead.PowerMode.ToString()));
            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "CruiseMode: {0}", _lighthead.CruiseMode.ToString()));
            // Append rather than AppendLine, so the tool tip has no trailing blank line.
            sb.Append(string.Format(CultureInfo.CurrentCulture, "Left Side Cable: {0}", _driversSideCable ? "Yes" : "No"));

            return sb.ToString();
        }
        #endregion

        #region IOutput Interface Implementation

        public byte BitmapIndex
        {
            get
            {
                return _lighthead.BitmapIndex;
            }
        }
        /// <summary>
        /// Device ID of where the output exists (i.e. HLN, USM)
        /// </summary>
        public byte DeviceId
        {
            get;
            private set;
        }
        /// <summary>
        /// Keeps the subscription to the pattern's state events in step with the pattern assigned
        /// to the model.
        /// </summary>
        public CoreFlashPattern FlashPattern
        {
            get
            {
                return _lighthead.FlashPattern;
            }
            set
            {
                if (value == _lighthead.FlashPattern)
                {
                    //no change do nothing
                    return;
                }

                // The handler is detached before the swap, so a pattern that is no longer assigned
                // stops driving this lamp's LampState.
                if (_lighthead.FlashPattern != null)
                {
                    _lighthead.FlashPattern.PatternStateEvent -= OutputPattern_PatternStateEvent;
                }

                _lighthead.FlashPattern = value;

                // Checked after the assignment because the new value may be null, which clears the
                // pattern and leaves no subscription.
                if (_lighthead.FlashPattern != null)
                {
                    _lighthead.FlashPattern.PatternStateEvent += OutputPattern_PatternStateEvent;
                }

                OnPropertyChanged("FlashPattern");
            }
        }

        /// <summary>
        /// Lets a caller ask for the duty-cycle limit of a pattern before assigning it. The model
        /// computes the answer.
        /// </summary>
        public byte GetPotentialMaxOnTimLowPowerDutyCycle(FlashPatternId futureFlashPatternId)
        {
            return _lighthead.GetMaxOnTimeLowPowerDutyCycle(futureFlashPatternId);
        }

        public byte GetMaxOnTimeLowPowerDutyCycle()
        {
            // The same calculation for the pattern that is assigned now.
            return _lighthead.GetMaxOnTimeLowPowerDutyCycle(FlashPattern.Id);
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (value == _isChecked)
                {
                    //no change do nothing
                    return;
                }

                _isChecked = value;
                // The selection event fires before PropertyChanged, and handlers already see the
                // new _isChecked value.
                if (LightheadSelectedEvent != null)
                {
                    LightheadSelectedEvent(this, new LightheadSelectedEventArgs(this));
                }

                OnPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// Gets or sets the lamp state on a pattern
        /// </summary>
        public PatternLampState LampState
        {
            get
            {
                return _lampState;
            }
            set
            {
                if (value == _lampState)
                {
                    //no change, do nothing
                    return;
                }
                // SimulatorBrush is derived from LampState, so its binding is notified together
                // with it.
                _lampState = value;
                OnPropertyChanged("LampState");
                OnPropertyChanged("SimulatorBrush");
            }
        }
        public OutputType OutputType
        {
            get
            {
                return _lighthead.OutputType;
            }
            set
            {
                if (value == _lighthead.OutputType)
                {
                    //no change do nothing
                    return;
                }

                _lighthead.OutputType = value;
                OnPropertyChanged("OutputType");
            }
        }

        public PowerMode PowerMode
        {
            get
            {
                return _lighthead.PowerMode;
            }
            set
            {
                if (value == _lighthead.PowerMode)
                {
                    //no chage, nothing to do
                    return;
                }

                // LowPowerVisibility depends on PowerMode and is refreshed with it.
                _lighthead.PowerMode = value;
                OnPropertyChanged("PowerMode");
                OnPropertyChanged("LowPowerVisibility");
            }
        }

        /// <summary>
        /// Get the brush for the simulator
        /// </summary>
        public SolidColorBrush SimulatorBrush
        {
            get
            {
                // Off gives a mostly transparent red (alpha 0x19) and every other state gives
                // opaque red. A new brush is created on each read.
                switch (LampState)
                {
                    case PatternLampState.Off:
                        return new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x19, Colors.Red.R, Colors.Red.G, Colors.Red.B));
                    case PatternLampState.Flashing:
                        return new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, Colors.Red.R, Colors.Red.G, Colors.Red.B));
                    default:
                        return new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, Colors.Red.R, Colors.Red.G, Colors.Red.B));
                }

            }
        }

        public TALocation TALocation
        {
            get
            {
                return _lighthead.TALocation;
            }
        }

        /// <summary>
        /// Re-notifies a fixed set of bindings, for use after the underlying lighthead has been
        /// changed without going through these setters. Color, LampState, IsEnabled and the layout
        /// properties are not in the list.
        /// </summary>
        public void ThrowAllOnPropertyChanged()
        {
            OnPropertyChanged("CruiseMode");
            OnPropertyChanged("CruiseOnVisibility");
            OnPropertyChanged("FlashPattern");
            OnPropertyChanged("IconVisibility");
            OnPropertyChanged("IsChecked");
            OnPropertyChanged("LowPowerVisibility");
            OnPropertyChanged("PowerMode");
            OnPropertyChanged("ToolTip");
        }
        #endregion

        #region IOutputViewModel Interface Implementation
        public SolidColorBrush Color
        {
            get
            {
                return _lighthead.DrawingColor;
            }
        }
        public Visibility CruiseOnVisibility
        {
            get
            {
                // Only CruiseOnly shows the cruise indicator. Every other cruise mode collapses
                // it.
                if (_lighthead.CruiseMode == CruiseMode.CruiseOnly)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
        public CruiseMode CruiseMode
        {
            get
            {
                return _lighthead.CruiseMode;
            }
            set
            {
                if (value == _lighthead.CruiseMode)
                {
                    //no change do nothing
                    return;
                }

                // CruiseOnVisibility is derived from CruiseMode, so both are raised.
                _lighthead.CruiseMode = value;
                OnPropertyChanged("CruiseMode");
                OnPropertyChanged("CruiseOnVisibility");
            }
        }
        /// <summary>
        /// A byte indicating which port of the dual port light this
        /// output represents.  This is only used for Alpha/Amber
        /// dual colors on dual port lights.  No other applications.
        /// </summary>
        public byte DualPortIndex
        {
            get
            {
                return _lighthead.DualPortIndex;
            }
        }
        public Collection<LightType> DualPortLightTypeCollection
        {
            get
            {
                // A new three-item collection is built on every read. Membership decides whether
                // the tool tip shows the dual-port index.
                return new Collection<LightType>() { LightType.ModTAA, LightType.LightBarSpot, LightType.LightBarScene };
            }
        }
        public Visibility IconVisibility
        {
            get
            {
                // The icon is shown only when a pattern is assigned and that pattern has an icon.
                if (FlashPattern == null)
                {
                    return Visibility.Collapsed;
                }

                if (FlashPattern.Icon == null)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (value == _isEnabled)
                {
                    //no change, do nothing
                    return;
                }

                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        public CoreLighthead Lighthead
        {
            get
            {
                return _lighthead;
            }
        }
        /// <summary>
        /// Set by the constructor from the drawing color. Changes to it raise no notification.
        /// </summary>
        public SolidColorBrush LightheadBorderColor
        {
            get;
            set;
        }
        public int LightingGroup
        {
            get
            {
                return _lighthead.LightingGroup;
            }
        }
        public LightType LightingType
        {
            get
            {
                return _lighthead.LightType;
            }
        }
        public Visibility LowPowerVisibility
        {
            get
            {
                // The low-power indicator is visible only in LowPower mode.
                if (_lighthead.PowerMode == PowerMode.LowPower)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        public string ToolTip
        {
            get
            {
                // The text is rebuilt from the model on each read. Anything that changes its
                // inputs has to raise "ToolTip" for views to update.
                return GetToolTip();
            }
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            if (_lighthead != null)
            {
                // Uses the invariant culture, unlike the tool tip. For example, BitmapIndex 10
                // gives "BitmapIndex: 0x0A".
                return string.Format(CultureInfo.InvariantCulture, "BitmapIndex: 0x{0}", _lighthead.BitmapIndex.ToString("X2", CultureInfo.InvariantCulture));
            }

            return this.GetType().ToString();
        }
        #endregion

        #region ILayout Implementation
        /// <summary>
        /// Gets or sets the lighthead angle
        /// </summary>
        public double Angle
        {
            get
            {
                // The model stores a whole-number angle, so a value such as 12.7 assigned through
                // the setter is truncated to 12 and reads back as 12.
                return (int)_lighthead.Angle;
            }
            set
            {
                // The fraction is dropped before storing. Notification is raised even if the
                // stored value does not change.
                _lighthead.Angle = (int)value;
                OnPropertyChanged("Angle");
            }
        }

        /// <summary>
        /// Gets or sets the lighthead height
        /// </summary>
        public int Height
        {
            get
            {
                return _lighthead.Height;
            }
            set
            {
                // Unlike Left and Top, no equality check is made, so every assignment raises
                // PropertyChanged.
                _lighthead.Height = value;
                OnPropertyChanged("Height");
            }
        }

        public int Left
        {
            get
            {
                return _lighthead.Left;
            }
            set
            {
                // Assigning the current value is ignored, so dragging without moving raises no
                // notification.
                if (value == _lighthead.Left)
                {
                    //no change do nothing
                    return;
                }

                _lighthead.Left = value;
                OnPropertyChanged("Left");
            }
        }

        public int Top
        {
            get
            {
                return _lighthead.Top;
            }
            set
            {
                // Same no-change guard as Left. Only a real move updates the model and notifies
                // the binding.
                if (value == _lighthead.Top)
                {
                    //no change, do nothing
                    return;
                }

                _lighthead.Top = value;
                OnPropertyChanged("Top");
            }
        }

        /// <summary>
        /// Gets or sets the lighthead width
        /// </summary>
        public int Width
        {
            get
            {
                return _lighthead.Width;
            }
            set
            {
                // Like Height, the value is stored and notified on every assignment.
                _lighthead.Width = value;
                OnPropertyChanged("Width");
            }
        }
        #endregion
    }
}
