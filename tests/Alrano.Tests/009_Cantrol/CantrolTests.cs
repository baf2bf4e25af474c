/*
 * Checks pieces of the configuration program outside the controller round trip. Built-in templates
 * must open with the head, expansion and port mapping their resource names state. A trip point
 * view model converts between the stored centre and range and the edge values shown. Other tests
 * cover accessory descriptions, inner edge bar positions, rule view models, the activity tone flag
 * and the priority item's text.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using Alrano.CanTables;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.StaticHelper;
using Alrano.Cantrol.ViewModel;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Xunit;

namespace Alrano.Tests.Cantrol
{
    /// <summary>
    /// The Cantrol jobs of its templates, view models and helpers (the controller's round trip is in CantrolConfigurationTests).
    /// </summary>
    public class CantrolTests
    {
        /// <summary>
        /// Templates are looked up by name in the resource set of the assembly that holds
        /// PriorityItem, so each InlineData name must match an entry there.
        /// </summary>
        static readonly ResourceManager Resources = new ResourceManager("Alrano.Cantrol.Properties.Resources", typeof(PriorityItem).Assembly);

        [Theory]
        [InlineData("Hhs_Siren_NoLightbar", ControlHeadIdentifier.Hhs, 0, -1)]
        [InlineData("LargeThreeButton_SirenBottomRow_YesLightbar_YesExpansion_YesTA", ControlHeadIdentifier.LargeThreeButton, 1, (int)PortMappingTableKey.None)]
        [InlineData("LargeSlideSwitch_SirenTopRow_YesLegacy_NoExpansion_YesTA", ControlHeadIdentifier.LargeSlideSwitch, 0, (int)PortMappingTableKey.Legacy48)]
        [InlineData("TwentyOneAndSlide_SirenBottomRow_YesSolo_YesExpansion_DuoTA", ControlHeadIdentifier.TwentyOneButtonAndSlide, 1, (int)PortMappingTableKey.LegacySolo48)]
        [InlineData("KnobEmptyConfiguration_YesExpansion", ControlHeadIdentifier.LargeSlide, 1, -1)]
        public void NewConfigurationTemplateOpensAsTheHardwareItsNameSays(string template, ControlHeadIdentifier head, byte expansion, int portMappingTableKey)
        {
            var bytes = (byte[])Resources.GetObject(template);

            // The open gate: bytes 24-25 point at the GUI table signature, which must not be newer than 61446.
            var signatureOffset = (bytes[25] << 8) + bytes[24];
            // Both values are little-endian pairs: 0x20 at [24] and 0x01 at [25] would give offset
            // 0x0120, and the signature is the two bytes found at that offset.
            Assert.True((bytes[signatureOffset + 1] << 8) + bytes[signatureOffset] <= 61446);

            var guiTable = new ConfigurationTable<CantrolGuiTable>(bytes).GuiTable;
            Assert.Equal((byte)head, guiTable.ControlHeadStyle);
            Assert.Equal(expansion, guiTable.Expansion);
            // -1 marks a template without lightbar bytes. Otherwise byte 4 of the lightbar block
            // is compared with the PortMappingTableKey cast to int.
            Assert.Equal(portMappingTableKey, guiTable.LightbarBytes.Count == 0 ? -1 : guiTable.LightbarBytes[4]);
        }

        [Fact]
        public void TripPointEdgesSetTheStoredCentreAndRange()
        {
            // The asserted numbers fit edges of (TripPoint ∓ Range) × 0.06: 170 × 0.06 = 10.2 and
            // 230 × 0.06 = 13.8.
            var tripPoint = new TripPointObject(200, 30);
            var viewModel = new TripPointObjectViewModel(tripPoint);
            Assert.Equal(10.2, viewModel.LowerTripPoint);
            Assert.Equal(13.8, viewModel.UpperTripPoint);

            // 11.4 corresponds to 190 with the upper edge still at 230, giving centre 210 and
            // half-width 20.
            viewModel.LowerTripPoint = 11.4;
            Assert.Equal(20, tripPoint.Range);
            Assert.Equal(210, tripPoint.TripPoint);

            // 14.4 corresponds to 240 with the lower edge still at 190, giving centre 215 and
            // range 25; each setter keeps the other edge fixed.
            viewModel.UpperTripPoint = 14.4;
            Assert.Equal(25, tripPoint.Range);
            Assert.Equal(215, tripPoint.TripPoint);
        }

        [Theory]
        [InlineData(AccessoryId.DualPortRearInnerEdge, DeviceId.Group2, ", Module 2")]
        [InlineData(AccessoryId.FullPortRearInnerEdge, DeviceId.First_AFL, ", Module 1")]
        [InlineData(AccessoryId.RTX_DUO_8_6_SUV_Upper, DeviceId.Group2, "")]
        public void AccessoryDescriptionNamesTheModuleOfRearInnerEdges(AccessoryId accessory, DeviceId deviceId, string suffix)
        {
            // Only the two rear inner edge accessories get a module suffix, taken from the device
            // id: Group2 gives Module 2 and First_AFL gives Module 1. Other accessories get none.
            var helper = new AccessoryItemHelper(accessory, deviceId);
            Assert.Equal(helper.ToString() + suffix, helper.Description);
        }

        [Theory]
        [InlineData(8, 3, 1)]
        [InlineData(8, 7, 0)]
        [InlineData(6, 13, 1)]
        [InlineData(6, 3, 0)]
        [InlineData(12, 11, 1)]
        [InlineData(12, 7, 0)]
        [InlineData(10, 0, 1)]
        public void InnerEdgeBarPositionFollowsTheLampCount(int lampCount, byte bitmap, int position)
        {
            Assert.Equal(position, InnerEdgeStaticHelper.GetBarPosition(lampCount, bitmap));
        }

        [Fact]
        public void RuleOnAnotherInputStartsAtItsFirstState()
        {
            var inputs = new Collection<CoreInput> { Input(3, 2), Input(7, 3) };
            // The rule names its input by physical id 7, so it resolves to inputs[1] and that
            // input's state 2.
            var rule = new RuleItemViewModel(inputs, 7, 2, LogicalOperator.And, Operator.NotEquals);
            Assert.Same(inputs[1].States[2], rule.State);
            Assert.Equal(Operator.NotEquals, rule.Operator);
            Assert.Equal(LogicalOperator.And, rule.LogicalOperator);

            // Changing the input resets the state to the new input's first state; index 2 would
            // not exist on inputs[0], which has two states.
            rule.Input = inputs[0];
            Assert.Same(inputs[0].States[0], rule.State);
            // Physical id 9 matches no input, so construction throws.
            Assert.Throws<ArgumentException>(() => new RuleItemViewModel(inputs, 9, 0, LogicalOperator.Or, Operator.Equals));
        }

        [Fact]
        public void ActivityToneOfAStateIsAnInstruction()
        {
            var state = new CoreState(1);
            var viewModel = new StateViewModel(state);

            // The flag lives only as an instruction on the state, so a fresh view model over the
            // same state reads it back.
            viewModel.PlayActivityTone = true;
            Assert.True(state.HasActivityToneInstruction());
            Assert.True(new StateViewModel(state).PlayActivityTone);

            viewModel.PlayActivityTone = false;
            Assert.False(state.HasActivityToneInstruction());
        }

        [Fact]
        public void PriorityItemShowsIdNameAndPriority()
        {
            // The id is formatted as two hex digits, so 10 shows as 0x0A.
            Assert.Equal("[0x0A] | Bar | Priority:3", new PriorityItem("Bar", 10, 3).ToString());
        }

        static CoreInput Input(byte physicalId, int states)
        {
            // The states CreateInput makes are cleared and replaced by exactly the requested
            // number, numbered from 0, so States[i] is state i.
            var input = CoreInput.CreateInput("I" + physicalId, "Input " + physicalId, physicalId, physicalId);
            input.States.Clear();
            for (var index = 0; index < states; index++)
            {
                input.States.Add(new CoreState(index));
            }
            return input;
        }
    }
}
