using System.Linq;
using Alrano.CanTables;
using Alrano.CenCom.Sapphire.Model;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.LightbarDesigner.ViewModels;
using Xunit;

namespace Alrano.Tests.AlranoLightbarDesigner
{
    /// <summary>
    /// The designer offers the lightbar templates of its resources. Loading one needs Lightbar, whose
    /// lightheads hold WPF colours: that part loads with the test-only PresentationCore stand-in.
    /// </summary>
    public class DesignLightbarTests
    {
        [Fact]
        public void TheDesignerListsEveryTemplate()
        {
            var names = new DesignLightbarViewModel(null).LightbarNames;

            Assert.Equal(44, names.Count);
            Assert.Contains("Legacy54TADriversSideCable", names);
        }

        [Fact]
        public void ChosenTemplateIsSavedAndReopenedAsTheSameLightbar()
        {
            var controller = CoreControllerAssembler.AssembleCoreController(new CenComControllerFactory(ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc, false));
            new DesignLightbarViewModel(controller.Lightbar) { SelectedLightbarName = "Justice44TA" }.ChooseLightbar();
            Assert.Equal(8, controller.Lightbar.Lightheads.Count);

            // Save, then open through CenComConfiguration.AssembleSystem(byte[]), as Sapphire's ShellWindow opens a file.
            controller.SetFlashPatternId();
            var configuration = new CenComConfiguration(ControlHeadIdentifier.IdentifierNull, false);
            configuration.AssembleSystem(controller.Build(ByteOrder.LittleEndian, true).ToArray());
            var reopened = configuration.Controller;

            Assert.Equal(controller.Lightbar.Bytes(), reopened.Lightbar.Bytes());
            Assert.Equal(PortMappingTableKey.J144, reopened.Lightbar.PortMappingTableKey);
        }
    }
}
