/*
 * Serializes a core input into the fixed-layout byte blocks of a device configuration image, and
 * answers display queries about which inputs and outputs it touches. BuildOperationTableBytes
 * concatenates each state's instruction bytes, and BuildStateTableOffsets writes a two-byte
 * pointer per state into that table, so both walk States in the same order and must stay in step.
 * Text fields become space-padded, one-byte-per-char blocks. The query methods flatten the
 * instructions of every state and resolve input numbers or output bitmaps against the collections
 * the caller passes in.
 */
namespace Alrano.IO.Input {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Alrano.IO.Enums;
    using Alrano.IO.Instructions;
    using Alrano.IO.Output;
    using Alrano.IO.Properties;
    using Alrano.WPF;
    using Alrano.Utilities.ExtensionMethods;

    public static class InputExtensions {
        #region Methods (7) 

        // Public Methods (7) 

        public static Collection<byte> BuildAbbreviationBytes( this CoreInput input ) {
            if ( input == null ) {
                throw new ArgumentNullException( Strings.InputParameter );
            }

            // Right-padding with spaces gives a five-byte block for short abbreviations; PadRight
            // never truncates, so a longer abbreviation yields a longer block.
            var bytes = new Collection<byte>();
            String padded = input.Abbreviation.PadRight( 5 );

            for ( Int32 i = 0; i < padded.Length; i++ ) {
                var c = padded[i];
                // Each char is narrowed to a single byte, so the block holds one byte per
                // character.
                bytes.Add( (Byte)c );
            }

            return bytes;
        }

        public static InputConfiguration BuildConfiguration( this CoreInput input, Int32 stateTableOffset ) {
            if ( input == null ) {
                throw new ArgumentNullException( Strings.InputParameter );
            }

            var configuration = new InputConfiguration( input.Name );
            // The input mode is the base of the packed byte, and each flag below adds its own high
            // bit. For example, mode 3 with ActiveLow and Enabled set gives 3 + 0x10 + 0x80 =
            // 0x93. The flags stay distinct from the mode only while the mode value is below 0x10.
            configuration.PackedInputProperties = (Byte)(Int32)input.InputMode;

            if ( input.ActivationType == ActivationType.ActiveLow ) {
                configuration.PackedInputProperties = (Byte)( configuration.PackedInputProperties + 0x10 );
            }

            if ( input.SaveState ) {
                configuration.PackedInputProperties = (Byte)( configuration.PackedInputProperties + 0x20 );
            }

            if ( input.Wrapping ) {
                configuration.PackedInputProperties = (Byte)( configuration.PackedInputProperties + 0x40 );
            }

            if ( input.Enabled ) {
                configuration.PackedInputProperties = (Byte)( configuration.PackedInputProperties + 0x80 );
            }

            // Bit 7 carries the report flag and the target is ORed into the remaining bits, so a
            // target of 0x05 with reporting on gives 0x85.
            configuration.PackedActivation = input.ReportHardActivations ? (Byte)0x80 : (Byte)0x00;
            configuration.PackedActivation |= input.HardActivationTarget;
            // Stored as the count minus one, so an input with four states records 3.
            configuration.NumberOfStates = (Byte)( input.States.Count - 1 );
            configuration.DoubleTime = input.DoubleClickTime;
            // The PressOnHoldOff mode always gets a hold time of 20 regardless of the configured
            // HoldTime.
            configuration.HoldTime = input.InputMode == InputMode.PressOnHoldOff ? (Byte)20 : input.HoldTime;
            configuration.StateTableOffset = stateTableOffset;
            return configuration;
        }

        public static Collection<byte> BuildNameBytes( this CoreInput input ) {
            if ( input == null ) {
                throw new ArgumentNullException( Strings.InputParameter );
            }

            var bytes = new Collection<byte>();
            // The same padding as the abbreviation but sixteen wide; a longer name is not cut.
            String padded = input.Name.PadRight( 16 );

            for ( Int32 i = 0; i < padded.Length; i++ ) {
                var c = padded[i];
                bytes.Add( (Byte)c );
            }

            return bytes;
        }

