/*
 * Builds shared lookup tables for outputs once at type initialization and exposes them through
 * read-only properties. The tables are the light bar outputs, two four-entry traffic advisor sets
 * and a list of byte index sequences. Two lookups search the light bar table by a designator
 * string and return the matching entry's BitmapIndex. A third method derives a byte from an
 * output's target type and pattern. The properties hand out the same collection instances on every
 * call, so a caller that adds to or edits one changes what every other caller sees.
 */
using System.Collections.ObjectModel;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.CanCom.Instructions;
using UtilExtMeth = Alrano.Utilities.ExtensionMethods.MicrosoftObjectsExtensions;

namespace Alrano.CanCom.Output
{
    /// <summary>
    /// Store all static variables that are detected at runtime for the outputs.
    /// </summary>
    public static class OutputStatics
    {
        /// <summary>
        /// These fields are set in the order written, each by its own builder, before any static
        /// member of the class is first read.
        /// </summary>
        private static readonly ObservableCollection<CoreOutput> _lightBarMapping = InitializeLightBarMappingCollection();
        private static readonly ObservableCollection<CoreOutput> _lightBarTaMapping = InitializeLightBarTaMappingCollection();
        private static readonly ObservableCollection<CoreOutput> _armTaMapping = InitializeArmTaMapping();
        private static readonly ObservableCollection<Collection<byte>> _taBitMapping = InitializeTABitmapping();

        private static ObservableCollection<CoreOutput> InitializeLightBarMappingCollection()
        {
            // The designator strings in both columns are unique within this list, so each
            // designator lookup can match at most one entry.
            var observableCoreList = new ObservableCollection<CoreOutput>
                {
                    new CoreOutput("LA2", 0x24, "M1", 0x00),
                    new CoreOutput("L5F", 0x22, "M3", 0x02),
                    new CoreOutput("L4F", 0x21, "M4", 0x03),
                    new CoreOutput("L3F", 0x1F, "M5", 0x04),
                    new CoreOutput("L2F", 0x1E, "M6", 0x05),
                    new CoreOutput("L1F", 0x1E, "M7", 0x06),
                    new CoreOutput("L6F", 0x1E, "M2", 0x01),
                    new CoreOutput("L7F", 0x31, "M8", 0x07),
                    new CoreOutput("LA3", 0x32, "M10", 0x09),
                    new CoreOutput("AUX", 0x20, "M11", 0x0A),
                    new CoreOutput("DTD", 0x33, "M12", 0x0B),
                    new CoreOutput("PTD", 0x23, "M13", 0x0C),
                    new CoreOutput("PA", 0x30, "M15", 0x0E),
                    new CoreOutput("DA", 0x26, "M14", 0x0D),
                    new CoreOutput("LA4", 0x27, "S1", 0x10),
                    new CoreOutput("L6R", 0x29, "S2", 0x11),
                    new CoreOutput("L5R", 0x2A, "S3", 0x12),
                    new CoreOutput("L3R", 0x2B, "S5", 0x14),
                    new CoreOutput("L4R", 0x2B, "S4", 0x13),
                    new CoreOutput("L2R", 0x2C, "S6", 0x15),
                    new CoreOutput("L1R", 0x2D, "S7", 0x16),
                    new CoreOutput("L7R", 0x25, "S8", 0x17),
                    new CoreOutput("LA1", 0x2F, "S10", 0x19),
                    new CoreOutput("F1", 0x2E, "S13", 0x1C),
                    new CoreOutput("F6", 0x28, "U1", 0x20),
                };

            // The device name is set on every entry after the list is built, whereas the traffic
            // advisor entries below pass it to the constructor.
            UtilExtMeth.ForEach(observableCoreList, outputInfo => outputInfo.DeviceName = DeviceNames.TellarelBar);

            return observableCoreList;
        }

        private static ObservableCollection<CoreOutput> InitializeLightBarTaMappingCollection()
        {
            // These entries use the same four byte pairs as the arm set below; the two sets differ
            // only in names and device.
            return new ObservableCollection<CoreOutput>
                    {
                        new CoreOutput("INTEGRATED_TA_LEFT", 0x7C, "INTEGRATED_TA_LEFT", 0x00, DeviceNames.TellarelBar),
                        new CoreOutput("INTEGRATED_TA_RIGHT", 0x7C, "INTEGRATED_TA_RIGHT", 0x01, DeviceNames.TellarelBar),
                        new CoreOutput("INTEGRATED_TA_SPLIT", 0x7D, "INTEGRATED_TA_SPLIT", 0x00, DeviceNames.TellarelBar),
                        new CoreOutput("INTEGRATED_TA_FLASH", 0x7D, "INTEGRATED_TA_FLASH", 0x01, DeviceNames.TellarelBar),
                    };
        }

