using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanModule.Helpers;
using Alrano.CanModule.Models;
using Alrano.CanModule.Statics;
using Alrano.Utilities.ExtensionMethods;
using Alrano.WPF;

namespace Alrano.CanModule.Factories
{
    public static class CanModuleConfigFactory
    {
        /// <summary>
        /// An empty configuration: every table offset points just past the 23-byte header, so all
        /// tables are zero length.
        /// </summary>
        public static CanModuleConfig Build()
        {
            return new CanModuleConfig
            {
                MessageTable = new Collection<byte>(),
                FunctionTable = new Collection<byte>(),
                TripPointTable = new Collection<byte>(),
                SoftwareGuiTable = new CanModuleGuiTable(),
                InputTable = new Collection<byte>(),
                HeaderTable = new CanModuleHeader
                {
                    CanMessageTableOffset = 23,
                    InputTableOffset = 23,
                    TripPointTableOffset = 23,
                    FunctionListOffset = 23,
                    SoftwareOffset = 23,
                    Reserved = 0xFF
                }
            };
        }

        public static CanModuleConfig Build(Collection<byte> bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            // The image must hold at least the 23-byte header.
            if (bytes.Count < 23)
            {
                throw new ArgumentOutOfRangeException("bytes");
            }
            CanModuleHeader header =
                CanModuleHeaderFactory.Build(bytes.GetRange(0, 23).ToArray());
            if (header == null)
            {
                return null;
            }
            // Each table runs from its own offset up to the next one; the header offsets must
            // ascend, or GetRange throws.
            return new CanModuleConfig
            {
                HeaderTable = header,
                MessageTable =
                    new Collection<byte>(
                        bytes.GetRange(header.CanMessageTableOffset,
                            header.InputTableOffset - header.CanMessageTableOffset).ToList()),
                InputTable =
                    new Collection<byte>(
                        bytes.GetRange(header.InputTableOffset,
                            header.TripPointTableOffset - header.InputTableOffset).ToList()),
                TripPointTable =
                    new Collection<byte>(
                        bytes.GetRange(header.TripPointTableOffset,
                            header.FunctionListOffset - header.TripPointTableOffset).ToList()),
                FunctionTable =
                    new Collection<byte>(
                        bytes.GetRange(header.FunctionListOffset, header.SoftwareOffset - header.FunctionListOffset)
                            .ToList()),
                SoftwareGuiTable =
                    CanModuleGuiTableFactory.Build(
                        bytes.GetRange(header.SoftwareOffset, bytes.Count - header.SoftwareOffset).ToArray())
            };
        }

        public static CanModuleConfig Build(CanSignal[] signals, Vehicle vehicle)
        {
            if (signals == null)
            {
                throw new ArgumentNullException("signals");
            }
            if (vehicle == null)
            {
                throw new ArgumentNullException("vehicle");
            }
            // Exactly eight input slots are expected; an empty slot is null and is dropped from
            // the tables below.
            if (8 != signals.Length)
            {
                throw new ArgumentOutOfRangeException("signals");
            }
            //do the ghosting here. 
            var canSignals = signals.Where(i => i != null).ToList();
            // A chosen signal is an input, not a ghost, even if an earlier build flagged it as one.
            canSignals.ForEach(i => i.Flags.IsGhost = false);
            // Dependencies and analog outputs are added before any table is built, so they get
            // message indices and offsets too.
            canSignals = AddMissingDependencies(canSignals, vehicle).ToList();
            var config = new CanModuleConfig
            {
                MessageTable = BuildMessageTable(ref canSignals),
                FunctionTable = BuildFunctionTable(vehicle.Functions, ref canSignals),
                TripPointTable = BuildTripPointTable(vehicle.TripPointLists, ref canSignals),
                SoftwareGuiTable = CanModuleGuiTableFactory.Build(vehicle.Uuid, signals),
                HeaderTable = CanModuleHeaderFactory.Build(vehicle)
            };
            // The offsets follow the order message table, input table, trip points, functions, GUI
            // table, each starting where the previous one ends.
            config.HeaderTable.InputTableOffset = (ushort)(config.HeaderTable.CanMessageTableOffset + config.MessageTable.Count);
            // Each input entry is 13 bytes, plus one 13-byte terminator; 5 signals give 13 * 6 =
            // 78 bytes.
            config.HeaderTable.TripPointTableOffset = (ushort)(config.HeaderTable.InputTableOffset + (13 * (canSignals.Count+1)));
            config.HeaderTable.FunctionListOffset = (ushort)(config.HeaderTable.TripPointTableOffset + config.TripPointTable.Count);
            config.HeaderTable.SoftwareOffset = (ushort)(config.HeaderTable.FunctionListOffset + config.FunctionTable.Count);
            // Function and trip point offsets are table-relative until the absolute table starts
            // are added here, so this must follow the offset assignments above.
            config.InputTable = BuildInputTable(
                UpdateTripPointOffset(
                    UpdateFunctionOffsets(canSignals, config.HeaderTable.FunctionListOffset), 
                    config.HeaderTable.TripPointTableOffset), 
                signals);
            // Size and checksum come last because they cover the finished image.
            config.HeaderTable.Size = (ushort) config.ToBytes().Count;
            config.HeaderTable.Checksum = config.CalculateChecksum();
            return config;
        }

