/*
 * Models a traffic-advisor flash pattern on top of CoreFlashPattern, adding the advisor direction,
 * target location, inversion, control-head display update, output-page flag and lamp count. Most
 * setters raise OnPropertyChanged so bound views refresh, but Location is a plain auto-property
 * and raises nothing. Image and MaxOnTimeLowPowerDutyCycle are computed from Operation and
 * TargetOutputType and marked XmlIgnore, so XML serialization stores only the values they derive
 * from. Clone copies the members into a fresh instance, and Equals adds a comparison of Operation
 * to the base equality.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Properties;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom.FlashPattern
{
    /// <summary>
    /// Container class for a flash pattern containing helpful file resources 
    /// for the GUI and helper classes for encoding and decoding communication.
    /// </summary>
    public class TAFlashPattern : CoreFlashPattern, ITAFlashPattern
    {
        #region Private Fields

        private bool _invertTAPattern;
        private bool _updateControlHeadDisplay;
        private bool _useOutputPagePatterns;
        private int _lampCount;

        #endregion

        #region Constructors
        /// <summary>
        /// Defaults are a single-left advisor with TrafficAdvisor output at location
        /// TrafficAdvisor8, not inverted, updating the control head display, with 8 lamps.
        /// </summary>
        public TAFlashPattern()
            : this(TAOperatingMode.SingleLeft, TargetOutputType.TrafficAdvisor, TALocation.TrafficAdvisor8, false, true, 8)
        {
        }


        public TAFlashPattern(TAOperatingMode direction, TargetOutputType targetOutputType, 
      TALocation location, bool invertTAPattern, bool updateControlHeadDisplay, int lampCount)
        {
            // Values go through the property setters rather than the fields, so each one raises
            // its change notification even during construction.
            Operation = direction;
            TargetOutputType = targetOutputType;
            Location = location;
            InvertTAPattern = invertTAPattern;
            UpdateControlHeadDisplay = updateControlHeadDisplay;
            LampCount = lampCount;
        }

        #endregion
        #region Public

        [XmlIgnore]
        public Image Image
        {
            get
            {
                // Only the two single directions have dedicated artwork; every other
                // TAOperatingMode falls back to the NoImage resource.
                switch (Operation)
                {
                    case TAOperatingMode.SingleLeft:
                        return Resources.SingleLeft;
                    case TAOperatingMode.SingleRight:
                        return Resources.SingleRight;
                    default:
                        return Resources.NoImage;
                }
            }
        }

        public bool InvertTAPattern
        {
            get { return _invertTAPattern; }
            set
            {
                _invertTAPattern = value;
                OnPropertyChanged("InvertTAPattern");
            }
        }

        [XmlIgnore]
        public byte MaxOnTimeLowPowerDutyCycle
        {
            get
            {
                // Yields one fixed byte for TrafficAdvisor output and a different one for every
                // other output type; nothing is stored, so the result follows TargetOutputType on
                // each read.
                return TargetOutputType == TargetOutputType.TrafficAdvisor ? (byte)0x0A1 : (byte)0x0A4;
            }
        }

        public bool UpdateControlHeadDisplay
        {
            get { return _updateControlHeadDisplay; }
            set
            {
                _updateControlHeadDisplay = value;
                OnPropertyChanged("UpdateControlHeadDisplay");
            }
        }

        public bool UseOutputPagePatterns
        {
            get { return _useOutputPagePatterns; }
            set
            {
                _useOutputPagePatterns = value;
                OnPropertyChanged("UseOutputPagePatterns");
            }
        }

        public virtual int LampCount
        {
            get { return _lampCount; }
            set
            {
                _lampCount = value;
                OnPropertyChanged("LampCount");
            }
        }

        /// <summary>
        /// Traffic advisor operating direction.
        /// </summary>
        public TAOperatingMode Operation
        {
            get { return _operation; }
            set
            {
                _operation = value; OnPropertyChanged("Operation");
            }
        }

        private TAOperatingMode _operation;

        /// <summary>
        /// Location this pattern should apply to.
        /// </summary>
        public TALocation Location { get; set; }

        #endregion
        #region Overridden members

        public override object Clone()
        {
            // Starts from the parameterless constructor and then overwrites its defaults through
            // the initializer. Constraint is cloned rather than shared; the "as CoreConstraint"
            // cast leaves it null if that clone is not a CoreConstraint.
            return new TAFlashPattern
            {
                Constraint = Constraint.Clone() as CoreConstraint,
                Delay = Delay,
                DisplayName = DisplayName,
                FirmwareName = FirmwareName,
                FlashPatternId = FlashPatternId,
                Icon = Icon,
                InvertTAPattern = InvertTAPattern,
                LampCount = LampCount,
                Location = Location,
                LoopBackIndex = LoopBackIndex,
                Operation = Operation,
                PatternDefinitions = PatternDefinitions,
                PatternType = PatternType,
                Phase = Phase,
                TargetOutputType = TargetOutputType,
                UpdateControlHeadDisplay = UpdateControlHeadDisplay,
                UseOutputPagePatterns = UseOutputPagePatterns
            };
        }


        public override string ToString()
        {
            // Uses the display name's text when it is non-empty; otherwise the base type's string
            // is returned.
            return !String.IsNullOrEmpty(DisplayName.ToString()) ? DisplayName.ToString() : base.ToString();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
                return false;

            var tAFlashPattern = obj as ITAFlashPattern;
            // Operation is compared only when obj implements ITAFlashPattern; any other object
            // that base.Equals accepts counts as equal.
            if (tAFlashPattern != null && !Operation.Equals(tAFlashPattern.Operation))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes only the base state, so patterns that differ only in Operation share a hash
            // code, which stays consistent with Equals.
            return base.GetHashCode();
        }
        #endregion
    }
}
