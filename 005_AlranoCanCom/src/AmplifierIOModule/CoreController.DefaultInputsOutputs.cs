/*
 * Builds the default physical inputs and outputs for the amplifier I/O module, and runs an
 * asynchronous extract-and-create operation. Each private static factory returns a new CoreInput,
 * AnalogInput or CoreOutput preset with its connector text, identifier or bitmap index, priority,
 * and display or wire settings. ExtractAndCreateAsync runs Extract through a delegate on the
 * thread pool. While it runs, USB packet progress is forwarded through the shared
 * ProgressAsyncOperation field. The completion callback clears the busy flag, unsubscribes from
 * packet events, and posts the resulting bytes back through that same AsyncOperation. The busy
 * flag is guarded by the sync lock, and a second start is refused while it is set.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Remoting.Messaging;
using Alrano.CanCom.ControlHead;
using Alrano.CanCom.Input;
using Alrano.CanCom.Input.Enums;
using Alrano.CanCom.Output;
using Alrano.Protocols.Usb;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom.AmplifierIOModule
{
    partial class CoreController
    {
        #region Methods
        /// <summary>
        /// Each factory builds a new object on every call, so a caller can change the returned
        /// input without affecting any other. General inputs 0 to 3 share one pattern: PhysicalId
        /// 0x20 to 0x23 with priorities 23 to 26, positive activation, enabled, normally closed,
        /// and EnableConnectionType set true.
        /// </summary>
        private static CoreInput CreateGeneralInput0()
        {
            var input = new CoreInput
            {
                PhysicalId = 0x20,
                Priority = 23,
                DisplayProperty = new InputDisplayProperty
                {
                    EnableConnectionType = true,
                    Text = "J17 #01",
                    Abbreviation = "LI 1",
                    ShowOnUI = true,
                    CanHaveLabel = false,
                },
                SwitchValues = new SwitchTypeInfo
                {
                    ActivationType = ActivationType.Positive,
                    Enabled = true,
                    InputMode = InputOperation.NormallyClosed,
                },
            };

            return input;
        }

        /// <summary>
        /// Same as input 0 with the next PhysicalId and priority (0x21, 24) and the second J17
        /// label and abbreviation.
        /// </summary>
        private static CoreInput CreateGeneralInput1()
        {
            var input = new CoreInput
            {
                PhysicalId = 0x21,
                Priority = 24,
                DisplayProperty = new InputDisplayProperty
                {
                    EnableConnectionType = true,
                    Text = "J17 #02",
                    Abbreviation = "LI 2",
                    ShowOnUI = true,
                    CanHaveLabel = false,
                },
                SwitchValues = new SwitchTypeInfo
                {
                    ActivationType = ActivationType.Positive,
                    Enabled = true,
                    InputMode = InputOperation.NormallyClosed,
                },
            };

            return input;
        }

        /// <summary>
        /// Same pattern with PhysicalId 0x22 and priority 25.
        /// </summary>
        private static CoreInput CreateGeneralInput2()
        {
            var input = new CoreInput
            {
                PhysicalId = 0x22,
                Priority = 25,
                DisplayProperty = new InputDisplayProperty
                {
                    EnableConnectionType = true,
                    Text = "J17 #03",
                    Abbreviation = "LI 3",
                    ShowOnUI = true,
                    CanHaveLabel = false,
                },
                SwitchValues = new SwitchTypeInfo
                {
                    ActivationType = ActivationType.Positive,
                    Enabled = true,
                    InputMode = InputOperation.NormallyClosed,
                },
            };

            return input;
        }

        /// <summary>
        /// Last input of the group that sets EnableConnectionType; PhysicalId 0x23 and priority 26.
        /// </summary>
        private static CoreInput CreateGeneralInput3()
        {
            var input = new CoreInput
            {
                PhysicalId = 0x23,
                Priority = 26,
                DisplayProperty = new InputDisplayProperty
                {
                    EnableConnectionType = true,
                    Text = "J17 #04",
                    Abbreviation = "LI 4",
                    ShowOnUI = true,
                    CanHaveLabel = false,
                },
                SwitchValues = new SwitchTypeInfo
                {
                    ActivationType = ActivationType.Positive,
                    Enabled = true,
                    InputMode = InputOperation.NormallyClosed,
                },
            };

            return input;
        }

        /// <summary>
        /// Unlike inputs 0 to 3, this one leaves EnableConnectionType at the InputDisplayProperty
        /// default instead of setting it true. The J17 pin in Text and the LI number in
        /// Abbreviation do not follow PhysicalId order here: 0x24 is pin #10 and LI 6.
        /// </summary>
        private static CoreInput CreateGeneralInput4()
        {
            var input = new CoreInput
            {
                PhysicalId = 0x24,
                Priority = 27,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "J17 #10",
                    Abbreviation = "LI 6",
                    ShowOnUI = true,
                    CanHaveLabel = false,
                },
                SwitchValues = new SwitchTypeInfo
                {
                    ActivationType = ActivationType.Positive,
                    Enabled = true,
                    InputMode = InputOperation.NormallyClosed,
                },
            };

            return input;
        }

        /// <summary>
        /// Same shape as input 4: PhysicalId 0x25, priority 28, pin #12 and LI 8, with
        /// EnableConnectionType not set.
        /// </summary>
        private static CoreInput CreateGeneralInput5()
        {
            var input = new CoreInput
            {
                PhysicalId = 0x25,
                Priority = 28,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "J17 #12",
                    Abbreviation = "LI 8",
                    ShowOnUI = true,
                    CanHaveLabel = false,
                },
                SwitchValues = new SwitchTypeInfo
                {
                    ActivationType = ActivationType.Positive,
                    Enabled = true,
                    InputMode = InputOperation.NormallyClosed,
                },
            };

            return input;
        }

        /// <summary>
        /// The only input here without a SwitchValues initializer, so its activation type, enabled
        /// state and input mode are whatever CoreInput provides by default. PhysicalId 0x26 and
        /// priority 29 continue the general-input run.
        /// </summary>
        private static CoreInput CreateHornRingInput()
        {
            var input = new CoreInput
            {
                PhysicalId = 0x26,
                Priority = 29,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "J17 #11",
                    Abbreviation = "LI 7",
                    ShowOnUI = true,
                    CanHaveLabel = false,
                },
            };

            return input;
        }

        /// <summary>
        /// Control head information is requested before the input is built, because whether this
        /// input is shown depends on which head is reported.
        /// </summary>
        private static CoreInput CreatePushToTalkInput()
        {
            // The identifier is read back from these args after the call, so whatever
            // OnShouldGetControlHeadInformation leaves in them decides ShowOnUI.
            var controlHeadEventArgs = new ControlHeadEventArgs();
            OnShouldGetControlHeadInformation(controlHeadEventArgs);

            // ShowOnUI is false only when the identifier equals ControlHeadIdentifier.V700; any
            // other value shows the input. Priority 34 is the highest in this file, even though
            // PhysicalId 0x27 sits between the horn ring (0x26) and the backlight (0x28) inputs.
            var input = new CoreInput
            {
                PhysicalId = 0x27,
                Priority = 34,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "Push to talk",
                    Abbreviation = "PTT",
                    ShowOnUI = controlHeadEventArgs.ControlHeadIdentifier != ControlHeadIdentifier.V700,
                    CanHaveLabel = false,
                },
                SwitchValues = new SwitchTypeInfo
                {
                    ActivationType = ActivationType.Positive,
                    Enabled = true,
                    InputMode = InputOperation.NormallyClosed,
                },
            };

            return input;
        }

        /// <summary>
        /// Takes PhysicalId 0x28 with priority 30, so in priority order it follows the horn ring's
        /// 29 and comes before the analog inputs' 31 to 33.
        /// </summary>
        private static CoreInput CreateBacklightInput()
        {
            var input = new CoreInput
            {
                PhysicalId = 0x28,
                Priority = 30,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "J17 #09",
                    Abbreviation = "LI 5",
                    ShowOnUI = true,
                    CanHaveLabel = false,
                },
                SwitchValues = new SwitchTypeInfo
                {
                    ActivationType = ActivationType.Positive,
                    Enabled = true,
                    InputMode = InputOperation.NormallyClosed,
                },
            };

            return input;
        }

        /// <summary>
        /// Analog inputs are built as AnalogInput but returned as CoreInput. They set
        /// EnableAnalogRadioButton and have no SwitchValues, and they use PhysicalId 0x34 to 0x36
        /// with priorities 31 to 33. No factory in this file uses the PhysicalIds between 0x28 and
        /// 0x34.
        /// </summary>
        private static CoreInput CreateAnalogInput1()
        {
            var input = new AnalogInput
            {
                PhysicalId = 0x34,
                Priority = 31,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "J17 #05",
                    Abbreviation = "An1",
                    ShowOnUI = true,
                    EnableAnalogRadioButton = true,
                    CanHaveLabel = false,
                },
            };

            return input;
        }

        /// <summary>
        /// Second analog input: PhysicalId 0x35, priority 32. Its J17 pin #13 is not next to input
        /// 1's pin #05.
        /// </summary>
        private static CoreInput CreateAnalogInput2()
        {
            var input = new AnalogInput
            {
                PhysicalId = 0x35,
                Priority = 32,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "J17 #13",
                    Abbreviation = "An2",
                    ShowOnUI = true,
                    EnableAnalogRadioButton = true,
                    CanHaveLabel = false,
                },
            };

            return input;
        }

        /// <summary>
        /// Third analog input: PhysicalId 0x36, priority 33, on J17 pin #06.
        /// </summary>
        private static CoreInput CreateAnalogInput3()
        {
            var input = new AnalogInput
            {
                PhysicalId = 0x36,
                Priority = 33,
                DisplayProperty = new InputDisplayProperty
                {
                    Text = "J17 #06",
                    Abbreviation = "An3",
                    ShowOnUI = true,
                    EnableAnalogRadioButton = true,
                    CanHaveLabel = false,
                },
            };

            return input;
        }

        /// <summary>
        /// LED outputs 1 to 16 sit on connector J4. Outputs 1 to 8 take BitmapIndex 0x10 through
        /// 0x17, and outputs 9 to 16 take 0x08 through 0x0F; for example output 3 maps to 0x12 and
        /// output 16 to 0x0F. Every output factory in this file sets ShowOnCruise to false.
        /// </summary>
        private static CoreOutput CreateLedOutput1()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #16",
                BitmapIndex = 0x10,
                ShowOnCruise = false,
                WireColor = WireColors.White,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput2()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #06",
                BitmapIndex = 0x11,
                ShowOnCruise = false,
                WireColor = WireColors.Yellow,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput3()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #15",
                BitmapIndex = 0x12,
                ShowOnCruise = false,
                WireColor = WireColors.Blue,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput4()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #05",
                BitmapIndex = 0x13,
                ShowOnCruise = false,
                WireColor = WireColors.Green,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput5()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #20",
                BitmapIndex = 0x14,
                ShowOnCruise = false,
                WireColor = WireColors.LightBlue,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput6()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #19",
                BitmapIndex = 0x15,
                ShowOnCruise = false,
                WireColor = WireColors.StrobeWhite,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput7()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #10",
                BitmapIndex = 0x16,
                ShowOnCruise = false,
                WireColor = WireColors.StrobeAmber,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput8()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #09",
                BitmapIndex = 0x17,
                ShowOnCruise = false,
                WireColor = WireColors.Citation,
            };

            return output;
        }

        /// <summary>
        /// The bitmap run restarts here at 0x08 instead of continuing from output 8's 0x17. Output
        /// n for n from 9 to 16 maps to n − 1.
        /// </summary>
        private static CoreOutput CreateLedOutput9()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #14",
                BitmapIndex = 0x08,
                ShowOnCruise = false,
                WireColor = WireColors.Red,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput10()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #04",
                BitmapIndex = 0x09,
                ShowOnCruise = false,
                WireColor = WireColors.LightGreen,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput11()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #03",
                BitmapIndex = 0x0A,
                ShowOnCruise = false,
                WireColor = WireColors.Black,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput12()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #13",
                BitmapIndex = 0x0B,
                ShowOnCruise = false,
                WireColor = WireColors.Brown,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput13()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #18",
                BitmapIndex = 0x0C,
                ShowOnCruise = false,
                WireColor = WireColors.Lime,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput14()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #08",
                BitmapIndex = 0x0D,
                ShowOnCruise = false,
                WireColor = WireColors.ROGreen,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput15()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #17",
                BitmapIndex = 0x0E,
                ShowOnCruise = false,
                WireColor = WireColors.Ruby,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput16()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #07",
                BitmapIndex = 0x0F,
                ShowOnCruise = false,
                WireColor = WireColors.Orange,
            };

            return output;
        }
        /// <summary>
        /// LED outputs 17 to 32 move to connector J2 and use BitmapIndex 0x28 upward, one per
        /// output: 17 is 0x28, 24 is 0x2F and 31 is 0x36. Their wire colours reuse the names from
        /// the J4 group, in a different order.
        /// </summary>
        private static CoreOutput CreateLedOutput17()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #12",
                BitmapIndex = 0x28,
                ShowOnCruise = false,
                WireColor = WireColors.White,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput18()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #04",
                BitmapIndex = 0x29,
                ShowOnCruise = false,
                WireColor = WireColors.Yellow,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput19()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #11",
                BitmapIndex = 0x2A,
                ShowOnCruise = false,
                WireColor = WireColors.Blue,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput20()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #03",
                BitmapIndex = 0x2B,
                ShowOnCruise = false,
                WireColor = WireColors.Green,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput21()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #10",
                BitmapIndex = 0x2C,
                ShowOnCruise = false,
                WireColor = WireColors.Red,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput22()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #02",
                BitmapIndex = 0x2D,
                ShowOnCruise = false,
                WireColor = WireColors.LightGreen,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput23()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #09",
                BitmapIndex = 0x2E,
                ShowOnCruise = false,
                WireColor = WireColors.Brown,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput24()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #01",
                BitmapIndex = 0x2F,
                ShowOnCruise = false,
                WireColor = WireColors.Black,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput25()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #16",
                BitmapIndex = 0x30,
                ShowOnCruise = false,
                WireColor = WireColors.LightBlue,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput26()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #08",
                BitmapIndex = 0x31,
                ShowOnCruise = false,
                WireColor = WireColors.StrobeAmber,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput27()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #15",
                BitmapIndex = 0x32,
                ShowOnCruise = false,
                WireColor = WireColors.StrobeWhite,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput28()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #07",
                BitmapIndex = 0x33,
                ShowOnCruise = false,
                WireColor = WireColors.Citation,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput29()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #14",
                BitmapIndex = 0x34,
                ShowOnCruise = false,
                WireColor = WireColors.Lime,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput30()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #06",
                BitmapIndex = 0x35,
                ShowOnCruise = false,
                WireColor = WireColors.ROGreen,
            };

            return output;
        }

        private static CoreOutput CreateLedOutput31()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #13",
                BitmapIndex = 0x36,
                ShowOnCruise = false,
                WireColor = WireColors.Ruby,
            };

            return output;
        }

        /// <summary>
        /// This index comes from MAX_NUMBER_OF_INPUTS cast to byte instead of a literal. The cast
        /// keeps only the low 8 bits of the constant, so changing that constant also moves this
        /// output's bitmap slot.
        /// </summary>
        private static CoreOutput CreateLedOutput32()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J2 #05",
                BitmapIndex = (byte)(MAX_NUMBER_OF_INPUTS),
                ShowOnCruise = false,
                WireColor = WireColors.Orange,
            };

            return output;
        }

        /// <summary>
        /// Ta outputs 1 to 8 occupy J10 pins 1 to 8 and BitmapIndex 0x00 through 0x07. They are the
        /// only outputs in this file that set a LayoutRectangle and a Color; every one is a 30 by
        /// 30 cell coloured Red.
        /// </summary>
        private static CoreOutput CreateTaOutput1()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J10 #01",
                BitmapIndex = 0x00,
                ShowOnCruise = false,
                WireColor = WireColors.Black,
                LayoutRectangle = new System.Drawing.Rectangle(0, 0, 30, 30),
                Color = new Utilities.Converters.Binding.AlranoColor(Utilities.Converters.Binding.AlranoColor.Colors.Red),
            };

            return output;
        }

        /// <summary>
        /// The rectangle's X advances by 32 per output and its width is 30, so neighbouring cells
        /// are 2 units apart. Output n starts at 32 × (n − 1): output 2 at 32, output 5 at 128,
        /// output 8 at 224. All cells sit on row Y 0.
        /// </summary>
        private static CoreOutput CreateTaOutput2()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J10 #02",
                BitmapIndex = 0x01,
                ShowOnCruise = false,
                WireColor = WireColors.LightGreen,
                LayoutRectangle = new System.Drawing.Rectangle(32, 0, 30, 30),
                Color = new Utilities.Converters.Binding.AlranoColor(Utilities.Converters.Binding.AlranoColor.Colors.Red),
            };

            return output;
        }

        private static CoreOutput CreateTaOutput3()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J10 #03",
                BitmapIndex = 0x02,
                ShowOnCruise = false,
                WireColor = WireColors.Green,
                LayoutRectangle = new System.Drawing.Rectangle(64, 0, 30, 30),
                Color = new Utilities.Converters.Binding.AlranoColor(Utilities.Converters.Binding.AlranoColor.Colors.Red),
            };

            return output;
        }

        private static CoreOutput CreateTaOutput4()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J10 #04",
                BitmapIndex = 0x03,
                ShowOnCruise = false,
                WireColor = WireColors.Yellow,
                LayoutRectangle = new System.Drawing.Rectangle(96, 0, 30, 30),
                Color = new Utilities.Converters.Binding.AlranoColor(Utilities.Converters.Binding.AlranoColor.Colors.Red),
            };

            return output;
        }

        private static CoreOutput CreateTaOutput5()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J10 #05",
                BitmapIndex = 0x04,
                ShowOnCruise = false,
                WireColor = WireColors.Brown,
                LayoutRectangle = new System.Drawing.Rectangle(128, 0, 30, 30),
                Color = new Utilities.Converters.Binding.AlranoColor(Utilities.Converters.Binding.AlranoColor.Colors.Red),
            };

            return output;
        }

        private static CoreOutput CreateTaOutput6()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J10 #06",
                BitmapIndex = 0x05,
                ShowOnCruise = false,
                WireColor = WireColors.Red,
                LayoutRectangle = new System.Drawing.Rectangle(160, 0, 30, 30),
                Color = new Utilities.Converters.Binding.AlranoColor(Utilities.Converters.Binding.AlranoColor.Colors.Red),
            };

            return output;
        }

        private static CoreOutput CreateTaOutput7()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J10 #07",
                BitmapIndex = 0x06,
                ShowOnCruise = false,
                WireColor = WireColors.Blue,
                LayoutRectangle = new System.Drawing.Rectangle(192, 0, 30, 30),
                Color = new Utilities.Converters.Binding.AlranoColor(Utilities.Converters.Binding.AlranoColor.Colors.Red),
            };

            return output;
        }

        private static CoreOutput CreateTaOutput8()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J10 #08",
                BitmapIndex = 0x07,
                ShowOnCruise = false,
                WireColor = WireColors.White,
                LayoutRectangle = new System.Drawing.Rectangle(224, 0, 30, 30),
                Color = new Utilities.Converters.Binding.AlranoColor(Utilities.Converters.Binding.AlranoColor.Colors.Red),
            };

            return output;
        }

        /// <summary>
        /// High current outputs use J1 pins 1 to 8 and BitmapIndex 0x20 to 0x27, so output n maps
        /// to 0x1F + n. Their wire colours follow the same sequence as Ta outputs 1 to 8.
        /// </summary>
        private static CoreOutput CreateHighCurrentOutput1()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J1 #01",
                BitmapIndex = 0x20,
                ShowOnCruise = false,
                WireColor = WireColors.Black,
            };

            return output;
        }

        private static CoreOutput CreateHighCurrentOutput2()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J1 #02",
                BitmapIndex = 0x21,
                ShowOnCruise = false,
                WireColor = WireColors.LightGreen,
            };

            return output;
        }

        private static CoreOutput CreateHighCurrentOutput3()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J1 #03",
                BitmapIndex = 0x22,
                ShowOnCruise = false,
                WireColor = WireColors.Green,
            };

            return output;
        }

        private static CoreOutput CreateHighCurrentOutput4()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J1 #04",
                BitmapIndex = 0x23,
                ShowOnCruise = false,
                WireColor = WireColors.Yellow,
            };

            return output;
        }

        private static CoreOutput CreateHighCurrentOutput5()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J1 #05",
                BitmapIndex = 0x24,
                ShowOnCruise = false,
                WireColor = WireColors.Brown,
            };

            return output;
        }

        private static CoreOutput CreateHighCurrentOutput6()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J1 #06",
                BitmapIndex = 0x25,
                ShowOnCruise = false,
                WireColor = WireColors.Red,
            };

            return output;
        }

        private static CoreOutput CreateHighCurrentOutput7()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J1 #07",
                BitmapIndex = 0x26,
                ShowOnCruise = false,
                WireColor = WireColors.Blue,
            };

            return output;
        }

        private static CoreOutput CreateHighCurrentOutput8()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J1 #08",
                BitmapIndex = 0x27,
                ShowOnCruise = false,
                WireColor = WireColors.White,
            };

            return output;
        }

        /// <summary>
        /// The designator string names both a J4 pin and an LC Aux channel. BitmapIndex 0x1A lies
        /// just above the 0x10 to 0x17 range used by J4 LED outputs 1 to 8.
        /// </summary>
        private static CoreOutput CreateHornSirenOutput()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #11, LC Aux 3",
                BitmapIndex = 0x1A,
                ShowOnCruise = false,
                WireColor = WireColors.Gray,
            };

            return output;
        }

        /// <summary>
        /// Relay 1 also combines a J4 pin and an LC Aux channel in its designator, and uses
        /// BitmapIndex 0x18.
        /// </summary>
        private static CoreOutput CreateRelay1Output()
        {
            var output = new CoreOutput
            {
                ConnectorDesignator = "J4 #02, LC Aux 2",
                BitmapIndex = 0x18,
                ShowOnCruise = false,
                WireColor = WireColors.Violet,
            };

            return output;
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Occurs when ExtractAndCreateAsync completes
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> ExtractAndCreateCompleted;

        /// <summary>
        /// Occurs with the progress of communication
        /// </summary>
        public static event EventHandler<PacketProgressChangedEventArgs> ExtractAndCreateProgressChanged;

        #endregion Events


        #region Properties
        /// <summary>
        /// In this file the flag is written only inside lock(sync): it is set after the worker
        /// starts and cleared in the completion callback. The public getter reads it without taking
        /// the lock.
        /// </summary>
        public bool ExtractAndCreateIsBusy { get; protected internal set; }
        #endregion Properties

        #region Delegates (1)

        /// <summary>
        /// Extract must match this signature. BeginInvoke and EndInvoke on this delegate run it on
        /// the thread pool and hand back its byte collection.
        /// </summary>
        private delegate ReadOnlyCollection<Byte> ExtractAndCreateWorker();

        #endregion Delegates

        #region Methods
        // Public Instance Methods (1)

        /// <summary>
        /// Start a Extracting and Creating of the appropriate physical and logical inputs and outputs based on the header of a configuration file
        /// </summary>
        public void ExtractAndCreateAsync()
        {
            // The worker delegate and completion callback are built before the lock is taken, so
            // the lock covers only the busy check and the start.
            var worker = new ExtractAndCreateWorker(Extract);
            var completedCallback =
                new AsyncCallback(ExtractAndCreateCompletedCallback);
            lock (sync)
            {
                // A second call while a run is active throws instead of queuing or joining the
                // current run.
                if (ExtractAndCreateIsBusy)
                {
                    throw new InvalidOperationException(Properties.Resources.SendARunningErrorMessage);
                }
                // The handler is subscribed before the worker starts, so progress from the first
                // packet is forwarded. It is removed again in the callback's finally block.
                TellarelUsbCommunication.PacketEvent += ExtractAndCreate_PacketEvent;
                // CreateOperation captures the caller's current SynchronizationContext. Progress
                // and completion posted through this operation therefore run on that context, for
                // example a UI thread, instead of on the worker or USB thread. The operation
                // carries no user state.
                var asyncOp = AsyncOperationManager.CreateOperation(null);
                // Kept in a shared field because the packet handler has no other way to reach the
                // operation. Each new run overwrites it.
                ProgressAsyncOperation = asyncOp;
                // asyncOp is passed as the state object, which is why the callback can recover it
                // from result.AsyncState.
                worker.BeginInvoke(completedCallback, asyncOp);
                // The flag is set after BeginInvoke but still inside the lock. If Extract finishes
                // at once, the callback waits on sync before clearing the flag, so the flag cannot
                // be cleared before it has been set.
                ExtractAndCreateIsBusy = true;
            }
        }

        /// <summary>
        /// Runs on the worker's thread after Extract returns or throws. It turns either outcome
        /// into a single completion post.
        /// </summary>
        protected void ExtractAndCreateCompletedCallback(IAsyncResult result)
        {
            
            // Default result: no error and not cancelled. It is replaced only when an
            // exception is caught.
            AsyncCompletedEventArgs completedEventArgs =
                new AsyncCompletedEventArgs(null, false, null);
            // This is the same AsyncOperation that was passed to BeginInvoke and stored in
            // ProgressAsyncOperation.
            AsyncOperation asyncOp = (AsyncOperation)result.AsyncState;
            // Stays null when Extract fails, so completion subscribers then receive a null sender.
            ReadOnlyCollection<byte> bytes = null;
            try
            {
                // Obtain the worker delegate with the EndInvoke method
                // and end the asynchronous operation.
                ExtractAndCreateWorker worker =
                    (ExtractAndCreateWorker)((AsyncResult)result).AsyncDelegate;
                // EndInvoke rethrows any exception from Extract at this point. A null return also
                // fails here, because the ReadOnlyCollection constructor throws
                // ArgumentNullException on a null list; either path produces error args.
                bytes = new ReadOnlyCollection<byte>(worker.EndInvoke(result));
            }
            catch (Exception ex)
            {
                // Any exception from Extract becomes an error result, so it does not leave
                // this callback.
                completedEventArgs = new AsyncCompletedEventArgs(ex, false, null);
            }
            finally
            {
                // Mark the asynchronous operation as complete.
                lock (sync)
                {
                    // Cleared before completion is posted, so a completion handler can start
                    // another run without hitting the busy exception.
                    ExtractAndCreateIsBusy = false;
                }
                // Unsubscribed before PostOperationCompleted, because that call ends the
                // AsyncOperation and later Post calls on it throw InvalidOperationException.
                TellarelUsbCommunication.PacketEvent -= ExtractAndCreate_PacketEvent;
                // Marshals the completion to the captured context and marks the operation
                // finished. The delegate reads the captured bytes variable when the post runs, not
                // when it is queued.
                asyncOp.PostOperationCompleted(delegate(object e)
                {
                    // completedEventArgs arrives as the post's state object and is cast back
                    // before it is handed on.
                    OnExtractAndCreateCompleted((AsyncCompletedEventArgs)e, bytes);
                }, completedEventArgs);
            }
        }

        /// <summary>
        /// Raises the static ExtractAndCreateCompleted event with the byte collection as sender and
        /// the args as event data. Subscribers should check e.Error before using the sender, which
        /// is null after a failure.
        /// </summary>
        protected void OnExtractAndCreateCompleted(AsyncCompletedEventArgs e, ReadOnlyCollection<byte> bytes)
        {
            if (ExtractAndCreateCompleted != null)
            {
                // The sender slot carries the extracted bytes instead of this controller.
                ExtractAndCreateCompleted(bytes, e);
            }
        }

        /// <summary>
        /// Runs on whichever thread raises PacketEvent. It re-wraps the percentage and user state
        /// with the transferring message and upload mode, then hands them to the captured context.
        /// </summary>
        private void ExtractAndCreate_PacketEvent(object sender, ProgressChangedEventArgs e)
        {
            // Message and Mode are fixed for every packet of this operation. Only the percentage
            // and user state come from the USB event.
            PacketProgressChangedEventArgs args = new PacketProgressChangedEventArgs(e.ProgressPercentage,
                                                            e.UserState)
                                                            {
                                                                 Message = Properties.Resources.transferringElipse,
                                                                 Mode = Utilities.USB.PacketMode.Upload,
                                                            };
            // Posted rather than raised directly, so progress subscribers run on the context
            // captured when the run started.
            ProgressAsyncOperation.Post(delegate(object o)
            {
                // The posted state is the args built above, cast back to its own type.
                OnExtractAndCreateProgressChanged((PacketProgressChangedEventArgs)o);
            }, args);
        }

        /// <summary>
        /// Raises the ExtractAndCreateProgressChanged event
        /// </summary>
        /// <param name="e"></param>
        protected void OnExtractAndCreateProgressChanged(PacketProgressChangedEventArgs e)
        {
            // The event is static, so every subscriber receives progress from whichever controller
            // instance is running.
            if (ExtractAndCreateProgressChanged != null)
            {
                // Progress is raised with a null sender; subscribers identify the run only through
                // the event data.
                ExtractAndCreateProgressChanged(null, e);
            }
        }
        #endregion

    }
}
