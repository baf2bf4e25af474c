/*
 * Checks the byte blocks built by two static holders. OutputNames turns each name into a 16-byte
 * field. SimulatorItemsPositions writes points as pairs of little-endian words and reads them
 * back. Because both hold static state, each test sets every property it reads before building the
 * bytes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Alrano.Infrastructure;
using Xunit;

namespace Alrano.Tests.AlranoInfrastructure
{
    public class OutputBlocksTests
    {
        [Fact]
        public void OutputNamesBytesAreSixteenCharFieldsOfLowBytes()
        {
            OutputNames.Names = new ObservableCollection<string> { "Left", null, "\u0141" };

            List<byte> bytes = OutputNames.GetOutputNamesBytes();

            Assert.Equal(48, bytes.Count);
            Assert.Equal(new byte[] { (byte)'L', (byte)'e', (byte)'f', (byte)'t', 32 }, bytes.Take(5));
            Assert.All(bytes.Skip(16).Take(16), b => Assert.Equal(32, b));
            Assert.Equal(0x41, bytes[32]);
        }

        [Fact]
        public void SimulatorPositionsSaveAsTwoBytePairsAndReadBack()
        {
            SimulatorItemsPositions.OutputPositions = new ObservableCollection<Point>(Enumerable.Range(0, 56).Select(i => new Point(i, 1000 + i)));
            SimulatorItemsPositions.TrafficAdvisorPosition = new Point(300, 2);
            SimulatorItemsPositions.LightbarPosition = new Point(65535, 7);

            List<byte> bytes = SimulatorItemsPositions.GetSimulatorItemsPositionsBytes();

            Assert.Equal(SimulatorItemsPositions.BuildSize, bytes.Count);
            // The 56 output points take 56 × 4 bytes, and the TA position follows them. 300 is
            // 0x012C, stored low byte first as 0x2C, 0x01, then 2 as 0x02, 0x00.
            Assert.Equal(new byte[] { 0x2C, 0x01, 0x02, 0x00 }, bytes.Skip(56 * 4).Take(4));

            // Clearing the list makes the asserts below see outputs read from the bytes rather
            // than the values set above.
            SimulatorItemsPositions.OutputPositions = null;
            SimulatorItemsPositions.UpdateSimulatorPositionsFromFileOpen(bytes);

            Assert.Equal(new Point(55, 1055), SimulatorItemsPositions.OutputPositions[55]);
            Assert.Equal(new Point(300, 2), SimulatorItemsPositions.TrafficAdvisorPosition);
            Assert.Equal(new Point(65535, 7), SimulatorItemsPositions.LightbarPosition);
            // Reading consumes the list it is given and leaves it empty.
            Assert.Empty(bytes);
        }
    }
}
