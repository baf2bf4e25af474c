/*
 * Checks the CanCom model: switch settings packed to bytes, hold-time conversion, bit masks from
 * strings and bytes, moving and cloning constraint trees, clamping a set-state target, and the
 * instruction bytes a state builds for its TA patterns and outputs. The byte-level tests split a
 * command stream with the Instructions helper, which takes the first byte of every instruction as
 * its length, and compare the pieces with instructions built directly by TellarelInstruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.CanCom.Input;
using Alrano.CanCom.Input.Enums;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Output;
using Alrano.CanCom.State;
using Alrano.Utilities.Fields;
using TAOperatingMode = Alrano.Utilities.Enums.TAOperatingMode;
using Xunit;

namespace Alrano.Tests.InputOutput
{
    public class InputOutputRulesTests
    {
        [Fact]
        public void SwitchValuesPackModeFlagsAndTarget()
        {
            var switchValues = new SwitchTypeInfo
            {
                InputMode = InputOperation.MomentaryDouble,
                ActivationType = ActivationType.ActiveLow,
                Wrapping = true,
                Enabled = true,
                ReportHardActivations = true,
                HardActivationTarget = 5
            };

            // The first byte is the sum of the mode and flag bits written out here; the second,
            // 0x85, is 0x80 + 5, so the target 5 sits in its low seven bits.
            Assert.Equal(new byte[] { 0x03 + 0x10 + 0x40 + 0x80, 0x85 }, switchValues.ToArray());
            // 128 does not fit in seven bits, and the setter throws instead of storing it.
            Assert.Throws<ArgumentOutOfRangeException>(() => switchValues.HardActivationTarget = 128);
        }

        [Fact]
        public void HoldTimeRoundTripsThroughSliderTicks()
        {
            // 15 reads as 1.5 seconds, and converting 15 to a slider tick and back gives 15 again.
            Assert.Equal("1.5 second timer", HoldTimeTranslator.RetrieveHoldTimeStringValue(15));
            Assert.Equal(15, HoldTimeTranslator.RetrieveHoldTimeValue(HoldTimeTranslator.RetrieveHoldTimeTickValue(15)));
            // 16 has no text of its own and gets the error string, while the fractional tick 10.5
            // converts to 1.
            Assert.Equal("Hold Time Error", HoldTimeTranslator.RetrieveHoldTimeStringValue(16));
            Assert.Equal(1, HoldTimeTranslator.RetrieveHoldTimeValue(10.5));
        }

        [Fact]
        public void DefinitionMasksReadBitStringsOnly()
        {
            // The string is read left to right, so bit 0 is the first character, giving true,
            // true, false, true.
            BitArray bits = PatternDefinition.ConvertToBitArray("1101");

            Assert.Equal(new[] { true, true, false, true }, new[] { bits[0], bits[1], bits[2], bits[3] });
            // A byte is read from its least significant bit, so 3 gives true, true, false.
            BitArray byteBits = PatternDefinition.ConvertToBitArray((byte)3);
            Assert.Equal(new[] { true, true, false }, new[] { byteBits[0], byteBits[1], byteBits[2] });
            // The literal 3 is an int, not a byte or string, and the conversion returns null for
            // it.
            Assert.Null(PatternDefinition.ConvertToBitArray(3));
        }

        [Fact]
        public void ConstraintMovesInAndOutOfItsSibling()
        {
            var root = new CoreConstraint();
            // The test sets Parent itself next to Add, so every child-to-parent link exists before
            // MoveIn runs.
            var first = new CoreConstraint { Parent = root };
            var second = new CoreConstraint { Parent = root };
            root.Add(first);
            root.Add(second);

            // MoveIn makes the node a child of its preceding sibling: second leaves root and ends
            // up under first.
            second.MoveIn();
            Assert.Same(first, second.Parent);
            Assert.Equal(new IConstraint[] { second }, first.Children);
            Assert.Single(root.Children);

            // MoveOut reverses that: second goes back to root and is placed right after first, its
            // former parent.
            second.MoveOut();
            Assert.Same(root, second.Parent);
            Assert.Equal(new IConstraint[] { first, second }, root.Children);
        }

        [Fact]
        public void ConstraintCloneCopiesChildrenAndLinksThem()
        {
            var root = new CoreConstraint { LogicalOperator = LogicalOperator.Or };
            root.Add(new CoreConstraint { Parent = root, EqualityOperator = EqualityOperator.NotEquals });

            // The clone is deep: its child is a new object whose Parent is the clone, and the
            // operators at both levels are copied.
            var clone = (CoreConstraint)root.Clone();

            var child = Assert.IsType<CoreConstraint>(Assert.Single(clone.Children));
            Assert.NotSame(root.Children[0], child);
            Assert.Same(clone, child.Parent);
            Assert.Equal(EqualityOperator.NotEquals, child.EqualityOperator);
            Assert.Equal(LogicalOperator.Or, clone.LogicalOperator);
        }

        [Fact]
        public void SetStateTargetStaysWithinTheInputsStates()
        {
            var target = new CoreInput(3);
            var interaction = new InputInteraction { Input = target, InputAction = Alrano.Inputs.Enums.InputAction.SetState };

            // Count is one past the last state; the setter clamps it to Count - 1 rather than
            // throwing.
            interaction.SetStateIndex = target.States.Count;

            Assert.Equal(target.States.Count - 1, interaction.SetStateIndex);
            Assert.EndsWith(target.States[target.States.Count - 1].Name, interaction.ToString());
        }

        [Fact]
        public void RuledTaGroupIsSkippedWholeWhenItsRuleFails()
        {
            // TA page: the arm arrow of a state under the rule "input 3 is in its state 1". This needs
            // CoreInput and CoreState, which load with the test-only PresentationCore stand-in.
            var input = new CoreInput(3);
            var state = new CoreState();
            state.ArmTAFlashPattern.DisplayName = "Two Lamp Sequence";
            state.ArmTAFlashPattern.LampCount = 6;
            state.ArmTAFlashPattern.Operation = TAOperatingMode.Left;
            state.ArmTAFlashPattern.Constraint.Add(new CoreConstraint { SelectedInput = input, SelectedState = input.States[1], EqualityOperator = EqualityOperator.Equals, Parent = state.ArmTAFlashPattern.Constraint });

            // Expected layout: the If/GoTo rule, a 4-byte instruction whose last byte is the
            // group's length, the group itself, then the closing comment.
            var bytes = state.AddTaCommandBytes().ToArray();

            // If the rule holds, the first GoTo steps over the second, which would skip the group.
            byte arm = TellarelInstruction.DeviceId(DeviceNames.CanComArm);
            // If input 3 is in state 1, GoTo 4 jumps over the next 4-byte instruction into the
            // group; otherwise that instruction runs and skips the group's length.
            var rule = TellarelInstruction.MakePrototypeIfStatement(3, 1, arm).Fields.CumulativeBytes()
                .Concat(TellarelInstruction.MakePrototypeGotoStatement(4, arm).Fields.CumulativeBytes()).ToArray();
            Assert.Equal(rule, bytes.Take(rule.Length));
            // rule.Length + 3 is the last of the four bytes after the rule; the group starts at
            // rule.Length + 4 and runs for that many bytes, and everything after it is the
            // comment.
            int groupLength = bytes[rule.Length + 3];
            var group = Instructions(bytes.Skip(rule.Length + 4).Take(groupLength).ToArray());
            var comment = bytes.Skip(rule.Length + 4 + groupLength).ToArray();

            // The group: six single-byte pattern masks of the library's pattern, then the head's TA display.
            var pattern = (byte)StateExtensions.FetchTAFlashPattern("Two Lamp Sequence", 6, TAOperatingMode.Left).FlashPatternId;
            // One single-byte pattern instruction per lamp, recognised by 0x06 at index 2 and the
            // library pattern's id at index 3.
            Assert.Equal(6, group.Count(instruction => instruction[2] == 0x06 && instruction[3] == pattern));
            // The group ends with a 4-byte instruction for the arm whose final byte is the Left
            // operation.
            Assert.Equal(new byte[] { 4, arm, 0x18, (byte)TAOperatingMode.Left }, group.Last());
            // The TA page comment that closes it carries the lamp count in its high nibble.
            Assert.Equal(TellarelInstruction.MakePrototypeComment(InstructionNames.GuiTaPageHelper, comment[3]).Fields.CumulativeBytes(), comment);
            // Shifting the operand right by four leaves its high nibble, which must equal the 6
            // lamps.
            Assert.Equal(6, comment[3] >> 4);
        }

        [Fact]
        public void ArmOnCommandKeepsOutputsSetBeforeOneWithoutAPatternId()
        {
            // Output 1 flashes; output 2, later in the list, has a named pattern with no firmware id.
            var input = new CoreInput(3);
            // The outputs go on state 1, the same index passed to GetOperations below.
            var state = input.States[1];
            state.LedOutput1To16Patterns.Add(new CoreOutput { BitmapIndex = 0, OutputPattern = new CoreFlashPattern { DisplayName = "On", FlashPatternId = FlashPatternTellarelId.On } });
            // This pattern has a display name but no FlashPatternId set.
            state.LedOutput1To16Patterns.Add(new CoreOutput { BitmapIndex = 1, OutputPattern = new CoreFlashPattern { DisplayName = "Custom" } });

            // The expected on command has only bit 0 of its bitmap set, matching BitmapIndex 0 of
            // output 1; it must still appear even though the output after it lacks an id.
            var on = TellarelInstruction.MakePrototypeTellarelOnCommand(DeviceNames.CanComArm, new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 }).Fields.CumulativeBytes().ToArray();

            Assert.Contains(Instructions(input.GetOperations(1)), instruction => instruction.SequenceEqual(on));
        }

        [Fact]
        public void LightbarTaWithNoSelectedLampsKeepsItsPattern()
        {
            // The rear bar's TA names a library pattern, but no rear lamp is selected, so the
            // library has no entry for its lamp count of 0.
            var state = new CoreState();
            // The expected id below is fetched with Left, the operation set on the arm here, while
            // the rear bar supplies the pattern name and lamp count.
            state.ArmTAFlashPattern.Operation = TAOperatingMode.Left;
            state.RearLightbarTAFlashPattern.DisplayName = "Two Lamp Sequence";
            state.RearLightbarTAFlashPattern.LampCount = 6;

            var bytes = state.AddTaCommandBytes();

            // The state still produces TA bytes, and the rear bar's id is filled in from the
            // library entry for 6 lamps and Left.
            Assert.NotEmpty(bytes);
            Assert.Equal(StateExtensions.FetchTAFlashPattern("Two Lamp Sequence", 6, TAOperatingMode.Left).FlashPatternId,
                state.RearLightbarTAFlashPattern.FlashPatternId);
        }

        /// <summary>
        /// Splits a stream using each instruction's first byte as its length: 4,a,b,c,3,d,e gives
        /// [4,a,b,c] and [3,d,e].
        /// </summary>
        static List<byte[]> Instructions(byte[] bytes)
        {
            var instructions = new List<byte[]>();
            for (var index = 0; index < bytes.Length; index += bytes[index])
                instructions.Add(bytes.Skip(index).Take(bytes[index]).ToArray());
            return instructions;
        }
    }
}
