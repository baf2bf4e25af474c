using System;
using System.Globalization;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Interfaces;
using Alrano.IO.Properties;

namespace Alrano.IO.Output
{
    /// <summary>
    /// Provides a common data structure for all output types.
    /// </summary>
    public class CoreOutput : ILayout, ICloneable
    {
        #region Public Properties
        /// <summary>
        /// Backing variable for <see cref="Angle"/>.
        /// </summary>
        private Double _angle;

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        /// <value>The angle.</value>
        public Double Angle
        {
            get
            {
                return _angle;
            }

            set
            {
                // Setting the same value returns before the range check.
                if (value == _angle)
                {
                    return;
                }

                // Valid range is 0 to 359; 360 throws instead of wrapping to 0.
                if (value < Constants.MINIMUM_ANGLE || value > Constants.MAXIMUM_ANGLE)
                {
                    throw new ArgumentOutOfRangeException(Strings.AngleParameter, Strings.AngleErrorMessage);
                }

                _angle = value;
                
            }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        public Int32 Height { get; set; }

        /// <summary>
        /// Gets or sets the left.
        /// </summary>
        /// <value>The left.</value>
        public Int32 Left { get; set; }

        /// <summary>
        /// Gets or sets the top.
        /// </summary>
        /// <value>The top.</value>
        public Int32 Top { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        public Int32 Width { get; set; }

        /// <summary>
        /// Gets the bitmap index.
        /// </summary>
        /// <value>The bitmap index.</value>
        public Byte BitmapIndex { get; set; }

        /// <summary>
        /// Gets the connector designator.
        /// </summary>
        /// <value>The connector designator.</value>
        public String ConnectorDesignator { get; private set; }

        /// <summary>
        /// Gets or sets the cruise mode.
        /// </summary>
        /// <value>The cruise mode.</value>
        public CruiseMode CruiseMode { get; set; }

        /// <summary>
        /// Gets the current draw.
        /// </summary>
        /// <value>The current draw.</value>
        public String CurrentDraw { get; private set; }

        /// <summary>
        /// Backing variable for <see cref="Description"/>.
        /// </summary>
        private String _description;

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public String Description
        {
            get
            {
                return _description;
            }

            set
            {
                // A null description is ignored and keeps the old text.
                if (value == null)
                {
                    return;
                }

                if (value == _description)
                {
                    return;
                }

                // Over 16 characters throws; exactly 16 is kept.
                if (value.Length > Constants.MAXIMUM_DESCRIPTION_CHARACTERS)
                {
                    throw new InvalidOperationException(Strings.OutputDescriptionLengthExceeded);
                }

                _description = value;
            }
        }

        /// <summary>
        /// Gets or sets the ECE low power duty cycle.
        /// </summary>
        /// <value>The ECE low power duty cycle.</value>
        public Byte EceLowPowerDutyCycle { get; set; }

        /// <summary>
        /// Gets or sets the flashing maximum duty cycle.
        /// </summary>
        /// <value>The flashing maximum duty cycle.</value>
        public Byte FlashingMaximumDutyCycle { get; set; }

        /// <summary>
        /// Gets or sets the flash pattern.
        /// </summary>
        /// <value>The flash pattern.</value>
        public CoreFlashPattern FlashPattern { get; set; }

        /// <summary>
        /// Gets or sets the low power duty cycle.
        /// </summary>
        /// <value>The low power duty cycle.</value>
        public Byte LowPowerDutyCycle { get; set; }

        /// <summary>
        /// Backing variable for <see cref="OutputType"/>.
        /// </summary>
        private OutputType _outputType;

        /// <summary>
        /// Gets or sets the type of the output.
        /// </summary>
        /// <value>The type of the output.</value>
        public OutputType OutputType
        {
            get
            {
                return _outputType;
            }

            set
            {
                if (value == _outputType)
                {
                    return;
                }

                _outputType = value;
                // A change of type resets LowPowerDutyCycle and SteadyMaximumDutyCycle to that
                // type's defaults, discarding values set by hand.
                UpdateDutyCycles(_outputType);
            }
        }

        /// <summary>
        /// Gets the owner connector.
        /// </summary>
        /// <value>The owner connector.</value>
        public OutputConnector OwnerConnector { get; private set; }

        /// <summary>
        /// Gets or sets the power mode.
        /// </summary>
        /// <value>The power mode.</value>
        public PowerMode PowerMode { get; set; }

        /// <summary>
        /// Gets or sets the steady maximum duty cycle.
        /// </summary>
        /// <value>The steady maximum duty cycle.</value>
        public Byte SteadyMaximumDutyCycle { get; set; }

        /// <summary>
        /// Gets the wire color.
        /// </summary>
        /// <value>The wire color.</value>
        public WireColor WireColor { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreOutput"/> class.
        /// </summary>
        /// <param name="outputType">The output type.</param>
        public CoreOutput(OutputType outputType)
        {
            // Angle 0 and the unset strings match the backing defaults only in part; these set the
            // known start state before the type applies its duty cycles.
            Angle                       = 0;
            ConnectorDesignator         = Strings.Unset;
            CruiseMode                  = CruiseMode.None;
            Description                 = Strings.Unset;
            FlashPattern                = null;
            Height                      = 35;
            Left                        = 0;
            // The constructor then calls UpdateDutyCycles again, because the OutputType setter
            // skips the call when outputType equals the default enum value already in the field.
            OutputType                  = outputType;
            PowerMode                   = PowerMode.None;
            Top                         = 0;
            Width                       = 35;
            WireColor                   = WireColor.None;
            UpdateDutyCycles(outputType);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Creates the output.
        /// </summary>
        /// <param name="ownerConnector">The owner connector.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <param name="connectorDesignator">The connector designator.</param>
        /// <param name="description">The description.</param>
        /// <returns>CoreOutput.</returns>
        public static CoreOutput CreateOutput(OutputConnector ownerConnector, OutputType outputType, Byte bitmapIndex, String connectorDesignator, String description)
        {
            return CreateOutput(ownerConnector, outputType, bitmapIndex, connectorDesignator, description, WireColor.None);
        }

        /// <summary>
        /// Creates the output.
        /// </summary>
        /// <param name="ownerConnector">The owner connector.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <param name="connectorDesignator">The connector designator.</param>
        /// <param name="description">The description.</param>
        /// <param name="wireColor">Color of the wire.</param>
        /// <returns>CoreOutput.</returns>
        public static CoreOutput CreateOutput(OutputConnector ownerConnector, OutputType outputType, Byte bitmapIndex, String connectorDesignator, String description, WireColor wireColor)
        {
            // currentDraw becomes String.Empty and the position 0,0 when not given.
            return CreateOutput(ownerConnector, outputType, bitmapIndex, connectorDesignator, description, String.Empty, wireColor, 0, 0);
        }

        /// <summary>
        /// Creates the output.
        /// </summary>
        /// <param name="ownerConnector">The owner connector.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <param name="connectorDesignator">The connector designator.</param>
        /// <param name="description">The description.</param>
        /// <param name="currentDraw">The current draw.</param>
        /// <param name="wireColor">Color of the wire.</param>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <returns>CoreOutput.</returns>
        public static CoreOutput CreateOutput(OutputConnector ownerConnector, OutputType outputType, Byte bitmapIndex, String connectorDesignator, String description, String currentDraw, WireColor wireColor, Int32 left, Int32 top)
        {
            // The initialiser runs after the constructor, so a null description here leaves the
            // Unset text in place and one over 16 characters throws.
            return new CoreOutput(outputType)
                       {
                           BitmapIndex         = bitmapIndex,
                           ConnectorDesignator = connectorDesignator,
                           CurrentDraw         = currentDraw,
                           Description         = description,
                           OwnerConnector      = ownerConnector,
                           WireColor           = wireColor,
                           Top                 = top,
                           Left                = left
                       };
        }

        /// <summary>
        /// Creates the output.
        /// </summary>
        /// <param name="ownerConnector">The owner connector.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <param name="connectorDesignator">The connector designator.</param>
        /// <param name="description">The description.</param>
        /// <param name="currentDraw">The current draw.</param>
        /// <param name="wireColor">Color of the wire.</param>
        /// <returns>CoreOutput.</returns>
        public static CoreOutput CreateOutput(OutputConnector ownerConnector, OutputType outputType, Byte bitmapIndex, String connectorDesignator, String description, String currentDraw, WireColor wireColor)
        {
            return CreateOutput(ownerConnector, outputType, bitmapIndex, connectorDesignator, description, currentDraw, wireColor, 0, 0);
        }

        /// <summary>
        /// Creates the output.
        /// </summary>
        /// <param name="ownerConnector">The owner connector.</param>
        /// <param name="outputType">Type of the output.</param>
        /// <param name="bitmapIndex">Index of the bitmap.</param>
        /// <param name="connectorDesignator">The connector designator.</param>
        /// <param name="description">The description.</param>
        /// <param name="wireColor">Color of the wire.</param>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <returns>CoreOutput.</returns>
        public static CoreOutput CreateOutput(OutputConnector ownerConnector, OutputType outputType, Byte bitmapIndex, String connectorDesignator, String description, WireColor wireColor, Int32 left, Int32 top)
        {
            return CreateOutput(ownerConnector, outputType, bitmapIndex, connectorDesignator, description, String.Empty, wireColor, left, top);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Updates the duty cycles.
        /// </summary>
        /// <param name="outputType">Type of the output.</param>
        private void UpdateDutyCycles(OutputType outputType)
        {
            // Types not listed keep their present low power and steady maximum values; the two
            // values after the switch are set for every type.
            switch (outputType)
            {
                case OutputType.Halogen:
                    LowPowerDutyCycle       = 4;
                    SteadyMaximumDutyCycle  = 10;
                    break;

                case OutputType.Pioneer:
                    LowPowerDutyCycle       = 1;
                    SteadyMaximumDutyCycle  = 10;
                    break;

                case OutputType.ExternalFlasher:
                case OutputType.Relay:
                    LowPowerDutyCycle       = 10;
                    SteadyMaximumDutyCycle  = 10;
                    break;

                case OutputType.Led:
                    LowPowerDutyCycle       = 1;
                    SteadyMaximumDutyCycle  = 4;
                    break;

            }
            
            EceLowPowerDutyCycle        = 4;
            FlashingMaximumDutyCycle    = 10;
        }
        #endregion Private Methods

        public object Clone()
        {
            // The Led start is replaced because OutputType is copied below, and its setter reruns
            // UpdateDutyCycles. The copied duty cycles come later
            // in the initialiser and so win over those defaults.
            return new CoreOutput(OutputType.Led)
            {
                OutputType = this.OutputType,
                Angle = this.Angle,
                BitmapIndex = this.BitmapIndex,
                ConnectorDesignator = this.ConnectorDesignator,
                CruiseMode = this.CruiseMode,
                CurrentDraw = this.CurrentDraw,
                Description = this.Description,
                EceLowPowerDutyCycle = this.EceLowPowerDutyCycle,
                FlashingMaximumDutyCycle = this.FlashingMaximumDutyCycle,
                FlashPattern = (this.FlashPattern == null ? null : this.FlashPattern.Clone() as CoreFlashPattern),
                Height = this.Height,
                Left = this.Left,
                LowPowerDutyCycle = this.LowPowerDutyCycle,
                OwnerConnector = this.OwnerConnector,
                PowerMode = this.PowerMode,
                SteadyMaximumDutyCycle = this.SteadyMaximumDutyCycle,
                Top = this.Top,
                Width = this.Width,
                WireColor = this.WireColor
            };
        }

        public override string ToString()
        {
            // Full form needs both texts, e.g. "[0x0A] J1 | Left". A designator alone returns just
            // the designator, and with neither the type name is returned.
            if (!String.IsNullOrEmpty(ConnectorDesignator) && !String.IsNullOrEmpty(Description))
            {
                return String.Format(CultureInfo.CurrentCulture, "[0x{0}] {1} | {2}", BitmapIndex.ToString("X2", CultureInfo.InvariantCulture), ConnectorDesignator, Description);
            }
            if (!String.IsNullOrEmpty(ConnectorDesignator))
            {
                return ConnectorDesignator;
            }

            return GetType().ToString();
        }
    }
}
