using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Output;
using Alrano.CanCom.State;
using Alrano.Utilities.Fields;
using Alrano.CanCom.Input.Enums;
using Alrano.CanCom.Input.Events;
using Alrano.Utilities.Enums;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.CanCom.Siren;
using Alrano.CanCom.Constraint;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanCom.Input
{
    /// <summary>
    /// Generic extraction of extra functions defined against an input.
    /// </summary>
    public static class InputExtensions
    {
        /// <summary>
        /// Creates a collection of bytes by adding all commands for this input, which sets the active states outputs off.
        /// </summary>
        internal static Collection<byte> AddArmOffCommand(this CoreInput input)
        {
            List<byte> arm = new List<byte>();
            if (input.processOutputsOff)
            {
                // The mask bits are packed into bytes, rounding up: for example, 12 bits give
                // (12+7)/8 = 2 bytes.
                byte[] onMasks = new byte[(input.outputOffMasks.Length + 7) / 8];
                input.outputOffMasks.CopyTo(onMasks, 0);
                TellarelInstruction inst = TellarelInstruction.MakePrototypeTellarelOffCommand(DeviceNames.CanComArm, onMasks);
                arm.AddRange(FieldFunctions.CumulativeBytes(inst.Fields));
            }
            return new Collection<byte>(arm);
        }

        /// <summary>
        /// Creates a collection of bytes by adding all commands for this input, which sets the active states outputs on.
        /// </summary>
        internal static Collection<byte> AddArmOnCommand(this CoreInput input)
        {
            List<byte> arm = new List<byte>();
            if (input.processOutputsOn)
            {
                byte[] onMasks = new byte[(input.outputOnMasks.Length + 7) / 8];
                input.outputOnMasks.CopyTo(onMasks, 0);
                TellarelInstruction inst = TellarelInstruction.MakePrototypeTellarelOnCommand(DeviceNames.CanComArm, onMasks);
                arm.AddRange(FieldFunctions.CumulativeBytes(inst.Fields));
                // The on flag is cleared once the command is built, so a second call emits nothing
                // until ProcessOutputMasks sets it again. The off flag is left as it is.
                input.processOutputsOn = false; // Processing all input output commands
            }
            return new Collection<byte>(arm);
        }

        /// <summary>
        /// Appends this input's tellarel instructions to the data array property
        /// </summary>
        private static Collection<byte> AppendInstructionsToDataArray(this CoreInput input, List<TellarelInstruction> uniqueInstructions)
        {
            List<byte> dataArray = new List<byte>();
            foreach (TellarelInstruction instr in uniqueInstructions)
            {
                dataArray.AddRange(FieldFunctions.CumulativeBytes(instr.Fields));
            }
            return new Collection<byte>(dataArray);
        }


        /// <summary>
        /// Generates an array of bytes which represent the configured input tables length+data.
        /// </summary>
        public static Collection<byte> BuildInputConfiguration(this CoreInput input,
         int currentInputStateTableOffset, ByteOrder byteOrder)
        {
            List<byte> configuration = new List<byte>();

            // Switch Values
            byte[] switchValues = input.SwitchValues.ToArray();
            // Under LittleEndian the mode byte and each 16-bit field's low byte go out first, as the
            // headers and the file-open parser have them.
            if (byteOrder == ByteOrder.BigEndian)
            {
                configuration.Add(switchValues[1]);
                configuration.Add(switchValues[0]);
            }
            else
            {
                configuration.Add(switchValues[0]);
                configuration.Add(switchValues[1]);
            }
            // Number of States
            configuration.Add((byte)(input.NumberOfStates - 1));
            // Double Click Time
            if (byteOrder == ByteOrder.BigEndian)
            {
                configuration.Add((byte)(input.DoubleClickTime >> 8));
                configuration.Add((byte)(input.DoubleClickTime & 0xff));
            }
            else
            {
                configuration.Add((byte)(input.DoubleClickTime & 0xff));
                configuration.Add((byte)(input.DoubleClickTime >> 8));
            }

            if (byteOrder == ByteOrder.BigEndian)
            {
                // Hold Time
                if (input.SwitchValues.InputMode != InputOperation.MomentaryHoldOff)
                {
                    configuration.Add((byte)(input.HoldTime >> 8));
                    configuration.Add((byte)(input.HoldTime & 0xff));
                }
                else
                {
                    // Force at least one cycle to be run
                    configuration.Add((byte)0x00);
                    configuration.Add((byte)0x14); //20
                }
            }
            else
            {
                if (input.SwitchValues.InputMode != InputOperation.MomentaryHoldOff)
                {
                    configuration.Add((byte)(input.HoldTime & 0xff));
                    configuration.Add((byte)(input.HoldTime >> 8));
                }
                else
                {
                    // Force at least one cycle to be run
                    configuration.Add((byte)0x14); //20
                    configuration.Add((byte)0x00);
                }
            }

            // Offsets
            if (byteOrder == ByteOrder.BigEndian)
            {
                // Only the low 16 bits of the offset are written; offsets above 65535 lose their
                // high bits.
                configuration.Add((byte)(currentInputStateTableOffset >> 8));
                configuration.Add((byte)(currentInputStateTableOffset & 0xff));
            }
            else
            {
                configuration.Add((byte)(currentInputStateTableOffset & 0xff));
                configuration.Add((byte)(currentInputStateTableOffset >> 8));
            }


            return new Collection<byte>(configuration);
        }



        /// <summary>
        /// Generates an array of bytes which represent the configured input state offset tables data using the input state offsets.
        /// Value returned is meant to be concatted to an operation table for input state.
        /// </summary>
        public static Collection<byte> BuildInputStateOffset(this CoreInput input, Collection<byte> operationTable, ByteOrder byteOrder)
        {
            List<byte> InputStateOffsetTable = new List<byte>();
            for (int i = 0; i < input.NumberOfStates; i++)
            {
                byte[] stateOperations = input.GetOperations(i);
                // No state operations indicate an empty state, so no state set offset (known as no-op)
                if (stateOperations.Length == 3)
                {
                    InputStateOffsetTable.Add(0x00);
                    InputStateOffsetTable.Add(0x00);
                }
                else
                {
                    // Set current offset in bytes to get to beginning of this state
                    if (byteOrder == ByteOrder.BigEndian)
                    {
                        // The offset is the operation table's length before this state is added.
                        // For example, if earlier states added 10 bytes, this state's offset is
                        // 10.
                        InputStateOffsetTable.Add((byte)(operationTable.Count >> 8));
                        InputStateOffsetTable.Add((byte)(operationTable.Count & 0xff));
                    }
                    else
                    {
                        InputStateOffsetTable.Add((byte)(operationTable.Count & 0xff));
                        InputStateOffsetTable.Add((byte)(operationTable.Count >> 8));
                    }
                    // Add operations for this state
                    operationTable.AddRange(stateOperations);
                }
            }

            // Put State trip point table if this input has analogs
            if (input.SwitchValues.InputMode == InputOperation.Analog)
            {
                AnalogInput ai = input as AnalogInput;
                if (ai != null)
                    InputStateOffsetTable.AddRange(ai.BuildStateTripPointCollection(byteOrder));
            }

            return new Collection<byte>(InputStateOffsetTable);
        }

        /// <summary>
        /// Generates an array of bytes which represent the configured analog input trip ranges.
        /// </summary>
        public static Collection<byte> BuildStateTripPointCollection(this AnalogInput input, ByteOrder byteOrder)
        {
            List<byte> configuration = new List<byte>();
            foreach (TripObject tripObj in input.TripObjects)
            {
                configuration.Add(tripObj.TripPoint);
                configuration.Add(tripObj.Range);
            }
            return new Collection<byte>(configuration);
        }

        /// <summary>
        /// Takes output associated with a state and creates off and on operation masks.
        /// </summary>
        internal static void ProcessOutputMasks(this CoreInput input, CoreState state)
        {
            // Outputs whose pattern is None are skipped. Any output with a pattern id raises
            // processOutputsOn, and an output without one leaves the flag and the masks as they are.
            List<CoreOutput> activeOutputs = (from patternedOutput in state.ArmPatternCommandOutputs where patternedOutput.OutputPattern.DisplayName != Properties.Resources.None select patternedOutput).ToList();
            foreach (CoreOutput output in activeOutputs)
            {
                CoreFlashPattern pattern = output.OutputPattern;
                if (pattern != null)
                {
                    if (pattern.FlashPatternId != FlashPatternTellarelId.None)
                    {
                        input.outputOnMasks.Set((int)output.BitmapIndex, true);
                        input.processOutputsOn = true;
                    }
                }
            }
        }

        /// <summary>
        /// Generates the collection of bytes
        /// </summary>
        public static Collection<byte> SetupGenericSirenInstructions(this CoreInput input, CoreState state)
        {
            List<byte> waitCommandAndInstructions = new List<byte>();
            if (state.SirenToneToActivate() != null)
            {
                // Figure out what tone id this siren sequence has
                int index = -1;
                var doesContain = SirenToneCollection.YourMasterTonesList.Where(sequence => sequence.Name == state.SirenToneToActivate.Name);
                // The tone id is its 1-based position in the master list; the first entry sends 1.
                // If the name is not found, index stays -1 and is sent as byte 0xFF.
                if (doesContain.Count() == 1)
                {
                    index = SirenToneCollection.YourMasterTonesList.IndexOf(doesContain.ElementAt(0)) + 1;
                }

                List<byte> instruction = new List<byte>();
                if (state.SirenToneToActivate.PlayAsOverrideTone)
                    instruction.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeOverrideToneCommand((byte)index, TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));
                else
                    instruction.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeTellarelToneCommand((byte)index, TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));


                // Add constraint intructions if any constraints 
                waitCommandAndInstructions.AddRange((state.SirenToneToActivate.Constraint as CoreConstraint).AddConstraintCommands((byte)instruction.Count));
                waitCommandAndInstructions.AddRange(instruction);

            }
            return new Collection<byte>(waitCommandAndInstructions);
        }
    }
}
