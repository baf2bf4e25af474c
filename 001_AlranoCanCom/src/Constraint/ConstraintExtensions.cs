/*
 * Builds byte sequences of if, if-not and goto instructions from a constraint's child conditions:
 * each child tests an input's selected state, then gets jumps chosen by its logical operator.
 * AddConstraintCommands appends in order and afterwards patches recorded goto bytes with their
 * distance to the end. AddConstraintGotoCommands adds a trailing goto to that result.
 * AddGroupedConstraintsCommands walks children last to first and prepends each block, so its
 * running offset already counts every byte placed after the current child.
 */
using System;
using System.Collections.Generic;
using Alrano.CanCom.Instructions;
using Alrano.Utilities.Fields;

namespace Alrano.CanCom.Constraint
{
    public static class ConstraintExtensions
    {
        /// <summary>
        /// Byte sizes of one conditional and one goto command. The grouped builder adds them to its
        /// running offset, so they have to match what the instruction encoders emit.
        /// </summary>
        private const byte CONDITIONAL_COMMAND_LENGTH = 5;
        private const byte GOTO_COMMAND_LENGTH = 4;
        /// <summary>
        /// A null constraint yields an empty list, and a child with operator None adds only its
        /// test. For And and Or children, the last byte of the final goto is recorded. After all
        /// children are added, that byte is raised by its distance to the list end. An Or goto thus
        /// ends up holding that distance, and an And's second goto holds commandByteCount plus it.
        /// </summary>
        public static IEnumerable<byte> AddConstraintCommands(this IConstraint constraint, byte commandByteCount)
        {
            List<byte> result = new List<byte>();
            if (constraint != null)
            {
                List<byte> jumpToTerminator = new List<byte>();
                foreach (CoreConstraint child in constraint.Children)
                {
                    AddConditionalCommand(result, child);
                    if (child.LogicalOperator == LogicalOperator.And)
                    {
                        // The first And goto carries one goto's length as its operand, which is
                        // the size of the goto right after it.
                        AddGotoCommand(result, GOTO_COMMAND_LENGTH);
                        AddGotoCommand(result, commandByteCount);
                        jumpToTerminator.Add((byte)(result.Count - 1));
                    }
                    else if (child.LogicalOperator == LogicalOperator.Or)
                    {
                        AddGotoCommand(result, 0);
                        jumpToTerminator.Add((byte)(result.Count - 1));
                    }
                }
                foreach (byte index in jumpToTerminator)
                {
                    // Example, taking the 5 and 4 byte lengths, with an Or child then an And
                    // child. The Or child gives 9 bytes, recorded index 8. The And child adds 13
                    // more, 22 in all, recorded index 21. Byte 8 gains 22 - 1 - 8 = 13, and byte
                    // 21 gains 0.
                    result[index] += (byte)(result.Count - 1 - index);
                }
            }
            return result;
        }
        public static IEnumerable<byte> AddConstraintGotoCommands(this IConstraint constraint, byte offset)
        {
            // Zero is passed as the And jump base, so And jumps hold only their distance to the
            // end. The trailing goto to offset is added only if at least one command was produced.
            List<byte> result = new List<byte>(AddConstraintCommands(constraint, 0));
            if(result.Count > 0)
            {
                AddGotoCommand(result, offset);
            }
            return result;
        }
        private static void AddConditionalCommand(List<byte> bytes, CoreConstraint childConstraint)
        {
            // Equals and NotEquals pick the if or if-not encoding, and any other operator adds
            // nothing. The state operand is the selected state's position in the input's States. A
            // state missing from that list gives IndexOf -1, which the byte cast turns into 255.
            if (childConstraint.EqualityOperator == EqualityOperator.Equals)
            {
                bytes.AddRange(TellarelInstruction.MakePrototypeIfStatement(childConstraint.SelectedInput.PhysicalId,
                                                                 (byte)childConstraint.SelectedInput.States.IndexOf(childConstraint.SelectedState),
                                                                  TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields.CumulativeBytes());
            }
            else if (childConstraint.EqualityOperator == EqualityOperator.NotEquals)
            {
                bytes.AddRange(TellarelInstruction.MakePrototypeIfNotStatement(childConstraint.SelectedInput.PhysicalId,
                                                                 (byte)childConstraint.SelectedInput.States.IndexOf(childConstraint.SelectedState),
                                                                 TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields.CumulativeBytes());
            }
        }

        private static void AddGotoCommand(List<byte> bytes, byte offset)
        {
            bytes.AddRange(TellarelInstruction.MakePrototypeGotoStatement(offset, TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields.CumulativeBytes());
        }

        private static void AddConditionalTerminator(List<byte> bytes)
        {
            bytes.AddRange(TellarelInstruction.MakePrototypeConditionalTerminator().Fields.CumulativeBytes());
        }
        /// <summary>
        /// Each piece is inserted at the front, so the output reads first child first. An And or
        /// None child gets its test, a goto of one goto's length, then a goto of the current
        /// offset. An Or child gets its test and a goto of only the bytes after it, without the
        /// starting offset. Children is read without a null check, so the constraint must not be
        /// null.
        /// </summary>
        public static IEnumerable<byte> AddGroupedConstraintsCommands(this IConstraint constraint, byte offset)
        {
            byte firstOffset = offset;
            List<byte> result = new List<byte>();
            for (int i = constraint.Children.Count - 1; i >= 0; i--)
            {
                CoreConstraint tracedChild = (constraint.Children[i]) as CoreConstraint;
                switch (tracedChild.LogicalOperator)
                {
                    case LogicalOperator.None:
                    case LogicalOperator.And:
                        // Both gotos are prepended, so this one ends up after the goto of one
                        // goto's length that is inserted next.
                        AddGroupedGotoCommand(result, offset);
                        AddGroupedGotoCommand(result, GOTO_COMMAND_LENGTH);
                        // Example with starting offset 10 and children And then Or. The Or child
                        // gives goto 0 and leaves offset at 19. The And child then gives goto 19.
                        // The output is: And test, goto 4, goto 19, Or test, goto 0.
                        offset += (byte)(2 * GOTO_COMMAND_LENGTH);
                        break;
                    case LogicalOperator.Or:
                        AddGroupedGotoCommand(result, (byte)(offset - firstOffset));
                        offset += GOTO_COMMAND_LENGTH;
                        break;
                }
                AddGroupedConditionalCommand(result, tracedChild, offset);
                offset += CONDITIONAL_COMMAND_LENGTH;
            }
            return result;
        }
        private static void AddGroupedConditionalCommand(List<byte> bytes, CoreConstraint childConstraint, byte offset)
        {
            if (childConstraint.EqualityOperator == EqualityOperator.Equals)
            {
                bytes.InsertRange(0, (TellarelInstruction.MakePrototypeIfStatement(childConstraint.SelectedInput.PhysicalId,
                                                                          (byte)childConstraint.SelectedInput.States.IndexOf(childConstraint.SelectedState),
                                                                           TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields.CumulativeBytes()));
            }
            else if (childConstraint.EqualityOperator == EqualityOperator.NotEquals)
            {
                bytes.InsertRange(0, (TellarelInstruction.MakePrototypeIfNotStatement(childConstraint.SelectedInput.PhysicalId,
                                                                          (byte)childConstraint.SelectedInput.States.IndexOf(childConstraint.SelectedState),
                                                                          TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields.CumulativeBytes()));
            }
        }

        /// <summary>
        /// Prepends rather than appends, which is why the grouped builder visits children in
        /// reverse.
        /// </summary>
        private static void AddGroupedGotoCommand(List<byte> bytes, byte offset)
        {
            bytes.InsertRange(0, (TellarelInstruction.MakePrototypeGotoStatement(offset, TellarelInstruction.DeviceId(DeviceNames.CanComArm)).Fields.CumulativeBytes()));
        }
    }
}
