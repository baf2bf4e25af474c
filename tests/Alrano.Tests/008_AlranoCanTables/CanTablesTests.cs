/*
 * Round-trips configuration tables through their byte form. NewTable fills a ConfigurationTable
 * with three inputs, their state offsets and operations, priorities, one module and a siren table.
 * Each test adds GUI data, serialises the table with Bytes and parses the result with the byte
 * constructor. AssertSameTables compares the parsed tables, and AssertChecksums verifies the two
 * stored CRCs: one over the whole file, one over the GUI block located through the parsed header.
 * Other tests check that re-serialising a parsed file gives the same bytes, how the default siren
 * table is indexed, and that a short GUI header loads with no expansion.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanTables;
using Alrano.CanTables.Headers;
using Alrano.CanTables.Interfaces;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Siren;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.ExtensionMethods;
using Xunit;

namespace Alrano.Tests.AlranoCanTables
{
    /// <summary>
    /// The configuration file of Cantrol and Sapphire: written by ConfigurationTable.Bytes and read
    /// back by its byte constructor, as the controllers and the factories use it.
    /// </summary>
    public class CanTablesTests
    {
        /// <summary>
        /// Three inputs with instructions, filled in as the controllers' GetConfigurationTable fills a table.
        /// </summary>
        static ConfigurationTable<T> NewTable<T>(out CoreInput[] inputs) where T : IGuiTable, new()
        {
            var table = new ConfigurationTable<T>();
            inputs = new[] { CoreInput.CreateInput("STBY", "Standby", 0, 2), CoreInput.CreateInput("WAIL", "Wail", 1, 1), CoreInput.CreateInput("SW3", "Switch3", 2, 0) };
            // Every input gets at least one instruction in state 1, so each contributes operations
            // and not only state offsets.
            inputs[0].States[1].Instructions.Add(new SetInstruction(11, 1, 0));
            inputs[1].States[1].AddToneInstruction(11, 11);
            inputs[1].States[1].TurnOnOutput(26, 11);
            // A third state on the second input holds an If followed by an Activate;
            // AssertSameTables checks that exact order at ParsedInstructions[1][2].
            inputs[1].States.Add(new CoreState(2));
            inputs[1].States[2].Instructions.Add(new IfInstruction(0, 1, 11));
            inputs[1].States[2].Instructions.Add(new ActivateInstruction(11, 2));
            foreach (var input in inputs)
            {
                // Order matters here. Each input's configuration row takes the StateTable count
                // before its own offsets are appended, and those offsets take the OperationTable
                // count before its operations are appended. For the first input both counts are 0;
                // for the second they equal what the first input added. Reordering these three
                // lines would shift every pointer.
                table.InputConfigurationTable.Add(input.BuildConfiguration(table.StateTable.Count));
                table.StateTable.AddRange(input.BuildStateTableOffsets(ByteOrder.LittleEndian, table.OperationTable.Count));
                table.OperationTable.AddRange(input.BuildOperationTableBytes());
                // The priority table lists physical ids in the order the inputs were added.
                table.PriorityTable.Add(input.PhysicalId);
            }

            table.ModuleTable.Add((byte)DeviceId.SecondDevice);
            // The resource bytes are parsed and a new table is built from the parsed sequences, so
            // the written siren data is what SirenTable produces from those sequences, not the raw
            // resource.
            table.SirenTable = new SirenTable(new SirenTable(new Collection<byte>(Alrano.CanTables.Properties.Resources.DefaultCenComSirenTable)).SirenSequences);
            return table;
        }

        /// <summary>
        /// Compares plain tables as collections. The siren table is compared only by sequence
        /// names. Input configuration rows are compared through their little-endian bytes.
        /// Instructions are compared by type name, per input and per state.
        /// </summary>
        static void AssertSameTables<T>(ConfigurationTable<T> written, CoreInput[] inputs, ConfigurationTable<T> read) where T : IGuiTable, new()
        {
            Assert.Equal(written.PriorityTable, read.PriorityTable);
            Assert.Equal(written.StateTable, read.StateTable);
            Assert.Equal(written.OperationTable, read.OperationTable);
            Assert.Equal(written.ModuleTable, read.ModuleTable);
            Assert.Equal(written.SirenTable.SirenSequences.Select(sequence => sequence.Name), read.SirenTable.SirenSequences.Select(sequence => sequence.Name));
            Assert.Equal(written.InputConfigurationTable.Select(row => row.Bytes(ByteOrder.LittleEndian)), read.InputConfigurationTable.Select(row => row.Bytes(ByteOrder.LittleEndian)));
            // Each state's instructions come back, by input and state.
            Assert.Equal(inputs.Select(input => input.States.Select(state => string.Join(",", state.Instructions.Select(instruction => instruction.GetType().Name)))),
                read.ParsedInstructions.Select(input => input.Select(state => string.Join(",", state.Select(instruction => instruction.GetType().Name)))));
            // Beyond the type-name match, this pins the exact pair and order in the second input's
            // third state.
            Assert.Equal(new[] { typeof(IfInstruction), typeof(ActivateInstruction) }, read.ParsedInstructions[1][2].Select(instruction => instruction.GetType()));
        }

        /// <summary>
        /// Each CRC is stored little-endian at bytes 2-3 of its block and computed by
        /// CumulativeCrc16 from offset 6 on. For example, bytes 0x34 at [2] and 0x12 at [3] read as
        /// 0x1234. The file CRC covers the whole array; the GUI CRC covers only the slice of
        /// guiLength bytes starting at guiOffset.
        /// </summary>
        static void AssertChecksums(byte[] bytes, int guiOffset, int guiLength)
        {
            Assert.Equal((bytes[3] << 8) + bytes[2], CumulativeCrc16.CalculateCrc(bytes, 6));
            var gui = bytes.Skip(guiOffset).Take(guiLength).ToArray();
            Assert.Equal((gui[3] << 8) + gui[2], CumulativeCrc16.CalculateCrc(gui, 6));
        }

        [Fact]
        public void CenComConfigurationFileReadsBackToTheSameTables()
        {
            var table = NewTable<CenComGuiTable>(out var inputs);
            // 15 = 3 × 5 abbreviation bytes and 48 = 3 × 16 name bytes, matching the 5 and 16
            // bytes the short-header test lays out.
            table.GuiTable.InputAbbreviations.AddRange(Enumerable.Repeat((byte)'A', 15));
            table.GuiTable.InputNames.AddRange(Enumerable.Repeat((byte)'N', 48));
            table.GuiTable.ControlHeadStyle = (byte)ControlHeadIdentifier.LargeThreeButton;
            table.GuiTable.Expansion = 1;

            var bytes = table.Bytes(ByteOrder.LittleEndian).ToArray();
            var read = new ConfigurationTable<CenComGuiTable>(bytes);

            // The GUI block runs from GuiDataOffset up to ThirdPartyFilenameOffset, so their
            // difference is its length.
            AssertChecksums(bytes, read.Header.GuiDataOffset, read.Header.ThirdPartyFilenameOffset - read.Header.GuiDataOffset);
            AssertSameTables(table, inputs, read);
            Assert.Equal(1, read.GuiTable.Expansion);
            Assert.Equal((byte)ControlHeadIdentifier.LargeThreeButton, read.GuiTable.ControlHeadStyle);
            Assert.Equal(table.GuiTable.InputNames, read.GuiTable.InputNames);
            // No lightbar bytes were added, so none may appear after parsing.
            Assert.Empty(read.GuiTable.LightbarBytes);
            // The GUI signature is the version Sapphire checks a file against (newer than 209 is refused).
            Assert.Equal(203, (bytes[read.Header.GuiDataOffset + 1] << 8) + bytes[read.Header.GuiDataOffset]);
        }

        [Fact]
        public void CantrolConfigurationFileReadsBackToTheSameTables()
        {
            var table = NewTable<CantrolGuiTable>(out var inputs);
            var gui = table.GuiTable;
            // The version text is stored as one byte per character.
            gui.SoftwareVersionNumber.AddRange("1.0.0.0".Select(character => (byte)character));
            gui.InputAbbreviations.AddRange(Enumerable.Repeat((byte)'A', 15));
            gui.InputNames.AddRange(Enumerable.Repeat((byte)'N', 48));
            // One image index byte for each of the three inputs.
            gui.InputImageIndexes.AddRange(new byte[] { 255, 255, 255 });
            gui.OutputNames.AddRange(Enumerable.Repeat((byte)'O', 16));
            gui.OutputTypes.Add((byte)OutputType.Full);
            gui.OutputSimulatorPositions.AddRange(new byte[8]);
            gui.AccessoryOneBytes.Add(0);
            gui.AccessoryTwoBytes.Add(0);
            // Customer info is padded to 113 zero bytes, as it also is before the GUI table is
            // serialised in ConfigurationFileReadBackWritesTheSameBytes.
            gui.CustomerInfoBytes.AddRange(new byte[113]);
            gui.PatternListBytes.AddRange(new byte[] { 0, 0, 0, 7 });
            gui.Expansion = 1;

            var bytes = table.Bytes(ByteOrder.LittleEndian).ToArray();
            var read = new ConfigurationTable<CantrolGuiTable>(bytes);

            // Same checks as the other GUI type, with the GUI block length again taken from the
            // parsed header offsets.
            AssertChecksums(bytes, read.Header.GuiDataOffset, read.Header.ThirdPartyFilenameOffset - read.Header.GuiDataOffset);
            AssertSameTables(table, inputs, read);
            Assert.Equal(gui.SoftwareVersionNumber, read.GuiTable.SoftwareVersionNumber);
            Assert.Equal(gui.OutputSimulatorPositions, read.GuiTable.OutputSimulatorPositions);
            Assert.Equal(gui.PatternListBytes, read.GuiTable.PatternListBytes);
            Assert.Equal(1, read.GuiTable.Expansion);
            // Pattern ids are read back only from a table newer than the first GUI version.
            Assert.True(read.GuiTable.Header.Signature > 61443);
        }

        [Fact]
        public void ConfigurationFileReadBackWritesTheSameBytes()
        {
            // A file read from a box or a disk and written again unchanged, here with a TA pattern
            // table, which the reader keeps apart from the operations.
            var table = NewTable<CenComGuiTable>(out _);
            table.GuiTable.InputNames.AddRange(Enumerable.Repeat((byte)'N', 48));
            // These four bytes must not end up in the operations after parsing: OperationTable is
            // compared with the written one just below.
            table.PatternTable.AddRange(new byte[] { 1, 2, 3, 4 });
            var bytes = table.Bytes(ByteOrder.LittleEndian).ToArray();

            var read = new ConfigurationTable<CenComGuiTable>(bytes);
            Assert.Equal(table.OperationTable, read.OperationTable);
            Assert.Equal(bytes, read.Bytes(ByteOrder.LittleEndian).ToArray());
            // A second call must give the same bytes, so Bytes leaves the parsed table as it found
            // it.
            Assert.Equal(bytes, read.Bytes(ByteOrder.LittleEndian).ToArray());

            // The other GUI table type is checked the same way, with its customer info filled
            // before serialising.
            var cantrol = NewTable<CantrolGuiTable>(out _);
            cantrol.GuiTable.CustomerInfoBytes.AddRange(new byte[113]);
            bytes = cantrol.Bytes(ByteOrder.LittleEndian).ToArray();
            Assert.Equal(bytes, new ConfigurationTable<CantrolGuiTable>(bytes).Bytes(ByteOrder.LittleEndian).ToArray());
        }

        [Fact]
        public void DefaultCenComSirenTableNumbersTheTonesTheCenComLoadersPlay()
        {
            // Parsed straight from the resource; the list holds only the table's own sequences,
            // without an index-0 entry.
            var sequences = new SirenTable(new Collection<byte>(Alrano.CanTables.Properties.Resources.DefaultCenComSirenTable)).SirenSequences;
            // The controller puts "None" at index 0, so the table's first sequence is tone 1.
            sequences.Insert(0, new SirenSequence { Name = "None" });

            // 15 including the inserted "None", so the resource holds 14 sequences; index 14 is
            // the last one.
            Assert.Equal(15, sequences.Count);
            Assert.Equal(new[] { "Airhorn", "Manual", "Piercer", "Wail", "Yelp", "Radio", "PA" },
                new[] { 1, 5, 10, 11, 12, 13, 14 }.Select(index => sequences[index].Name));
        }

        [Fact]
        public void CenComGuiTableWithoutTheExpansionByteReadsAsNoExpansion()
        {
            // A 14-byte header as written before the expansion byte: abbreviations at 14, names at 19,
            // lightbar at 35 (no lightbar).
            var bytes = new Collection<byte> { 203, 0, 0, 0, 35, 0, 14, 0, 19, 0, 35, 0, 3, 0 };
            // Five abbreviation bytes fill offsets 14-18 and sixteen name bytes fill 19-34. The
            // data therefore ends at 35, where the lightbar section starts, which leaves that
            // section empty. The 3 in the header is the control head style asserted below.
            bytes.AddRange(Enumerable.Repeat((byte)'A', 5));
            bytes.AddRange(Enumerable.Repeat((byte)'N', 16));
            var gui = new CenComGuiTable();

            gui.LoadGuiTableFromBytes(bytes);

            // The header has no expansion byte, so Expansion must come back as 0 rather than being
            // read from the following data.
            Assert.Equal(0, gui.Expansion);
            Assert.Equal(3, gui.ControlHeadStyle);
            Assert.Equal(5, gui.InputAbbreviations.Count);
            Assert.Equal(16, gui.InputNames.Count);
        }
    }
}
