/*
 * Checks the bytes that Tellarel instruction prototypes produce. Each instruction's fields join
 * into a total length byte, a device byte and a command byte, then the parameters. The tests cover
 * an on command, a pattern mask, a lightbar TA group and the arrow steps. A last test checks that
 * the first three bytes of a prototype are a key in CoreInstruction's dictionary.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanCom.Instructions;
using Alrano.Utilities.Fields;
using Xunit;

namespace Alrano.Tests.AlranoCanComInstructions
{
    public class InstructionTests
    {
        static byte[] Bytes(TellarelInstruction instruction)
        {
            return instruction.Fields.CumulativeBytes().ToArray();
        }

        [Fact]
        public void ArmOnCommandBytes()
        {
            var bitmap = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            var on = TellarelInstruction.MakePrototypeTellarelOnCommand(DeviceNames.CanComArm, bitmap);

            // The length byte is 0x0B because the frame is 11 bytes: the 3 header bytes plus the 8
            // bitmap bytes. The arm's device byte is also 0x0B.
            Assert.Equal(new byte[] { 0x0B, 0x0B, 0x01, 1, 2, 3, 4, 5, 6, 7, 8 }, Bytes(on));
        }

        [Fact]
        public void PatternMaskPacksOnTimeAndDutyCycleIntoOneByte()
        {
            var bitmap = new byte[] { 0, 0, 0x40, 0, 0, 0, 0, 0 };
            var mask = TellarelInstruction.MakePrototypeTellarelPatternMask(DeviceNames.TellarelBar, 9, 2, 4, 3, 5, bitmap);

            // The fourth argument, 3, goes in the high nibble and the fifth, 5, in the low nibble,
            // which gives 0x35.
            Assert.Equal(new byte[] { 0x0F, 0x10, 0x07, 9, 2, 4, 0x35, 0, 0, 0x40, 0, 0, 0, 0, 0 }, Bytes(mask));
        }

        [Fact]
        public void LightbarTaGroupFromPrototypes()
        {
            var group = InstructionGroups.MakeTAPatternInstructionGroupFromPrototypes(
                InstructionGroupNames.TaPatternLightBar, DeviceNames.TellarelBar, new Collection<byte> { 1, 2, 3 }, 7);

            var bytes = group.Instructions.Select(Bytes).ToList();
            // The first instruction's bitmap byte sets one bit per input byte: 1<<1 | 1<<2 | 1<<3
            // = 0x0E.
            Assert.Equal(new byte[] { 0x0B, 0x10, 0x01, 0x0E, 0, 0, 0, 0, 0, 0, 0 }, bytes[0]);
            // Each following 8-byte instruction has 7 as its first parameter and one byte of the
            // collection, in order, as its last byte.
            Assert.Equal(new byte[] { 0x08, 0x10, 0x06, 7, 0, 4, 0, 1 }, bytes[1]);
            Assert.Equal(new byte[] { 0x08, 0x10, 0x06, 7, 0, 2, 0, 2 }, bytes[2]);
            Assert.Equal(new byte[] { 0x08, 0x10, 0x06, 7, 0, 1, 0, 3 }, bytes[3]);
            // BytesCount equals the summed lengths, here 11 + 8 + 8 + 8 = 35.
            Assert.Equal(bytes.Sum(b => b.Length), group.BytesCount);
        }

        [Fact]
        public void ArrowStepsCarryOneHeaderAndTheirOwnPhase()
        {
            var steps = TellarelInstruction.BuildArrow1().Instructions;

            Assert.All(steps, step => Assert.Equal(new byte[] { 0x0F, 0x10, 0x07 }, Bytes(step).Take(3)));
            Assert.All(steps, step => Assert.Single(step.Fields, field => field.Name == PropNames.Bitmap));
            // Each step has its own phase, and the values run 1, 4, 16, 4, 1, out and back.
            Assert.Equal(new byte[] { 1, 4, 16, 4, 1 }, steps.Select(step => step.Fields.GetField(PropNames.Phase).FieldBytes()[0]));
        }

        [Theory]
        [InlineData("CanComArm", InstructionTypes.ArmPatternMask)]
        [InlineData("TellarelBar", InstructionTypes.LbPatternMask)]
        public void WrittenInstructionIsFoundByLengthDeviceAndCommand(string device, InstructionTypes expected)
        {
            var head = Bytes(TellarelInstruction.MakePrototypeTellarelInstruction(
                InstructionNames.PatternMaskParameter, TellarelInstruction.DeviceId(device)));

            // The key is length, device and command, so the same instruction on the arm and on the
            // bar maps to different InstructionTypes.
            Assert.Equal(expected, CoreInstruction.instructionDictionary[new CoreInstruction(head[0], head[1], head[2])]);
        }
    }
}