        public static Collection<byte> BuildOperationTableBytes( this CoreInput input ) {
            if ( input == null ) {
                throw new ArgumentNullException( Strings.InputParameter );
            }

            var bytes = new Collection<byte>();

            // States with no instructions add nothing here, which is why BuildStateTableOffsets
            // writes 0x0000 for them and does not advance its offset.
            foreach ( var state in input.States ) {
                bytes.AddRange( state.InstructionBytes );
            }

            return bytes;
        }

        /// <summary>
        /// The offset is the table position where this input's first non-empty state begins. Each
        /// later offset is found by adding the byte lengths of the states before it.
        /// </summary>
        public static Collection<byte> BuildStateTableOffsets( this CoreInput input, ByteOrder byteOrder, Int32 offset ) {
            if ( input == null ) {
                throw new ArgumentNullException( Strings.InputParameter );
            }

            var bytes = new Collection<byte>();

            foreach ( var state in input.States ) {
                // A zero pointer marks a state with no operations, so that state takes no room in
                // the operation table.
                if ( state.InstructionBytes.Count == 0 ) {
                    bytes.Add( 0x00 );
                    bytes.Add( 0x00 );
                } else {
                    // The high byte comes first for big-endian and the low byte first otherwise.
                    // For example, a start of 0x0120 with states of 5, 0 and 3 bytes gives
                    // big-endian 01 20, 00 00, 01 25, or little-endian 20 01, 00 00, 25 01. Only
                    // the low 16 bits of the offset are kept.
                    bytes.Add( byteOrder == ByteOrder.BigEndian ? (Byte)( offset >> 8 ) : (Byte)( offset & 0xFF ) );
                    bytes.Add( byteOrder == ByteOrder.BigEndian ? (Byte)( offset & 0xFF ) : (Byte)( offset >> 8 ) );
                    offset += state.InstructionBytes.Count;
                }
            }

            // Analog inputs append their trip point pairs right after the state pointers, so the
            // block is longer for them.
            var analog = input as AnalogInput;

            if ( analog != null ) {
                bytes.AddRange( analog.BuildStateTableTripPoints() );
            }

            return bytes;
        }

        public static Collection<byte> Bytes( this CustomerInfo customerInfo ) {
            if ( customerInfo == null ) {
                throw new ArgumentNullException( Strings.CustomerInfoParameter );
            }

            var bytes = new Collection<byte>();
            // Six fields are written back to back at widths 30, 16, 16, 16, 5 and 30, which is 113
            // bytes when no field exceeds its width. The order here is the layout the bytes are
            // read back in.
            String padded = customerInfo.BillingAddress.CompanyName.PadRight( 30 );

            for ( Int32 i = 0; i < padded.Length; i++ ) {
                var c = padded[i];
                bytes.Add( (Byte)c );
            }

            padded = customerInfo.BillingAddress.FirstName.PadRight( 16 );

            for ( Int32 i = 0; i < padded.Length; i++ ) {
                var c = padded[i];
                bytes.Add( (Byte)c );
            }

            padded = customerInfo.BillingAddress.LastName.PadRight( 16 );

            for ( Int32 i = 0; i < padded.Length; i++ ) {
                var c = padded[i];
                bytes.Add( (Byte)c );
            }

            padded = customerInfo.PhoneNumber.PadRight( 16 );

            for ( Int32 i = 0; i < padded.Length; i++ ) {
                var c = padded[i];
                bytes.Add( (Byte)c );
            }

            padded = customerInfo.PhoneNumberExtension.PadRight( 5 );

            for ( Int32 i = 0; i < padded.Length; i++ ) {
                var c = padded[i];
                bytes.Add( (Byte)c );
            }

            padded = customerInfo.EmailAddress.PadRight( 30 );

            for ( Int32 i = 0; i < padded.Length; i++ ) {
                var c = padded[i];
                bytes.Add( (Byte)c );
            }

            return bytes;
        }

