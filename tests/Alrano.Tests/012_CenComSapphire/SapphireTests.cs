using System.Resources;
using Alrano.CanTables;
using Alrano.CanTables.Headers;
using Alrano.CenCom.Sapphire.Model;
using Alrano.IO.Enums;
using Alrano.WPF;
using Xunit;

namespace Alrano.Tests.CenComSapphire
{
    /// <summary>
    /// The CenCom Sapphire jobs of its templates and helpers (the controller's round trip is in CenComConfigurationTests).
    /// </summary>
    public class SapphireTests
    {
        static readonly ResourceManager Resources = new ResourceManager("Alrano.CenCom.Sapphire.Properties.Resources", typeof(AccessoryItemHelper).Assembly);

        // New: ShellWindow picks a template by head, lightbar, expansion and TA; CenComConfiguration.AssembleSystem
        // takes the head and the expansion option from the template's GUI table.
        [Theory]
        [InlineData("Hhs", ControlHeadIdentifier.CenComSapphireHhsCc)]
        [InlineData("KnobSlideSwitch", ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc)]
        [InlineData("LargeSingleButton", ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc)]
        [InlineData("LargeSlideSwitch", ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc)]
        [InlineData("LargeThreeButton", ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc)]
        [InlineData("SixAndSlide", ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc)]
        public void NewConfigurationTemplatesOpenAsTheHeadTheyAreChosenFor(string head, ControlHeadIdentifier identifier)
        {
            foreach (var expansion in new[] { "YesExpansion", "NoExpansion" })
                foreach (var choice in new[] { "YesLightbar_{0}_YesTA", "NoLightbar_{0}_YesTA", "NoLightbar_{0}_NoTA" })
                {
                    var name = head + "_" + string.Format(choice, expansion);
                    var guiTable = new ConfigurationTable<CenComGuiTable>((byte[])Resources.GetObject(name)).GuiTable;
                    Assert.Equal((byte)identifier, guiTable.ControlHeadStyle);
                    Assert.Equal(expansion == "YesExpansion" ? 1 : 0, guiTable.Expansion);
                    // The lightbar template holds the default LB16 bar the lightbar page offers to replace.
                    Assert.Equal(choice.StartsWith("Yes") ? (int)PortMappingTableKey.Lb16 : -1, guiTable.LightbarBytes.Count == 0 ? -1 : guiTable.LightbarBytes[4]);
                }
        }

        [Theory]
        [InlineData(AccessoryId.LedModules, DeviceId.Logical_Module2, ", Module 2")]
        [InlineData(AccessoryId.SynchronizeLeds, DeviceId.Accessory1, ", Module 1")]
        [InlineData(AccessoryId.XlpDuoSedanUpper, DeviceId.Accessory1, "")]
        public void AccessoryDescriptionNamesTheModuleOfLedModulesOnly(AccessoryId accessory, DeviceId deviceId, string suffix)
        {
            Assert.Equal(accessory.GetDescription() + suffix, new AccessoryItemHelper(accessory, deviceId).Description);
        }
    }
}
