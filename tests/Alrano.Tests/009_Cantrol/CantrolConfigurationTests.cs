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
    /// The controller loads with the test-only PresentationCore stand-in. Opening a file goes through
    /// CantrolConfiguration.AssembleSystem(byte[]), whose refusal path needs WPF's Mouse, so the test opens
    /// the file the way that method assembles it.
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
            var table = new ConfigurationTable<CantrolGuiTable>(saved);
            var reopened = CoreControllerAssembler.AssembleCoreController(
                new CantrolControllerFactory((ArmIdentifier)table.GuiTable.ArmStyle, (ControlHeadIdentifier)table.GuiTable.ControlHeadStyle,
                    table.GuiTable.Expansion == 1, ExtraInputsIdentifier.OutputExtensionWithoutExternalInputs, 0), table);

            Assert.Equal(saved, Save(reopened));
        }

        [Fact]
        public void NewConfigurationTemplateSavesAsTheFactoryNewConfiguration()
        {
            // File > New, siren on the top row, no lightbar: the template opened as AssembleSystem(byte[]) opens it
            // saves as the factory's new configuration of that hardware (its patterns, not Off).
            var table = new ConfigurationTable<CantrolGuiTable>((byte[])Resources.GetObject("LargeThreeButton_SirenTopRow_NoLightbar"));
            var arm = (ArmIdentifier)table.GuiTable.ArmStyle;
            var opened = CoreControllerAssembler.AssembleCoreController(
                new CantrolControllerFactory(arm, ControlHeadIdentifier.LargeThreeButton, false, ExtraInputsIdentifier.None, 0), table);
            var configuration = new CantrolConfiguration(arm, ControlHeadIdentifier.LargeThreeButton, false, ExtraInputsIdentifier.None);
            configuration.AssembleSystem();

            Assert.Equal(Save(configuration.Controller), Save(opened));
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
