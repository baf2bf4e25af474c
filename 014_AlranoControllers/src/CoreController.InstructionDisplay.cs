/*
 * Turns controller instructions and device or output identifiers into text for the GUI, resets an
 * input and strips instructions that point at it, and packs a list of flash patterns into one byte
 * table with a header and checksum. GetInstructionDisplayHelper reads the first instruction's
 * serialized bytes to find its kind, then builds text from the shared Inputs, Outputs and
 * SirenSequences collections. Device-specific instructions get a prefix from GetDeviceName, which
 * depends on the installed accessories and on HasExternalSiren. ClearInput resets the input's
 * fields and states and then calls RemoveInstructionsReferencingInput. BuildFlashPatternTable
 * computes every offset before writing, then writes the header last so its checksum covers the
 * finished body.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Alrano.CanTables;
using Alrano.CanTables.Headers;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.IO.Siren;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.ExtensionMethods;
using Alrano.WPF;
using Alrano.WPF.Enums;

namespace Alrano.Controllers {
    public abstract partial class CoreController {

        #region Public Methods

        /// <summary>
        /// This method returns the name of the element as displayed on the Cantrol GUI.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="bitmapIndex"></param>
        /// <returns></returns>
        public string GetExpansionModuleElementName(byte deviceId, byte bitmapIndex) {
            // The byte is cast to DeviceId; only the two expansion slots are handled here, and
            // every other id falls through to the empty string at the end.
            switch((DeviceId)deviceId) {
                case DeviceId.ExpansionModuleOne: {
                    // The kind of accessory in slot one picks the format. Positional modules look
                    // up an output description, while inner-edge accessories only print the index
                    // in hex.
                    switch (AccessoryOne.AccessoryId) {
                        case AccessoryId.SixteenPosition:
                        case AccessoryId.FourPosition: {
                            // Takes the Description of the first output whose BitmapIndex equals
                            // bitmapIndex, so a bitmapIndex with no matching output makes First
                            // throw. For example, index 3 gives "Exp. Module Slot 1: " followed by
                            // that output's description.
                            return string.Format("Exp. Module Slot 1: {0}", ((IEnumerable<CoreOutput>)(AccessoryOne as ExpansionModule).Outputs).Where(output => output.BitmapIndex.Equals(bitmapIndex)).Select(output => output.Description).First().ToString());
                        }
                        case AccessoryId.LightBoxProtector:
                        case AccessoryId.BugZapper: {
                            // The index is printed as two uppercase hex digits, so bitmapIndex 10
                            // gives "Inner Edge Slot 1: Lighthead 0x0A".
                            return string.Format("Inner Edge Slot 1: Lighthead 0x{0}", bitmapIndex.ToString("X2", CultureInfo.CurrentCulture));
                        }
                    }
                    // Any other accessory kind in slot one leaves the switch and gets the empty
                    // string.
                    break;
                }
                case DeviceId.ExpansionModuleTwo: {
                    // Slot two resolves only FourPosition through its outputs; any other kind,
                    // including SixteenPosition, gets the empty string.
                    switch (AccessoryTwo.AccessoryId) {
                        case AccessoryId.FourPosition: {
                            return string.Format("Exp. Module Slot 2: {0}", ((IEnumerable<CoreOutput>)(AccessoryTwo as ExpansionModule).Outputs).Where(output => output.BitmapIndex.Equals(bitmapIndex)).Select(output => output.Description).First().ToString());
                        }
                        case AccessoryId.LightBoxProtector:
                        case AccessoryId.BugZapper: {
                            return string.Format("Inner Edge Slot 2: Lighthead 0x{0}", bitmapIndex.ToString("X2", CultureInfo.CurrentCulture));
                        }
                    }
                    break;
                }
            }
            // Empty string is the result for every unhandled device or accessory combination.
            return string.Empty;
        }

        /// <summary>
        /// This method returns a string representing the value given in the tooltip
        /// on the Cantrol GUI.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="bitmapIndex"></param>
        /// <returns></returns>
        public string GetFindReferencesElementName(byte deviceId, byte bitmapIndex) {
            // Starts empty, so a device id that matches no case below returns an empty string.
            string findReferencesElementName = "";

            switch ((DeviceId)deviceId) {
                case DeviceId.ExpansionModuleOne: {
                    // Expansion slots reuse GetExpansionModuleElementName, so they carry the "Exp.
                    // Module" or "Inner Edge" slot prefix.
                    findReferencesElementName = GetExpansionModuleElementName(deviceId, bitmapIndex);
                    break;
                }
                case DeviceId.CoreModule: {
                    // Core module outputs are found by BitmapIndex in the controller's own
                    // Outputs; First throws when no output has that index.
                    findReferencesElementName = ((IEnumerable<CoreOutput>)Outputs).Where(output => output.BitmapIndex.Equals(bitmapIndex)).Select(output => output.Description).First().ToString();
                    break;
                }
                case DeviceId.ExpansionModuleTwo: {
                    findReferencesElementName = GetExpansionModuleElementName(deviceId, bitmapIndex);
                    break;
                }
                default: {
                    // Lightbar ids get a plain "Lighthead 0x.." label with no slot prefix, so
                    // bitmapIndex 255 gives "Lighthead 0xFF". Ids outside the range keep the empty
                    // string.
                    if(Lightbar.LightbarDeviceIdRange.Contains(deviceId)) {
                        findReferencesElementName = string.Format("Lighthead 0x{0}", bitmapIndex.ToString("X2", CultureInfo.CurrentCulture));
                    }

                    break;
                }
            }

            return findReferencesElementName;
        }

        /// <summary>
        /// This method provides a human-readable string representation of the given instruction.
        /// </summary>
        /// <param name="instruction"></param>
        /// <returns></returns>
        public InstructionDisplayHelper GetInstructionDisplayHelper(InstructionBase instruction) {
            // Wraps the single instruction in a one-item collection. Since the count is not four,
            // If and IfNot text never gets an AND or OR suffix from this overload.
            return GetInstructionDisplayHelper(new Collection<InstructionBase> { instruction });
        }

        /// <summary>
        /// This method provides a human-readable string representation of the given collection of instructions.
        /// </summary>
        /// <param name="instructions"></param>
        /// <returns></returns>
        public InstructionDisplayHelper GetInstructionDisplayHelper(Collection<InstructionBase> instructions) {
            // These locals are shared by the cases below, and each case fills only the ones it
            // needs. Only the first instruction is described; the rest of the collection is read
            // only by GetLogicalOperator, and an empty collection fails when the first element is
            // read.
            byte[] bitmap = new byte[0];
            string analogOperator = string.Empty;
            string bitmapString = string.Empty;
            string deviceName = string.Empty;
            string name = string.Empty;
            string state = string.Empty;
            Collection<string> supportTextList = new Collection<string>();

            // Define the initial instruction.
            InstructionBase initialInstruction = instructions[0];

            // Define the initial instruction identifier.
            Collection<byte> initialInstructionBytes = initialInstruction.Bytes();
            // The identifier is built from byte 2 and byte 0 of the first instruction's serialized
            // form, and InstructionDictionary maps it to the enum value that the switch uses.
            InstructionIdentifier instructionIdentifier = new InstructionIdentifier(initialInstructionBytes[2], initialInstructionBytes[0]);

            // Define the enumerated value of the instruction based on its instruction identifier.
            Instruction instructionEnumValue = InstructionBuilder.InstructionDictionary[instructionIdentifier];

            // Return a human-readable string for Cantrol.
            switch (instructionEnumValue) {
                // The input's name is found by using InputNumber as an index into Inputs, so it
                // must be a valid index.
                case Instruction.Activate: {
                    ActivateInstruction activateInstruction = initialInstruction as ActivateInstruction;
                    name = Inputs[activateInstruction.InputNumber].Name;
                    string displayString = string.Format(CultureInfo.CurrentCulture, "Activate {0}", new object[] { name });
                    // Simple instructions pass null support text; only the two pattern cases
                    // supply extra lines.
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.ActivityTone: {
                    // ToneDelay is shown unchanged as a millisecond count.
                    int duration = (initialInstruction as ActivityToneInstruction).ToneDelay;
                    string displayString = string.Format(CultureInfo.CurrentCulture, "Play Activity Tone for {0} milliseconds", new object[] { duration });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.BacklightIntensity: {
                    // The stored intensity is shown directly as a percent, with no scaling.
                    int intensity = Convert.ToInt32((initialInstruction as BacklightIntensityInstruction).Intensity);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "Set Backlight Intensity to {0}%", new object[] { intensity });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.CruiseIntensity: {
                    CruiseIntensityInstruction cruiseIntensityInstruction = initialInstruction as CruiseIntensityInstruction;
                    deviceName = GetDeviceName(cruiseIntensityInstruction.DeviceId);
                    // Unlike backlight and indicator intensity, cruise intensity is converted by
                    // GetIntensity before display. The result is prefixed by the device name, for
                    // example "[Lightbar] Id=2A Set Cruise Intensity to 50%".
                    int intensity = CruiseIntensityInstruction.GetIntensity(cruiseIntensityInstruction.Intensity);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}Set Cruise Intensity to {1}%", new object[] { deviceName, intensity });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.CruiseOff: {
                    CruiseOffInstruction cruiseOffInstruction = initialInstruction as CruiseOffInstruction;
                    deviceName = GetDeviceName(cruiseOffInstruction.DeviceId);
                    // Copies the bitmap into a fresh array of its own length so
                    // ByteArrayToHexString can format it.
                    bitmap = new byte[cruiseOffInstruction.Bitmap.Count];
                    cruiseOffInstruction.Bitmap.CopyTo(bitmap, 0);
                    bitmapString = bitmap.ByteArrayToHexString(true);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}Cruise Off: {1}", new object[] { deviceName, bitmapString });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.CruiseOn: {
                    CruiseOnInstruction cruiseOnInstruction = initialInstruction as CruiseOnInstruction;
                    deviceName = GetDeviceName(cruiseOnInstruction.DeviceId);
                    bitmap = new byte[cruiseOnInstruction.Bitmap.Count];
                    cruiseOnInstruction.Bitmap.CopyTo(bitmap, 0);
                    bitmapString = bitmap.ByteArrayToHexString(true);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}Cruise On: {1}", new object[] { deviceName, bitmapString });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.Deactivate: {
                    DeactivateInstruction deactivateInstruction = initialInstruction as DeactivateInstruction;
                    name = Inputs[deactivateInstruction.InputNumber].Name;
                    string displayString = string.Format(CultureInfo.CurrentCulture, "Deactivate {0}", new object[] { name });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.HighPower: {
                    HighPowerInstruction highPowerInstruction = initialInstruction as HighPowerInstruction;
                    deviceName = GetDeviceName(highPowerInstruction.DeviceId);
                    bitmap = new byte[highPowerInstruction.Bitmap.Count];
                    highPowerInstruction.Bitmap.CopyTo(bitmap, 0);
                    bitmapString = bitmap.ByteArrayToHexString(true);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}High Power: {1}", new object[] { deviceName, bitmapString });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.If: {
                    IfInstruction ifInstruction = initialInstruction as IfInstruction;
                    // The suffix comes from the fourth instruction in the collection: " OR", "
                    // AND", or nothing.
                    analogOperator = GetLogicalOperator(instructions);
                    name = Inputs[ifInstruction.InputNumber].Name;
                    // The state name is found by using StateNumber as an index into that input's
                    // States.
                    state = Inputs[ifInstruction.InputNumber].States[ifInstruction.StateNumber].Name;
                    string displayString = string.Format(CultureInfo.CurrentCulture, "If {0} is equal to {1}{2}", new object[] { name, state, analogOperator });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.IfNot: {
                    IfNotInstruction ifNotInstruction = initialInstruction as IfNotInstruction;
                    analogOperator = GetLogicalOperator(instructions);
                    name = Inputs[ifNotInstruction.InputNumber].Name;
                    state = Inputs[ifNotInstruction.InputNumber].States[ifNotInstruction.StateNumber].Name;
                    string displayString = string.Format(CultureInfo.CurrentCulture, "If {0} is not equal to {1}{2}", new object[] { name, state, analogOperator });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.IndicatorIntensity: {
                    int intensity = Convert.ToInt32((initialInstruction as IndicatorIntensityInstruction).Intensity);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "Set Indicator Intensity to {0}%", new object[] { intensity });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.LowPower: {
                    LowPowerInstruction lowPowerInstruction = initialInstruction as LowPowerInstruction;
                    deviceName = GetDeviceName(lowPowerInstruction.DeviceId);

                    // Challenger bitmaps take the size of the instruction's own bitmap.
                    if (ProjectType == ProjectType.Challenger) {
                        // For Challenger projects the array matches the instruction's bitmap, so
                        // the hex string shows exactly its bytes.
                        bitmap = new byte[lowPowerInstruction.Bitmap.Count];
                    } else {
                        // Other projects size the array from the device's output list. A bitmap
                        // shorter than that list leaves zero bytes at the end, so 4 outputs and a
                        // 2-byte bitmap print two extra 00 bytes.
                        bitmap = new byte[GetOutputsListForDeviceId(lowPowerInstruction.DeviceId).Count];
                    }

                    lowPowerInstruction.Bitmap.CopyTo(bitmap, 0);
                    bitmapString = bitmap.ByteArrayToHexString(true);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}Low Power: {1}", new object[] { deviceName, bitmapString });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.Off: {
                    OffInstruction offInstruction = initialInstruction as OffInstruction;
                    deviceName = GetDeviceName(offInstruction.DeviceId);
                    bitmap = new byte[offInstruction.Bitmap.Count];
                    offInstruction.Bitmap.CopyTo(bitmap, 0);
                    bitmapString = bitmap.ByteArrayToHexString(true);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}Off: {1}", new object[] { deviceName, bitmapString });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.On: {
                    OnInstruction onInstruction = initialInstruction as OnInstruction;
                    deviceName = GetDeviceName(onInstruction.DeviceId);
                    bitmap = new byte[onInstruction.Bitmap.Count];
                    onInstruction.Bitmap.CopyTo(bitmap, 0);
                    bitmapString = bitmap.ByteArrayToHexString(true);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}On: {1}", new object[] { deviceName, bitmapString });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.OverrideTone: {
                    OverrideToneInstruction overrideToneInstruction = initialInstruction as OverrideToneInstruction;
                    // ToneIndex is an index into SirenSequences; the prefix comes from the
                    // instruction's DeviceId, so only a siren or lightbar id adds text.
                    string toneName = SirenSequences[overrideToneInstruction.ToneIndex].Name;
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}Play Override Tone: {1}", new object[] { GetDeviceName(initialInstruction.DeviceId), toneName });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.PatternMask: {
                    PatternMaskInstruction patternMaskInstruction = initialInstruction as PatternMaskInstruction;
                    // The pattern byte is cast to FlashPatternId, and the enum's description
                    // supplies the readable name.
                    string patternName = EnumHelper.GetDescription((FlashPatternId)patternMaskInstruction.Pattern);
                    // The main line has the prefix and pattern name. The support list below always
                    // holds five lines in this order: pattern, phase, delay, duty cycle, bitmap.
                    string displayString = string.Format("{0}Pattern Mask [{1}]", GetDeviceName(patternMaskInstruction.DeviceId), patternName);
                    // patternName is reused for the support line only after displayString has been
                    // built, so the main line shows the bare name.
                    patternName = string.Format(CultureInfo.CurrentCulture, "Pattern: {0}", new object[] { patternName });
                    // GetPhase turns the stored phase into degrees, which is then truncated to an
                    // integer for display.
                    string phase = string.Format(CultureInfo.CurrentCulture, "Phase: {0}°", new object[] { Convert.ToInt32((patternMaskInstruction.Phase).GetPhase()) });
                    string delay = string.Format(CultureInfo.CurrentCulture, "Delay: {0} milliseconds", new object[] { Convert.ToInt32(patternMaskInstruction.Delay).ToString() });
                    // The duty cycle byte is shown as two hex digits, not converted to a
                    // percentage or time.
                    string maxOnTimeLowPowerDutyCycle = string.Format(CultureInfo.CurrentCulture, "Max On Time Low Power Duty Cycle: 0x{0}", new object[] { patternMaskInstruction.MaxOnTimeLowPowerDutyCycle.ToString("X2") });
                    bitmap = new byte[patternMaskInstruction.Bitmap.Count];
                    patternMaskInstruction.Bitmap.CopyTo(bitmap, 0);
                    bitmapString = string.Format(CultureInfo.CurrentCulture, "Bitmap: {0}", new object[] { bitmap.ByteArrayToHexString(true) });
                    supportTextList.Add(patternName);
                    supportTextList.Add(phase);
                    supportTextList.Add(delay);
                    supportTextList.Add(maxOnTimeLowPowerDutyCycle);
                    supportTextList.Add(bitmapString);
                    return new InstructionDisplayHelper(displayString, supportTextList, initialInstruction);
                }
                case Instruction.Set: {
                    SetInstruction setInstruction = initialInstruction as SetInstruction;
                    name = Inputs[setInstruction.InputNumber].Name;
                    state = Inputs[setInstruction.InputNumber].States[setInstruction.StateNumber].Name;
                    string displayString = string.Format(CultureInfo.CurrentCulture, "Set {0} to {1}", new object[] { name, state });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.SingleBytePattern: {
					string headName;
					string patternName;
                    SingleBytePatternInstruction singleBytePatternInstruction = initialInstruction as SingleBytePatternInstruction;
					// Lightbar devices label the head by its hex index; any other device looks up
					// the core Outputs description, which throws if no output has that
					// BitmapIndex.
					if(Lightbar.LightbarDeviceIdRange.Contains(singleBytePatternInstruction.DeviceId)) {
						headName = string.Format("Lighthead Index 0x{0}", singleBytePatternInstruction.OutputNumber.ToString("X2"));
					} else {
						headName = ((IEnumerable<CoreOutput>)Outputs).Where(output => output.BitmapIndex.Equals(singleBytePatternInstruction.OutputNumber)).Select(output => output.Description).First();
					}
                    headName = string.Format(CultureInfo.CurrentCulture, "on {0}", new object[] { headName });
                    try {
                        patternName = EnumHelper.GetDescription((FlashPatternId)singleBytePatternInstruction.Pattern);
					} catch(NullReferenceException) {
						patternName = "TA Pattern";
                    }
					// This gives text such as "Single Byte Pattern on Lighthead Index 0x05
					// [name]", with any device prefix in front.
					string displayString = string.Format("{0}Single Byte Pattern {1} [{2}]", GetDeviceName(singleBytePatternInstruction.DeviceId), headName, patternName);
					patternName = string.Format(CultureInfo.CurrentCulture, "Pattern: {0}", new object[] { patternName });
					string phase = string.Format(CultureInfo.CurrentCulture, "Phase: {0}°", new object[] { Convert.ToInt32((singleBytePatternInstruction.Phase).GetPhase()) });
					string delay = string.Format(CultureInfo.CurrentCulture, "Delay: {0} milliseconds", new object[] { Convert.ToInt32(singleBytePatternInstruction.Delay).ToString() });
					// This case supplies four support lines; unlike PatternMask it has a High/Low
					// byte and no bitmap line.
					string highLow = string.Format(CultureInfo.CurrentCulture, "High/Low: 0x{0}", new object[] { singleBytePatternInstruction.HighLow.ToString("X2") });
					supportTextList.Add(patternName);
					supportTextList.Add(phase);
					supportTextList.Add(delay);
					supportTextList.Add(highLow);
					return new InstructionDisplayHelper(displayString, supportTextList, initialInstruction);
                }
                case Instruction.TaDisplay: {
                    TaDisplayInstruction taDisplayInstruction = initialInstruction as TaDisplayInstruction;
                    // The traffic advisor direction text is taken from the pattern value by the
                    // shared helper.
                    string direction = Helpers.GetTrafficAdvisorDirection(taDisplayInstruction.Pattern);
                    string displayString = string.Format(CultureInfo.CurrentCulture, "Update Control Head Display for TA {0}", new object[] { direction });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                case Instruction.Tone: {
                    ToneInstruction toneInstruction = initialInstruction as ToneInstruction;
                    string toneName = SirenSequences[toneInstruction.ToneIndex].Name;
                    string displayString = string.Format(CultureInfo.CurrentCulture, "{0}Play Tone: {1}", new object[] { GetDeviceName(initialInstruction.DeviceId), toneName });
                    return new InstructionDisplayHelper(displayString, null, initialInstruction);
                }
                default:
                    // Any instruction kind not listed returns null, so callers must handle a null
                    // helper.
                    return null;
            }
        }

        /// <summary>
        /// An operator is produced only when exactly four instructions are given, and it is chosen
        /// by the exact runtime type of the fourth one. GoTo gives " OR"; If or IfNot gives " AND";
        /// null, a subclass or any other type gives nothing.
        /// </summary>
        private string GetLogicalOperator(Collection<InstructionBase> instructions) {
            if(instructions.Count != 4) {
                return string.Empty;
            } else if(instructions[3] != null && instructions[3].GetType() == typeof(GoToInstruction)) {
                return " OR";
            } else if(instructions[3] != null && instructions[3].GetType() == typeof(IfInstruction)) {
                return " AND";
            } else if(instructions[3] != null && instructions[3].GetType() == typeof(IfNotInstruction)) {
                return " AND";
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// This method will clear an input.
        /// </summary>
        /// <param name="physicalId"></param>
        /// <param name="name"></param>
        /// <param name="abbreviation"></param>
        public void ClearInput(byte physicalId, string name, string abbreviation) {
            // Resets the input's display fields and behaviour flags: the image label index becomes
            // 255, and the input is enabled, wrapping and not state-saving.
            Inputs[physicalId].Abbreviation = abbreviation;
            Inputs[physicalId].Name = name;
            Inputs[physicalId].ImageLabelIndex = 255;
            Inputs[physicalId].Enabled = true;
            Inputs[physicalId].Wrapping = true;
            Inputs[physicalId].SaveState = false;

            // Clear the state dependency if this is a slide switch. This input exists, so don't remove it's instructions.
            if (IsSlideSwitchInput(physicalId)) {
                for(int i = 0; i < Inputs[physicalId].States.Count;i++) {
                    // ToList takes the matches before Clear below; a lazy query would otherwise
                    // run over the cleared list and keep nothing.
                    var setInstructions = Inputs[physicalId].States[i].Instructions.OfType<SetInstruction>().Where(instruction => IsSlideSwitchInput(instruction.InputNumber)).ToList();
                    var activateInstructions = Inputs[physicalId].States[i].Instructions.OfType<ActivateInstruction>().Where(instruction => IsSlideSwitchInput(instruction.InputNumber)).ToList();
                    // After clearing, clones are added with all Set instructions first and then
                    // all Activate instructions, so their earlier interleaving is not kept.
                    Inputs[physicalId].States[i].Instructions.Clear();
                    foreach(var setInstruction in setInstructions) {
                        Inputs[physicalId].States[i].Instructions.Add(setInstruction.Clone() as InstructionBase);
                    }
                    foreach (var activateInstruction in activateInstructions) {
                        Inputs[physicalId].States[i].Instructions.Add(activateInstruction.Clone() as InstructionBase);
                    }
                }
            } else {
                // Every other input is reduced to exactly two fresh states, numbered 0 and 1, with
                // no instructions.
                Inputs[physicalId].States.Clear();
                Inputs[physicalId].States.Add(new CoreState(0));
                Inputs[physicalId].States.Add(new CoreState(1));

                // Analog-to-ground inputs also get their trip points rebuilt, so they match the
                // reset states.
                if(Inputs[physicalId].InputMode == InputMode.AnalogToGround) {
                    (Inputs[physicalId] as AnalogInput).TripPointObjects.Clear();
                    (Inputs[physicalId] as AnalogInput).InitializeTripPointObjects();
                }
            }
            
            // Remove all instructions that reference this input.
            RemoveInstructionsReferencingInput(physicalId);
        }


        /// <summary>
        /// Read by GetDeviceName to decide whether the siren device id gets an "[External Siren]"
        /// prefix.
        /// </summary>
        public bool HasExternalSiren { get; set; }

        /// <summary>
        /// Writes each int as two bytes, keeping only the low 16 bits. For example, 0x1234 becomes
        /// 0x34, 0x12 when little endian and 0x12, 0x34 otherwise, and 0x12345 loses its top bits.
        /// </summary>
        private List<byte> IntListToByteList( List<int> intList, ByteOrder byteOrder ) {
            var byteList = new List<byte>();
            for ( var i = 0; i < intList.Count; i++ ) {
                if ( byteOrder == ByteOrder.LittleEndian ) {
                    byteList.Add( (byte)( intList[ i ] & 0xff ) );
                    byteList.Add( (byte)( intList[ i ] >> 8 ) );
                    continue;
                }

                byteList.Add( (byte)( intList[ i ] >> 8 ) );
                byteList.Add( (byte)( intList[ i ] & 0xff ) );
            }

            return byteList;
        }

        /// <summary>
        /// The table is laid out as header, sequence pointer table (two bytes per pattern),
        /// sequence records, root pointer table (two bytes per root) and root flash bytes. All
        /// pointers are absolute byte offsets from the start of the header.
        /// </summary>
        public List<byte> BuildFlashPatternTable(List<CoreFlashPattern> patternCollection) {
            var sendBytes = new List<byte>();
            var flashHeader = new FlashHeader();
            var sequenceBytes = new List<byte>();
            var sequencePointers = new List<int>();
            var rootSequenceBytes = new List<byte>();
            var rootSequencePointers = new List<int>();
            var rootPatternBytes = new List<byte>();
            var rootPatternList = new List<RootPattern>();
            // The header length is measured by serializing an empty header, and it becomes the
            // offset where the sequence pointer table starts.
            int sequencePointerTableSize = flashHeader.Bytes( ByteOrder.LittleEndian ).Count;

            // manually add an "off" pattern so that we have the first pointer reference it.
            var offPattern = ( PatternReader.RootPatterns.Find( pattern => pattern.Name == "off" ) ).Clone() as RootPattern;
            offPattern.Name = string.Format( "null{0}", offPattern.Name );
            rootPatternList.Add( offPattern );
            foreach ( var sequence in patternCollection ) {
                foreach ( var rootPattern in sequence.RootPatterns ) {
                    // Root patterns are kept once per Name and RootPhase pair; the first one seen
                    // wins, and later duplicates share its index.
                    if ( !rootPatternList.Any<RootPattern>( i => i.Name.Equals( rootPattern.Name ) && i.RootPhase.Equals( rootPattern.RootPhase ) ) ) {
                        rootPatternList.Add( rootPattern );
                    }
                }
            }

            // In the first pass, root pointers are offsets from the start of the root pointer
            // table. For example, three roots with 4, 6 and 2 flash bytes give a 6-byte table and
            // pointers 6, 10 and 16.
            int count = rootPatternList.Count * 2;
            foreach ( var rootPattern in rootPatternList ) {
                rootSequencePointers.Add( count );
                rootSequenceBytes.AddRange( rootPattern.FlashBytes );
                count += rootPattern.FlashBytes.Count;
            }

            // Sequence pointers are absolute from the start. With a 16-byte header and two
            // patterns the first points at 20, and if the first record takes 9 bytes, the second
            // points at 29.
            count = sequencePointerTableSize + patternCollection.Count * 2;
            foreach ( var coreFlashPattern in patternCollection ) {
                sequencePointers.Add( count + rootPatternBytes.Count );
                foreach ( var rootPattern in coreFlashPattern.RootPatterns ) {
                    // Each root in the sequence is stored as its one-byte index in
                    // rootPatternList. If there is no single match, 0 is written, which points to
                    // the off pattern.
                    IEnumerable<RootPattern> expression = rootPatternList.Where( find => ( find.Name == rootPattern.Name ) && ( find.RootPhase == rootPattern.RootPhase ) );
                    if ( expression.Count() == 1 ) {
                        // need to know index within rootPatternList, not search
                        rootPatternBytes.Add( (byte)rootPatternList.IndexOf( expression.ElementAt( 0 ) ) );
                    }
                    else {
                        rootPatternBytes.Add( (byte)0 );
                    }
                }

                // Each sequence record ends with a 0, then the loopback index, then the firmware
                // name with each char stored as one byte.
                rootPatternBytes.Add( (byte)0 );
                rootPatternBytes.Add( coreFlashPattern.LoopbackIndex );
                rootPatternBytes.AddRange( from ch in (IEnumerable<char>)coreFlashPattern.FirmwareName select (byte)ch );
            }

            for ( int i = 0; i < rootSequencePointers.Count; i++ ) {
                // The second pass makes root pointers absolute by adding the header, sequence
                // pointer table and sequence records. Continuing the example with two records
                // totalling 30 bytes, 50 is added, giving 56, 60 and 66.
                rootSequencePointers[ i ] += sequencePointerTableSize + ( sequencePointers.Count * 2 ) + rootPatternBytes.Count;
            }

            // The sections are appended in the same order the offsets were computed; changing this
            // order would make every pointer wrong.
            sequenceBytes.AddRange( IntListToByteList( sequencePointers, ByteOrder.LittleEndian ) );
            sequenceBytes.AddRange( rootPatternBytes );
            sequenceBytes.AddRange( IntListToByteList( rootSequencePointers, ByteOrder.LittleEndian ) );
            sequenceBytes.AddRange( rootSequenceBytes );
            sendBytes.AddRange( sequenceBytes );
            // These header fields must be set before HeaderFreeBytes is called below, since they
            // are part of the bytes the checksum covers. Size counts the header as well as the
            // body.
            flashHeader.SequencePointersStart = sequencePointerTableSize;
            flashHeader.Size = sequenceBytes.Count + flashHeader.SequencePointersStart;
            flashHeader.SequencesStart = flashHeader.SequencePointersStart + sequencePointers.Count * 2;
            flashHeader.RootPatternsStart = flashHeader.SequencesStart + rootPatternBytes.Count;

            // put the dummy header bytes at the beginning since they're required for checksum calculation, then 
            // replace the dummy bytes afterwards with the actual sector list bytes.
            sendBytes.InsertRange( 0, flashHeader.HeaderFreeBytes( ByteOrder.LittleEndian ) );
            flashHeader.Checksum = CumulativeCrc16.CalculateCrc( sendBytes );
            // The list is rebuilt with the complete header, now including the checksum, followed
            // by the same body bytes.
            sendBytes.Clear();
            sendBytes.AddRange( flashHeader.Bytes( ByteOrder.LittleEndian ) );
            sendBytes.AddRange( sequenceBytes );
            return sendBytes;
        }

        /// <summary>
        /// Goes through the entire controller and removes instructions referencing the input
        /// </summary>
        /// <param name="physicalId">The physical id</param>
        public void RemoveInstructionsReferencingInput(byte physicalId)
        {
            // Visits every state of every input, so references from any input's logic are found,
            // including those on the cleared input itself.
            foreach (var input in this.Inputs)
            {
                foreach (var state in input.States)
                {
                    var activateInstructions = state.Instructions.OfType<ActivateInstruction>().Where(instruction => instruction.InputNumber.Equals(physicalId));
                    // Activate, Deactivate and Set instructions for this input are removed only
                    // when exactly one of them matches in a state; zero or several matches leave
                    // them in place.
                    if (activateInstructions.Count() == 1)
                    {
                        // RemoveRulesAndInstruction works by position, so the index is looked up
                        // from the live list after any earlier removal.
                        state.RemoveRulesAndInstruction(state.Instructions.IndexOf(activateInstructions.ElementAt(0)));
                    }

                    var deactivateInstructions = state.Instructions.OfType<DeactivateInstruction>().Where(instruction => instruction.InputNumber.Equals(physicalId));
                    if (deactivateInstructions.Count() == 1)
                    {
                        state.RemoveRulesAndInstruction(state.Instructions.IndexOf(deactivateInstructions.ElementAt(0)));
                    }

                    var setInstructions = state.Instructions.OfType<SetInstruction>().Where(instruction => instruction.InputNumber.Equals(physicalId));
                    if (setInstructions.Count() == 1)
                    {
                        state.RemoveRulesAndInstruction(state.Instructions.IndexOf(setInstructions.ElementAt(0)));
                    }

                    // ToList takes a snapshot because RemoveRuleBlock changes Instructions.
                    // IndexOf is called again for each instruction, since earlier removals shift
                    // the positions.
                    foreach (var ifInstruction in state.Instructions.OfType<IfInstruction>().Where(instruction => instruction.InputNumber.Equals(physicalId)).ToList())
                    {
                        state.RemoveRuleBlock(state.Instructions.IndexOf(ifInstruction));
                    }

                    foreach (var ifNotInstruction in state.Instructions.OfType<IfNotInstruction>().Where(instruction => instruction.InputNumber.Equals(physicalId)).ToList())
                    {
                        state.RemoveRuleBlock(state.Instructions.IndexOf(ifNotInstruction));
                    }
                }
            }
        }

        /// <summary>
        /// Get the physical ID of the macro using the macro description (name) instead of the macro itself.
        /// </summary>
        public byte GetMacroLocationByName(string description)
        {
            // Inputs are matched by exact Name, and their PhysicalId values are returned. The lazy
            // query is run again by each Count and ElementAt below.
            var macroList = Inputs.Where(input => input.Name == description).Select(input => input.PhysicalId);

            if (macroList.Count() > 1)
            {
                // Two or more inputs with the same name are treated as an error instead of picking
                // one.
                throw new InvalidOperationException(Properties.Strings.DuplicateMacroMessage);
            }

            if (macroList.Count() <= 0)
            {
                return byte.MaxValue; // We want an invalid location (ID)
            }

            // Exactly one match: its physical id is returned.
            return macroList.ElementAt(0);
        }

        /// <summary>
        /// Returns a prefix ending in a space, or an empty string, so callers can put it directly
        /// in front of the instruction text. For example, lightbar id 0x2A gives "[Lightbar] Id=2A
        /// ".
        /// </summary>
        private string GetDeviceName(byte deviceId)
        {

            switch (deviceId)
            {
				case (byte)DeviceId.ExpansionModuleOne:
					// Both expansion slots get their prefix from the type of accessory installed
					// in that slot.
					return GetExpansionDeviceName(GetAccessory(deviceId).AccessoryId);
				case (byte)DeviceId.ExpansionModuleTwo:
					return GetExpansionDeviceName(GetAccessory(deviceId).AccessoryId);
				case (byte)DeviceId.Siren:
					// The siren id is prefixed only when an external siren is set. The core module
					// and any id outside the lightbar range get no prefix.
					if (HasExternalSiren) {
						return string.Format("[External Siren] Id={0} ", deviceId.ToString("X2"));
					}
					return string.Empty;
				default:
					if (Alrano.IO.Output.Lightbar.LightbarDeviceIdRange.Contains(deviceId)) {
						return string.Format("[Lightbar] Id={0} ", deviceId.ToString("X2"));
					}
					return string.Empty;
            }
        }

        /// <summary>
        /// Maps an accessory type to a bracketed prefix with a trailing space; types not listed,
        /// such as the positional modules, give an empty string.
        /// </summary>
        private string GetExpansionDeviceName(AccessoryId id)
        {
            switch (id)
            {
                case AccessoryId.LightbarExpansionModule:
                case AccessoryId.BlitzExpansionModule:
                    return "[Expansion Module] ";
                case AccessoryId.TriView:
                case AccessoryId.Viper:
                case AccessoryId.PowerView:
                case AccessoryId.ViperGrande:
                case AccessoryId.VersaView2:
                case AccessoryId.VersaView1:
                case AccessoryId.VenomEE:
                case AccessoryId.Venom:
                case AccessoryId.VForce45E:
                case AccessoryId.VForce45:
                case AccessoryId.VertexBeacon:
                case AccessoryId.TriFire:
                case AccessoryId.MaxView:
                case AccessoryId.NovaView2:
                case AccessoryId.RanexSC:
                case AccessoryId.MaxNova:
                case AccessoryId.VertexNova:
                case AccessoryId.SmallVsplit:
                case AccessoryId.NovaView1:
                    return "[Inner Edge] ";
                default:
                    return string.Empty;
            }
        }
        #endregion
    }
}