        private static ObservableCollection<CoreOutput> InitializeArmTaMapping()
        {
            return new ObservableCollection<CoreOutput>
                    {
                        new CoreOutput("REMOTE_TA_LEFT", 0x7C, "REMOTE_TA_LEFT", 0x00, DeviceNames.CanComArm),
                        new CoreOutput("REMOTE_TA_RIGHT", 0x7C, "REMOTE_TA_RIGHT", 0x01, DeviceNames.CanComArm),
                        new CoreOutput("REMOTE_TA_SPLIT", 0x7D, "REMOTE_TA_SPLIT", 0x00, DeviceNames.CanComArm),
                        new CoreOutput("REMOTE_TA_FLASH", 0x7D, "REMOTE_TA_FLASH", 0x01, DeviceNames.CanComArm),
                    };
        }

        /// <summary>
        /// Bitmaps the specification.
        /// </summary>
        public static ObservableCollection<Collection<byte>> InitializeTABitmapping()
        {
            // Ten sequences form five pairs, with lengths 8, 7, 6, 5 and 4. The second sequence of
            // each pair lists the first one's values in reverse.
            return new ObservableCollection<Collection<byte>>
                {
                    //RD, RC, RB, RA, LD, LC, LB, LA
                    new Collection<byte>{0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07},

                    new Collection<byte>{0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01, 0x00},

                    //RD, RC, RB, RA, LD, LC, LB
                    new Collection<byte>{0x00, 0x01, 0x02, 0x03, 0x05, 0x06, 0x07},

                    new Collection<byte>{0x07, 0x06, 0x05, 0x03, 0x02, 0x01, 0x00},

                    //RD, RC, RB, LD, LC, LA
                    new Collection<byte>{0x00, 0x01, 0x03, 0x04, 0x06, 0x07},

                    new Collection<byte>{0x07, 0x06, 0x04, 0x03, 0x01, 0x00},

                    //RD, RC, RB, LD, LB
                    new Collection<byte>{0x00, 0x01, 0x03, 0x06, 0x07},

                    new Collection<byte>{0x07, 0x06, 0x03, 0x01, 0x00},

                    //RD, RC, LD, LC
                    new Collection<byte>{0x00, 0x01, 0x06, 0x07},

                    new Collection<byte>{0x07, 0x06, 0x01, 0x00}
                };
        }

        public static ObservableCollection<CoreOutput> LightbarMapping
        {
            get { return _lightBarMapping; }
        }

        public static ObservableCollection<CoreOutput> LightbarTAOutputs
        {
            get { return _lightBarTaMapping; }
        }

        public static ObservableCollection<CoreOutput> ArmTAOutputs
        {
            get { return _armTaMapping; }
        }

        public static ObservableCollection<Collection<byte>> TABitmap
        {
            get { return _taBitMapping; }
        }

        /// <summary>
        /// Return the lower power count equivalent of the outputpattern's count value.
        /// </summary>
        public static byte MaxOnTimeLowPowerDutyCycleFromOutputControl(CoreOutput outputControl)
        {
            byte returnByte = 0x00;

            // A high current output returns 0xAA at once, and a solenoid gives 0xA4. An LED output
            // gives 0x51 for On or SteadyFlash, 0xA1 for any other pattern ID except None, and
            // 0x00 for None. Any other target type keeps the 0x00 start value.
            switch (outputControl.OutputPattern.TargetOutputType)
            {
                case Utilities.Enums.TargetOutputType.HighCurrentOutput:
                    return 0xAA;
                case Utilities.Enums.TargetOutputType.Solenoid:
                    returnByte = 0xA4;
                    break;
                case Utilities.Enums.TargetOutputType.LedOutput:
                {
                    // The pattern ID is read only after this cast succeeds, so an LED output whose
                    // pattern is not a CoreFlashPattern stays at 0x00.
                    var currentPattern = outputControl.OutputPattern as CoreFlashPattern;
                    if (currentPattern != null)
                    {
                        switch (currentPattern.FlashPatternId)
                        {
                            case FlashPatternTellarelId.On:
                            case FlashPatternTellarelId.SteadyFlash:
                                returnByte = 0x51;
                                break;
                            case FlashPatternTellarelId.None:
                                break;
                            default:
                                returnByte = 0xA1;
                                break;
                        }
                    }
                    break;
                }
            }

            return returnByte;
        }

        public static byte BitmapFromProductionDesignator(string productionDesignator)
        {
            // A null designator returns 0x00 without searching; a matching entry can also yield
            // 0x00 if its BitmapIndex is zero.
            if (productionDesignator != null && LightbarMapping != null)
            {
                // Only LightbarMapping is searched, not the traffic advisor sets, and
                // ProductionDesignator is compared with case-sensitive ordinal string equality.
                return UtilExtMeth.Find(
                    LightbarMapping,
                    outputInfo => outputInfo.ProductionDesignator == productionDesignator)
                    .BitmapIndex;
            }

            return 0x00;
        }

        public static byte BitmapFromEngineeringDesignator(string engineeringDesignator)
        {
            if (engineeringDesignator != null && LightbarMapping != null)
            {
                // This works like the production lookup but is keyed on EngineeringDesignator.
                // Either designator of the same entry therefore leads to the same BitmapIndex.
                return UtilExtMeth.Find(
                    LightbarMapping,
                    outputInfo => outputInfo.EngineeringDesignator == engineeringDesignator)
                    .BitmapIndex;
            }

            return 0x00;
        }
    }
}
