/*
 * Defines the instruction set for building CAN command records. Lookup tables map friendly names
 * to the command and device bytes, and a table of prototype records is built from those bytes.
 * Factory methods clone a prototype, overwrite its Device field and fill its parameter fields.
 * Every property except DefaultFlashPatternInstructionGroupPrototypes builds new collections on
 * each read; that one is a single static collection created when the type initializes.
 * Flash-pattern groups are cloned from it and then get one bit set in the Bitmap of their On and
 * pattern-mask instructions. Helpers at the end select instructions by name and Device byte, and
 * BuildArrow1 assembles a five-step pattern sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.Utilities.ExtensionMethods;
using Alrano.Utilities.Fields;
using System.Xml.Serialization;

namespace Alrano.CanCom.Instructions
{
    /// <summary>
    /// Nearly everything here is static. The one instance member is UpdateMask(byte); each record
    /// otherwise carries only the Name and Fields set on it, and the factories read and replace
    /// those.
    /// </summary>
    public class TellarelInstruction : Instruction
    {
        /// <summary>
        /// Maps each instruction's friendly name to the byte written in its Command field, with a
        /// FirmwareName symbol alongside. The table is built anew on each read, so editing the
        /// returned collection changes nothing here. Entries are not in Value order: 10, 11, 12, 18
        /// and 24 follow the 130–135 block. ConditionalTerminator and the comment helper have no
        /// entry here; their Command bytes are set directly.
        /// </summary>
        public static ObservableCollection<IdentifierGroup> CommandIds
        {
            get
            {
                return new ObservableCollection<IdentifierGroup>{
                      new IdentifierGroup {FriendlyName = InstructionNames.OffCommand, Value = 0, FirmwareName = "_LB_OFF"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.OnCommand, Value = 1, FirmwareName = "_LB_ON"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.LowPowerCommand, Value = 2, FirmwareName = "_LB_LP"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.HighPowerCommand, Value = 3, FirmwareName = "_LB_HP"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.CruiseOffCommand, Value = 4, FirmwareName = "_LB_CRZOFF"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.CruiseOnCommand, Value = 5, FirmwareName = "_LB_CRZON"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.SingleBytePatternMask, Value = 6, FirmwareName = "_LB_PATT"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.PatternMaskParameter, Value = 7, FirmwareName = "_LB_PATTM"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.CruiseIntensityCommand, Value = 8, FirmwareName = "_LB_CRZ"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.ToneCommand, Value = 16, FirmwareName = "_SIR_TONE"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.SetCommand, Value = 130, FirmwareName = "_SET"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.ActivateCommand, Value = 131, FirmwareName = "_ACT"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.IfStatement, Value = 132, FirmwareName = "_IF"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.IfNotStatement, Value = 133, FirmwareName = "_IFN"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.GotoStatement, Value = 134, FirmwareName = "_GOTO"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.DeactivateCommand, Value = 135, FirmwareName = "_DEACT"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.ActivityTone, Value = 10, FirmwareName = "_ACT_TONE"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.SetIntensity, Value = 11, FirmwareName = "_SET_INTENSITY"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.SetBacklight, Value = 12, FirmwareName = "_SET_BACK_LIGHT"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.OverrideTone, Value = 18, FirmwareName = "_OVR"}
                    , new IdentifierGroup {FriendlyName = InstructionNames.TaDisplayCommand, Value = 24, FirmwareName = "_DIS_TA"}
                        
                };
            }
        }
        /// <summary>
        /// Maps device friendly names to the byte placed in an instruction's Device field, rebuilt
        /// on every read like CommandIds. Placeholder maps to 0, the same Device byte that
        /// ConditionalTerminator carries. SixAndSlideControlHead uses its friendly-name constant as
        /// its FirmwareName.
        /// </summary>
        public static ObservableCollection<IdentifierGroup> DeviceIds
        {
            get
            {
                return new ObservableCollection<IdentifierGroup>{
                      new IdentifierGroup {FriendlyName = DeviceNames.CanComArm, Value = 11, FirmwareName = "CanCom ARM"}
                    , new IdentifierGroup {FriendlyName = DeviceNames.HandHeldControlHead, Value = 65,  FirmwareName = "Hand Held Control Head"}
                    , new IdentifierGroup {FriendlyName = DeviceNames.TellarelBar, Value = 16, FirmwareName = "Lightbar"}
                    , new IdentifierGroup {FriendlyName = DeviceNames.Placeholder, Value = 0, FirmwareName = "Placeholder"}
                    , new IdentifierGroup {FriendlyName = DeviceNames.TellarelBarNoOp, Value = 141, FirmwareName = "Tellarel Bar No Op"}
                    , new IdentifierGroup {FriendlyName = DeviceNames.LargeControlHead, Value = 66, FirmwareName = "Large Control Head"}
                    , new IdentifierGroup {FriendlyName = DeviceNames.SixAndSlideControlHead, Value = 67, FirmwareName = DeviceNames.SixAndSlideControlHead}

                };
            }
        }
        /// <summary>
        /// Returns the Value of the entry whose FriendlyName equals the given string. String == is
        /// an ordinal, case-sensitive comparison, so the argument must match the constant exactly.
        /// </summary>
        private static byte IdentifierValue(string friendlyName, ObservableCollection<IdentifierGroup> collection)
        {
            return collection.Find(i => i.FriendlyName == friendlyName).Value;
        }        
        /// <summary>
        /// Example: DeviceId(DeviceNames.TellarelBar) gives 16 and DeviceId(DeviceNames.CanComArm)
        /// gives 11. Each call rebuilds the DeviceIds table before searching it.
        /// </summary>
        public static byte DeviceId(string friendlyName)
        {
            return IdentifierValue(friendlyName, DeviceIds);
        }

        /// <summary>
        /// Example: CommandId(InstructionNames.IfStatement) gives 132. The prototype table calls
        /// this once per record, and each call rebuilds the whole CommandIds table.
        /// </summary>
        public static byte CommandId(string friendlyName)
        {
            return IdentifierValue(friendlyName, CommandIds);
        }
        //The names of each comment description (which just translates between name and id)
        public static ObservableCollection<KeyValuePair<string, byte>> CommentIds
        {
            get
            {
                // Holds a single pair, GuiTaPageHelper to 128. No CommandIds entry uses 128, so a
                // comment record's Command byte does not coincide with any command id.
                return new ObservableCollection<KeyValuePair<string, byte>>
                {
                    new KeyValuePair<string, byte>(InstructionNames.GuiTaPageHelper, 128),
                };
            }
        }
        //Returns the matching comment ID
        public static byte GetCommentId(string name)
        {
            // Returns the byte of the pair whose Key equals name. InstructionGroupComments uses it
            // to fill the Command field of the comment record.
            return CommentIds.Find(i => i.Key == name).Value;
        }
        //Returns the matching comment name
        public static string GetCommentName(byte commentId)
        {
            // Reverse of GetCommentId: with the one entry, GetCommentName(128) returns
            // InstructionNames.GuiTaPageHelper.
            return CommentIds.Find(i => i.Value == commentId).Key;
        }

        //Calculate the total bytes in the instruction group
        public static int GetInstructionGroupLength(InstructionGroup instructionGroup)
        {
            // Each instruction is cast to Record so the whole group can go to
            // FieldFunctions.CumulativeBytes. The result is the number of elements in the sequence
            // that call returns, not a sum of the records' Length fields.
            return FieldFunctions.CumulativeBytes(new ObservableCollection<Record>(instructionGroup.Instructions.Select(o => o as Record)))
                .Count();
        }

        public static InstructionGroup InstructionPrototypes
        {
            get
            {
                // Returns clones of the DeviceIndependentInstructions records, in the same order.
                // That property builds fresh records on every read, so nothing returned here is
                // shared with an earlier call.
                var prototypes = new InstructionGroup();
                DeviceIndependentInstructions.Instructions.ForEach(i => prototypes.Instructions.Add(i.Clone() as TellarelInstruction));
                return prototypes;
            }
        }

        //Builds all of the common instructions, so that they may then be copied
        public static  InstructionGroup InstructionGroupComments
        {
            get
            {
                InstructionGroup instructionGroup;
                // The only comment record. Its Length of 4 counts its four one-byte fields:
                // Length, Device, Command and CommentField1. Device is CanComArm (11), and Command
                // is comment id 128 rather than a CommandIds value.
                instructionGroup = new InstructionGroup
                {
                	Instructions = new ObservableCollection<TellarelInstruction> 
					{
						new TellarelInstruction() {Name = InstructionNames.GuiTaPageHelper, Fields = new ObservableCollection<Field> {
							new Field(PropNames.Length, new byte[]{4}),
							new Field(PropNames.Device, new []{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}),
							new Field(PropNames.Command, new []{TellarelInstruction.GetCommentId(InstructionNames.GuiTaPageHelper)}),
							new Field(PropNames.CommentField1, new byte[]{0})}}}
				};
            	return instructionGroup;
			}
        }

        public static  InstructionGroup DeviceIndependentInstructions
        {
            get
            {
                var instructionPrototypes = new InstructionGroup();
                // Every record starts with Length, Device and Command in that order, then its
                // parameter fields. Length is the record's size with its own byte included: On is
                // 1 + 1 + 1 + 8 Bitmap bytes = 11, and If is 3 + InputNumber + StateNumber = 5.
                // Adding or resizing a field means changing Length to match. The Device values are
                // only defaults, because MakePrototypeTellarelInstruction overwrites them.
                instructionPrototypes.Instructions = new ObservableCollection<TellarelInstruction>
				{
					new TellarelInstruction {
						// Default devices: On, Off, LowPower, HighPower, CruiseOn, CruiseOff,
						// PatternMaskParameter and SingleBytePatternMask use TellarelBar (16).
						// ActivityTone uses LargeControlHead (66), and CruiseIntensity and Tone
						// use Placeholder (0); the rest use CanComArm (11). ConditionalTerminator
						// has Device and Command both 0 and no CommandIds entry, so its Command
						// byte equals OffCommand's id and only Name tells them apart.
						// ActivityTone's Length of 5 leaves two bytes for ActivationToneDelay
						// after the three header bytes.
						Name = InstructionNames.ActivateCommand, 
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.ActivateCommand)}),
							new Field(PropNames.InputNumber, new byte[]{0})
						}
					},
					new TellarelInstruction {
						Name = InstructionNames.ActivityTone,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{5}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.LargeControlHead)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.ActivityTone)}),
							new Field(PropNames.ActivationToneDelay, 2, true, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.ConditionalTerminator,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{3}),
							new Field(PropNames.Device, new byte[]{0}),
							new Field(PropNames.Command, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.CruiseIntensityCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.Placeholder)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.CruiseIntensityCommand)}),
							new Field(PropNames.Intensity, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.CruiseOffCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{11}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.TellarelBar)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.CruiseOffCommand)}),
							new Field(PropNames.Bitmap, new byte[]{0, 0, 0, 0, 0, 0, 0, 0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.CruiseOnCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{11}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.TellarelBar)}), 
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.CruiseOnCommand)}), 
							new Field(PropNames.Bitmap, new byte[]{0, 0, 0, 0, 0, 0, 0, 0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.DeactivateCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.DeactivateCommand)}),
							new Field(PropNames.InputNumber, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.GotoStatement,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.GotoStatement)}),
							new Field(PropNames.AddressOffset, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.HighPowerCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{11}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.TellarelBar)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.HighPowerCommand)}), 
							new Field(PropNames.Bitmap, new byte[]{0, 0, 0, 0, 0, 0, 0, 0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.IfStatement,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{5}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.IfStatement)}),
							new Field(PropNames.InputNumber, new byte[]{0}),
							new Field(PropNames.StateNumber, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.IfNotStatement,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{5}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}), 
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.IfNotStatement)}), 
							new Field(PropNames.InputNumber, new byte[]{0}), 
							new Field(PropNames.StateNumber, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.LowPowerCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{11}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.TellarelBar)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.LowPowerCommand)}),
							new Field(PropNames.Bitmap, new byte[]{0, 0, 0, 0, 0, 0, 0, 0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.OffCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{11}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.TellarelBar)}), 
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.OffCommand)}),
							new Field(PropNames.Bitmap, new byte[]{0, 0, 0, 0, 0, 0, 0, 0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.OnCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{11}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.TellarelBar)}), 
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.OnCommand)}), 
							new Field(PropNames.Bitmap, new byte[]{0, 0, 0, 0, 0, 0, 0, 0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.OverrideTone,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.OverrideTone)}),
							new Field(PropNames.ToneIndex, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.PatternMaskParameter,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{15}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.TellarelBar)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.PatternMaskParameter)}),
							new Field(PropNames.PatternIndex, new byte[]{1}),
							new Field(PropNames.Delay, new byte[]{0}),
							new Field(PropNames.Phase, new byte[] { 1}),
                            new Field(PropNames.MaxOnTimeLowPowerDutyCycle, new PackField(TellarelInstructionMethods.PackMaxOnTimeLowPowerDutyCycle), new UnpackField(TellarelInstructionMethods.UnpackMaxOnTimeLowPowerDutyCycle), 0, new []{PropNames.MaxOnTime, PropNames.LowPowerDutyCycle}),
							new Field(PropNames.Bitmap, new byte[]{0, 0, 0, 0, 0, 0, 0, 0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.SingleBytePatternMask,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{8}),
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.TellarelBar)}), 
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.SingleBytePatternMask)}), 
							new Field(PropNames.PatternIndex, new byte[]{1}),
							new Field(PropNames.Delay, new byte[]{0}),
							new Field(PropNames.Phase, new byte[]{1}),
                            new Field(PropNames.MaxOnTimeLowPowerDutyCycle, new PackField(TellarelInstructionMethods.PackMaxOnTimeLowPowerDutyCycle), new UnpackField(TellarelInstructionMethods.UnpackMaxOnTimeLowPowerDutyCycle), 0, new []{PropNames.MaxOnTime, PropNames.LowPowerDutyCycle}), 
							new Field(PropNames.OutputNumber, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.SetBacklight,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}), 
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.SetBacklight)}), 
							new Field(PropNames.BacklightIntensity, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.SetCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{5}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}), 
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.SetCommand)}), 
							new Field(PropNames.InputNumber, new byte[]{0}), 
							new Field(PropNames.StateNumber, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.SetIntensity,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.SetIntensity)}), 
							new Field(PropNames.LedIntensity, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.TaDisplayCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.CanComArm)}), 
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.TaDisplayCommand)}), 
							new Field(PropNames.TaDisplayDirection, new byte[]{0})
						}
					},
					new TellarelInstruction
					{
						Name = InstructionNames.ToneCommand,
						Fields = new ObservableCollection<Field>
						{
							new Field(PropNames.Length, new byte[]{4}), 
							new Field(PropNames.Device, new byte[]{TellarelInstruction.DeviceId(DeviceNames.Placeholder)}),
							new Field(PropNames.Command, new byte[]{TellarelInstruction.CommandId(InstructionNames.ToneCommand)}),
							new Field(PropNames.ToneIndex, new byte[]{0})
						}
					}
				};
                // A new group of new records is produced on every read, so changes to one result
                // never reach the next.
                return instructionPrototypes;
            }
        }

        /// <summary>
        /// Returns every independent prototype cloned with its Device byte replaced by deviceId.
        /// Each clone keeps its prototype's Length, Command and parameter defaults.
        /// </summary>
        private static  InstructionGroup ConvertCommonToDeviceSpecificInstructions(byte deviceId)
        {
            var instructions = new InstructionGroup();
            //Create a collection of specific instructions based on the iteration of each instruction in common instructions
            foreach (var i in DeviceIndependentInstructions.Instructions)
            {
                var instructionClone = i.Clone() as TellarelInstruction;
                // The Device byte is replaced on every record, including ConditionalTerminator,
                // whose prototype Device is 0.
                instructionClone.Fields.UpdateField(PropNames.Device, new[] { deviceId });
                instructions.Instructions.Add(instructionClone);
            }
            return instructions;
        }

        /// <summary>
        /// Finds the named record in a freshly cloned prototype set, clones it again and sets its
        /// Device field; every other field keeps its prototype default. The MakePrototype* builders
        /// below start from this and then fill their own parameters.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelInstruction(string instructionName, byte deviceId)
        {
            var target = InstructionPrototypes.Instructions.Find(i => i.Name == instructionName);
            // A name with no prototype gives null. The builders below use the result without a
            // check, but each passes a name that DeviceIndependentInstructions contains.
            if (target == null)
            {
                return null;
            }
            var result = target.Clone() as TellarelInstruction;
            result.Fields.UpdateField(PropNames.Device, new[] { deviceId });
            return result;
        }
        /// <summary>
        /// Takes a device name rather than a byte and resolves it through DeviceId. The bitmap
        /// argument replaces the prototype's eight zero Bitmap bytes.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelOnCommand(string deviceName, byte[] bitmap)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.OnCommand, DeviceId(deviceName));
            result.Fields.UpdateField(PropNames.Bitmap, bitmap);
            return result;
        }
        /// <summary>
        /// Same steps as the On builder, but for OffCommand, whose command id is 0.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelOffCommand(string deviceName, byte[] bitmap)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.OffCommand, DeviceId(deviceName));
            result.Fields.UpdateField(PropNames.Bitmap, bitmap);
            return result;
        }
        /// <summary>
        /// MaxOnTime and LowPowerDutyCycle are not separate fields in the prototype. They are the
        /// two part names given to the packed MaxOnTimeLowPowerDutyCycle field, which carries the
        /// TellarelInstructionMethods pack and unpack delegates.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelPatternMask(string deviceName, byte patternIndex, byte delay, byte phase, byte maxOnTime, byte lowPowerDutyCycle, byte[] bitmap)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.PatternMaskParameter, DeviceId(deviceName));
            result.Fields.UpdateField(PropNames.PatternIndex, new[] { patternIndex });
            result.Fields.UpdateField(PropNames.Delay, new[] { delay });
            result.Fields.UpdateField(PropNames.Phase, new[] { phase });
            result.Fields.UpdateField(PropNames.MaxOnTime, new[] { maxOnTime });
            result.Fields.UpdateField(PropNames.LowPowerDutyCycle, new[] { lowPowerDutyCycle });
            result.Fields.UpdateField(PropNames.Bitmap, bitmap);
            return result;
        }
        /// <summary>
        /// Mirrors the pattern-mask builder but ends with a one-byte OutputNumber instead of an
        /// eight-byte Bitmap. That is why its prototype Length is 8 rather than 15.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelSingleBytePatternMask(string deviceName, byte patternIndex, byte delay, byte phase, byte maxOnTime, byte lowPowerDutyCycle, byte outputNumber)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.SingleBytePatternMask, DeviceId(deviceName));
            result.Fields.UpdateField(PropNames.PatternIndex, new[] { patternIndex });
            result.Fields.UpdateField(PropNames.Delay, new[] { delay });
            result.Fields.UpdateField(PropNames.Phase, new[] { phase });
            result.Fields.UpdateField(PropNames.MaxOnTime, new[] { maxOnTime });
            result.Fields.UpdateField(PropNames.LowPowerDutyCycle, new[] { lowPowerDutyCycle });
            result.Fields.UpdateField(PropNames.OutputNumber, new[] { outputNumber });

            return result;
        }
        /// <summary>
        /// This is the one builder that passes a number rather than a byte array to UpdateField.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelActivityToneCommand(int toneDelay, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.ActivityTone, deviceId);
            // The int is narrowed to short first. In C#'s default unchecked context only the low
            // 16 bits remain, so 70000 becomes 4464.
            result.Fields.UpdateField(PropNames.ActivationToneDelay, (short)toneDelay);
            return result;
        }
        /// <summary>
        /// Fills LedIntensity on a SetIntensity record (command id 11). deviceId is a raw byte, not
        /// a device name.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelSetDisplayIntensityCommand(byte intensity, byte deviceId)
        {

            var result = MakePrototypeTellarelInstruction(InstructionNames.SetIntensity, deviceId);
            result.Fields.UpdateField(PropNames.LedIntensity, new[] { intensity });
            return result;
        }
        /// <summary>
        /// Backlight counterpart of the display-intensity builder: command id 12, writing
        /// BacklightIntensity.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelSetBacklightIntensityCommand(byte intensity, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.SetBacklight, deviceId);
            result.Fields.UpdateField(PropNames.BacklightIntensity, new[] { intensity });
            return result;
        }
        /// <summary>
        /// Writes the Intensity field of CruiseIntensityCommand (id 8). The prototype's Placeholder
        /// device is replaced by deviceId.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelSetCruiseLightIntensityCommand(byte intensity, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.CruiseIntensityCommand, deviceId);
            result.Fields.UpdateField(PropNames.Intensity, new[] { intensity });
            return result;
        }
        /// <summary>
        /// The bitmap replaces the eight-byte Bitmap of CruiseOnCommand (id 5). The parameters are
        /// bitmap then deviceId, the reverse of the On and Off builders, which take the device name
        /// first.
        /// </summary>
        public static TellarelInstruction MakePrototypeCruiseOnCommand(byte[] bitmap, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.CruiseOnCommand, deviceId);
            result.Fields.UpdateField(PropNames.Bitmap, bitmap);
            return result;
        }
        /// <summary>
        /// CruiseOffCommand (id 4) counterpart of the cruise-on builder, with the same argument
        /// order.
        /// </summary>
        public static TellarelInstruction MakePrototypeCruiseOffCommand(byte[] bitmap, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.CruiseOffCommand, deviceId);
            result.Fields.UpdateField(PropNames.Bitmap, bitmap);
            return result;
        }
        /// <summary>
        /// ToneCommand (id 16) writes ToneIndex. Its prototype device is Placeholder until deviceId
        /// replaces it.
        /// </summary>
        public static TellarelInstruction MakePrototypeTellarelToneCommand(byte toneIndex, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.ToneCommand, deviceId);
            result.Fields.UpdateField(PropNames.ToneIndex, new[] { toneIndex });
            return result;
        }
        /// <summary>
        /// OverrideTone (id 18) uses the same ToneIndex field name as ToneCommand; only Name and
        /// Command differ.
        /// </summary>
        public static TellarelInstruction MakePrototypeOverrideToneCommand(byte toneIndex, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.OverrideTone, deviceId);
            result.Fields.UpdateField(PropNames.ToneIndex, new[] { toneIndex });
            return result;
        }
        /// <summary>
        /// Passes device 0, matching the terminator prototype, so the record stays Length 3, Device
        /// 0, Command 0.
        /// </summary>
        public static TellarelInstruction MakePrototypeConditionalTerminator()
        {
            return MakePrototypeTellarelInstruction(InstructionNames.ConditionalTerminator, 0);
        }
        /// <summary>
        /// IfNot and If records share one layout (Length 5, then InputNumber and StateNumber); only
        /// the Command byte differs, 133 versus 132.
        /// </summary>
        public static TellarelInstruction MakePrototypeIfNotStatement(byte inputNumber, byte stateNumber, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.IfNotStatement, deviceId);
            result.Fields.UpdateField(PropNames.InputNumber, new[] { inputNumber });
            result.Fields.UpdateField(PropNames.StateNumber, new[] { stateNumber });
            return result;
        }
        public static TellarelInstruction MakePrototypeIfStatement(byte inputNumber, byte stateNumber, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.IfStatement, deviceId);
            result.Fields.UpdateField(PropNames.InputNumber, new[] { inputNumber });
            result.Fields.UpdateField(PropNames.StateNumber, new[] { stateNumber });
            return result;
        }
        /// <summary>
        /// Goto (command 134) stores a single AddressOffset byte after the header.
        /// </summary>
        public static TellarelInstruction MakePrototypeGotoStatement(byte addressOffset, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.GotoStatement, deviceId);
            result.Fields.UpdateField(PropNames.AddressOffset, new[] { addressOffset });
            return result;
        }
        /// <summary>
        /// Activate (131) and Deactivate (135) both carry only InputNumber after the header.
        /// </summary>
        public static TellarelInstruction MakePrototypeActivateCommand(byte inputNumber, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.ActivateCommand, deviceId);
            result.Fields.UpdateField(PropNames.InputNumber, new[] { inputNumber });
            return result;
        }
        /// <summary>
        /// LowPower is command 2 and HighPower is command 3; in both, the bitmap replaces the
        /// prototype Bitmap.
        /// </summary>
        public static TellarelInstruction MakePrototypeLowPowerCommand(byte[] bitmap, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.LowPowerCommand, deviceId);
            result.Fields.UpdateField(PropNames.Bitmap, bitmap);
            return result;
        }
        public static TellarelInstruction MakePrototypeHighPowerCommand(byte[] bitmap, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.HighPowerCommand, deviceId);
            result.Fields.UpdateField(PropNames.Bitmap, bitmap);
            return result;
        }
        public static TellarelInstruction MakePrototypeDeactivateCommand(byte inputNumber, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.DeactivateCommand, deviceId);
            result.Fields.UpdateField(PropNames.InputNumber, new[] { inputNumber });
            return result;
        }
        /// <summary>
        /// SetCommand (130) has the same InputNumber and StateNumber pair as the If builders.
        /// </summary>
        public static TellarelInstruction MakePrototypeSetCommand(byte inputNumber, byte stateNumber, byte deviceId)
        {
            var result = MakePrototypeTellarelInstruction(InstructionNames.SetCommand, deviceId);
            result.Fields.UpdateField(PropNames.InputNumber, new[] { inputNumber });
            result.Fields.UpdateField(PropNames.StateNumber, new[] { stateNumber });
            return result;
        }
        
        public static TellarelInstruction GetTellarelInstruction(InstructionGroup instructionGroup, string instructionName, byte deviceId)
        {
            // Both name and device must match, and only the first match is returned. Use
            // GetTellarelInstructions to get all of them.
            var target = instructionGroup.Instructions
                .Find(i => i.Name == instructionName && i.Fields.GetField(PropNames.Device).AsInt32 == deviceId);
            // Device is read through AsInt32 and compared with deviceId widened to int, so
            // deviceId 16 matches a Device field that reads 16.
            return target as TellarelInstruction;
        }
        public static InstructionGroup GetTellarelInstructions(InstructionGroup instructionGroup, string instructionName, byte deviceId)
        {
            // Builds a new group that holds the matches. The source group's Name is not copied
            // across.
            InstructionGroup tellarelInstructions = new InstructionGroup();
            tellarelInstructions.Instructions = GetTellarelInstructions(instructionGroup.Instructions, instructionName, deviceId);

            return tellarelInstructions;
        }

        public static ObservableCollection<TellarelInstruction> GetTellarelInstructions(ObservableCollection<TellarelInstruction> instructions, string instructionName, byte deviceId) {
            // Where only filters, so the returned collection holds the same instruction objects as
            // the source. Changing a field on a result changes it in the source group too. No
            // match gives an empty collection.
            return new ObservableCollection<TellarelInstruction>(
                instructions.Where(instruction => 
                    instruction.Name == instructionName && instruction.Fields.GetField(PropNames.Device).AsInt32 == deviceId)
                );
        }

        public static  TellarelInstruction MakePrototypeComment(string instructionName)
        {
            // Searches a freshly built InstructionGroupComments, which holds one record,
            // GuiTaPageHelper, and returns a clone of the match.
            var comment = InstructionGroupComments.Instructions.Find(i => i.Name == instructionName);
            return comment.Clone() as TellarelInstruction;
        }

        public static  TellarelInstruction MakePrototypeComment(string instructionName, byte commentField1)
        {
            // Sets CommentField1 on the clone from the overload above, then returns a further
            // clone of that record.
            var comment = MakePrototypeComment(instructionName);
            comment.Fields.UpdateField(PropNames.CommentField1, new[] { commentField1 });
            return comment.Clone() as TellarelInstruction;
        }

        /// <summary>
        /// The one static field. Unlike the properties here, it is built once when the type
        /// initializes and the same collection is returned on every read. Anything that modifies it
        /// or its groups therefore affects every later caller.
        /// MakeFlashPatternInstructionGroupFromPrototypes clones a group before changing it.
        /// </summary>
        private readonly static ObservableCollection<InstructionGroup> _defaultFlashPatternInstructionGroupPrototypes = InitializeDefaultFlashPatternInstructionGroupPrototype();

        public static ObservableCollection<InstructionGroup> DefaultInstructionGroups
        {
            get
            {
                // Each read calls BuildArrow1 again, giving a one-element collection that holds a
                // new group.
                return new ObservableCollection<InstructionGroup>
                {
                    BuildArrow1()
                };
            }
        }

        /// <summary>
        /// Two groups, each an On command followed by a pattern-mask command. SingleLightPatternChp
        /// uses Device CanComArm (11), and SingleLightPatternLightBar uses TellarelBar (16). Their
        /// Bitmaps stay all zero; bits are set later on each copy.
        /// </summary>
        private static ObservableCollection<InstructionGroup> InitializeDefaultFlashPatternInstructionGroupPrototype()
        {
            return new  ObservableCollection<InstructionGroup>
            {
                new InstructionGroup
                {
                    Name = InstructionGroupNames.SingleLightPatternChp,
                    Instructions = new ObservableCollection<TellarelInstruction>
                    {
                        MakePrototypeTellarelInstruction(InstructionNames.OnCommand, DeviceId(DeviceNames.CanComArm)),
                        MakePrototypeTellarelInstruction(InstructionNames.PatternMaskParameter, DeviceId(DeviceNames.CanComArm))
                    }
                },
                new InstructionGroup
                {
                    Name = InstructionGroupNames.SingleLightPatternLightBar,
                    Instructions = new ObservableCollection<TellarelInstruction>
                    {
                        MakePrototypeTellarelInstruction(InstructionNames.OnCommand, DeviceId(DeviceNames.TellarelBar)),
                        MakePrototypeTellarelInstruction(InstructionNames.PatternMaskParameter, DeviceId(DeviceNames.TellarelBar))
                    }
                }
            };

        }

        public static ObservableCollection<InstructionGroup> DefaultFlashPatternInstructionGroupPrototypes
        {
            get { return _defaultFlashPatternInstructionGroupPrototypes; }
        }

        /// <summary>
        /// Clones the named prototype group, then sets bit mask in each On and pattern-mask Bitmap
        /// and overwrites Device with the id of deviceName. Example: mask 10 on
        /// SingleLightPatternLightBar sets byte 1 to 0x04 in both Bitmaps. Because Device is
        /// overwritten after cloning, either prototype can be aimed at any device.
        /// </summary>
        public static InstructionGroup MakeFlashPatternInstructionGroupFromPrototypes(string name, byte mask, string deviceName)
        {
            var instructionGroup = DefaultFlashPatternInstructionGroupPrototypes
                .Find(group => group.Name == name).Clone() as InstructionGroup;

            // Only instructions named OnCommand or PatternMaskParameter are changed; any others in
            // the group are left as they are.
            foreach (string fieldName in new List<string> 
            {
                InstructionNames.OnCommand,
                InstructionNames.PatternMaskParameter
            })
            {
                bool targetInstruction(TellarelInstruction instruction)
                {
                    return instruction.Name == fieldName;
                }
                // FindAll gathers every instruction of this name, so a group with several On
                // commands gets the bit set in each.
                var allInstructionsOfType =
                    instructionGroup.Instructions.FindAll(targetInstruction);

                allInstructionsOfType.ForEach(foundInstruction => { foundInstruction.UpdateMask(mask);
                foundInstruction.Fields.UpdateField(PropNames.Device, new []{DeviceId(deviceName)});});
            }

            // Name is set to the requested name, the same string the prototype group was found by.
            instructionGroup.Name = name;
            return instructionGroup;
        }

        public void UpdateMask(byte mask)
        {
            // Applies the static overload below to this record.
            UpdateMask(this, mask);
        }

        /// <summary>
        /// Sets one bit in the Bitmap field and writes the bytes back. mask is a bit index counted
        /// from bit 0 of array byte 0. Bits already set stay set and nothing is cleared, so calls
        /// accumulate, and repeating an index changes nothing. The record must have a Bitmap field:
        /// On, Off, power, cruise and PatternMaskParameter records have one, SingleBytePatternMask
        /// does not.
        /// </summary>
        public static void UpdateMask(Alrano.Utilities.Fields.Record instruction, byte mask)
        {
            var oldMask = instruction.Fields.GetField(PropNames.Bitmap).AsConfigValue.ToByteArray(false);
            // byteOffset and bitOffset are mask / 8 and mask % 8; both branches below give the
            // remainder. For mask 10, byteOffset is 1 and bitOffset is 10 - 8 = 2. For mask 5,
            // byteOffset is 0 and bitOffset is 5.
            byte byteOffset = (byte)(mask/8);
            byte bitOffset = byteOffset > 0 ? (byte)(mask - (byteOffset*8)) : mask;

            // Math.Pow(2, bitOffset) is exact for 0 to 7, so the cast gives 1 to 128. byteOffset
            // must lie inside the array: 0 to 7 for eight-byte Bitmaps, so mask must be below 64.
            oldMask[byteOffset] |= (byte)Math.Pow(2, bitOffset);

            instruction.Fields.UpdateField(PropNames.Bitmap, oldMask);
        }

        /// <summary>
        /// Builds an eight-byte mask with one bit set. BitArray.CopyTo puts bit i into byte i / 8
        /// at position i % 8, the same indexing UpdateMask uses. So setBit 10 gives byte 1 = 0x04
        /// and zeros elsewhere. setBit outside 0 to 63 makes BitArray.Set throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static IEnumerable<byte> CreateSingleBitSetMask(int setBit)
        {
            var bitArray = new BitArray(64);
            bitArray.Set(setBit, true);

            // (64 + 7) / 8 rounds the bit count up to whole bytes, giving 8.
            var byteArray = new byte[(bitArray.Length + 7) / 8];
            bitArray.CopyTo(byteArray, 0);

            return new List<byte>(byteArray);
        }

        /// <summary>
        /// Builds a five-step group of pattern-mask records. Each step gets its own Phase byte and
        /// a Bitmap with one bit set in byte 2, shifting down one bit per step. Length, Device and
        /// Command come from the PatternMaskParameter prototype: 15, 16 and 7.
        /// </summary>
        public static InstructionGroup BuildArrow1()
        {
            var instructionGroup = new InstructionGroup {Name = "Arrow1"};
            // basePattern is a clone of the PatternMaskParameter prototype; only its Name and its
            // first three fields are used.
            var basePattern = InstructionPrototypes.Instructions.Find(i => i.Name == InstructionNames.PatternMaskParameter).Clone() as Instruction;
            int totalSteps = 5;

            for (int counter = 1; counter <= totalSteps; counter++)
            {
                // totalSteps / 2 is 2 by integer division, so steps 1 and 2 use 2^((counter-1)*2)
                // and steps 3 to 5 use 2^((5-counter)*2). Phase therefore runs 1, 4, 16, 4, 1
                // across the five steps.
                byte firstHalve = (byte)(counter <= totalSteps / 2 ? (byte)Math.Pow(2, ((counter - 1) * 2)) : (byte)Math.Pow(2, ((totalSteps - counter) * 2)));
                // The fallback to 64 applies only when the computed byte is 0, which none of the
                // five values above is.
                if(firstHalve == 0)
                {
                    firstHalve = 64;
                }
                var phaseField = new Field(PropNames.Phase, new[] { firstHalve });
                // Subtraction binds tighter than >>, so this is 64 >> (counter - 1). Byte 2 takes
                // 64, 32, 16, 8, 4 over steps 1 to 5.
                var bitmapField = new Field(PropNames.Bitmap, new byte[8]
                {
                    0, 0, (byte) (64 >> counter -1), 0, 0, 0, 0, 0
                });

                // A new record that keeps the prototype's Name but starts with an empty field
                // list. The parameter fields are added below in record order, and the header goes
                // in afterwards.
                var instructionClone = new TellarelInstruction {Name = basePattern.Name};
                instructionClone.Fields = new ObservableCollection<Field>();
                // PatternIndex gets an empty byte array and carries its value as a ValueKey string
                // instead.
                instructionClone.Fields.Add(new Field(PropNames.PatternIndex, new byte[0]){ValueKey = "_ta_1seq_dir_5"});
                instructionClone.Fields.Add(new Field(PropNames.Delay, new byte[]{ 0 }));
                instructionClone.Fields.Add(phaseField);
                // The same packed field as in the prototype, with the same delegates and part
                // names, but starting from 0xA1 instead of 0.
                instructionClone.Fields.Add(new Field(PropNames.MaxOnTimeLowPowerDutyCycle, new PackField(TellarelInstructionMethods.PackMaxOnTimeLowPowerDutyCycle), new UnpackField(TellarelInstructionMethods.UnpackMaxOnTimeLowPowerDutyCycle), 0xA1, new []{PropNames.MaxOnTime, PropNames.LowPowerDutyCycle}));
                instructionClone.Fields.Add(bitmapField);

                // The first three fields of the base pattern-mask prototype are put in front of the
                // fields set for this step. That puts Length, Device and Command first, the same
                // order every prototype uses.
                instructionClone.Fields.InsertRange(0, new ObservableCollection<Field>(basePattern.Fields.Take(3)));
                instructionGroup.Instructions.Add(instructionClone);
            }

            return instructionGroup;
        }

    }
}
