/*
 * Turns the settings held in a CoreState into the byte stream of device commands, with each public
 * method producing one section as a Collection<Byte>. Most sections have the same shape: a
 * TellarelInstruction is built, its Fields are flattened with FieldFunctions.CumulativeBytes, and
 * the bytes from its constraint, given the command's length, are written in front of it. Outputs
 * that share a grouping key are merged into a single command whose 64-bit bitmap marks each
 * member's BitmapIndex. The traffic-advisor path copies arm settings onto both lightbar patterns
 * and re-resolves pattern ids through FetchTAFlashPattern. It writes those changes back into the
 * pattern objects the state holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.CanCom.Output;
using Alrano.CanCom.Properties;
using Alrano.CanCom.Siren;
using Alrano.Inputs.Enums;
using Alrano.Utilities.Enums;
using Alrano.Utilities.Fields;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanCom.State
{
    /// <summary>
    /// This class ties together the extension methods for various state classes
    /// </summary>
    public static class StateExtensions
    {
        /// <summary>
        /// This method adds Activity Tone commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddActivityToneCommands(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();

            // When the enable flag is off, nothing is emitted and an empty collection is returned.
            if (state.EnableActivityTone.Property)
            {
                List<Byte> activityToneBytes = new List<Byte>();

                // The command is serialized into its own list first, so its byte length is known
                // before the constraint prefix is written. The fixed 4000 argument and the
                // LargeControlHead device id are passed through unchanged.
                activityToneBytes.AddRange(FieldFunctions.CumulativeBytes(
                    TellarelInstruction.MakePrototypeTellarelActivityToneCommand(4000,
                    TellarelInstruction.DeviceId(DeviceNames.LargeControlHead)).Fields));
                // The constraint bytes go in front of the command and receive its length as a
                // Byte. Every constrained command in this class keeps this prefix-then-command
                // order.
                bytes.AddRange(state.EnableActivityTone.Constraint.AddConstraintCommands((Byte)activityToneBytes.Count));
                bytes.AddRange(activityToneBytes);
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds Arm Cruise Off Commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddArmCruiseOffCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // Only arm cruise outputs whose CruiseMode property, cast to the CruiseMode enum,
            // equals Off take part. Outputs set to On are handled by AddArmCruiseOnCommand.
            List<CoreOutput> filteredOutputs = new List<CoreOutput>(state.ArmCruiseCommandOutputs.Where(cruiseOffOutput =>
                ((Alrano.CanCom.Output.Enums.CruiseMode)cruiseOffOutput.CruiseMode.Property) == Alrano.CanCom.Output.Enums.CruiseMode.Off));
            // Outputs are grouped by their LinqExpressionHelperCruiseMode string, so each distinct
            // key becomes one command. The trailing Select returns each group unchanged.
            IEnumerable<IGrouping<string, CoreOutput>> similarCruiseOffOutputs =
                filteredOutputs.GroupBy(cruiseGroupOutput => cruiseGroupOutput.LinqExpressionHelperCruiseMode).Select((cruiseGroup) => cruiseGroup);

            // With no matching outputs the loop is skipped and an empty collection is returned.
            if (similarCruiseOffOutputs.Count() > 0)
            {
                CoreOutput cruiseOffOutput;
                BitArray cruiseBitmap;
                Byte[] bitmapBytes;
                List<Byte> cruiseBytes;

                foreach (IGrouping<string, CoreOutput> similarCruiseOffs in similarCruiseOffOutputs)
                {
                    // The first output of the group stands for all of it. Only its constraint is
                    // used, so any setting of a later member that the key does not capture is
                    // ignored.
                    cruiseOffOutput = similarCruiseOffs.ElementAt(0);
                    // A fresh all-false 64-bit map for each group keeps bits from one group out of
                    // the next.
                    cruiseBitmap = new BitArray(64, false);

                    foreach (CoreOutput output in similarCruiseOffs)
                    {
                        // A BitmapIndex of 64 or more would be out of range for BitArray.Set, so
                        // it is skipped and that output adds no bit to the command.
                        if (output.BitmapIndex < cruiseBitmap.Length)
                        {
                            cruiseBitmap.Set(output.BitmapIndex, true);
                        }
                    }

                    // This is the number of bytes needed for the map, rounded up. With a
                    // MaxBitsPerByte of 8 it is (64 + 7) / 8 = 8 bytes.
                    bitmapBytes = new Byte[(cruiseBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                    // BitArray.CopyTo packs bit n into byte n / 8 at bit position n % 8, lowest
                    // bit first. For example, BitmapIndex 10 sets 0x04 in bitmapBytes[1].
                    cruiseBitmap.CopyTo(bitmapBytes, 0);
                    cruiseBytes = new List<Byte>();
                    // The cruise-off command for the CanComArm device carries the whole map, so
                    // one command covers every output in the group.
                    cruiseBytes.AddRange(FieldFunctions.CumulativeBytes(
                        TellarelInstruction.MakePrototypeCruiseOffCommand(bitmapBytes, TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));
                    // The constraint must be a CoreConstraint, because the as cast yields null for
                    // any other type and the call would then throw NullReferenceException. It is
                    // told the command's length before the command bytes are appended.
                    bytes.AddRange((cruiseOffOutput.CruiseMode.Constraint as CoreConstraint).AddConstraintCommands((Byte)cruiseBytes.Count));
                    bytes.AddRange(cruiseBytes);
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds Arm Cruise On commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddArmCruiseOnCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // This follows the same steps as AddArmCruiseOffCommand, but selects arm cruise
            // outputs whose CruiseMode is On instead of Off.
            List<CoreOutput> filteredOutputs = new List<CoreOutput>(state.ArmCruiseCommandOutputs.Where(cruiseOnOutput =>
                ((Alrano.CanCom.Output.Enums.CruiseMode)cruiseOnOutput.CruiseMode.Property) == Alrano.CanCom.Output.Enums.CruiseMode.On));
            IEnumerable<IGrouping<string, CoreOutput>> similarCruiseOnOutputs =
                filteredOutputs.GroupBy(cruiseGroupOutput => cruiseGroupOutput.LinqExpressionHelperCruiseMode).Select((cruiseGroup) => cruiseGroup);

            if (similarCruiseOnOutputs.Count() > 0)
            {
                CoreOutput cruiseOnOutput;
                BitArray cruiseBitmap;
                Byte[] bitmapBytes;
                List<Byte> cruiseBytes;

                // Each key group yields its own constraint prefix followed by one cruise-on
                // command. GroupBy yields groups in the order their first member appears, so that
                // order sets the order of the commands.
                foreach (IGrouping<string, CoreOutput> similarCruiseOns in similarCruiseOnOutputs)
                {
                    cruiseOnOutput = similarCruiseOns.ElementAt(0);
                    cruiseBitmap = new BitArray(64, false);

                    foreach (CoreOutput output in similarCruiseOns)
                    {
                        // Indexes of 64 and above are left out of the map.
                        if (output.BitmapIndex < cruiseBitmap.Length)
                        {
                            cruiseBitmap.Set(output.BitmapIndex, true);
                        }
                    }

                    bitmapBytes = new Byte[(cruiseBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                    cruiseBitmap.CopyTo(bitmapBytes, 0);
                    cruiseBytes = new List<Byte>();
                    // The command is built for the CanComArm device with the packed map; bits are
                    // packed as in AddArmCruiseOffCommand.
                    cruiseBytes.AddRange(FieldFunctions.CumulativeBytes(
                        TellarelInstruction.MakePrototypeCruiseOnCommand(bitmapBytes, TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));
                    // The prefix uses the first member's CruiseMode constraint, which must be a
                    // CoreConstraint.
                    bytes.AddRange((cruiseOnOutput.CruiseMode.Constraint as CoreConstraint).AddConstraintCommands((Byte)cruiseBytes.Count));
                    bytes.AddRange(cruiseBytes);
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds Arm High Power Commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddArmHighPowerCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // This draws from ArmPowerSettingOutputs rather than the cruise list and keeps only
            // outputs whose PowerMode, cast to the PowerMode enum, is High.
            List<CoreOutput> filteredOutputs = new List<CoreOutput>(state.ArmPowerSettingOutputs.Where(highPowerOutput =>
                ((Alrano.CanCom.Output.Enums.PowerMode)highPowerOutput.PowerMode.Property) == Alrano.CanCom.Output.Enums.PowerMode.High));
            // Grouping by LinqExpressionHelperPowerMode means outputs with the same key share one
            // high-power command.
            IEnumerable<IGrouping<string, CoreOutput>> similarHighPowerOutputs =
                filteredOutputs.GroupBy(powerGroupOutput => powerGroupOutput.LinqExpressionHelperPowerMode).Select((powerGroup) => powerGroup);

            if (similarHighPowerOutputs.Count() > 0)
            {
                CoreOutput highPowerOutput;
                BitArray highPowerBitmap;
                Byte[] bitmapBytes;
                List<Byte> highPowerBytes;

                foreach (IGrouping<string, CoreOutput> similarHighPowers in similarHighPowerOutputs)
                {
                    // The group's first output supplies the constraint for the whole group.
                    highPowerOutput = similarHighPowers.ElementAt(0);
                    highPowerBitmap = new BitArray(64, false);

                    foreach (CoreOutput output in similarHighPowers)
                    {
                        if (output.BitmapIndex < highPowerBitmap.Length)
                        {
                            highPowerBitmap.Set(output.BitmapIndex, true);
                        }
                    }

                    // The same rounding applies here: 64 bits become (64 + MaxBitsPerByte - 1) /
                    // MaxBitsPerByte bytes.
                    bitmapBytes = new Byte[(highPowerBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                    highPowerBitmap.CopyTo(bitmapBytes, 0);
                    highPowerBytes = new List<Byte>();
                    highPowerBytes.AddRange(FieldFunctions.CumulativeBytes(
                        TellarelInstruction.MakePrototypeHighPowerCommand(bitmapBytes, TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));
                    // The prefix comes from the first member's PowerMode constraint and precedes
                    // the command bytes.
                    bytes.AddRange((highPowerOutput.PowerMode.Constraint as Alrano.CanCom.Constraint.CoreConstraint).AddConstraintCommands((Byte)highPowerBytes.Count));
                    bytes.AddRange(highPowerBytes);
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds Arm Low Power Commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddArmLowPowerCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // This mirrors AddArmHighPowerCommand, keeping only outputs whose PowerMode is Low and
            // emitting low-power commands for the CanComArm device.
            List<CoreOutput> filteredOutputs = new List<CoreOutput>(state.ArmPowerSettingOutputs.Where(lowPowerOutput =>
                ((Alrano.CanCom.Output.Enums.PowerMode)lowPowerOutput.PowerMode.Property) == Alrano.CanCom.Output.Enums.PowerMode.Low));
            IEnumerable<IGrouping<string, CoreOutput>> similarHighPowerOutputs =
                filteredOutputs.GroupBy(powerGroupOutput => powerGroupOutput.LinqExpressionHelperPowerMode).Select((powerGroup) => powerGroup);

            if (similarHighPowerOutputs.Count() > 0)
            {
                CoreOutput lowPowerOutput;
                BitArray lowPowerBitmap;
                Byte[] bitmapBytes;
                List<Byte> lowPowerBytes;

                foreach (IGrouping<string, CoreOutput> similarHighPowers in similarHighPowerOutputs)
                {
                    // Only this first member's PowerMode constraint is read for the group.
                    lowPowerOutput = similarHighPowers.ElementAt(0);
                    lowPowerBitmap = new BitArray(64, false);

                    foreach (CoreOutput output in similarHighPowers)
                    {
                        if (output.BitmapIndex < lowPowerBitmap.Length)
                        {
                            lowPowerBitmap.Set(output.BitmapIndex, true);
                        }
                    }

                    bitmapBytes = new Byte[(lowPowerBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                    lowPowerBitmap.CopyTo(bitmapBytes, 0);
                    lowPowerBytes = new List<Byte>();
                    // Each group gives one low-power command, whose map marks every member with an
                    // index below 64.
                    lowPowerBytes.AddRange(FieldFunctions.CumulativeBytes(
                        TellarelInstruction.MakePrototypeLowPowerCommand(bitmapBytes, TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));
                    bytes.AddRange((lowPowerOutput.PowerMode.Constraint as Alrano.CanCom.Constraint.CoreConstraint).AddConstraintCommands((Byte)lowPowerBytes.Count));
                    bytes.AddRange(lowPowerBytes);
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds backlight intensity commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddBacklightIntensityCommands(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();

            // Nothing is emitted unless the backlight intensity flag is enabled.
            if (state.EnableControlHeadBacklightIntensity.Property)
            {
                List<Byte> intensityBytes = new List<Byte>();

                // The state's BacklightIntensity value is sent to the LargeControlHead device
                // exactly as read, with no range check in this method.
                intensityBytes.AddRange(FieldFunctions.CumulativeBytes(
                    TellarelInstruction.MakePrototypeTellarelSetBacklightIntensityCommand(state.BacklightIntensity,
                    TellarelInstruction.DeviceId(DeviceNames.LargeControlHead)).Fields));
                // The enable flag's constraint, given the command's length, is written first.
                bytes.AddRange(state.EnableControlHeadBacklightIntensity.Constraint.AddConstraintCommands((Byte)intensityBytes.Count));
                bytes.AddRange(intensityBytes);
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds cruise intensity commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddCruiseIntensityCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();

            // Nothing is emitted unless the cruise light intensity flag is enabled.
            if (state.EnableCruiseLightIntensity.Property)
            {
                List<Byte> intensityBytes = new List<Byte>();

                // Unlike the two control-head intensity methods, this command targets the
                // TellarelBar device and carries CruiseLightIntensity.
                intensityBytes.AddRange(FieldFunctions.CumulativeBytes(
                    TellarelInstruction.MakePrototypeTellarelSetCruiseLightIntensityCommand(state.CruiseLightIntensity,
                    TellarelInstruction.DeviceId(DeviceNames.TellarelBar)).Fields));
                bytes.AddRange(state.EnableCruiseLightIntensity.Constraint.AddConstraintCommands((Byte)intensityBytes.Count));
                bytes.AddRange(intensityBytes);
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds indicator intensity commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddIndicatorIntensityCommands(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();

            // Nothing is emitted unless the indicator intensity flag is enabled.
            if (state.EnableControlHeadIndicatorIntensity.Property)
            {
                List<Byte> intensityBytes = new List<Byte>();
                
                // IndicatorIntensity goes to the LargeControlHead device through the
                // display-intensity command.
                intensityBytes.AddRange(FieldFunctions.CumulativeBytes(
                    TellarelInstruction.MakePrototypeTellarelSetDisplayIntensityCommand(state.IndicatorIntensity,
                    TellarelInstruction.DeviceId(DeviceNames.LargeControlHead)).Fields));
                bytes.AddRange(state.EnableControlHeadIndicatorIntensity.Constraint.AddConstraintCommands((Byte)intensityBytes.Count));
                bytes.AddRange(intensityBytes);
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds input activate deactivate commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddInputActivateDeactivateCommands(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // Interactions whose action is DoNothing produce no bytes, and the rest are handled in
            // InputInteractions order. The query is deferred, so it is evaluated when the loop
            // below runs.
            IEnumerable<InputInteraction> nonDoNothingInteractions = state.InputInteractions.Where(input => input.InputAction != InputAction.DoNothing);
            List<Byte> inputActDactBytes;

            foreach (InputInteraction inputInteraction in nonDoNothingInteractions)
            {
                inputActDactBytes = new List<Byte>();
                // The command for one interaction is built first so its length is known for the
                // prefix.
                inputActDactBytes.AddRange(AddSpecificActivateDeactiveSetCommands(inputInteraction));
                // Each interaction carries its own constraint, which must be a CoreConstraint. If
                // the action is none of Activate, Deactivate or SetState, the command list is
                // empty, yet the prefix is still written with a length of 0.
                bytes.AddRange((inputInteraction.Constraint as CoreConstraint).AddConstraintCommands((Byte)inputActDactBytes.Count));
                bytes.AddRange(inputActDactBytes);
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds the specific activate deactive set commands needed
        /// </summary>
        /// <param name="inputInteraction"></param>
        /// <returns>A byte list</returns>
        private static List<Byte> AddSpecificActivateDeactiveSetCommands(InputInteraction inputInteraction)
        {
            List<Byte> bytes = new List<Byte>();

            // Each case addresses the input by its PhysicalId on the CanComArm device.
            switch (inputInteraction.InputAction)
            {
                case InputAction.Activate:
                    bytes.AddRange(FieldFunctions.CumulativeBytes(
                        TellarelInstruction.MakePrototypeActivateCommand(inputInteraction.Input.PhysicalId,
                        TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));
                    break;
                case InputAction.Deactivate:
                    bytes.AddRange(FieldFunctions.CumulativeBytes(
                        TellarelInstruction.MakePrototypeDeactivateCommand(inputInteraction.Input.PhysicalId,
                        TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));
                    break;
                // Only the set command carries a state index; SetStateIndex is narrowed to a Byte
                // for it.
                case InputAction.SetState:
                    bytes.AddRange(FieldFunctions.CumulativeBytes(
                        TellarelInstruction.MakePrototypeSetCommand(inputInteraction.Input.PhysicalId, (Byte)inputInteraction.SetStateIndex,
                        TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields));
                    break;
            } //end of switch

            // An action outside the three cases leaves this list empty.
            return bytes;
        }

        /// <summary>
        /// This method adds lightbar cruise off commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddLightbarCruiseOffCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // This repeats the grouping and bitmap steps of AddArmCruiseOffCommand, but over the
            // state's LightbarPatterns and addressed to the TellarelBar device.
            List<ImportLightbarOutput> filteredOutputs = new List<ImportLightbarOutput>(state.LightbarPatterns.Where(cruiseOffOutput => 
                ((Alrano.CanCom.Output.Enums.CruiseMode)cruiseOffOutput.CruiseMode.Property) == Alrano.CanCom.Output.Enums.CruiseMode.Off));
            IEnumerable<IGrouping<string, ImportLightbarOutput>> similarCruiseOffOutputs = 
                filteredOutputs.GroupBy(cruiseGroupOutput => cruiseGroupOutput.LinqExpressionHelperCruiseMode).Select((cruiseGroup) => cruiseGroup);

            if (similarCruiseOffOutputs.Count() > 0)
            {
                CoreOutput cruiseOffOutput;
                BitArray cruiseBitmap;
                Byte[] bitmapBytes;

                foreach (IGrouping<string, ImportLightbarOutput> similarCruiseOffs in similarCruiseOffOutputs)
                {
                    // The group's first ImportLightbarOutput is held as a CoreOutput, and only its
                    // CruiseMode constraint is read.
                    cruiseOffOutput = similarCruiseOffs.ElementAt(0);
                    cruiseBitmap = new BitArray(64, false);

                    foreach (CoreOutput output in similarCruiseOffs)
                    {
                        // Lightbar indexes of 64 or more are left out of the map.
                        if (output.BitmapIndex < cruiseBitmap.Length)
                        {
                            cruiseBitmap.Set(output.BitmapIndex, true);
                        }
                    }

                    bitmapBytes = new Byte[(cruiseBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                    cruiseBitmap.CopyTo(bitmapBytes, 0);
                    List<Byte> cruiseBytes = new List<Byte>();
                    // The command is serialized before the prefix so its length is known.
                    cruiseBytes.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeCruiseOffCommand(bitmapBytes,
                    TellarelInstruction.DeviceId(DeviceNames.TellarelBar)).Fields));
                    bytes.AddRange((cruiseOffOutput.CruiseMode.Constraint as CoreConstraint).AddConstraintCommands((Byte)cruiseBytes.Count));
                    bytes.AddRange(cruiseBytes);
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }
        
        /// <summary>
        /// This method adds lightbar cruise on commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddLightbarCruiseOnCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // This is the lightbar counterpart of AddArmCruiseOnCommand: LightbarPatterns whose
            // CruiseMode is On, with commands sent to TellarelBar.
            List<ImportLightbarOutput> filteredOutputs = new List<ImportLightbarOutput>(state.LightbarPatterns.Where(cruiseOnOutput => 
                ((Alrano.CanCom.Output.Enums.CruiseMode)cruiseOnOutput.CruiseMode.Property) == Alrano.CanCom.Output.Enums.CruiseMode.On));
            IEnumerable<IGrouping<string, ImportLightbarOutput>> similarCruiseOnOutputs = 
                filteredOutputs.GroupBy(cruiseGroupOutput => cruiseGroupOutput.LinqExpressionHelperCruiseMode).Select((cruiseGroup) => cruiseGroup);

            if (similarCruiseOnOutputs.Count() > 0)
            {
                CoreOutput cruiseOnOutput;
                BitArray cruiseBitmap;
                Byte[] bitmapBytes;

                foreach (IGrouping<string, ImportLightbarOutput> similarCruiseOns in similarCruiseOnOutputs)
                {
                    // The first member's CruiseMode constraint governs the whole group's command.
                    cruiseOnOutput = similarCruiseOns.ElementAt(0);
                    cruiseBitmap = new BitArray(64, false);

                    foreach (CoreOutput output in similarCruiseOns)
                    {
                        if (output.BitmapIndex < cruiseBitmap.Length)
                        {
                            cruiseBitmap.Set(output.BitmapIndex, true);
                        }
                    }

                    bitmapBytes = new Byte[(cruiseBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                    cruiseBitmap.CopyTo(bitmapBytes, 0);
                    List<Byte> cruiseBytes = new List<Byte>();
                    // One cruise-on command per group carries the packed map of all members with
                    // indexes below 64.
                    cruiseBytes.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeCruiseOnCommand(bitmapBytes,
                    TellarelInstruction.DeviceId(DeviceNames.TellarelBar)).Fields));
                    bytes.AddRange((cruiseOnOutput.CruiseMode.Constraint as CoreConstraint).AddConstraintCommands((Byte)cruiseBytes.Count));
                    bytes.AddRange(cruiseBytes);
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds lightbar high power commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddLightbarHighPowerCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // This is the lightbar counterpart of AddArmHighPowerCommand, filtering
            // LightbarPatterns by a PowerMode of High.
            List<ImportLightbarOutput> filteredOutputs = new List<ImportLightbarOutput>(state.LightbarPatterns.Where(highPowerOutput => 
                ((Alrano.CanCom.Output.Enums.PowerMode)highPowerOutput.PowerMode.Property) == Alrano.CanCom.Output.Enums.PowerMode.High));
            IEnumerable<IGrouping<string, ImportLightbarOutput>> similarHighPowerOutputs = 
                filteredOutputs.GroupBy(powerGroupOutput => powerGroupOutput.LinqExpressionHelperPowerMode).Select((powerGroup) => powerGroup);

            if (similarHighPowerOutputs.Count() > 0)
            {
                CoreOutput highPowerOutput;
                BitArray highPowerBitmap;
                Byte[] bitmapBytes;

                foreach (IGrouping<string, ImportLightbarOutput> similarHighPowers in similarHighPowerOutputs)
                {
                    // The first member supplies the PowerMode constraint used for the group.
                    highPowerOutput = similarHighPowers.ElementAt(0);
                    highPowerBitmap = new BitArray(64, false);

                    foreach (CoreOutput output in similarHighPowers)
                    {
                        if (output.BitmapIndex < highPowerBitmap.Length)
                        {
                            highPowerBitmap.Set(output.BitmapIndex, true);
                        }
                    }

                    bitmapBytes = new Byte[(highPowerBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                    highPowerBitmap.CopyTo(bitmapBytes, 0);
                    List<Byte> highPowerBytes = new List<Byte>();
                    // The high-power command goes to the TellarelBar device rather than the arm.
                    highPowerBytes.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeHighPowerCommand(bitmapBytes,
                    TellarelInstruction.DeviceId(DeviceNames.TellarelBar)).Fields));
                    bytes.AddRange((highPowerOutput.PowerMode.Constraint as Alrano.CanCom.Constraint.CoreConstraint).AddConstraintCommands((Byte)highPowerBytes.Count));
                    bytes.AddRange(highPowerBytes);
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds lightbar low power commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddLightbarLowPowerCommand(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // This is the lightbar counterpart of AddArmLowPowerCommand, filtering
            // LightbarPatterns by a PowerMode of Low.
            List<ImportLightbarOutput> filteredOutputs = new List<ImportLightbarOutput>(state.LightbarPatterns.Where(lowPowerOutput => 
                ((Alrano.CanCom.Output.Enums.PowerMode)lowPowerOutput.PowerMode.Property) == Alrano.CanCom.Output.Enums.PowerMode.Low));
            IEnumerable<IGrouping<string, ImportLightbarOutput>> similarLowPowerOutputs = 
                filteredOutputs.GroupBy(powerGroupOutput => powerGroupOutput.LinqExpressionHelperPowerMode).Select((powerGroup) => powerGroup);

            if (similarLowPowerOutputs.Count() > 0)
            {
                CoreOutput lowPowerOutput;
                BitArray lowPowerBitmap;
                Byte[] bitmapBytes;

                foreach (IGrouping<string, ImportLightbarOutput> similarLowPowers in similarLowPowerOutputs)
                {
                    lowPowerOutput = similarLowPowers.ElementAt(0);
                    lowPowerBitmap = new BitArray(64, false);

                    foreach (CoreOutput output in similarLowPowers)
                    {
                        if (output.BitmapIndex < lowPowerBitmap.Length)
                        {
                            lowPowerBitmap.Set(output.BitmapIndex, true);
                        }
                    }

                    bitmapBytes = new Byte[(lowPowerBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                    lowPowerBitmap.CopyTo(bitmapBytes, 0);
                    List<Byte> lowPowerBytes = new List<Byte>();
                    // One low-power command per group goes to the TellarelBar device, preceded by
                    // the first member's constraint.
                    lowPowerBytes.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeLowPowerCommand(bitmapBytes,
                    TellarelInstruction.DeviceId(DeviceNames.TellarelBar)).Fields));
                    bytes.AddRange((lowPowerOutput.PowerMode.Constraint as Alrano.CanCom.Constraint.CoreConstraint).AddConstraintCommands((Byte)lowPowerBytes.Count));
                    bytes.AddRange(lowPowerBytes);
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds the output pattern commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        internal static Collection<Byte> AddOutputPatternCommands(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // Only arm pattern outputs whose OutputPattern.FlashPatternId is not None are emitted.
            List<CoreOutput> filteredOutputs = new List<CoreOutput>(state.ArmPatternCommandOutputs.Where(patternOutput =>
                ((FlashPatternTellarelId)patternOutput.OutputPattern.FlashPatternId) != FlashPatternTellarelId.None));

            // Outputs are grouped by LinqExpressionHelper, and each group becomes one pattern
            // command.
            IEnumerable<IGrouping<string, CoreOutput>> similarOutputs = filteredOutputs.GroupBy(
                patternOutput => patternOutput.LinqExpressionHelper).Select(patternGroup => patternGroup);

            // Testing the list rather than the groups gives the same result, since a non-empty
            // list always forms at least one group.
            if (filteredOutputs.Count > 0)
            {
                CoreOutput finalOutput; 
                BitArray patternBitmap;
                List<Byte> patternBytes;
                Byte[] bitmapBytes;
                List<Byte> patternMaskBytes;

                foreach (IGrouping<string, CoreOutput> similarPatterns in similarOutputs)
                {
                    // The first output supplies the pattern id, delay, phase, target type and
                    // constraint for the whole group.
                    finalOutput = similarPatterns.ElementAt(0);
                    patternBitmap = new BitArray(64);

                    // A lone output is sent as a single-byte mask that carries its BitmapIndex
                    // directly, so the 64-bit map built above goes unused for it. Larger groups
                    // use the full mask.
                    if (similarPatterns.Count() == 1)
                    {
                        patternBytes = new List<Byte>();

                        // The two values after the phase depend on the target type. Single passes
                        // 10 and 4, and Rear passes 10 and 10. Any other type passes 5 and 1 for
                        // On or SteadyFlash patterns, or 10 and 1 otherwise. For example, a type
                        // other than Single or Rear with a SteadyFlash pattern sends 5 then 1.
                        patternBytes.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeTellarelSingleBytePatternMask(
                            DeviceNames.CanComArm, (Byte)finalOutput.OutputPattern.FlashPatternId, finalOutput.OutputPattern.Delay,
                            (Byte)finalOutput.OutputPattern.Phase, finalOutput.OutputPattern.TargetOutputType == TargetOutputType.Single ? (Byte)10
                             : (finalOutput.OutputPattern.TargetOutputType == TargetOutputType.Rear ? (Byte)10
                             : (finalOutput.OutputPattern.FlashPatternId == FlashPatternTellarelId.On ||
                             finalOutput.OutputPattern.FlashPatternId == FlashPatternTellarelId.SteadyFlash ? (Byte)5
                             : (Byte)10)), finalOutput.OutputPattern.TargetOutputType == TargetOutputType.Single ? (Byte)4
                             : (finalOutput.OutputPattern.TargetOutputType == TargetOutputType.Rear ? (Byte)10 : (Byte)1),
                             finalOutput.BitmapIndex).Fields));
                        // Pattern commands use AddGroupedConstraintsCommands rather than
                        // AddConstraintCommands. The prefix still receives the command length and
                        // is written before the command.
                        bytes.AddRange((finalOutput.OutputPattern.Constraint as CoreConstraint).AddGroupedConstraintsCommands((Byte)patternBytes.Count));
                        bytes.AddRange(patternBytes);
                    }
                    else
                    {
                        // Every member with an index below 64 sets its bit, so one mask command
                        // covers all of them.
                        foreach (CoreOutput output in similarPatterns)
                        {
                            if (output.BitmapIndex < patternBitmap.Length)
                            {
                                patternBitmap.Set(output.BitmapIndex, true);
                            }
                        }

                        bitmapBytes = new Byte[(patternBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                        patternBitmap.CopyTo(bitmapBytes, 0);
                        patternMaskBytes = new List<Byte>();

                        // The argument choices match the single-output case, with the packed map
                        // of (64 + MaxBitsPerByte - 1) / MaxBitsPerByte bytes in place of a single
                        // index.
                        patternMaskBytes.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeTellarelPatternMask(
                            DeviceNames.CanComArm, (Byte)finalOutput.OutputPattern.FlashPatternId, finalOutput.OutputPattern.Delay,
                            (Byte)finalOutput.OutputPattern.Phase, finalOutput.OutputPattern.TargetOutputType == TargetOutputType.Single ? (Byte)10
                             : (finalOutput.OutputPattern.TargetOutputType == TargetOutputType.Rear ? (Byte)10
                             : (finalOutput.OutputPattern.FlashPatternId == FlashPatternTellarelId.On ||
                             finalOutput.OutputPattern.FlashPatternId == FlashPatternTellarelId.SteadyFlash ? (Byte)5
                             : (Byte)10)), finalOutput.OutputPattern.TargetOutputType == TargetOutputType.Single ? (Byte)4
                             : (finalOutput.OutputPattern.TargetOutputType == TargetOutputType.Rear ? (Byte)10 : (Byte)1),
                             bitmapBytes).Fields));
                        bytes.AddRange((finalOutput.OutputPattern.Constraint as CoreConstraint).AddGroupedConstraintsCommands((Byte)patternMaskBytes.Count));
                        bytes.AddRange(patternMaskBytes);
                    }
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds lightbar on commands
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddLightbarOnCommands(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();
            // This keeps lightbar outputs that have a pattern other than Resources.None and whose
            // BitmapIndex is not 255. The pattern test compares the DisplayName, not the
            // FlashPatternId.
            List<ImportLightbarOutput> filteredOutputs = new List<ImportLightbarOutput>(
                from ImportLightbarOutput patternOutput in state.LightbarPatterns
                where patternOutput.OutputPattern.DisplayName != Resources.None &&
                patternOutput.BitmapIndex != 255
                select patternOutput);

            // Grouping by LinqExpressionHelper works as in AddOutputPatternCommands.
            IEnumerable<IGrouping<string, ImportLightbarOutput>> similarOutputs = filteredOutputs.GroupBy(
                patternOutput => patternOutput.LinqExpressionHelper).Select(patternGroup => patternGroup);

            if (filteredOutputs.Count > 0)
            {
                // A single On command, whose map covers every kept output, is written first with
                // no constraint prefix. The per-group pattern commands follow it.
                bytes.AddRange(FieldFunctions.CumulativeBytes(CreateLightbarOnCommandWithMask(filteredOutputs).Fields));
                ImportLightbarOutput finalOutput;
                BitArray patternBitmap;
                List<Byte> patternBytes;
                Byte[] bitmapBytes;
                List<Byte> patternMaskBytes;

                foreach (IGrouping<string, ImportLightbarOutput> similarPatterns in similarOutputs)
                {
                    // The first output of each group supplies the pattern settings, duty cycles
                    // and constraint.
                    finalOutput = similarPatterns.ElementAt(0);
                    patternBitmap = new BitArray(64);

                    // A group with a single output uses the single-byte mask with that output's
                    // own index.
                    if (similarPatterns.Count() == 1)
                    {
                        patternBytes = new List<Byte>();

                        // The first duty-cycle argument is FlashingMaximumDutyCycle for flashing
                        // patterns, and SteadyMaximumDutyCycle when the pattern is On or
                        // SteadyFlash. LowPowerDutyCycle follows it. Unlike the arm method, these
                        // values come from the output itself rather than from fixed numbers.
                        patternBytes.AddRange(FieldFunctions.CumulativeBytes(
                            TellarelInstruction.MakePrototypeTellarelSingleBytePatternMask(DeviceNames.TellarelBar, (Byte)finalOutput.OutputPattern.FlashPatternId, finalOutput.OutputPattern.Delay,
                            (Byte)finalOutput.OutputPattern.Phase,
                            (finalOutput.OutputPattern.FlashPatternId != FlashPatternTellarelId.On &&
                              finalOutput.OutputPattern.FlashPatternId != FlashPatternTellarelId.SteadyFlash) ? finalOutput.FlashingMaximumDutyCycle : finalOutput.SteadyMaximumDutyCycle,
                            finalOutput.LowPowerDutyCycle, finalOutput.BitmapIndex).Fields));
                        // The first output's grouped constraint is given the mask command's
                        // length.
                        bytes.AddRange((finalOutput.OutputPattern.Constraint as CoreConstraint).AddGroupedConstraintsCommands((Byte)patternBytes.Count));
                        bytes.AddRange(patternBytes);
                    }
                    else
                    {
                        // Members with indexes below 64 are merged into one map for the
                        // multi-output mask.
                        foreach (CoreOutput output in similarPatterns)
                        {
                            if (output.BitmapIndex < patternBitmap.Length)
                            {
                                patternBitmap.Set(output.BitmapIndex, true);
                            }
                        }

                        bitmapBytes = new Byte[(patternBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
                        patternBitmap.CopyTo(bitmapBytes, 0);
                        patternMaskBytes = new List<Byte>();

                        // The same duty-cycle choice as the single case applies, with the packed
                        // map addressed to the TellarelBar device.
                        patternMaskBytes.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeTellarelPatternMask(
                            DeviceNames.TellarelBar, (Byte)finalOutput.OutputPattern.FlashPatternId, finalOutput.OutputPattern.Delay,
                            (Byte)finalOutput.OutputPattern.Phase,
                            (finalOutput.OutputPattern.FlashPatternId != FlashPatternTellarelId.On &&
                             finalOutput.OutputPattern.FlashPatternId != FlashPatternTellarelId.SteadyFlash) ? finalOutput.FlashingMaximumDutyCycle : finalOutput.SteadyMaximumDutyCycle,
                            finalOutput.LowPowerDutyCycle, bitmapBytes).Fields));
                        bytes.AddRange((finalOutput.OutputPattern.Constraint as CoreConstraint).AddGroupedConstraintsCommands((Byte)patternMaskBytes.Count));
                        bytes.AddRange(patternMaskBytes);
                    }
                } //end of foreach
            }

            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds the commands for TA with patterns
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A byte collection</returns>
        public static Collection<Byte> AddTaCommandBytes(this CoreState state)
        {
            List<Byte> bytes = new List<Byte>();

            // The lightbar TA patterns take their operation, display-update flag and output-page
            // flag from the arm pattern, so all three sections below agree. These assignments
            // write into the pattern objects held by the state.
            state.RearLightbarTAFlashPattern.Operation = state.ArmTAFlashPattern.Operation;
            state.FrontLightbarTAFlashPattern.Operation = state.ArmTAFlashPattern.Operation;
            state.RearLightbarTAFlashPattern.UpdateControlHeadDisplay = state.ArmTAFlashPattern.UpdateControlHeadDisplay;
            state.FrontLightbarTAFlashPattern.UpdateControlHeadDisplay = state.ArmTAFlashPattern.UpdateControlHeadDisplay;
            state.RearLightbarTAFlashPattern.UseOutputPagePatterns = state.ArmTAFlashPattern.UseOutputPagePatterns;
            state.FrontLightbarTAFlashPattern.UseOutputPagePatterns = state.ArmTAFlashPattern.UseOutputPagePatterns;

            // Sections are appended arm first, then rear lightbar, then front lightbar. Both
            // lightbar sections use LightbarTAOutputs and the TaPatternLightBar group name, and
            // any section may be empty.
            bytes.AddRange(AddTaCommands(OutputStatics.ArmTAOutputs, state.ArmTAFlashPattern, InstructionGroupNames.TaPatternArm, state.LightbarPatterns));
            bytes.AddRange(AddTaCommands(OutputStatics.LightbarTAOutputs, state.RearLightbarTAFlashPattern, InstructionGroupNames.TaPatternLightBar, state.LightbarPatterns));
            bytes.AddRange(AddTaCommands(OutputStatics.LightbarTAOutputs, state.FrontLightbarTAFlashPattern, InstructionGroupNames.TaPatternLightBar, state.LightbarPatterns));

            // The helper comment is added only when at least one section produced bytes.
            if (bytes.Count > 0)
            {
                // The comment's operating byte packs flags into its low nibble: 0x08 for updating
                // the control-head display, and 0x04, 0x02 and 0x01 for inverting the arm, front
                // and rear patterns. When output-page patterns are used, or the arm pattern's name
                // is not None, the lamp count is shifted into the high nibble. Division binds
                // tighter than the shift, so the shift is MaxBitsPerByte / 2, which is 4 for 8
                // bits. For example, 6 lamps with display update and rear invert give 0x60 | 0x08
                // | 0x01 = 0x69.
                int lampCountForBitMask = state.ArmTAFlashPattern.LampCount;

                // Add the Comment Instruction to assist the task that comes later.
                Byte commentOperatingMode = (Byte)(
                    (state.ArmTAFlashPattern.UpdateControlHeadDisplay ? (Byte)0x08 : (Byte)0x00) | 
                    (state.ArmTAFlashPattern.InvertTAPattern ? (Byte)0x04 : (Byte)0x00) |
                    (state.FrontLightbarTAFlashPattern.InvertTAPattern ? (Byte)0x02 : (Byte)0x00) |
                    (state.RearLightbarTAFlashPattern.InvertTAPattern ? (Byte)0x01 : (Byte)0x00) |                
                    (state.ArmTAFlashPattern.UseOutputPagePatterns || state.ArmTAFlashPattern.DisplayName != Resources.None ?
                        (Byte)(lampCountForBitMask << Constants.MaxBitsPerByte / 2) : (Byte)0x00));
                // The comment instruction is appended after all sections, without a constraint
                // prefix.
                bytes.AddRange(FieldFunctions.CumulativeBytes(TellarelInstruction.MakePrototypeComment(InstructionNames.GuiTaPageHelper,
                    commentOperatingMode).Fields));
            }
            return new Collection<Byte>(bytes);
        }

        /// <summary>
        /// This method adds TA commands
        /// </summary>
        /// <param name="taOutputs"></param>
        /// <param name="taPattern"></param>
        /// <param name="instructionGroupName"></param>
        /// <param name="lightbarPatterns"></param>
        /// <returns>A byte list</returns>
        private static List<Byte> AddTaCommands(ObservableCollection<CoreOutput> taOutputs, TAFlashPattern taPattern, String instructionGroupName, 
            ObservableCollection<ImportLightbarOutput> lightbarPatterns)
        {
            List<Byte> result = new List<Byte>();

            // A null pattern yields an empty list.
            if (taPattern != null)
            {
                if (taPattern.DisplayName != null && taPattern.DisplayName != Resources.None)
                {
                    // The id and firmware name are refreshed from the pattern library before the
                    // check below. A stale FlashPatternId therefore cannot slip through for a
                    // pattern the library holds, and a display name with no match changes nothing
                    // here.
                    taPattern = UpdateTaPatternIdAndFirmwareName(taPattern);
                }

                // If the id is still None after the refresh, or the operation is None, no command
                // is produced and the result stays empty.
                if (taPattern.FlashPatternId != FlashPatternTellarelId.None &&
                    taPattern.Operation != TAOperatingMode.None)
                {
                    // The operation's numeric value minus one picks the output, so an operation
                    // with value 1 selects taOutputs[0]. A value beyond the collection's size
                    // throws ArgumentOutOfRangeException.
                    CoreOutput output = taOutputs[(Int32)taPattern.Operation - 1];
                    Collection<Byte> bitmapBytes = GetBitmapForAddTaCommands(taPattern, output, lightbarPatterns);

                    if (taPattern.PatternType == PatternType.FrontLightbarTAPattern || 
                        taPattern.PatternType == PatternType.RearLightbarTAPattern)
                    {
                        // For lightbar patterns the lamp count becomes the number of selected
                        // lamps. The pattern is then looked up again, because FetchTAFlashPattern
                        // matches on lamp count, and the id used below is the refreshed one. Both
                        // changes remain on the pattern object.
                        taPattern.LampCount = bitmapBytes.Count;
                        taPattern = UpdateTaPatternIdAndFirmwareName(taPattern);
                    }

                    // The instruction group is built for the chosen output's device, with the lamp
                    // bitmap and the pattern id cast to a byte.
                    InstructionGroup taCommandInstructionGroup = InstructionGroups.MakeTAPatternInstructionGroupFromPrototypes(instructionGroupName,
                        output.DeviceName, bitmapBytes, (Byte)taPattern.FlashPatternId);

                    // When enabled, a TA display instruction for the CanComArm device is appended
                    // with the operation's value as its direction field. Because it sits in the
                    // same group, the constraint length covers it as well.
                    if (taPattern.UpdateControlHeadDisplay)
                    {
                        TellarelInstruction taDisplayInstruction = TellarelInstruction.MakePrototypeTellarelInstruction(InstructionNames.TaDisplayCommand, TellarelInstruction.DeviceId(DeviceNames.CanComArm));
                        FieldFunctions.UpdateField(taDisplayInstruction.Fields, PropNames.TaDisplayDirection, new Byte[] { (Byte)taPattern.Operation });
                        taCommandInstructionGroup.Instructions.Add(taDisplayInstruction);
                    }

                    // The total is read after every instruction has been added, so the prefix
                    // covers the display instruction as well.
                    Int32 taCommandBytesCount = taCommandInstructionGroup.BytesCount;

                    // The length is passed to the constraint as one Byte, so a group of 256 bytes
                    // or more throws here instead of being cast.
                    if (taCommandBytesCount < 0 || taCommandBytesCount > 255)
                    {
                        throw new ArgumentOutOfRangeException(Resources.gotoOffsetRangeException + ", " + taCommandBytesCount);
                    }

                    result.AddRange(taPattern.Constraint.AddGroupedConstraintsCommands((Byte)taCommandBytesCount));

                    // Any instruction that has a MaxOnTimeLowPowerDutyCycle field gets the
                    // pattern's value, written as a one-byte array. Instructions without that
                    // field are left as built.
                    foreach (TellarelInstruction i in taCommandInstructionGroup.Instructions)
                    {
                        if (FieldFunctions.Find(i.Fields, PropNames.MaxOnTimeLowPowerDutyCycle) != null)
                        {
                            FieldFunctions.UpdateField(i.Fields, PropNames.MaxOnTimeLowPowerDutyCycle,
                                new Byte[] { taPattern.MaxOnTimeLowPowerDutyCycle });
                        }
                    }

                    // Instructions are serialized in list order and appended after the constraint
                    // prefix.
                    taCommandInstructionGroup.Instructions.ForEach(i => result.AddRange(FieldFunctions.CumulativeBytes(i.Fields)));
                }
            }
            return result;
        }

        /// <summary>
        /// This method creates a Lightbar On Command with a mask
        /// </summary>
        /// <param name="patternOutputs"></param>
        /// <returns>A tellarel instruction</returns>
        private static TellarelInstruction CreateLightbarOnCommandWithMask(List<ImportLightbarOutput> patternOutputs)
        {
            // One map is built covering every output passed in, regardless of grouping, and
            // indexes of 64 or more are skipped.
            BitArray alternatingBitmap = new BitArray(64);

            foreach (ImportLightbarOutput patternOutput in patternOutputs)
            {
                if (patternOutput.BitmapIndex < alternatingBitmap.Length)
                {
                    alternatingBitmap.Set(patternOutput.BitmapIndex, true);
                }
            }

            // The map is packed into (64 + MaxBitsPerByte - 1) / MaxBitsPerByte bytes, as in the
            // other bitmap methods, and sent in an On command to the TellarelBar device.
            Byte[] alternatingBitmapBytes = new Byte[(alternatingBitmap.Length + Constants.MaxBitsPerByte - 1) / Constants.MaxBitsPerByte];
            alternatingBitmap.CopyTo(alternatingBitmapBytes, 0);
            TellarelInstruction tellarelOnCommand = TellarelInstruction.MakePrototypeTellarelOnCommand(
                DeviceNames.TellarelBar, alternatingBitmapBytes);

            return tellarelOnCommand;
        }

        /// <summary>
        /// This method fetches a TA flash pattern
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="lampCount"></param>
        /// <param name="operation"></param>
        /// <returns>A TA Flash Pattern</returns>
        public static TAFlashPattern FetchTAFlashPattern(string displayName, Int32 lampCount, TAOperatingMode operation)
        {
            // Find returns null when nothing matches, so this initial instance is discarded and
            // the method can return null. UpdateTaPatternIdAndFirmwareName then leaves its
            // pattern unchanged.
            TAFlashPattern taPattern = new TAFlashPattern();

            // Each lookup requires an exact display name and lamp count, then prefers by firmware
            // name. ArmArrowInHorizontal first wants a name containing "_spl_". Every other
            // operation first wants a name containing "_dir_".
            if (operation == TAOperatingMode.ArmArrowInHorizontal)
            {
                taPattern = PatternReader.TAPatterns.Find(pattern =>
                pattern.DisplayName == displayName && pattern.LampCount == lampCount &&
                pattern.FirmwareName.Contains("_spl_"));

                if (taPattern == null)
                {
                    // The first search already failed, so no match containing "_spl_" exists. This
                    // fallback also excludes "_dir_", so a hit here has neither marker.
                    taPattern = PatternReader.TAPatterns.Find(pattern =>
                    pattern.DisplayName == displayName && pattern.LampCount == lampCount &&
                    !pattern.FirmwareName.Contains("_dir_"));
                }
            }
            else
            {
                taPattern = PatternReader.TAPatterns.Find(pattern =>
                pattern.DisplayName == displayName && pattern.LampCount == lampCount &&
                pattern.FirmwareName.Contains("_dir_"));

                if (taPattern == null)
                {
                    // Likewise, no match containing "_dir_" exists at this point. Excluding
                    // "_spl_" leaves only names with neither marker.
                    taPattern = PatternReader.TAPatterns.Find(pattern =>
                    pattern.DisplayName == displayName && pattern.LampCount == lampCount &&
                    !pattern.FirmwareName.Contains("_spl_"));
                }
            }
            return taPattern;
        }

        /// <summary>
        /// This method gets the bitmap for "add TA commands"
        /// </summary>
        /// <param name="taPattern"></param>
        /// <param name="output"></param>
        /// <param name="lightbarPatterns"></param>
        /// <returns>A byte collection</returns>
        private static Collection<Byte> GetBitmapForAddTaCommands(TAFlashPattern taPattern, 
            CoreOutput output, ObservableCollection<ImportLightbarOutput> lightbarPatterns)
        {
            Collection<Byte> collectionBitmapByte = new Collection<Byte>();

            switch (taPattern.PatternType)
            {
                case PatternType.ArmTAPattern:

                    // Arm patterns with 4 to 8 lamps pick one of two fixed TABitmap entries for
                    // each lamp count: 8 uses 0 and 1, 7 uses 2 and 3, 6 uses 4 and 5, 5 uses 6
                    // and 7, and 4 uses 8 and 9. Other lamp counts index TABitmap by the output's
                    // BitmapIndex.
                    switch (taPattern.LampCount)
                    {
                        case 8:
                            Byte adjustedByteEight;

                            // ArmArrowInHorizontal and both vertical modes take the first entry of
                            // the pair, ArmArrowOutHorizontal takes the second, and
                            // InvertTAPattern swaps them. Any other operation indexes by the
                            // output's BitmapIndex.
                            switch (taPattern.Operation)
                            {
                                case TAOperatingMode.ArmArrowInHorizontal:
                                case TAOperatingMode.LightbarTopDownVertical:
                                case TAOperatingMode.LightbarBottomUpVertical:
                                    adjustedByteEight = taPattern.InvertTAPattern ? (Byte)1 : (Byte)0;
                                    break;
                                case TAOperatingMode.ArmArrowOutHorizontal:
                                    adjustedByteEight = taPattern.InvertTAPattern ? (Byte)0 : (Byte)1;
                                    break;
                                default:
                                    adjustedByteEight = output.BitmapIndex;
                                    break;
                            }

                            return OutputStatics.TABitmap[adjustedByteEight];

                        case 7:
                            Byte adjustedByteSeven;

                            switch (taPattern.Operation)
                            {
                                case TAOperatingMode.ArmArrowInHorizontal:
                                case TAOperatingMode.LightbarTopDownVertical:
                                case TAOperatingMode.LightbarBottomUpVertical:
                                    adjustedByteSeven = taPattern.InvertTAPattern ? (Byte)3 : (Byte)2;
                                    break;
                                case TAOperatingMode.ArmArrowOutHorizontal:
                                    adjustedByteSeven = taPattern.InvertTAPattern ? (Byte)2 : (Byte)3;
                                    break;
                                default:
                                    adjustedByteSeven = output.BitmapIndex;
                                    break;
                            }

                            return OutputStatics.TABitmap[adjustedByteSeven];

                        case 6:
                            Byte adjustedByteSix;

                            // For example, 6 lamps with ArmArrowOutHorizontal and no inversion
                            // give index 5; with inversion they give 4.
                            switch (taPattern.Operation)
                            {
                                case TAOperatingMode.ArmArrowInHorizontal:
                                case TAOperatingMode.LightbarTopDownVertical:
                                case TAOperatingMode.LightbarBottomUpVertical:
                                    adjustedByteSix = taPattern.InvertTAPattern ? (Byte)5 : (Byte)4;
                                    break;
                                case TAOperatingMode.ArmArrowOutHorizontal:
                                    adjustedByteSix = taPattern.InvertTAPattern ? (Byte)4 : (Byte)5;
                                    break;
                                default:
                                    adjustedByteSix = output.BitmapIndex;
                                    break;
                            }

                            return OutputStatics.TABitmap[adjustedByteSix];

                        case 5:
                            Byte adjustedByteFive;

                            switch (taPattern.Operation)
                            {
                                case TAOperatingMode.ArmArrowInHorizontal:
                                case TAOperatingMode.LightbarTopDownVertical:
                                case TAOperatingMode.LightbarBottomUpVertical:
                                    adjustedByteFive = taPattern.InvertTAPattern ? (Byte)7 : (Byte)6;
                                    break;
                                case TAOperatingMode.ArmArrowOutHorizontal:
                                    adjustedByteFive = taPattern.InvertTAPattern ? (Byte)6 : (Byte)7;
                                    break;
                                default:
                                    adjustedByteFive = output.BitmapIndex;
                                    break;
                            }

                            return OutputStatics.TABitmap[adjustedByteFive];

                        case 4:
                            Byte adjustedByteFour;

                            switch (taPattern.Operation)
                            {
                                case TAOperatingMode.ArmArrowInHorizontal:
                                case TAOperatingMode.LightbarTopDownVertical:
                                case TAOperatingMode.LightbarBottomUpVertical:
                                    adjustedByteFour = taPattern.InvertTAPattern ? (Byte)9 : (Byte)8;
                                    break;
                                case TAOperatingMode.ArmArrowOutHorizontal:
                                    adjustedByteFour = taPattern.InvertTAPattern ? (Byte)8 : (Byte)9;
                                    break;
                                default:
                                    adjustedByteFour = output.BitmapIndex;
                                    break;
                            }

                            return OutputStatics.TABitmap[adjustedByteFour];

                        default:
                            return OutputStatics.TABitmap[output.BitmapIndex];
                    } 

                case PatternType.FrontLightbarTAPattern:

                    // Front lightbar lamps are collected in LightbarPatterns order, one byte per
                    // selected lamp holding its BitmapIndex.
                    foreach (ImportLightbarOutput i in lightbarPatterns)
                    {
                        if (i.FrontLampSelected)
                        {
                            collectionBitmapByte.Add(i.BitmapIndex);
                        }
                    }

                    // The direction sets the order. In-horizontal and top-down keep collection
                    // order unless inverted, while out-horizontal reverses it unless inverted. Any
                    // other operation, including LightbarBottomUpVertical, keeps collection order
                    // whatever InvertTAPattern says. For example, selected indexes 3, 4 and 5 with
                    // ArmArrowOutHorizontal and no inversion give 5, 4, 3.
                    switch (taPattern.Operation)
                    {
                        case TAOperatingMode.ArmArrowInHorizontal:
                        case TAOperatingMode.LightbarTopDownVertical:
                            // Here Reverse resolves to the Collection<T> Reverse of Alrano.Utilities,
                            // which returns a new reversed collection and leaves the original
                            // untouched. The caller then reads Count from the returned collection.
                            return taPattern.InvertTAPattern ? collectionBitmapByte.Reverse() : collectionBitmapByte;
                        case TAOperatingMode.ArmArrowOutHorizontal:
                            return taPattern.InvertTAPattern ? collectionBitmapByte : collectionBitmapByte.Reverse();
                        default:
                            return collectionBitmapByte;
                    }

                case PatternType.RearLightbarTAPattern:

                    // This matches the front case, but covers lamps marked RearLampSelected.
                    foreach (ImportLightbarOutput i in lightbarPatterns)
                    {
                        if (i.RearLampSelected)
                        {
                            collectionBitmapByte.Add(i.BitmapIndex);
                        }
                    }

                    // The ordering rules match the front case, including the unreversed result for
                    // LightbarBottomUpVertical.
                    switch (taPattern.Operation)
                    {
                        case TAOperatingMode.ArmArrowInHorizontal:
                        case TAOperatingMode.LightbarTopDownVertical:
                            return taPattern.InvertTAPattern ? collectionBitmapByte.Reverse() : collectionBitmapByte;
                        case TAOperatingMode.ArmArrowOutHorizontal:
                            return taPattern.InvertTAPattern ? collectionBitmapByte : collectionBitmapByte.Reverse();
                        default:
                            return collectionBitmapByte;
                    }

                // Pattern types other than the three handled above index TABitmap by the output's
                // BitmapIndex.
                default:
                    return OutputStatics.TABitmap[output.BitmapIndex];
            } //end of switch
        }

        /// <summary>
        /// This method gets the siren tone to activate
        /// </summary>
        /// <param name="state"></param>
        /// <returns>A siren sequence</returns>
        public static SirenSequence SirenToneToActivate(this CoreState state)
        {
            // A tone named "NO_TONE" is treated like no tone, so callers get null in both cases.
            // Inside this method the member access reads CoreState's own SirenToneToActivate,
            // because instance members are found before extension methods.
            if (state.SirenToneToActivate != null &&
                state.SirenToneToActivate.Name != "NO_TONE")
            {
                return state.SirenToneToActivate;
            }

            return null;
        }

        /// <summary>
        /// This is a private method that determines whether the TA Patterns have at least one valid pattern
        /// </summary>
        /// <param name="taOutputPatterns"></param>
        /// <returns>True or false</returns>
        private static Boolean TrafficAdvisorOutputsHaveAtLeastOnePattern(ObservableCollection<CoreOutput> taOutputPatterns)
        {
            // The result is true when any TA output has a pattern id other than None, and an empty
            // collection gives false. Count() walks the whole filtered sequence rather than
            // stopping at the first match.
            IEnumerable<CoreOutput> filteredOutputs = taOutputPatterns.Where(output => output.OutputPattern.FlashPatternId != FlashPatternTellarelId.None);

            if (filteredOutputs.Count() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method updates TA pattern id and firmware name
        /// </summary>
        /// <param name="taPattern"></param>
        /// <returns>A TA Flash Pattern</returns>
        public static TAFlashPattern UpdateTaPatternIdAndFirmwareName(TAFlashPattern taPattern)
        {
            // This new instance is replaced straight away by the lookup result.
            TAFlashPattern foundPattern = new TAFlashPattern();

            foundPattern = FetchTAFlashPattern(taPattern.DisplayName, taPattern.LampCount, taPattern.Operation);
            // foundPattern is null when FetchTAFlashPattern finds no match; the pattern is then
            // returned unchanged.
            if (foundPattern == null)
            {
                return taPattern;
            }
            // On a match only FirmwareName and FlashPatternId are copied onto the passed pattern,
            // which is changed in place and returned. Its display name, lamp count and operation
            // stay as they were.
            taPattern.FirmwareName = foundPattern.FirmwareName;
            taPattern.FlashPatternId = foundPattern.FlashPatternId;

            return taPattern;
        }
    }
}
