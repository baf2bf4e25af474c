using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanTables.Headers;
using Alrano.CanTables.Interfaces;
using Alrano.CanTables.Properties;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.WPF;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CanTables
{
    /// <summary>
    ///   Represents a configuration table for a CPM, SoundLogic, TrueLine, CenCom, LightHead, or any other device which uses panel inputs.
    /// </summary>
    /// <typeparam name="TGuiTable">The corresponding <see cref="IGuiTable"/> for the device using this configuration table.</typeparam>
    public class ConfigurationTable<TGuiTable> where TGuiTable : IGuiTable, new()
    {
        /// <summary>
        /// NOT IMPLEMENTED: The low power duty cycle for the device using this configuration table.
        /// </summary>
        private const byte LOW_POWER_DUTY_CYCLE = 0;

        /// <summary>
        /// The maximum size of a valid configuration file in bytes.
        /// </summary>
        private const int MAX_FILE_SIZE = 32768;

        /// <summary>
        /// NOT IMPLEMENTED: The number of TA patterns for the device using this configuration table.
        /// </summary>
        private const byte NUMBER_OF_TA_PATTERNS = 0;

        /// <summary>
        ///   The byte array representation of this configuration table.
        /// </summary>
        private byte[] _bytes;

#region Operation Parsing
        /// <summary>
        ///   This is a 3D array. The first level is divided by input. Each input has as many state tables as it has states. Each state table has a list of bytecode instructions, which are not of a standard byte count.
        ///   <para />
        ///   For the object version of this table, please refer to <see cref="ParsedInstructions"/>.
        /// </summary>
        private Collection<Collection<Collection<Byte>>> _parsedOperationTable;

        /// <summary>
        ///   This list is necessary for properly handling cases where one instruction set follows immediately after another.
        ///   <para />
        ///   This is required because you cannot use only the 03 00 00 byte groupings to parse the entire operation table, since those bytes
        ///   could also be picked up as a terminator mid instruction set if an instruction ends with them.
        /// </summary>
        /// <remarks>
        ///   This collection is rebuilt every time you call <see cref="ParseStateTable"/>, so you should always call it before <see cref="_parsedOperationTable"/>.
        /// </remarks>
        private Collection<int> _stateTableIntOffsets;
#endregion

        /// <summary>
        ///   This is the header of the configuration table. It contains a checksum, size offsets for each part of the table, and up to one TA pattern.
        /// </summary>
        public CoreHeader Header { get; set; }

        /// <summary>
        ///   This collection defines the properties for each input, such as PanelInMode, ActOnOff, Double, and Hold.
        /// </summary>
        public Collection<InputConfiguration> InputConfigurationTable { get; private set; }

        /// <summary>
        ///   This collection defines the priority of each input in case multiple inputs are activated at the same time.
        /// </summary>
        public Collection<Byte> PriorityTable { get; private set; }

        /// <summary>
        ///   This big collection holds the memory addresses where the operations for an input state are. The collection will always begin as follows:
        ///   <code>{ 0x07, 0x00, 0x00, 0x00, 0x00, 0x00, 0x98 }</code>
        ///   
        ///   <para />
        ///   For a parsed version of this information, parse it from this collection.
        /// </summary>
        public Collection<Byte> StateTable { get; private set; }

        /// <summary>
        ///   This collection holds the assembled state instructions. These are the instructions to flash lights, activate pins, etc.
        /// </summary>
        /// <remarks>
        ///   A state operation table will always begin with instructions to initialize all state instruction sets, and it will always end with these bytes:
        ///   <code>{ 0x03, 0x00, 0x00 }</code>
        ///   This indicates the end of instructions for all states.
        /// </remarks>
        public Collection<Byte> OperationTable { get; private set; }

        /// <summary>
        ///   This is my best guess at what this is - it seems to be information regarding Temporal Ansi patterns.
        /// </summary>
        public Collection<Byte> PatternTable { get; private set; }

        /// <summary>
        ///   This collection holds the CanId for each module in this configuration's family of devices.
        /// </summary>
        public Collection<Byte> ModuleTable { get; private set; }

        /// <summary>
        ///   This sirens collection holds the siren data for each module in this configuration's family of devices.
        /// </summary>
        public SirenTable SirenTable { get; set; }

        /// <summary>
        ///   This collection holds data to interpret the representation of the configuration table for display in a GUI.
        /// </summary>
        public TGuiTable GuiTable { get; set; }

        /// <summary>
        ///   This collection holds the configuration table file name and extension for 3rd party configuration loaders.
        /// </summary>
        public Collection<Byte> ThirdPartyFileName { get; private set; }

        /// <summary>
        ///   This contains the parsed operations table in a list of <see cref="InstructionBase"/> objects..
        /// </summary>
        /// <remarks>
        ///   It is indexed by input, and then state index.
        ///   <para />
        ///   For the byte version of this table, please refer to <see cref="_parsedOperationTable"/>.
        /// </remarks>
        public Collection<Collection<Collection<InstructionBase>>> ParsedInstructions { get; private set; }

        /// <summary>
        ///   This contains the parsed state table as integer offsets in the <see cref="OperationTable"/>. The collection will only have as many inputs as this configuration uses.
        ///   <para />
        ///   For the byte version of this table, please refer to <see cref="StateTable"/>. An example portion of it might be:
        ///   <code>
        ///   {
        ///     0x85, 0x00,
        ///     0x14, 0x00,
        ///     0x26, 0x00,
        ///     0x46, 0x00,
        ///     .
        ///     .
        ///     .
        ///     0x00, 0xd6, 0x00,
        ///   }
        ///   </code>
        ///   In this case, that would mean that input 1 has 15 memory addresses (0x08 through 0x07 + (1 + 14) * 2), while input 2 has 3 state indeces (0 through 0x15):
        ///   <list type="table">
        ///     <item>
        ///       <term>Index 0</term>
        ///       <description>Memory address where the operations start for the state before this input's state index 0 is activated.</description>
        ///     </item>
        ///     <item>
        ///       <term>Index 1</term>
        ///       <description>Memory address where the operations start for state 0.</description>
        ///     </item>
        ///     <item>
        ///       <term>Index 2</term>
        ///       <description>Memory address where the operations start for state 1.</description>
        ///     </item>
        ///     <item>
        ///       <term>Index 3</term>
        ///       <description>Memory address where the operations start for state 2.</description>
        ///     </item>
        ///   </list>
        ///   <para />
        ///   In the case above, input 1 only has one state, which means that it can only have an off state, and an on state (memory addresses 14 and 26). With one state indeces (in addition to the state 0 address), 
        ///   inputs two have a quantity of states that is only half of input 1. Therefore, if memory addresses 0 and 14 are in the first portion of file, then states 1 and 2 for input 2 would be 26 and 46.
        ///   The last two bytes are <code>{ 0x00, 0xd6 }</code>, which is input 8's state 1 memory address. The actual memory address to check would be <code>(0xd6 << 8) + 0x00 + 1 == 55041</code> (0xD601 for sake of comparison).
        /// </remarks>
        public Collection<Collection<Int32>> ParsedStateTable { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationTable&lt;TGuiTable&gt;"/> class
        /// </summary>
        public ConfigurationTable()
        {
            this.InitializeTable();
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="ConfigurationTable&lt;TGuiTable&gt;"/> class using a byte array.
        /// </summary>
        /// <param name="value">A byte array representation of a full configuration table.</param>
        public ConfigurationTable(Byte[] value)
        {
            // Only the array reference is kept, and every loader reads from it. InitializeTable
            // must run first, because the loaders add to the collections it creates.
            _bytes = value;
            this.InitializeTable();
            this.LoadTableFromBytes();
        }

        /// <summary>
        ///   Returns a collection object that acts as a byte array representation of this configuration table.
        /// </summary>
        /// <returns>A collection object of this configuration file in its byte code equivalent.</returns>
        public Collection<Byte> Bytes(ByteOrder byteOrder)
        {
            var allBytes = new Collection<Byte>();
            // Each section is serialized before the header so that its length can feed the header
            // offsets.
            var configurationTableBytes = this.GetConfigurationTableBytes(byteOrder);
            var guiTableBytes = this.GuiTable.Bytes(byteOrder);
            var sirenTableBytes = this.SirenTable.Bytes(byteOrder);

            // On entry, UpdateCoreHeader expects Size to hold only the header's own length. It
            // uses that length as InputConfigStart and then adds the section lengths to it.
            this.Header.Size = this.Header.Bytes(byteOrder).Count();
            // The old file name is dropped so that its length is not counted in Size. The new name
            // is appended after the first checksum, and Size is raised by its length afterwards.
            this.ThirdPartyFileName.Clear();
            this.UpdateCoreHeader(configurationTableBytes.Count, sirenTableBytes.Count, guiTableBytes.Count);
            
            // The header is serialized after UpdateCoreHeader so that it carries the current
            // offsets. Its size and checksum bytes are patched further down.
            allBytes.AddRange(this.Header.Bytes(byteOrder));
            allBytes.AddRange(configurationTableBytes);
            allBytes.AddRange(this.PriorityTable);
            allBytes.AddRange(this.StateTable);
            allBytes.AddRange(this.OperationTable);
            allBytes.AddRange(this.PatternTable);
            allBytes.AddRange(this.ModuleTable);
            allBytes.AddRange(sirenTableBytes);
            allBytes.AddRange(guiTableBytes);

            try
            {
                // Assemble the configuration file name, and add that to the end of the config file.
                var checksum = CumulativeCrc16.CalculateCrc(allBytes, 6);
                // The name is the size in four lowercase hex digits, then the checksum of
                // everything before the name in four hex digits, then the extension and a null
                // terminator. For example, Size 0x0A3C and checksum 0x1F2E give "0a3c1f2e"
                // followed by the extension. This Size does not include the name itself.
                var fileName = Header.Size.ToString("x4") + checksum.ToString("x4") + Strings.XmlExtension + "\0";
                // Each char is narrowed to its low byte, so hex digits become their ASCII codes.
                ThirdPartyFileName.AddRange(fileName.Select(character => (Byte)character));
                allBytes.AddRange(ThirdPartyFileName);

                // Adjust the size in the header to reflect the addition of the configuration file name
                Header.Size += ThirdPartyFileName.Count;
                // Size now includes the name, so bytes 4 and 5 of the already serialized header
                // are overwritten in the requested order.
                allBytes[4] = (Byte)(byteOrder == ByteOrder.BigEndian ? Header.Size >> 8 : Header.Size & 0xFF);
                allBytes[5] = (Byte)(byteOrder == ByteOrder.BigEndian ? Header.Size & 0xFF : Header.Size >> 8);

                // This second checksum covers the name and the patched size. It must be computed
                // last, because any later byte change would invalidate it.
                Header.Checksum = CumulativeCrc16.CalculateCrc(allBytes, 6);
                allBytes[2] = (Byte)(byteOrder == ByteOrder.BigEndian ? Header.Checksum >> 8 : Header.Checksum & 0xFF);
                allBytes[3] = (Byte)(byteOrder == ByteOrder.BigEndian ? Header.Checksum & 0xFF : Header.Checksum >> 8);
            }
            catch (IndexOutOfRangeException)
            {
                throw;
            }

            // The limit is checked on the finished bytes, name included, so an oversized table is
            // rejected only after it has been fully built.
            if (allBytes.Count > MAX_FILE_SIZE)
            {
                throw new ArgumentOutOfRangeException(Strings.ConfigurationFileSizeParameter, Strings.ConfigurationSizeExceededErrorMessage + MAX_FILE_SIZE);
            }

            return allBytes;
        }

        /// <summary>
        /// Returns the index of the first 03 00 00 whose next byte starts another state's
        /// instruction set. For a set starting at 10, a 03 00 00 at 14 is skipped when 17 is not a
        /// known offset, and one at 20 is returned when 23 is. If no such terminator is found, the
        /// table is taken to end with one at Count - 3. _stateTableIntOffsets must already be
        /// filled by ParseStateTable.
        /// </summary>
        private Int32 FindInstructionSetTerminator(Int32 instructionStartIndex)
        {
            if (this.OperationTable == null)
            {
                throw new ArgumentNullException(Strings.OperationTableParameter);
            }

            if (instructionStartIndex < 0 || instructionStartIndex >= this.OperationTable.Count)
            {
                throw new ArgumentOutOfRangeException(Strings.InstructionStartIndexParameter);
            }

            // Note: "_stateTableIntOffsets.Contains(i + 3)" handles the case where the last instruction of the instruction set ended with <0x03, 0x00, 0x00>. It's necesseary to do the extra check there if you want to set 3 bytes or rollback.
            for (int i = instructionStartIndex; i <= OperationTable.Count - 3; ++i)
            {
                if (OperationTable[i] == 0x03 && OperationTable[i + 1] == 0x00 && OperationTable[i + 2] == 0x00 && _stateTableIntOffsets.Contains(i + 3))
                {
                    return i;
                }
            }

            // A terminator wasn't found...
            return OperationTable.Count - 3;
        }
        
        /// <summary>
        /// Inputs are concatenated in table order, which is the order
        /// LoadInputConfigurationsFromBytes reads them back.
        /// </summary>
        private Collection<Byte> GetConfigurationTableBytes(ByteOrder byteOrder)
        {
            var bytes = new Collection<Byte>();
            foreach (var input in InputConfigurationTable)
            {
                bytes.AddRange(input.Bytes(byteOrder));
            }

            return bytes;
        }

        private void InitializeTable()
        {
            this.Header = new CoreHeader();
            this.InputConfigurationTable = new Collection<InputConfiguration>();
            this.PriorityTable = new Collection<Byte>();
            this.StateTable = new Collection<Byte>();
            // A new table's operation section starts as three zero bytes.
            // LoadOperationsTableFromBytes clears them before copying from the file.
            this.OperationTable = new Collection<Byte> { 0x00, 0x00, 0x00 };
            this.PatternTable = new Collection<Byte>();
            this.ModuleTable = new Collection<Byte>();
            this.SirenTable = new SirenTable();
            this.GuiTable = new TGuiTable();
            this.ThirdPartyFileName = new Collection<Byte>();
        }

        private void LoadThirdPartyFileNameFromBytes()
        {
            var offset = Header.ThirdPartyFilenameOffset;
            // The name is read only when its offset lies before the end of the array, and it runs
            // to the end, so it keeps its null terminator.
            if (offset < _bytes.Length)
            {
                ThirdPartyFileName.AddRange(_bytes.GetRange(Header.ThirdPartyFilenameOffset, _bytes.Length - Header.ThirdPartyFilenameOffset));
            }
        }

        private void LoadHeaderFromBytes()
        {
            // All fields are read low byte first, regardless of the order Bytes may have used.
            // Bytes 0 and 1 are not read, and the array must hold at least 28 bytes.
            this.Header.Checksum = (_bytes[3] << 8) + _bytes[2];
            this.Header.Size = (_bytes[5] << 8) + _bytes[4]; 
            this.Header.InputConfigStart = (_bytes[7] << 8) + _bytes[6];
            this.Header.InputPriorityStart = (_bytes[9] << 8) + _bytes[8];
            this.Header.InputStateStart = (_bytes[11] << 8) + _bytes[10];
            this.Header.OperationStart = (_bytes[13] << 8) + _bytes[12];
            this.Header.PatternStart = (_bytes[15] << 8) + _bytes[14];
            this.Header.NumberOfInputs = _bytes[16];
            this.Header.NumberOfTAPatterns = _bytes[17];
            this.Header.LowPowerDutyCycle = _bytes[18];
            this.Header.ModuleCount = _bytes[19];
            this.Header.ModuleListOffset = (_bytes[21] << 8) + _bytes[20];
            this.Header.SirenDataOffset = (_bytes[23] << 8) + _bytes[22];
            this.Header.GuiDataOffset = (_bytes[25] << 8) + _bytes[24];
            this.Header.ThirdPartyFilenameOffset = (_bytes[27] << 8) + _bytes[26];
        }

        private void LoadInputConfigurationsFromBytes()
        {
            // This section spans InputConfigStart up to InputPriorityStart. Each record is read up
            // to i + 8, so the section length must be a whole number of records or the last read
            // runs past the end.
            var bytes = _bytes.GetRange(Header.InputConfigStart, Header.InputPriorityStart - Header.InputConfigStart) as Collection<Byte>;

            // Increment i by 9 since each input will have a packed input property, packed activation, 
            // number of states, double time (2 bytes), hold time (2 bytes), state table offset (2 bytes) when received from the configuration file
            for (int i = 0; i < bytes.Count; i += Alrano.IO.Constants.INPUT_CONFIGURATION_SIZE)
            {
                var input = new InputConfiguration();

                input.PackedInputProperties = bytes[i];
                input.PackedActivation = bytes[i + 1];
                input.NumberOfStates = bytes[i + 2];
                // These are 16-bit values stored low byte first; for example, 0xE8,0x03 gives
                // 1000.
                input.DoubleTime = (bytes[i + 4] << 8) + bytes[i + 3];
                input.HoldTime = (bytes[i + 6] << 8) + bytes[i + 5];
                input.StateTableOffset = (bytes[i + 8] << 8) + bytes[i + 7];

                InputConfigurationTable.Add(input);
            }
        }

        private void LoadModuleTableFromBytes()
        {
            // Each module takes one byte, and ModuleCount bytes are read starting at
            // ModuleListOffset.
            for (int i = Header.ModuleListOffset; i < Header.ModuleListOffset + Header.ModuleCount; ++i)
            {
                ModuleTable.Add(_bytes[i]);
            }
        }

        private void LoadOperationsTableFromBytes()
        {
            this.OperationTable.Clear();
            // The state table offsets are indexes into this section, not into the whole file,
            // because ParseOperationTable indexes OperationTable with them directly.
            this.OperationTable.AddRange(_bytes.GetRange(Header.OperationStart, Header.PatternStart - Header.OperationStart));
        }

        private void LoadPatternTableFromBytes()
        {
            this.PatternTable.AddRange(_bytes.GetRange(Header.PatternStart, Header.ModuleListOffset - Header.PatternStart));
        }

        private void LoadPriorityTableFromBytes()
        {
            this.PriorityTable.AddRange(_bytes.GetRange(Header.InputPriorityStart, Header.InputStateStart - Header.InputPriorityStart));
        }

        private void LoadStateTableFromBytes()
        {
            this.StateTable.AddRange(_bytes.GetRange(Header.InputStateStart, Header.OperationStart - Header.InputStateStart));
        }

        private void LoadTableFromBytes()
        {
            // The header must load first, since every section below is sliced by its offsets. Each
            // section's length is the next section's start minus its own, so the offsets must
            // ascend in file order.
            this.LoadHeaderFromBytes();
            this.LoadInputConfigurationsFromBytes();
            this.LoadPriorityTableFromBytes();
            this.LoadStateTableFromBytes();
            this.LoadOperationsTableFromBytes();
            this.LoadPatternTableFromBytes();
            this.LoadModuleTableFromBytes();

            // Load siren table
            var sirenBytes = _bytes.GetRange(Header.SirenDataOffset, Header.GuiDataOffset - Header.SirenDataOffset) as Collection<Byte>;
            // The siren table is replaced with one built from its own slice rather than appended
            // to.
            this.SirenTable = new SirenTable(sirenBytes);

            // Load Gui table
            var guiBytes = _bytes.GetRange(Header.GuiDataOffset, Header.ThirdPartyFilenameOffset - Header.GuiDataOffset) as Collection<Byte>;
            // The gui table gets only its own slice, so its internal offsets count from that
            // slice's start.
            this.GuiTable.LoadGuiTableFromBytes(guiBytes);

            // Load third party file name table
            LoadThirdPartyFileNameFromBytes();

            // Parse and rebuild instructions
            ParsedStateTable = this.ParseStateTable();
            // This depends on ParsedStateTable and _stateTableIntOffsets from the line above, and
            // RebuildOperationsFromBytes in turn depends on this result.
            this._parsedOperationTable = this.ParseOperationTable();
            ParsedInstructions = this.RebuildOperationsFromBytes();
        }

        /// <summary>
        /// The state table is consumed as one block per input, in configuration order, and
        /// StateTableOffset is not consulted. With NumberOfStates = 3, a normal input takes 8 bytes
        /// (four 2-byte offsets). An input whose low nibble is 0xF takes 14 bytes, adding three
        /// more 2-byte entries. Zero entries mean no instruction set.
        /// </summary>
        private Collection<Collection<Int32>> ParseStateTable()
        {
            if (this.InputConfigurationTable == null)
            {
                return new Collection<Collection<Int32>>();
            }

            if (this.StateTable == null)
            {
                return new Collection<Collection<Int32>>();
            }

            _stateTableIntOffsets = new Collection<Int32>();

            var table = new Collection<Collection<Int32>>();
            // The List constructor copies the bytes, so RemoveRange below consumes the copy and
            // leaves StateTable intact.
            var stateTableBytes = new List<Byte>(this.StateTable.Clone() as Collection<Byte>);

            List<Byte> oneInputStateTableBytes = new List<Byte>();
            foreach (var input in this.InputConfigurationTable)
            {
                int pins = input.PackedInputProperties & 0x0F;
                var inputStates = new Collection<Int32>();
                
                if (pins != 0xF)
                {
                    // ActOnOn/Off or Temporal Ansi
                    oneInputStateTableBytes = stateTableBytes.GetRange(0, (input.NumberOfStates + 1) * 2);
                    for (int i = 0; i < oneInputStateTableBytes.Count; i += 2)
                    {
                        var state = (oneInputStateTableBytes[i + 1] << 8) + oneInputStateTableBytes[i];
                        inputStates.Add(state);
                        // Zero offsets are left out so they never count as the start of a set when
                        // searching for terminators.
                        if (state != 0) _stateTableIntOffsets.Add(state);
                    }
                    table.Add(inputStates);
                    stateTableBytes.RemoveRange(0, (input.NumberOfStates + 1) * 2);
                }
                else
                {
                    // Pin 7 or Constant Current

                    // Add all byteState entries to table
                    oneInputStateTableBytes = stateTableBytes.GetRange(0, ((input.NumberOfStates + 1) * 2) + (input.NumberOfStates * 2));
                    for (int i = 0; i < oneInputStateTableBytes.Count; i += 2)
                    {
                        var state = (oneInputStateTableBytes[i + 1] << 8) + oneInputStateTableBytes[i];
                        inputStates.Add(state);
                        // Only the first NumberOfStates + 1 entries are instruction-set offsets;
                        // the trailing entries are kept in the table but not used as terminator
                        // markers.
                        if (state != 0 && i < (input.NumberOfStates + 1) * 2) _stateTableIntOffsets.Add(state);
                    }

                    table.Add(inputStates);

                    // Remove all pattern offset bytes from byteState - pattern offsets will always be in chunks of 2 bytes
                    stateTableBytes.RemoveRange(0, ((input.NumberOfStates + 1) * 2) + (input.NumberOfStates * 2));
                }
            }

            return table;
        }

        /// <summary>
        /// Each input gets NumberOfStates + 1 byte sets, indexed by state. A zero offset gives an
        /// empty set so the indexes stay aligned. Extra entries kept for 0xF inputs lie beyond j
        /// and are ignored.
        /// </summary>
        private Collection<Collection<Collection<Byte>>> ParseOperationTable()
        {
            if (this.ParsedStateTable == null)
            {
                return new Collection<Collection<Collection<Byte>>>();
            }

            var table = new Collection<Collection<Collection<Byte>>>();
            
            for (int i = 0; i < this.InputConfigurationTable.Count; ++i)
            {
                var inputInstructionSets = new Collection<Collection<Byte>>();

                for (int j = 0; j <= this.InputConfigurationTable[i].NumberOfStates; ++j)
                {
                    if (this.ParsedStateTable[i][j] == 0)
                    {
                        inputInstructionSets.Add(new Collection<Byte>());
                        continue;
                    }

                    var instructionSetStart = this.ParsedStateTable[i][j];
                    var instructionSetEnd = this.FindInstructionSetTerminator(instructionSetStart);

                    // The set ends before its 03 00 00 terminator, so the terminator is not
                    // included.
                    inputInstructionSets.Add(this.OperationTable.GetRange(instructionSetStart, instructionSetEnd - instructionSetStart) as Collection<Byte>);
                }

                table.Add(inputInstructionSets);
            }

            return table;
        }

        /// <summary>
        /// The result has the same input and state shape as _parsedOperationTable, with one built
        /// instruction set per byte set.
        /// </summary>
        private Collection<Collection<Collection<InstructionBase>>> RebuildOperationsFromBytes()
        {
            var table = new Collection<Collection<Collection<InstructionBase>>>();
            
            for (int i = 0; i < this._parsedOperationTable.Count; ++i)
            {
                table.Add(new Collection<Collection<InstructionBase>>());

                for (int j = 0; j < this._parsedOperationTable[i].Count; ++j)
                {
                    table[i].Add(InstructionBuilder.BuildInstructionSet(this._parsedOperationTable[i][j]));
                }
            }

            return table;
        }

        /// <summary>
        /// The sections are laid out back to back, in the same order Bytes appends them. With a
        /// 28-byte header, 18 configuration bytes and 2 priority bytes, InputConfigStart is 28,
        /// InputPriorityStart is 46 and InputStateStart is 48.
        /// </summary>
        private void UpdateCoreHeader(int configurationTableBytesCount, int sirenTableBytesCount, int guiTableBytesCount)
        {
            this.Header.InputConfigStart = this.Header.Size;
            this.Header.InputPriorityStart = this.Header.InputConfigStart + configurationTableBytesCount;
            this.Header.InputStateStart = this.Header.InputPriorityStart + this.PriorityTable.Count;
            this.Header.OperationStart = this.Header.InputStateStart + this.StateTable.Count;
            this.Header.PatternStart = this.Header.OperationStart + this.OperationTable.Count;
            // NumberOfInputs is always written as 0x38, whatever the number of entries in
            // InputConfigurationTable.
            this.Header.NumberOfInputs = 0x38;
            this.Header.NumberOfTAPatterns = NUMBER_OF_TA_PATTERNS;
            this.Header.LowPowerDutyCycle = LOW_POWER_DUTY_CYCLE;
            // The count is stored in one byte and the cast keeps only its low 8 bits, so the
            // module list must stay below 256 entries.
            this.Header.ModuleCount = (Byte)this.ModuleTable.Count;
            this.Header.ModuleListOffset = this.Header.PatternStart + this.PatternTable.Count;
            this.Header.SirenDataOffset = this.Header.ModuleListOffset + this.ModuleTable.Count;
            this.Header.GuiDataOffset = this.Header.SirenDataOffset + sirenTableBytesCount;
            // The file name that Bytes appends starts here, right after the gui data.
            this.Header.ThirdPartyFilenameOffset = this.Header.GuiDataOffset + guiTableBytesCount;

            // When called from Bytes, ThirdPartyFileName is empty at this point, so Size excludes
            // the name until Bytes adds its length.
            this.Header.Size += (configurationTableBytesCount +
                                 this.PriorityTable.Count +
                                 this.StateTable.Count +
                                 this.OperationTable.Count +
                                 this.PatternTable.Count +
                                 this.ModuleTable.Count +
                                 sirenTableBytesCount +
                                 guiTableBytesCount +
                                 this.ThirdPartyFileName.Count);
        }
    }
}
