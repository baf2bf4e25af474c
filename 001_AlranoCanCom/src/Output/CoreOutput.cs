using System;
using System.Drawing;
using System.Text;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Alrano.CanCom.Input;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Output.Enums;
using Alrano.CanCom.Constraint;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Converters.Binding;

namespace Alrano.CanCom.Output
{
	/// <summary>
	/// Basic implementation of an OutputType
	/// </summary>
	[Serializable()]
	public class CoreOutput : INotifyPropertyChanged
	{
		#region Private Members
		private string _connectorDesignator;
		private ConstrainedPrimitiveType<CruiseMode> _cruiseMode;
		private PatternLampState _lampState;
		private CoreFlashPattern _flashPattern;
		private ConstrainedPrimitiveType<PowerMode> _powerMode;
		private bool _taOutputEnabled;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CoreOutput" /> class.
		/// </summary>
		public CoreOutput() : this(string.Empty, Byte.MaxValue, string.Empty, 0) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="CoreOutput" /> class.
		/// </summary>
		/// <param name="productionDesignator">Production Designator</param>
		/// <param name="patternIndex">Pattern Index</param>
		/// <param name="engineeringDesignator">Engineering Designator</param>
		/// <param name="bitmapIndex">Bitmap Index</param>
		/// <param name="deviceName">Device Name</param>
		public CoreOutput(string productionDesignator, byte patternIndex, string engineeringDesignator, byte bitmapIndex, string deviceName)
		{
			// The connector designator is not set here, so UserName stays null until
			// ConnectorDesignator is assigned.
			this.ProductionDesignator = productionDesignator;
			this.EngineeringDesignator = engineeringDesignator;
			this.PatternIndex = patternIndex;
			this.BitmapIndex = bitmapIndex;
			this.DeviceName = deviceName;
			// Assigning through the property subscribes to the new pattern's state event, so lamp
			// state follows the default "none" pattern from the start.
			this.OutputPattern = Alrano.CanCom.FlashPattern.CoreFlashPattern.GetNoneFlashPattern ();
			this.WireColor = Alrano.Utilities.Enums.WireColors.White;
			// Default drawing box on the lightbar is 30 by 30 at the origin.
			this.LayoutRectangle = new Rectangle (0,0,30,30);
			this.CruiseMode = new ConstrainedPrimitiveType<CruiseMode>("Cruise Mode");
			this.PowerMode = new ConstrainedPrimitiveType<PowerMode>("Power Mode");
			this.InputReferenceObjects = new ObservableCollection<Object> ();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CoreOutput" /> class.
		/// </summary>
		/// <param name="productionDesignator">Production Designator</param>
		/// <param name="patternIndex">Pattern Index</param>
		/// <param name="engineeringDesignator">Engineering Designator</param>
		/// <param name="bitmapIndex">Bitmap Index</param>
		public CoreOutput (string productionDesignator, Byte patternIndex, string engineeringDesignator, byte bitmapIndex) : this(productionDesignator, patternIndex, engineeringDesignator, bitmapIndex, string.Empty) {}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets a value indicating whether the output type may be changed.
		/// </summary>
		public bool AllowOutputTypeChange { get; set; }

		/// <summary>
		/// Gets or sets the bitmap index.
		/// </summary>
		public byte BitmapIndex { get; set; }

		/// <summary>
		/// Gets or sets the connector designator. Setting it also sets the user name.
		/// </summary>
		public string ConnectorDesignator {
			get { return _connectorDesignator; }
			set {
				// UserName is overwritten on every set, so a custom user name must be assigned
				// after ConnectorDesignator or it is lost.
				_connectorDesignator = value;
				UserName = value;
			}
		}

		/// <summary>
		/// Gets or sets the cruise mode.
		/// </summary>
		public ConstrainedPrimitiveType<CruiseMode> CruiseMode {
			get { return _cruiseMode; }
			set { _cruiseMode = value; OnPropertyChanged ("CruiseMode"); }
		}

		/// <summary>
		/// Gets or sets the device name.
		/// </summary>
		public string DeviceName { get; set; }

		/// <summary>
		/// Gets or sets the engineering designator.
		/// </summary>
		public string EngineeringDesignator { get; set; }

		public ObservableCollection<Object> InputReferenceObjects { get; set; }

		/// <summary>
		/// Gets or sets the flashing maximum duty cycle.
		/// </summary>
		public byte FlashingMaximumDutyCycle { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this output is a front TA.
		/// </summary>
		public bool IsFrontTA { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this output is a rear TA.
		/// </summary>
		public bool IsRearTA { get; set; }

		/// <summary>
		/// Gets or sets the lamp state.
		/// </summary>
		public PatternLampState LampState {
			get { return _lampState; }
			set { _lampState = value; OnPropertyChanged ("LampState"); }
		}

		/// <summary>
		/// Gets or sets the layout rectangle.
		/// </summary>
		public Rectangle LayoutRectangle { get; set; }

		/// <summary>
		/// Gets or sets the low power duty cycle.
		/// </summary>
		public byte LowPowerDutyCycle { get; set; }

		/// <summary>
		/// Gets or sets the output pattern.
		/// </summary>
		public CoreFlashPattern OutputPattern {
			get { return _flashPattern; }
			set {
				// Unhook the old pattern before replacing it, otherwise a discarded pattern would
				// keep driving this output's lamp state.
				if(_flashPattern != null) {
					_flashPattern.PatternStateEvent -= OutputPattern_PatternStateEvent;
				}
				_flashPattern = value;
				if(_flashPattern != null) {
					_flashPattern.PatternStateEvent += OutputPattern_PatternStateEvent;
				}
				OnPropertyChanged ("OutputPattern");
			}
		}

		/// <summary>
		/// Gets or sets the pattern index.
		/// </summary>
		public byte PatternIndex { get; set; }

		/// <summary>
		/// Gets or sets the power mode.
		/// </summary>
		public ConstrainedPrimitiveType<PowerMode> PowerMode {
			get { return _powerMode; }
			set { _powerMode = value; OnPropertyChanged ("PowerMode"); }
		}

		/// <summary>
		/// Gets or sets the production designator.
		/// </summary>
		public string ProductionDesignator { get; set; }

		/// <summary>
		/// Gets or sets the rotation.
		/// </summary>
		public int Rotation { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the output is shown on cruise.
		/// </summary>
		public bool ShowOnCruise { get; set; }

		/// <summary>
		/// Gets or sets the steady maximum duty cycle.
		/// </summary>
		public byte SteadyMaximumDutyCycle { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the TA output is enabled.
		/// </summary>
		public bool TaOutputEnabled {
			get { return _taOutputEnabled; }
			set { _taOutputEnabled = value; OnPropertyChanged ("TaOutputEnabled"); }
		}

		/// <summary>
		/// Gets the tooltip appropriate to this instance.
		/// </summary>
		public virtual string Tooltip {
			get { return GetTooltip (); }
		}

		/// <summary>
		/// Gets or sets the user name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets the wire color.
		/// </summary>
		public WireColors WireColor { get; set; }

		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		public AlranoColor Color { get; set; }

		/// <summary>
		/// Gets a string describing the pattern settings, used for comparing outputs.
		/// </summary>
		public string LinqExpressionHelper {
			get {
				StringBuilder ret = new StringBuilder ();
				// Parts are appended with no separator, so different values can join into the same
				// text, for example Phase 1 with Delay 23 and Phase 12 with Delay 3 both give
				// "123".
				ret.Append (OutputPattern.FlashPatternId);
				ret.Append (OutputPattern.Phase);
				ret.Append (OutputPattern.Delay);
				ret.Append (OutputPattern.TargetOutputType);
				ret.Append (FlashingMaximumDutyCycle);
				ret.Append (SteadyMaximumDutyCycle);
				// A constraint that is not a CoreConstraint contributes an empty string.
				ret.Append (AppendConstraintString (OutputPattern.Constraint as CoreConstraint));
				return ret.ToString ();
			}
		}

		/// <summary>
		/// Gets a string describing the cruise mode settings, used for comparing outputs.
		/// </summary>
		public string LinqExpressionHelperCruiseMode {
			get {
				StringBuilder ret = new StringBuilder ();
				ret.Append (CruiseMode.Property);
				ret.Append (AppendConstraintString (CruiseMode.Constraint as CoreConstraint));
				return ret.ToString ();
			}
		}

		/// <summary>
		/// Gets a string describing the power mode settings, used for comparing outputs.
		/// </summary>
		public string LinqExpressionHelperPowerMode {
			get {
				StringBuilder ret = new StringBuilder ();
				ret.Append (PowerMode.Property);
				ret.Append (AppendConstraintString (PowerMode.Constraint as CoreConstraint));
				return ret.ToString ();
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Private Methods
		/// <summary>
		/// Flattens a constraint tree depth first; a node with children wraps them as "&lt;" ...
		/// "/&gt;", and a null node yields an empty string.
		/// </summary>
		private string AppendConstraintString (CoreConstraint constraint)
		{
			StringBuilder ret = new StringBuilder ();
			if(constraint != null) {
				ret.Append (constraint.SelectedInput);
				ret.Append (constraint.EqualityOperator);
				ret.Append (constraint.SelectedState);
				ret.Append (constraint.LogicalOperator);

				if(constraint.Children.Count > 0) {
					ret.Append ("<");
				}

				foreach(IConstraint child in constraint.Children) {
					ret.Append (AppendConstraintString (child as CoreConstraint));
				}

				if(constraint.Children.Count > 0) {
					ret.Append ("/>");
				}
			}

			return ret.ToString ();
		}
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>The cloned object</returns>
		public virtual object Clone ()
		{
			// Pattern, cruise mode and power mode are cloned, while Color and the other fields are
			// copied by assignment. ConnectorDesignator is set before UserName in this list, so
			// the copied UserName wins.
			return new CoreOutput {
				AllowOutputTypeChange = AllowOutputTypeChange,
				BitmapIndex = BitmapIndex,
				ConnectorDesignator = ConnectorDesignator,
				CruiseMode = CruiseMode.Clone () as ConstrainedPrimitiveType<CruiseMode>,
				DeviceName = DeviceName,
				EngineeringDesignator = EngineeringDesignator,
				FlashingMaximumDutyCycle = FlashingMaximumDutyCycle,
				IsFrontTA = IsFrontTA,
				IsRearTA = IsRearTA,
				LowPowerDutyCycle = LowPowerDutyCycle,
				OutputPattern = this.OutputPattern.Clone () as CoreFlashPattern,
				PatternIndex = PatternIndex,
				PowerMode = PowerMode.Clone () as ConstrainedPrimitiveType<PowerMode>,
				ProductionDesignator = ProductionDesignator,
				ShowOnCruise = ShowOnCruise,
				SteadyMaximumDutyCycle = SteadyMaximumDutyCycle,
				TaOutputEnabled = TaOutputEnabled,
				UserName = UserName,
				WireColor = WireColor,
				Color = Color,
				LayoutRectangle = LayoutRectangle, 
				Rotation = Rotation,
			};
		}

		/// <summary>
		/// OutputPattern, PowerMode and CruiseMode must be non-null here. A phase value named like
		/// "Phase90" is shown as "90°".
		/// </summary>
		private string GetTooltip ()
		{
			StringBuilder tooltip = new StringBuilder ();
			tooltip.AppendLine ("PIN: " + this.ConnectorDesignator);
			tooltip.AppendLine ("Wire Color: " + Alrano.Utilities.EnumDescriptionConverter.GetEnumDescription (this.WireColor));
			tooltip.AppendLine ("Pattern: " + this.OutputPattern.DisplayName);
			tooltip.AppendLine ("Load: " + this.OutputPattern.TargetOutputType.ToString ());
			tooltip.AppendLine ("Phase: " + this.OutputPattern.Phase.ToString ().Replace ("Phase", "") + "°");
			tooltip.AppendLine ("Delay: " + this.OutputPattern.Delay + " ms");
			tooltip.AppendLine ("Power Mode: " + this.PowerMode.Property);
			tooltip.Append ("Cruise Mode: " + this.CruiseMode.Property);

			return tooltip.ToString ();
		}

		/// <summary>
		/// Returns the user name if set; otherwise the default representation.
		/// </summary>
		/// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		public override string ToString ()
		{
			if(!string.IsNullOrEmpty (UserName)) {
				return UserName;
			}
			return base.ToString ();
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged" /> event.
		/// </summary>
		/// <param name="propName">Name of the changed property</param>
		protected void OnPropertyChanged (string propName)
		{
			if(PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (propName));
			}
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// The event's lamp state is applied first; when the pattern has stopped, that state is
		/// then replaced. Anything other than UserNone becomes UserNone, and UserNone becomes
		/// UserOff.
		/// </summary>
		internal void OutputPattern_PatternStateEvent (object sender, PatternStateEventArgs e)
		{
			CoreFlashPattern pattern = sender as CoreFlashPattern;
			if(pattern != null) {
				LampState = e.State;

				if(pattern.State == PatternTimerState.Stop && LampState != PatternLampState.UserNone) {
					LampState = PatternLampState.UserNone;
				} else if(pattern.State == PatternTimerState.Stop) {
					LampState = PatternLampState.UserOff;
				}
			}
		}
		#endregion
	}
}
