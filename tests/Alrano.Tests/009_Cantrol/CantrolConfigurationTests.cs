using System.Linq;
using System.Resources;
using Alrano.CanTables;
using Alrano.Cantrol.Model;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Output;
using Xunit;

namespace Alrano.Tests.Cantrol
{
    /// <summary>
    /// The controller loads with the test-only PresentationCore stand-in.
    /// </summary>
    public class CantrolConfigurationTests
    {
        static readonly ResourceManager Resources = new ResourceManager("Alrano.Cantrol.Properties.Resources", typeof(PriorityItem).Assembly);

        [Fact]
        public void SavedConfigurationAssemblesBackToTheSameController()
        {
            // File > New, then the lightbar page puts in the solo bar of its template (ProgramViewModel).
            var configuration = new CantrolConfiguration(ArmIdentifier.Cantrol4Gen3, ControlHeadIdentifier.LargeThreeButton, true, ExtraInputsIdentifier.OutputExtensionWithoutExternalInputs);
            configuration.AssembleSystem();
            configuration.AssembleDefaultSystem((byte[])Resources.GetObject("LargeThreeButton_SirenTopRow_YesSolo_YesExpansion_FullTA"));
            // A lighthead programmed to flash on Switch1 (ProgrammingHelper): its pattern is third in the uploaded table.
            var lighthead = configuration.Controller.Lightbar.Lightheads[0];
            configuration.Controller.Inputs[0].States[1].UpdatePatternMaskInstruction(configuration.Controller.Lightbar.DeviceId, lighthead.BitmapIndex, true,
                FlashPatternId.DoubleFlash75, 1, 0, lighthead.GetMaxOnTimeLowPowerDutyCycle(FlashPatternId.DoubleFlash75));

            var saved = Save(configuration.Controller);

            Assert.Equal(saved, Save(Open(saved).Controller));
        }

        [Fact]
        public void NewConfigurationTemplateSavesAsTheFactoryNewConfiguration()
        {
            // File > New, siren on the top row, no lightbar: the template opened by AssembleSystem(byte[]) saves as the
            // factory's new configuration of that hardware (its patterns, not Off).
            var opened = Open((byte[])Resources.GetObject("LargeThreeButton_SirenTopRow_NoLightbar"));
            var configuration = new CantrolConfiguration(opened.ArmIdentifier, ControlHeadIdentifier.LargeThreeButton, false, ExtraInputsIdentifier.None);
            configuration.AssembleSystem();

            Assert.Equal(Save(configuration.Controller), Save(opened.Controller));
        }

        [Fact]
        public void FileWithoutTheExternalSirenOpensWithoutItAfterAFileWithIt()
        {
            // ShellWindow opens every file into its one configuration: first a file listing the external siren (48), then one without.
            var template = (byte[])Resources.GetObject("LargeThreeButton_SirenTopRow_NoLightbar");
            var configuration = Open(template);
            configuration.Controller.HasExternalSiren = true;
            configuration.AssembleSystem(Save(configuration.Controller));

            configuration.AssembleSystem(template);

            Assert.False(configuration.Controller.HasExternalSiren);
        }

        [Fact]
        public void NewConfigurationHasNoExternalSirenAfterAFileWithIt()
        {
            // File > New without a siren (ShellWindow.HardwareSelectedCommandExecuted) after a file listing the external siren.
            var configuration = Open((byte[])Resources.GetObject("LargeThreeButton_SirenTopRow_NoLightbar"));
            configuration.Controller.HasExternalSiren = true;
            configuration.AssembleSystem(Save(configuration.Controller));

            configuration.AssembleSystem();

            Assert.False(configuration.Controller.HasExternalSiren);
        }

        /// <summary>
        /// ShellWindow's Open: the shell's configuration assembles the file.
        /// </summary>
        static CantrolConfiguration Open(byte[] file)
        {
            var configuration = new CantrolConfiguration(ArmIdentifier.Unknown, ControlHeadIdentifier.Unknown, false, ExtraInputsIdentifier.None);
            configuration.AssembleSystem(file);
            return configuration;
        }

        /// <summary>
        /// ShellWindow.SaveFileAs: bars that take an uploaded pattern table number the patterns by their place in
        /// it, the others by their id; then the file is built.
        /// </summary>
        static byte[] Save(CoreController controller)
        {
            var deviceId = controller.Lightbar.DeviceId;
            if (Lightbar.PatternUploadableBars.Contains(deviceId) || (deviceId == 0 || deviceId == 16) && (controller.AccessoryOne != null || controller.AccessoryTwo != null))
                controller.SetFlashPatternId(controller.GetProgrammedFlashPatternCollection());
            else
                controller.SetFlashPatternId();
            return controller.Build(ByteOrder.LittleEndian, true).ToArray();
        }
    }
}