        /// <summary>
        /// To make ghost signals that are important. 
        /// For example: Analog Inputs don't have signals so we need to append those to the end of the table. 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="vehicle"></param>
        /// <returns></returns>
        private static IList<CanSignal> AddMissingDependencies(IList<CanSignal> source, Vehicle vehicle )
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (vehicle == null)
            {
                throw new ArgumentNullException("vehicle");
            }

            // Each distinct dependency id is compared with the first two bytes of AlranoId.
            foreach (var dependency in source.SelectMany(i=>i.Dependencies).RemoveDuplicates())
            {
                //if there are any signals with the dependency, keep going. 
                if ( !source.Any( i=>BitConverter.ToUInt16(i.AlranoId,0) == dependency))
                {
                    //if we don't find the signal, add it to. 
                    var requirement = vehicle.CanSignals.FirstOrDefault(i => BitConverter.ToUInt16(i.AlranoId, 0) == dependency);
                    if (requirement != null)
                    {
                        // The vehicle's own signal object is flagged and added, so the flag stays
                        // on that shared instance.
                        requirement.Flags.IsGhost = true; 
                        source.Add(requirement);
                    }   
                }
            }

            //do the analog outputs. 
            foreach (var signal in vehicle.CanSignals.Where(i=>i.Flags.IsAnalogOutput))
            {
                if (!source.Any(i => i.AlranoId.SequenceEqual(signal.AlranoId)))
                {
                    signal.Flags.IsGhost = true; 
                    source.Add(signal);
                }
            }
            return source;
        }

        private static Collection<byte> BuildFunctionTable(IList<CanFunction> vehicleCanFunctions,
            ref List<CanSignal> canSignals)
        {
            if (vehicleCanFunctions == null)
            {
                throw new ArgumentNullException("vehicleCanFunctions");
            }
            if (canSignals == null)
            {
                throw new ArgumentNullException("canSignals");
            }
            var table = new Collection<byte>();
            var functionOffsetReference = new Dictionary<string, byte[]>();
            foreach (var signal in canSignals.Where(i => !string.IsNullOrEmpty(i.FunctionName)))
            {
                // Signals that share a function name point to one copy of its code.
                if (functionOffsetReference.ContainsKey(signal.FunctionName))
                {
                    signal.FunctionOffset = functionOffsetReference[signal.FunctionName];
                    continue;
                }
                var candidate = vehicleCanFunctions.FirstOrDefault(i => signal.FunctionName == i.Name);
                if (candidate == null)
                {
                    // A name the vehicle does not define gets relative offset 0, as a new signal
                    // has, so an offset from an earlier build is not shifted a second time.
                    signal.FunctionOffset = new byte[2];
                    continue;
                }
                // The offset is relative to the start of the function table; for example, after
                // two 10-byte functions the next one starts at 20.
                byte[] address = BitConverter.GetBytes((Int16) table.Count);
                signal.FunctionOffset = address;
                functionOffsetReference.Add(candidate.Name, address);
                table.AddRange(candidate.FunctionCode);
            }
            return table;
        }

        /// <summary>
        ///     This method builds the can message table.  It is extremely important that it is data aligned.
        ///     We will start at offset 23.  Because we didn't know the length of the can message table when
        ///     we started the header and we don't wan to overwrite memory we need to make sure that this
        ///     table is memory aligned and the address reference are set to be read correctly.
        /// </summary>
        /// <param name="canSignals"></param>
        /// <returns></returns>
        private static Collection<byte> BuildMessageTable(ref List<CanSignal> canSignals)
        {
            if (canSignals == null)
            {
                throw new ArgumentNullException("canSignals");
            }
            // Identical messages collapse to a single entry, so signals that share a message share
            // one index.
            var set = new HashSet<CanMessage>(canSignals.Select(i => i.Message), new CanMessageComparer());
            var emptyCanMessage = Enumerable.Repeat((byte) 0xFF, 6).ToArray();
            var returnValue = new Collection<byte>();
            // The index is a byte, so more than 256 distinct messages would wrap it.
            byte localOffset = 0;
            foreach (var candidate in set)
            {
                // A message of six 0xFF bytes stands for "no message" and takes no index.
                if (candidate.Message.SequenceEqual(emptyCanMessage))
                {
                    continue;
                }
                foreach (var item in canSignals.Where(i => i.Message.Message.SequenceEqual(candidate.Message)))
                {
                    item.CanMessageIndex = localOffset;
                }
                returnValue.AddRange(candidate.Message);
                localOffset++;
            }
            // The table ends with six zero bytes; that terminator is why InputTableOffset counts
            // it.
            returnValue.AddRange(Enumerable.Repeat((byte) 0x00, 6));
            return returnValue;
        }

