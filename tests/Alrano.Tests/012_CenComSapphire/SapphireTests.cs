using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using Alrano.CanTables;
using Alrano.CanTables.Headers;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.ViewModel;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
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

        [Fact]
        public void TaLeftInterlockTurnsOnTheTaSplitInput()
        {
            // The lightbar page rebuilds TaLeft beside the TaRight and TaSplit inputs (LightbarViewModel).
            var configuration = new CenComConfiguration(ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc, false);
            configuration.AssembleSystem();
            configuration.Controller.Inputs[4].Abbreviation = Macro.TaRight.GetDescription();
            configuration.Controller.Inputs[5].Abbreviation = Macro.TaSplit.GetDescription();

            new TaDirectionViewModel(Owner(configuration)).AddTaDirectionLeft(3, null);

            // With TaRight on, TaLeft turns TaSplit on, as TaRight does with TaLeft.
            var interlock = configuration.Controller.Inputs[3].States[1].Instructions.OfType<SetInstruction>().Last();
            Assert.Equal(5, interlock.InputNumber);
        }

        [Fact]
        public void SplitStateDrivesEveryRearTrafficAdvisorOfABarWithoutOffGroup()
        {
            // A knob and slide switch bar with a lower and an upper rear TA, no lighting groups, and a TaSplit input.
            var configuration = new CenComConfiguration(ControlHeadIdentifier.IdentifierNull, false);
            configuration.AssembleSystem((byte[])Resources.GetObject("KnobSlideSwitch_YesLightbar_YesExpansion_YesTA"));
            var lightheads = configuration.Controller.Lightbar.Lightheads;
            for (var i = 0; i < 8; i++)
                lightheads[i].TALocation = i < 4 ? TALocation.Rear : TALocation.RearUpper;
            configuration.Controller.Inputs[5].Abbreviation = Macro.TaSplit.GetDescription();

            new TaDirectionViewModel(Owner(configuration)).AddKnobSlideSwitchSplitTAInstructions(PatternReader.TAPatterns[0], false, "rear");

            var trafficAdvisors = configuration.Controller.Lightbar.GetTrafficAdvisorCollection(TALocation.Rear);
            Assert.Equal(2, trafficAdvisors.Count);
            Assert.All(trafficAdvisors, ta => Assert.True(configuration.Controller.Inputs[5].States[1].HasSingleBytePatternInstruction(ta.DeviceId, ta.BitmapCollection)));
        }

        /// <summary>
        /// The lightbar page's owner, made without its constructor (which needs PresentationFramework); the TA builders read only its configuration.
        /// </summary>
        static ProgramViewModel Owner(CenComConfiguration configuration)
        {
            var owner = (ProgramViewModel)FormatterServices.GetUninitializedObject(typeof(ProgramViewModel));
            typeof(ProgramViewModel).GetField("_configuration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, configuration);
            return owner;
        }
    }
}
