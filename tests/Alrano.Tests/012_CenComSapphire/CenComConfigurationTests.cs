using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Alrano.CanTables;
using Alrano.CenCom.Sapphire.Model;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.IO.Output;
using Alrano.TransferManagers.Usb;
using Alrano.Utilities.Checksums;
using Xunit;

namespace Alrano.Tests.CenComSapphire
{
    /// <summary>
    /// The controller loads with the test-only PresentationCore stand-in.
    /// </summary>
    public class CenComConfigurationTests
    {
        static readonly ResourceManager Resources = new ResourceManager("Alrano.CenCom.Sapphire.Properties.Resources", typeof(AccessoryItemHelper).Assembly);

        [Fact]
        public void SavedConfigurationAssemblesBackToTheSameController()
        {
            // File > New, then the lightbar page puts in the legacy bar of its template (ProgramViewModel).
            var configuration = new CenComConfiguration(ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc, false);
            configuration.AssembleSystem();
            configuration.AssembleDefaultSystem((byte[])Resources.GetObject("LargeThreeButton_YesLegacy_YesExpansion_YesTA"));
            Assert.NotEmpty(configuration.Controller.Lightbar.Lightheads);

            var saved = Save(configuration.Controller);

            Assert.Equal(saved, Save(Open(saved)));
        }

        [Fact]
        public void TransferredConfigurationIsExtractedIntact()
        {
            var controller = CoreControllerAssembler.AssembleCoreController(new CenComControllerFactory(ControlHeadIdentifier.CenComSapphireHhsCc, true));

            // Transfer (ShellWindow): a bar without an uploaded pattern table numbers patterns by id.
            controller.SetFlashPatternId();
            var transferred = controller.Build(ByteOrder.LittleEndian, false, true).ToArray();
            // A device of its own, so that no other test writes to it meanwhile.
            short productId = UsbManager.Attach(0x1D, "CenCom Sapphire").ProductId;
            byte[] read;
            try
            {
                using (var usbManager = new UsbManager())
                {
                    Assert.True(usbManager.WriteConfigurationFile(productId, transferred, true));
                    read = usbManager.ReadConfigurationFile(productId);
                }
            }
            finally
            {
                UsbManager.Detach(productId);
            }

            // Extract (ShellWindowViewModel.AsynchronousCommunication_ReadCompleted): the stored CRC against the
            // one computed from byte 6, then the controller is assembled from the bytes.
            Assert.Equal((read[3] << 8) + read[2], CumulativeCrc16.CalculateCrc(new List<byte>(read), 6));
            var extracted = Open(read);
            extracted.SetFlashPatternId();
            Assert.Equal(transferred, extracted.Build(ByteOrder.LittleEndian, false, true).ToArray());
        }

        [Fact]
        public void NewConfigurationTemplateSavesAsTheFactoryNewConfiguration()
        {
            // File > New without a lightbar, with the TA: the template opened by AssembleSystem(byte[]) saves as the
            // factory's new configuration of that head (its patterns, not Off).
            var configuration = new CenComConfiguration(ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc, false);
            configuration.AssembleSystem();

            Assert.Equal(Save(configuration.Controller), Save(Open((byte[])Resources.GetObject("LargeThreeButton_NoLightbar_NoExpansion_YesTA"))));
        }

        [Fact]
        public void FileThatFailsToParseLeavesThePreviousControllerInPlace()
        {
            // Extract (ShellWindowViewModel.AsynchronousCommunication_ReadCompleted) assembles into the shell's
            // configuration; a file cut short of its tables throws, and the configuration already open stays.
            var configuration = new CenComConfiguration(ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc, false);
            configuration.AssembleSystem();
            var controller = configuration.Controller;

            Assert.ThrowsAny<System.Exception>(() => configuration.AssembleSystem(Save(controller).Take(64).ToArray()));
            Assert.Same(controller, configuration.Controller);
        }

        /// <summary>
        /// ShellWindow's Open: the shell's configuration assembles the file.
        /// </summary>
        static CoreController Open(byte[] file)
        {
            var configuration = new CenComConfiguration(ControlHeadIdentifier.IdentifierNull, false);
            configuration.AssembleSystem(file);
            return configuration.Controller;
        }

        /// <summary>
        /// ShellWindow's save: bars that take an uploaded pattern table number the patterns by their place in it,
        /// the others by their id; then the file is built.
        /// </summary>
        static byte[] Save(CoreController controller)
        {
            if (Lightbar.PatternUploadableBars.Contains(controller.Lightbar.DeviceId) || controller.Lightbar.DeviceId == 0 && controller.Accessories.Count != 0)
                controller.SetFlashPatternId(controller.GetProgrammedFlashPatternCollection());
            else
                controller.SetFlashPatternId();
            return controller.Build(ByteOrder.LittleEndian, true).ToArray();
        }
    }
}