        /// <summary>
        /// False for the inputs a control head hides (its Constants.HIDDEN_* list).
        /// </summary>
        public static bool IsVisibleInput( this CoreInput input, ControlHeadIdentifier controlHeadIdentifier ) {
            // Each known control head maps to its list of hidden physical ids. An input is visible
            // unless its PhysicalId appears in that list.
            Collection<byte> hiddenInputs;
            switch ( controlHeadIdentifier ) {
                case ControlHeadIdentifier.Hhs:
                    hiddenInputs = Constants.HIDDEN_HHS_INPUTS;
                    break;
                case ControlHeadIdentifier.LargeSingleButton:
                    hiddenInputs = Constants.HIDDEN_LARGE_SINGLE_BUTTON_INPUTS;
                    break;
                case ControlHeadIdentifier.LargeSlideSwitch:
                    hiddenInputs = Constants.HIDDEN_LARGE_SLIDE_SWITCH_INPUTS;
                    break;
                case ControlHeadIdentifier.LargeThreeButton:
                    hiddenInputs = Constants.HIDDEN_LARGE_TRIPLE_BUTTON_INPUTS;
                    break;
                case ControlHeadIdentifier.SixAndSlide:
                    hiddenInputs = Constants.HIDDEN_SIX_AND_SLIDE_INPUTS;
                    break;
                case ControlHeadIdentifier.KnobSlideSwitch:
                    hiddenInputs = Constants.HIDDEN_KNOB_SLIDE_SWITCH_INPUTS;
                    break;
                case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                    hiddenInputs = Constants.HIDDEN_TWENTY_ONE_SLIDE_INPUTS;
                    break;
                case ControlHeadIdentifier.FifteenButton:
                    hiddenInputs = Constants.HIDDEN_FIFTEEN_BUTTON_HANDHELD_INPUTS;
                    break;
                // Control heads without a list hide nothing, so every input on them counts as
                // visible.
                default:
                    return true;
            }
            return !hiddenInputs.Contains( input.PhysicalId );
        }

        /// <summary>
        /// The abbreviations of the visible inputs this input activates, comma separated.
        /// </summary>
        public static string GetInputOnAbbreviations( this CoreInput input, Collection<CoreInput> inputs, ControlHeadIdentifier controlHeadIdentifier ) {
            // Activate instructions are gathered from all states in state order before being
            // resolved to abbreviations.
            return GetInputAbbreviations( inputs, controlHeadIdentifier, input.States.SelectMany( state => state.Instructions.OfType<ActivateInstruction>() ).Select( instruction => instruction.InputNumber ) );
        }

        /// <summary>
        /// The abbreviations of the visible inputs this input deactivates, comma separated.
        /// </summary>
        public static string GetInputOffAbbreviations( this CoreInput input, Collection<CoreInput> inputs, ControlHeadIdentifier controlHeadIdentifier ) {
            return GetInputAbbreviations( inputs, controlHeadIdentifier, input.States.SelectMany( state => state.Instructions.OfType<DeactivateInstruction>() ).Select( instruction => instruction.InputNumber ) );
        }

        /// <summary>
        /// The descriptions of the outputs this input's on instructions turn on, comma separated.
        /// </summary>
        public static string GetOutputOnDescriptions( this CoreInput input, Collection<CoreOutput> outputs ) {
            return GetOutputDescriptions( outputs, input.States.SelectMany( state => state.Instructions.OfType<OnInstruction>() ).Select( instruction => instruction.Bitmap ) );
        }

