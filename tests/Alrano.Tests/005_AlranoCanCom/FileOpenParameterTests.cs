using System.Linq;
using Alrano.CanCom.AmplifierIOModule;
using Alrano.CanCom.Instructions;
using Alrano.Utilities.Fields;
using Xunit;

namespace Alrano.Tests.AlranoCanCom
{
    /// <summary>
    /// File open (CoreController.Updates) reads a command's parameters, the bytes after length,
    /// device and command, at the offsets these enums give; the writer builds the commands from
    /// 003's prototypes. (CoreController itself needs PresentationCore, so it does not load under
    /// Mono.)
    /// </summary>
    public class FileOpenParameterTests
    {
        static byte[] Parameters(TellarelInstruction instruction)
        {
            return instruction.Fields.CumulativeBytes().Skip(3).ToArray();
        }

        [Fact]
        public void FileOpenReadsEachParameterWhereTheWriterPutsIt()
        {
            byte arm = TellarelInstruction.DeviceId(DeviceNames.CanComArm);
            var set = Parameters(TellarelInstruction.MakePrototypeSetCommand(7, 2, arm));
            Assert.Equal(7, set[(int)ManualInput.InputPhysicalId]);
            Assert.Equal(2, set[(int)ManualInput.State]);

            Assert.Equal(3, Parameters(TellarelInstruction.MakePrototypeOverrideToneCommand(3, arm))[(int)SirenTonePattern.ToneToPlay]);

            var mask = Parameters(TellarelInstruction.MakePrototypeTellarelPatternMask(DeviceNames.CanComArm, 0x21, 5, 0x10, 10, 4, new byte[8]));
            Assert.Equal(5, mask[(int)PatternMask.PatternDelay]);
            Assert.Equal(0x10, mask[(int)PatternMask.PatternPhase]);
            Assert.Equal(0xA4, mask[(int)PatternMask.DutyCycle]);

            var taPage = Parameters(TellarelInstruction.MakePrototypeComment(InstructionNames.GuiTaPageHelper, 0x3C));
            Assert.Equal(0x3C, taPage[(int)GuiTaInversion.GuiTaInversion]);
        }
    }
}
