/*
 * Models one configurable input: identifying text, physical id, priority, timing values, a mode
 * and an ordered list of states. The setters for abbreviation, name, physical id and priority
 * enforce length or range limits. Setting the mode also fixes MaxStateCount and trims States. The
 * static factory methods set these properties in object initializers, so their checks can throw
 * from there. Clone deep-copies the states and, for analog inputs, the trip points.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Alrano.IO.Enums;
using Alrano.IO.Properties;

namespace Alrano.IO.Input
{
    public class CoreInput : ICloneable, IDisposable
    {
		#region Fields

		private bool disposed = false;

		private string _abbreviation;
		private InputMode _inputMode;
		private string _name;
		private byte _physicalId;
		private byte _priority;

		#endregion

		#region Properties

		public string Abbreviation
		{
			get
			{
				return _abbreviation;
			}
            set
            {
                // Null is ignored rather than stored, so the previous abbreviation stays. A string
                // longer than the configured maximum throws.
                if (value == null) { return; }

                if (value == _abbreviation) { return; }

                if (value.Length > Constants.MAXIMUM_INPUT_ABBREVIATION_CHARACTERS)
                {
                    throw new InvalidOperationException(Strings.InputAbbreviationLengthExceeded);
                }

                _abbreviation = value;
            }
		}

		public ActivationType ActivationType { get; set; }

		public int DoubleClickTime { get; set; }

		/// <summary>
		/// Is this input enabled or disabled.
		/// </summary>
		public bool Enabled { get; set; }

		/// <summary>
		/// The siren tones of this input are switched off.
		/// </summary>
		public bool TonesDisabled { get; set; }

		public byte HardActivationTarget { get; set; }
		
		public int HoldTime { get; set; }

		public byte ImageLabelIndex { get; set; }

		public InputMode InputMode
		{
			get
			{
				return _inputMode;
			}
			set
			{
                if (value == _inputMode) { return; }

                _inputMode = value;

                // Momentary contact closure and variable timer allow only two states. Every other
                // mode allows 255.
                MaxStateCount = _inputMode == InputMode.ContactClosureMomentary ||
                                _inputMode == InputMode.VariableTimer ? 2 : 255;

                // States is still null when the constructor assigns the first mode, so no trim
                // happens there. A later switch to a two-state mode removes every state past index
                // 1, and on an AnalogInput each removal also drops a trip point.
                if ((States != null) && (MaxStateCount == 2))
                {
                    while (States.Count > 2)
                    {
                        States.RemoveAt(2);
                    }
                }
            }
		}
		
		public int MaxStateCount { get; private set; }
		
		public string Name
		{
			get
			{
				return _name;
			}
            set
            {
                // Same rules as Abbreviation: null leaves the name unchanged, and an over-length
                // name throws.
                if (value == null) { return; }

                if (value == _name) { return; }

                if (value.Length > Constants.MAXIMUM_INPUT_NAME_CHARACTERS)
                {
                    throw new InvalidOperationException(Strings.InputNameLengthExceeded);
                }

                _name = value;
            }
		}

		public byte PhysicalId
		{
			get
			{
				return _physicalId;
			}
			set
			{
				if (value == _physicalId) { return; }
				
				// A byte cannot be below 0, so only 56..255 fail. The limit 55 is appended to the
				// message text.
				if ((value < 0) || (value > 55))
				{
					throw new InvalidOperationException(Strings.PhysicalIdRangeExceeded + 55);
				}

				_physicalId = value;
			}
		}

		public byte Priority
		{
			get
			{
				return _priority;
			}
			set
			{
				if (value == _priority) { return; }
				
				// Same 0..55 range as PhysicalId, except that 255 is also accepted. So only
				// 56..254 throw.
				if (((value < 0) || (value > 55)) && !value.Equals((byte)255))
				{
					throw new InvalidOperationException(Strings.PriorityRangeExceeded + 55);
				}

				_priority = value;
			}
		}

		public bool ReportHardActivations { get; set; }

		public bool SaveState { get; set; }

		public ObservableCollection<CoreState> States { get; private set; }

		public bool Wrapping { get; set; }
		#endregion



        #region Constructors

        public CoreInput()
        {
            ActivationType = ActivationType.ActiveHigh;
            DoubleClickTime = 50;
            Enabled = true;
            HoldTime = 80;
            ImageLabelIndex = 255;                                                       // 0xFF = No Image
            InputMode = InputMode.PressOnPressOff;
            SaveState = false;
            // Every input starts with two states, with indices 0 and 1.
            States = new ObservableCollection<CoreState>
            {
                new CoreState(0),
                new CoreState(1)
            };
            Wrapping = true;
        }

		#endregion

		#region Factory Methods

		/// <summary>
		/// Creates a new analog input.  
		/// </summary>
		public static AnalogInput CreateAnalogInput(string abbreviation, string name, byte physicalId, byte priority)
		{
			// The properties are set after the AnalogInput constructor has run, so its trip points
			// already exist, and any setter check can throw from here.
			var analogInput = new AnalogInput
			{
				Abbreviation = abbreviation,
				Name = name,
				PhysicalId = physicalId,
				Priority = priority
			};

			return analogInput;

		}

		public static CoreInput CreateInput(string abbreviation, string name, byte physicalId, byte priority)
        {
            var input = new CoreInput {
                Abbreviation = abbreviation,
                Name = name,
                PhysicalId = physicalId,
				Priority = priority,
			};
			
            return input;
        }

        /// <summary>
        /// Creates a new appropriate CoreInput (logic input).
        /// </summary>
        public static CoreInput CreateLogicInput(string abbreviation, string name, byte physicalId, byte priority)
        {
            // Same as CreateInput except that the mode is PressOnReleaseOff.
            var input = new CoreInput {
                Abbreviation = abbreviation,
				InputMode = InputMode.PressOnReleaseOff,
                Name = name,
                PhysicalId = physicalId,
				Priority = priority
			};

			return input;
        }

		/// <summary>
		/// The abbreviation and name are derived from the number, so 3 gives "VI3" and
		/// "VirtualInput3". A number with enough digits can exceed the length limits and throw.
		/// </summary>
		public static CoreInput CreateSoftwareInput(byte physicalId, byte priority, int softwareInputNumber)
        {
            var softwareInput = new CoreInput();
			softwareInput.Abbreviation = $"VI{softwareInputNumber}";
			softwareInput.Name = $"VirtualInput{softwareInputNumber}";
            softwareInput.PhysicalId = physicalId;
            softwareInput.Priority = priority;

            return softwareInput;
        }

		#endregion

		#region Public Methods

		public object Clone()
		{
			// An AnalogInput is cloned as an AnalogInput. Average and Update are set first, so the
			// HoldTime and DoubleClickTime copied below still match the source.
			AnalogInput analogSource = this as AnalogInput;
			CoreInput input = analogSource != null ? new AnalogInput { Average = analogSource.Average, Update = analogSource.Update } : new CoreInput();
			input.Abbreviation = Abbreviation;
			input.ActivationType = ActivationType;
			input.DoubleClickTime = DoubleClickTime;
			input.Enabled = Enabled;
			input.TonesDisabled = TonesDisabled;
			input.HardActivationTarget = HardActivationTarget;
			input.HoldTime = HoldTime;
			input.ImageLabelIndex = ImageLabelIndex;
			input.InputMode = InputMode;
			// Set after InputMode, because the mode setter recomputes this value when the mode
			// changes.
			input.MaxStateCount = MaxStateCount;
			input.Name = Name;
			input.PhysicalId = PhysicalId;
			input.Priority = Priority;
			input.ReportHardActivations = ReportHardActivations;
			input.SaveState = SaveState;
			input.Wrapping = Wrapping;

			// Clear raises a Reset notification, which AnalogInput ignores. Its trip points are
			// therefore untouched until states are added back.
			input.States.Clear();

			foreach (CoreState customState in States)
			{
				// Each state is cloned, so the clone does not share instruction lists with the
				// source.
				input.States.Add(customState.Clone() as CoreState);
			}

			if (analogSource != null)
			{
				// Each state added above also added a default trip point; clones of the source's
				// trip points replace them.
				ObservableCollection<TripPointObject> tripPoints = ((AnalogInput)input).TripPointObjects;
				tripPoints.Clear();

				foreach (TripPointObject tripPoint in analogSource.TripPointObjects)
				{
					tripPoints.Add(tripPoint.Clone() as TripPointObject);
				}
			}

			return input;
		}

		#endregion

		#region IDisposable Implementation

		/// <summary>
		/// Implements IDisposable
		/// </summary>
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool disposing)
		{
			// Only records the flag. AnalogInput overrides this to detach its handler and then
			// calls it.
			disposed = true;
		}

		#endregion

		#region System.Object Overrides

		public override string ToString()
		{
			// Formats as, for example, "[0x0A] | Horn | Priority:5". Without a name, the type name
			// is returned instead.
			if (!string.IsNullOrEmpty(Name))
			{
				return string.Format(CultureInfo.InvariantCulture, "[0x{0}] | {1} | Priority:{2}", PhysicalId.ToString("X2", CultureInfo.InvariantCulture), Name, ((int)Priority));
			}

			return this.GetType().ToString();
		}
		#endregion
	}
}