        /// <summary>
        /// The descriptions of the outputs this input's off instructions turn off, comma separated.
        /// </summary>
        public static string GetOutputOffDescriptions( this CoreInput input, Collection<CoreOutput> outputs ) {
            return GetOutputDescriptions( outputs, input.States.SelectMany( state => state.Instructions.OfType<OffInstruction>() ).Select( instruction => instruction.Bitmap ) );
        }

        /// <summary>
        /// True when one of the input's instructions addresses the lightbar.
        /// </summary>
        public static bool AffectsLightbar( this CoreInput input, byte lightbarDeviceId ) {
            // Every instruction of every state is checked by DeviceId; an input with no states, or
            // with only empty states, gives false.
            return input.States.Any( state => state.Instructions.Any( instruction => instruction.DeviceId == lightbarDeviceId ) );
        }

        /// <summary>
        /// True when one of the input's states drives a traffic advisor (TA display or TA page
        /// helper instruction).
        /// </summary>
        public static bool AffectsTrafficAdvisor( this CoreInput input ) {
            // The test is on the runtime instruction type, so subclasses of either instruction
            // type also count.
            return input.States.Any( state => state.Instructions.Any( instruction => instruction is TaDisplayInstruction || instruction is GuiTaHelperInstruction ) );
        }

        /// <summary>
        /// Duplicate input numbers are dropped first, keeping the order of first appearance. Each
        /// number is then matched to the first input with that PhysicalId. Numbers with no matching
        /// input, or whose input is hidden on this control head, are left out, and an empty result
        /// gives an empty string.
        /// </summary>
        private static string GetInputAbbreviations( Collection<CoreInput> inputs, ControlHeadIdentifier controlHeadIdentifier, IEnumerable<byte> inputNumbers ) {
            return string.Join( ", ", inputNumbers.Distinct().Select( number => inputs.FirstOrDefault( other => other.PhysicalId == number ) )
                .Where( other => other != null && other.IsVisibleInput( controlHeadIdentifier ) ).Select( other => other.Abbreviation ) );
        }

        private static string GetOutputDescriptions( Collection<CoreOutput> outputs, IEnumerable<Collection<byte>> bitmaps ) {
            // BitArray numbers bits from the least significant bit of the first byte, so a bitmap
            // of { 0x05 } sets indexes 0 and 2.
            var bits = bitmaps.Select( bitmap => new BitArray( bitmap.ToArray() ) ).ToList();
            // An output is listed once if any bitmap has its BitmapIndex bit set. Indexes past the
            // end of a shorter bitmap count as unset, and the result follows the order of the
            // outputs collection rather than the instruction order.
            return string.Join( ", ", outputs.Where( output => bits.Any( bitArray => output.BitmapIndex < bitArray.Length && bitArray[ output.BitmapIndex ] ) ).Select( output => output.Description ) );
        }

        public static Macro GetMacro( this CoreInput input ) {
            if ( input == null ) {
                throw new ArgumentNullException( Strings.InputParameter );
            }

            // Scans the public fields of Macro for one whose DescriptionAttribute text equals the
            // abbreviation exactly, case included. The value of the first matching field is
            // returned, and with no match the result is EmptyInput.
            foreach ( var field in typeof( Macro ).GetFields() ) {
                if ( field.GetCustomAttributes( typeof( DescriptionAttribute ), false ).Cast<DescriptionAttribute>().Any( x => x.Description == input.Abbreviation ) ) {
                    return (Macro)field.GetValue( null );
                }
            }

            return Macro.EmptyInput;
        }
        #endregion Methods (7)

        #region Methods (1)

        // (1) Private Methods 

        private static Collection<byte> BuildStateTableTripPoints( this AnalogInput input ) {
            if ( input == null ) {
                throw new ArgumentNullException( Strings.InputParameter );
            }

            var bytes = new Collection<byte>();

            foreach ( TripPointObject tpo in input.TripPointObjects ) {
                bytes.Add( tpo.TripPoint );
                bytes.Add( tpo.Range );
            }

            return bytes;
        }
        #endregion Methods 
    }
}
