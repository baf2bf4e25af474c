using System.Collections.ObjectModel;
using Alrano.IO.Enums;

namespace Alrano.IO
{
    /// <summary>
    /// Constants class to specify global constant values
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The Alrano.IO.HHS input.
        /// </summary>
        public static readonly Collection<byte> HIDDEN_HHS_INPUTS = new Collection<byte> { 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 39 };

        /// <summary>
        /// Alrano.IO.Button input.
        /// </summary>
        public static readonly Collection<byte> HIDDEN_LARGE_SINGLE_BUTTON_INPUTS = new Collection<byte> { 18, 19, 20, 22 };

        /// <summary>
        /// Alrano.IO.Large.Slide.Switch input.
        /// </summary>
        public static readonly Collection<byte> HIDDEN_LARGE_SLIDE_SWITCH_INPUTS = new Collection<byte> { 18 };

        /// <summary>
        /// Alrano.IO.Large.Triple.Button input.
        /// </summary>
        public static readonly Collection<byte> HIDDEN_LARGE_TRIPLE_BUTTON_INPUTS = new Collection<byte> { 18, 19 };

        /// <summary>
        /// Alrano.IO.Six and Slide inputs.
        /// </summary>
        public static readonly Collection<byte> HIDDEN_SIX_AND_SLIDE_INPUTS = new Collection<byte> { 14, 15, 16, 17, 18, 19, 20, 21, 22 };

        /// <summary>
        /// Alrano.IO.Knob Slide Inputs
        /// </summary>
        public static readonly Collection<byte> HIDDEN_KNOB_SLIDE_SWITCH_INPUTS = new Collection<byte> { 30 };

        /// <summary>
        /// Alrano.IO.TwentyOne Slide Inputs
        /// </summary>
        public static readonly Collection<byte> HIDDEN_TWENTY_ONE_SLIDE_INPUTS = new Collection<byte> { 30 };

        /// <summary>
        /// Alrano.IO.Fifteen Button HandHeld Slide Inputs
        /// </summary>
        public static readonly Collection<byte> HIDDEN_FIFTEEN_BUTTON_HANDHELD_INPUTS = new Collection<byte> { 20 };

        /// <summary>
        /// Cantrol generation three control heads.
        /// </summary>
        public static ReadOnlyCollection<ControlHeadIdentifier> CANTROL_GENERATION_THREE_CONTROL_HEADS = new ReadOnlyCollection<ControlHeadIdentifier>(new[] { ControlHeadIdentifier.FifteenButtonHandHeld, ControlHeadIdentifier.TwentyOneButtonSlideSwitch });

        /// <summary>
        /// See a standard Cantrol Controller User Manual for more information.
        /// </summary>
        public const double MINIMUM_ANGLE = 0;

        /// <summary>
        /// See a standard Cantrol Controller User Manual for more information.
        /// </summary>
        public const double MAXIMUM_ANGLE = 359;

        /// <summary>
        /// The maximum amount of characters that can be used for booth name and description.
        /// </summary>
        public const int MAXIMUM_DESCRIPTION_CHARACTERS = 16;

        /// <summary>
        /// The maximum amount of characters that are displayed for inputs on the Alrano.Software.WhIO.View.WhIO.xaml.
        /// </summary>
        public const int MAXIMUM_INPUT_ABBREVIATION_CHARACTERS = 5;

        /// <summary>
        /// The maximum amount of characters that the user can specify for an input name.
        /// </summary>
        public const int MAXIMUM_INPUT_NAME_CHARACTERS = 16;

        /// <summary>
        /// Overall maximum amount of lamps supported by the SA 315U.
        /// </summary>
        public const int MAXIMUM_LAMP_COUNT = 8;

        /// <summary>
        /// Overall maximum amount of inputs supported by the SA 315U.
        /// </summary>
        public const int MAXIMUM_NUMBER_OF_INPUTS = 55;

        /// <summary>
        /// See a standard Cantrol Controller User Manual for more information.
        /// </summary>
        public const int MAXIMUM_SECTION_COUNT = 4;

        /// <summary>
        /// See a standard Cantrol Controller User Manual for more information.
        /// </summary>
        public const int MAXIMUM_STATE_COUNT = 255;

        /// <summary>
        /// See a standard Cantrol Controller User Manual for more information.
        /// </summary>
        public const int MAXIMUM_STATE_INDEX = 255;

        /// <summary>
        /// Overall minimum amount of lamps supported by the SA 315U.
        /// </summary>
        public const int MINIMUM_LAMP_COUNT = 4;

        /// <summary>
        /// See a standard Cantrol Controller User Manual for more information.
        /// </summary>
        public const int MINIMUM_SECTION_COUNT = 1;

        /// <summary>
        /// See a standard Cantrol Controller User Manual for more information.
        /// </summary>
        public const int MINIMUM_STATE_COUNT = 2;

        /// <summary>
        /// See a standard Cantrol Controller User Manual for more information.
        /// </summary>
        public const int MINIMUM_STATE_INDEX = 0;

        /// <summary>
        /// Number of bits for each state of a input.
        /// </summary>
        public const int BITMAP_SIZE = 8;

        /// <summary>
        /// Bytes needed to configure the customer information.
        /// </summary>
        public const int CUSTOMER_INFORMATION_BYTE_COUNT = 113;

        /// <summary>
        /// The input configuration size.
        /// </summary>
        public const int INPUT_CONFIGURATION_SIZE = 9;

        /// <summary>
        /// The siren tone index block size
        /// </summary>
        public const int SIREN_TONE_INDEX_BLOCK_SIZE = 30;

        /// <summary>
        /// Names of the view model properties raised in property change notifications.
        /// </summary>
        public static class Properties
        {
            public const string ActiveBacklightIntensity = "ActiveBacklightIntensity";
            public const string ActiveCruiseIntensity = "ActiveCruiseIntensity";
            public const string ActiveIndicatorIntensity = "ActiveIndicatorIntensity";
            public const string ActiveInputViewModel = "ActiveInputViewModel";
            public const string AnalogVisibility = "AnalogVisibility";
            public const string BacklightOrbOpacity = "BacklightOrbOpacity";
            public const string CruiseOrbOpacity = "CruiseOrbOpacity";
            public const string ElectricalConnectionVisibility = "ElectricalConnectionVisibility";
            public const string HasBacklightIntensityRule = "HasBacklightIntensityRule";
            public const string HasCruiseIntensityRule = "HasCruiseIntensityRule";
            public const string HasCustomBacklightIntensity = "HasCustomBacklightIntensity";
            public const string HasCustomCruiseIntensity = "HasCustomCruiseIntensity";
            public const string HasCustomIndicatorIntensity = "HasCustomIndicatorIntensity";
            public const string HasIndicatorIntensityRule = "HasIndicatorIntensityRule";
            public const string ImageLabelSelectionEnabled = "ImageLabelSelectionEnabled";
            public const string IndicatorOrbOpacity = "IndicatorOrbOpacity";
            public const string NameChangeEnabled = "NameChangeEnabled";
            public const string NonAnalogInputModesVisibility = "NonAnalogInputModesVisibility";
            public const string SwitchTypesEnabled = "SwitchTypesEnabled";
        }
    }
}