        /// <summary>
        ///     This method builds the input table.  Again it is extremely important that it is data aligned.  The
        ///     signals are bit masked correctly.  The input table is aligned when the offset is set in the configuration
        ///     step. Keeping the table data-alignment is crucially important.
        /// </summary>
        /// <param name="inputs"></param>
        private static Collection<byte> BuildInputTable(IList<CanSignal> inputs, IList<CanSignal> inputSignals)
        {
            if (inputs == null)
            {
                throw new ArgumentNullException("inputs");
            }
            var queue = new Queue<byte>();
            // Queues the input ids of occupied UI slots in slot order, so non-ghost signals get
            // them in the same order.
            for (var i = 0;i < inputSignals.Count; i++)
            {
                if (inputSignals[i] != null)
                {
                    queue.Enqueue(CanModuleSettings.InputIds[i]);
                }
            }

            //need to update the inputs for the ones that are downselected. 
            var inputTable = new Collection<byte>();
            foreach (var input in inputs.Where(i=>i!=null))
            {
                if (!input.Flags.IsGhost)
                {
                    // Only non-ghost signals use up an id; if there are more non-ghosts than
                    // filled slots, Dequeue throws.
                    input.InputId = queue.Dequeue();
                }
                inputTable.AddRange(input.ToBytes());
            }
            // end the table with the null signal. We do this to the inputs we have added to the UI. 
            inputTable.AddRange(Enumerable.Repeat((byte) 0x00, 13));
            return inputTable;
        }

        private static Collection<byte> BuildTripPointTable(IList<TripPointList> tripPointListCollection,
            ref List<CanSignal> canSignals)
        {
            if (tripPointListCollection == null)
            {
                throw new ArgumentNullException("tripPointListCollection");
            }
            if (canSignals == null)
            {
                throw new ArgumentNullException("canSignals");
            }
            var table = new Collection<byte>();
            var tripPointOffsetReference = new Dictionary<string, byte[]>();
            foreach (var candidate in canSignals.Where(i => !string.IsNullOrEmpty(i.TripPointName)))
            {
                if (tripPointOffsetReference.ContainsKey(candidate.TripPointName))
                {
                    candidate.TripPointOffset = tripPointOffsetReference[candidate.TripPointName];
                    continue;
                }
                var tripPoint = tripPointListCollection.FirstOrDefault(i => candidate.TripPointName == i.Name);
                if (tripPoint == null)
                {
                    candidate.TripPointOffset = new byte[2];
                    continue;
                }
                // Offsets are relative to the table start; each list is its points, each the Mid
                // bytes and then one hysteresis byte, followed by three zero bytes.
                byte[] address = BitConverter.GetBytes((Int16) table.Count);
                candidate.TripPointOffset = address;
                tripPointOffsetReference.Add(tripPoint.Name, address);
                foreach (TripPoint tripPointCandidate in tripPoint.TripPoints)
                {
                    table.AddRange(tripPointCandidate.Mid);
                    table.Add(tripPointCandidate.Hysteresis);
                }
                // fill with nulls. 
                table.AddRange(Enumerable.Repeat((byte) 0x00, 3));
            }
            return table;
        }

        private static List<CanSignal> UpdateFunctionOffsets(List<CanSignal> inputs, UInt16 functionOffset)
        {
            foreach (CanSignal signal in inputs.Where(i => !string.IsNullOrWhiteSpace(i.FunctionName)))
            {
                // Adds the absolute table start to the relative offset; the sum wraps past 65535.
                signal.FunctionOffset = BitConverter.GetBytes(
                    (ushort) (BitConverter.ToUInt16(signal.FunctionOffset, 0) + functionOffset));
            }
            return inputs;
        }

        private static List<CanSignal> UpdateTripPointOffset(List<CanSignal> inputs, UInt16 tripPointOffset)
        {
            foreach (CanSignal signal in inputs.Where(i => !String.IsNullOrWhiteSpace(i.TripPointName)))
            {
                // Same shift as for functions; a trip point list the vehicle lacks was given
                // relative offset 0 above.
                signal.TripPointOffset = BitConverter.GetBytes(
                    (ushort) (BitConverter.ToUInt16(signal.TripPointOffset, 0) + tripPointOffset));
            }
            return inputs;
        }
    }
}
