/*
 * Checks the Alrano.IO device model: instruction streams parsed and rebuilt, state edits that
 * remove instructions together with the rules guarding them, cloning of instructions, patterns and
 * inputs, fixed-width table rows, and lookups in the embedded siren, bar mapping, TA and pattern
 * tables. Byte inputs go in as collections through the Bytes helper, and multi-byte values are
 * checked byte by byte in the order the builders write them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.IO.Siren;
using Alrano.WPF;
using Xunit;

namespace Alrano.Tests.AlranoIO
{
    /// <summary>
    /// The device model jobs of Cantrol and Sapphire that load without PresentationCore.
    /// </summary>
    public class AlranoIOTests
    {
        /// <summary>
        /// Wraps literal bytes in the Collection&lt;byte&gt; that the builders and instruction
        /// constructors take.
        /// </summary>
        static Collection<byte> Bytes(params byte[] bytes)
        {
            return new Collection<byte>(bytes);
        }

        [Fact]
        public void CenComInstructionStreamReadsBackToTheSameBytes()
        {
            // If, Set, On and Tone of the CenCom controller (0x0B), a GoTo and the terminator.
            var stream = Bytes(
                0x05, 0x0B, 0x84, 0x03, 0x01,
                0x05, 0x0B, 0x82, 0x07, 0x01,
                0x0B, 0x0B, 0x01, 0x05, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x04, 0x0B, 0x10, 0x02,
                0x04, 0x0E, 0x86, 0x04,
                0x03, 0x00, 0x00);

            // Each instruction starts with its own length: two 5-byte, one 11-byte and two 4-byte
            // instructions, then the 3-byte terminator, 32 bytes in all.
            var instructions = InstructionBuilder.BuildInstructionSet(stream);

            Assert.Equal(new[] { typeof(IfInstruction), typeof(SetInstruction), typeof(OnInstruction), typeof(ToneInstruction), typeof(GoToInstruction), typeof(TerminatorInstruction) },
                instructions.Select(instruction => instruction.GetType()));
            Assert.Equal(0x0B, instructions[0].DeviceId);
            // Rebuilding from the parsed objects must give back the exact input bytes, in order
            // and including padding.
            Assert.Equal(stream, instructions.SelectMany(instruction => instruction.Bytes()));
        }

        [Theory]
        [InlineData(0x19)]
        [InlineData(0x30)]
        public void IfInstructionOfAnotherDeviceIsRefused(byte deviceId)
        {
            // The same If bytes with device id 0x19 or 0x30 in place of 0x0B are rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => InstructionBuilder.BuildInstructionSet(Bytes(0x05, deviceId, 0x84, 0x03, 0x01)));
        }

        [Fact]
        public void RemovingAToneTakesItsRulesAlong()
        {
            var state = new CoreState(1);
            state.AddSetInstruction(7, 1);
            state.AddIfInstruction(3, 1);
            state.Instructions.Add(new GoToInstruction(4));
            state.AddToneInstruction(2);

            Assert.Equal(2, state.GetToneInstructionIndex());
            // Removing the tone also drops the If and GoTo added before it, leaving only the Set.
            state.RemoveToneInstruction(Macro.Wail);

            Assert.Equal(new[] { typeof(SetInstruction) }, state.Instructions.Select(instruction => instruction.GetType()));
            // The remaining Set carries device id 0x0B.
            Assert.Equal(0x0B, state.Instructions[0].DeviceId);
        }

        [Fact]
        public void ClearingTheUnguardedCruiseOffKeepsTheGuardedOneAndItsRule()
        {
            var state = new CoreState(1);
            state.AddIfInstruction(3, 1);
            // The first bitmap has bit 1 set (0x02) and follows the If; the second has bit 2 set
            // (0x04) and nothing guards it, and Bytes(2) below names that bit 2.
            state.Instructions.Add(new CruiseOffInstruction(14, Bytes(0x02, 0, 0, 0, 0, 0, 0, 0)));
            state.Instructions.Add(new CruiseOffInstruction(14, Bytes(0x04, 0, 0, 0, 0, 0, 0, 0)));

            // Output 2 is only in the unguarded instruction, so that one goes.
            state.UpdateCruiseOffInstruction(14, false, Bytes(2));

            Assert.Equal(new[] { typeof(IfInstruction), typeof(CruiseOffInstruction) }, state.Instructions.Select(instruction => instruction.GetType()));
            // The If and the instruction right after it survive, with bitmap 0x02 unchanged.
            Assert.Equal(0x02, ((CruiseOffInstruction)state.Instructions[1]).Bitmap[0]);
        }

        [Fact]
        public void ClonedPatternInstructionsWriteTheSameBytes()
        {
            // PatternId is set after construction, so the clone has to copy it as well as the
            // constructor arguments to write the same bytes.
            var mask = new PatternMaskInstruction(14, FlashPatternId.On, 2, 1, 4, Bytes(1, 0, 0, 0, 0, 0, 0, 0)) { PatternId = 7 };
            var single = new SingleBytePatternInstruction(14, 2, 0xA1, 3, 5, 1) { PatternId = 9 };

            Assert.Equal(mask.Bytes(), ((InstructionBase)mask.Clone()).Bytes());
            Assert.Equal(single.Bytes(), ((InstructionBase)single.Clone()).Bytes());
        }

        [Fact]
        public void InputTableRowPacksModeActivationAndTimes()
        {
            var input = CoreInput.CreateInput("T1", "Toggle", 3, 3);
            input.InputMode = InputMode.Toggle;
            input.ActivationType = ActivationType.ActiveLow;
            input.Enabled = true;
            input.Wrapping = false;
            input.DoubleClickTime = 0x0506;
            input.HoldTime = 0x0102;

            // Expected row: the packed mode and flag byte, 0x00, the last state index, then 0x0506
            // as 06 05, 0x0102 as 02 01 and the argument 0x0304 as 04 03, each with the low byte
            // first for LittleEndian.
            var row = input.BuildConfiguration(0x0304).Bytes(ByteOrder.LittleEndian);

            Assert.Equal(new byte[] { 0x02 | 0x10 | 0x80, 0x00, (byte)(input.States.Count - 1), 0x06, 0x05, 0x02, 0x01, 0x04, 0x03 }, row);
        }

        [Fact]
        public void CustomerInformationFillsItsFixedFields()
        {
            var customer = new CustomerInfo { PhoneNumber = "555", PhoneNumberExtension = "12", EmailAddress = "a@b" };
            customer.BillingAddress.CompanyName = "Fleet";
            customer.BillingAddress.FirstName = "Ann";
            customer.BillingAddress.LastName = "Lee";

            // Fields are padded to fixed widths, so the total is 113 bytes regardless of how long
            // the text is.
            var bytes = customer.Bytes();

            Assert.Equal(113, bytes.Count);
            // The company name fills the first 30 bytes, padded with spaces; the extension sits at
            // offset 78 in a 5-byte field.
            Assert.Equal("Fleet", System.Text.Encoding.ASCII.GetString(bytes.Take(30).ToArray()).TrimEnd());
            Assert.Equal("12   ", System.Text.Encoding.ASCII.GetString(bytes.Skip(78).Take(5).ToArray()));
        }

        [Fact]
        public void DefaultSirenSequencesComeFromTheEmbeddedTones()
        {
            var names = SirenToneCollection.DefaultSirenSequences.Select(sequence => sequence.Name).ToList();

            // The 14 names are compared sorted, so the order of the embedded tones does not
            // matter.
            Assert.Equal(new[] { "Airhorn", "Manual", "PA", "Piercer", "Radio", "Tone 2", "Tone 3", "Tone 4", "Tone 6", "Tone 7", "Tone 8", "Tone 9", "Wail", "Yelp" }, names.OrderBy(name => name));
            Assert.All(SirenToneCollection.DefaultSirenSequences, sequence => Assert.NotNull(sequence.WavFileStream));
            // Joining each UniqueIndex into a string and counting the distinct ones gives 14, so
            // no two sequences share an index.
            Assert.Equal(14, SirenToneCollection.DefaultSirenSequences.Select(sequence => string.Join(",", sequence.UniqueIndex)).Distinct().Count());
            Assert.NotEmpty(SirenToneCollection.DefaultConstantTones.ToByteCollection());
        }

        [Fact]
        public void InnerEdgePortTablesComeFromTheEmbeddedMapping()
        {
            // Corners are left out unless asked for; the phase of a port comes from the table.
            Assert.Equal(new byte[] { 6, 5, 7, 8, 2, 1 }, BarMapping.GetBarMapping(PortMappingTableKey.InnerEdgeTen, BarLocation.Front, false));
            Assert.Equal(new byte[] { 9, 0 }, BarMapping.GetCornerMapping(PortMappingTableKey.InnerEdgeTen));
            // Phase and location are looked up per port number: port 8 of InnerEdgeTen is at 180
            // degrees, and port 13 of InnerEdgeDuo is front upper.
            Assert.Equal(Phase.OneEighty, BarMapping.GetPhaseByLocation(PortMappingTableKey.InnerEdgeTen, 8));
            Assert.Equal(BarLocation.FrontUpper, BarMapping.GetLightheadLocation(PortMappingTableKey.InnerEdgeDuo, 13));
            // LibertyIIWC48 gets no front ports from the mapping, even with corners included.
            Assert.Empty(BarMapping.GetBarMapping(PortMappingTableKey.LibertyIIWC48, BarLocation.Front, true));
        }

        [Fact]
        public void ExpansionModuleBitmapIndexesAreItsOutputs()
        {
            var module = new ExpansionModule(AccessoryId.ExpansionModuleEightOutputs, DeviceId.Accessory2);

            // An eight-output module maps to bitmap indexes 0 to 7 for the front location.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => (byte)i), module.GetBitmapIndexCollection(BarLocation.Front));
        }

        [Fact]
        public void ArmTaFlashPairsTheOuterAndInnerLamps()
        {
            var groups = TaInstructionHelper.GetArmTaFlashInstructionsForStateOne(4, OutputType.Led).Cast<PatternMaskInstruction>().ToList();

            // With 4 LED lamps the first two groups pair lamp n with lamp n + 6: 0 with 6, then 1
            // with 7.
            Assert.Equal(new[] { 0, 6 }, Outputs(groups[0]));
            Assert.Equal(new[] { 1, 7 }, Outputs(groups[1]));
            Assert.All(groups, group => Assert.Equal(14, group.DeviceId));
            // 9 lamps is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => TaInstructionHelper.GetArmTaFlashInstructionsForStateOne(9, OutputType.Led));
        }

        /// <summary>
        /// Lists the set bits of an instruction's bitmap; BitArray numbers bits least significant
        /// first within each byte, so the bytes 0x41, 0x00 give 0 and 6.
        /// </summary>
        static int[] Outputs(PatternMaskInstruction instruction)
        {
            var bits = new System.Collections.BitArray(instruction.Bitmap.ToArray());
            return Enumerable.Range(0, bits.Length).Where(i => bits[i]).ToArray();
        }

        [Theory]
        [InlineData(3)]
        [InlineData(9)]
        public void ArmBitmapIsNullOutsideFourToEightLamps(int lampCount)
        {
            // Lamp counts of 3 and 9 give no bitmap.
            Assert.Null(TaInstructionHelper.GetBitmap(lampCount));
        }

        [Theory]
        [InlineData(PortMappingTableKey.LibertyIIWC48, -1, BarLocation.FrontUpper, 4, BarPatternStyle.Universal)]
        [InlineData(PortMappingTableKey.LibertyIIWC48, -1, BarLocation.Front, 1, BarPatternStyle.DuoUniversal)]
        [InlineData(PortMappingTableKey.LibertyIIWCDyad48, -1, BarLocation.FrontUpper, 4, BarPatternStyle.UpperPattern)]
        [InlineData(PortMappingTableKey.LibertyIIWCDyad48, 2, BarLocation.Rear, 4, BarPatternStyle.LowerPattern)]
        public void BarPatternStyleFollowsTheBarRows(PortMappingTableKey key, int lightingGroup, BarLocation location, int lampCount, BarPatternStyle style)
        {
            // The style depends on key, group, location and lamp count together: the same
            // LibertyIIWC48 bar gives Universal for 4 upper lamps and DuoUniversal for 1 front
            // lamp.
            Assert.Equal(style, BarPatternInstructionHelper.GetBarPatternStyle(key, lightingGroup, location, lampCount));
        }

        [Fact]
        public void RootPatternPhaseRotatesTheMasksItWritesOut()
        {
            var root = new RootPattern { Name = "r" };
            // The mask text reads most significant bit first, so "10000000" becomes 0x80.
            root.Elements.Add(new MaskAndPeriod(RootPattern.ConvertToBitArray("10000000"), 75));
            root.Elements.Add(new MaskAndPeriod(RootPattern.ConvertToBitArray("00000000"), 0));
            // FlashBytes lists each element as its mask byte followed by its period: 0x80, 75,
            // then 0x00, 0.
            Assert.Equal(new byte[] { 0x80, 75, 0x00, 0 }, root.FlashBytes);

            var shifted = (RootPattern)root.Clone();
            shifted.RootPhase = Phase.Ninety;
            // Ninety degrees of an eight-step mask is two steps, so the set bit moves from
            // position 0 to position 2.
            Assert.Equal("00100000", shifted.Elements[0].MaskBits);
            shifted.RootPhase = Phase.Zero;
            Assert.Equal("10000000", shifted.Elements[0].MaskBits);
            // Setting Zero restores the mask, and the source kept its own, so the clone's elements
            // are separate objects.
            Assert.Equal("10000000", root.Elements[0].MaskBits);
        }

        [Fact]
        public void ClonedAnalogInputKeepsItsAverageUpdateAndTripPoints()
        {
            var analog = CoreInput.CreateAnalogInput("AN1", "Analog", 3, 3);
            analog.Average = 20;
            analog.Update = 5;
            analog.States.Add(new CoreState(2));
            // After a state is added, trip point 1's Range is set to 4, so the clone has a
            // non-default value to copy.
            analog.TripPointObjects[1].Range = 4;

            var clone = Assert.IsType<AnalogInput>(analog.Clone());

            Assert.Equal(20, clone.Average);
            Assert.Equal(5, clone.Update);
            Assert.Equal(analog.TripPointObjects.Select(trip => new { trip.TripPoint, trip.Range }), clone.TripPointObjects.Select(trip => new { trip.TripPoint, trip.Range }));
            // Trip points are copied as new objects with equal values, not shared.
            Assert.NotSame(analog.TripPointObjects[1], clone.TripPointObjects[1]);
        }

    }
}
