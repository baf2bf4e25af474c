/*
 * Covers the CAN module flow through three parts. Choosing a vehicle's signals in
 * CanModuleController names its input slots, and CanModuleConfigFactory builds the configuration
 * image from that choice. UsbController then transfers, checksums and extracts the image through
 * WinUsbManager. The WinUsbManager flash and attach state are static and shared by every test
 * here, so each test that transfers writes its own image first, and the detach test reattaches in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrano.CanModule.Controllers;
using Alrano.CanModule.Factories;
using Alrano.CanModule.Models;
using Alrano.Comm.WinUSB;
using Xunit;

namespace Alrano.Tests.AlranoCanModule
{
    /// <summary>
    /// Vehicle database, CAN signals to inputs, and transfer / extract through the WinUSB box stand-in
    /// (static state: one class, run in order).
    /// </summary>
    public class CanModuleTests
    {
        /// <summary>
        /// Builds a fresh controller and selects its only available vehicle; Single throws unless
        /// there is exactly one. Signal i goes into slot i, and each name must match exactly one of
        /// the vehicle's signals.
        /// </summary>
        static CanModuleController Choose(params string[] signalNames)
        {
            var controller = new CanModuleController();
            var vehicle = controller.AvailableVehicles.Single();
            controller.SelectedVehicle = vehicle;
            for (int i = 0; i < signalNames.Length; i++)
                controller.VehicleCanSignalCollection[i].SelectedCanSignal = vehicle.CanSignals.Single(s => s.Name == signalNames[i]);
            return controller;
        }

        static byte[] Entry(CanModuleConfig config, int index)
        {
            // Each input table entry is 13 bytes, so entry 1 is bytes 13 to 25.
            return config.InputTable.Skip(13 * index).Take(13).ToArray();
        }

        [Fact]
        public void ChosenSignalsNameTheInputsAndAnotherVehicleClearsThem()
        {
            var controller = Choose("Brake Pedal", "Vehicle Speed");

            // The eight slots have fixed input numbers, 31 and then 42 to 48, whatever is chosen.
            // Unchosen slots have empty names.
            Assert.Equal(new byte[] { 31, 42, 43, 44, 45, 46, 47, 48 }, controller.GetInputIndexes());
            Assert.Equal(new[] { "Brake Pedal", "Vehicle Speed", "", "", "", "", "", "" }, controller.GetInputNames());
            // Brake Pedal has the states Off and On, while Vehicle Speed has no state list at all,
            // so it gives null.
            Assert.Equal(new[] { "Off", "On" }, controller.GetStateList(0).StateItems.Select(i => i.Desc));
            Assert.Null(controller.GetStateList(1));

            bool reset = false;
            controller.ResetAllInputs += (s, e) => reset = true;
            // Clearing the vehicle raises ResetAllInputs and blanks every slot name.
            controller.SelectedVehicle = null;
            Assert.True(reset);
            Assert.All(controller.GetInputNames(), name => Assert.Equal("", name));
        }

        [Fact]
        public void BoxImageHoldsTheChosenInputsTheirDependencyAndAbsoluteOffsets()
        {
            var controller = Choose("Vehicle Speed");
            var config = CanModuleConfigFactory.Build(controller.SelectedCanSignals, controller.SelectedVehicle);
            var image = config.ToBytes().ToArray();

            // Speed on input 31, its dependency Ignition as a ghost with no input; then the null entry.
            Assert.Equal(3 * 13, config.InputTable.Count);
            var speed = Entry(config, 0);
            Assert.Equal(new byte[] { 0x00, 31 }, speed.Take(2));
            // The ghost entry has 0xFF where a chosen signal has its input number.
            Assert.Equal(new byte[] { 0x08, 0xFF }, Entry(config, 1).Take(2));
            // The function and trip point offsets point at the function code and the 1000 mid in the image.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, image.Skip(BitConverter.ToUInt16(speed, 9)).Take(4));
            Assert.Equal(1000, BitConverter.ToUInt16(image, BitConverter.ToUInt16(speed, 11)));
            // The header's Size is the full image length.
            Assert.Equal(config.HeaderTable.Size, image.Length);
            Assert.Equal(new byte[] { 2, 0 }, image.Skip(image.Length - 16).Take(2));

            // Once chosen itself, the earlier ghost takes its input.
            controller.VehicleCanSignalCollection[1].SelectedCanSignal = controller.SelectedVehicle.CanSignals.Single(s => s.Name == "Ignition");
            config = CanModuleConfigFactory.Build(controller.SelectedCanSignals, controller.SelectedVehicle);
            Assert.Equal(new byte[] { 0x00, 42 }, Entry(config, 1).Take(2));
        }

        [Fact]
        public void ASignalWhoseFunctionTheVehicleLacksGetsTheSameOffsetsOnEveryBuild()
        {
            // A vehicle entry naming a function and a trip point list the vehicle does not define.
            var controller = Choose("Vehicle Speed");
            var speed = controller.SelectedVehicle.CanSignals.Single(s => s.Name == "Vehicle Speed");
            // Neither name exists in the vehicle, so the build has to place the missing function
            // and trip point the same way each time.
            speed.FunctionName = "Missing";
            speed.TripPointName = "Missing";

            var first = CanModuleConfigFactory.Build(controller.SelectedCanSignals, controller.SelectedVehicle);
            var second = CanModuleConfigFactory.Build(controller.SelectedCanSignals, controller.SelectedVehicle);
            // Comparing the whole 13-byte entry also compares the offsets in bytes 9 to 12.
            Assert.Equal(Entry(first, 0), Entry(second, 0));
        }

        [Fact]
        public void TransferThenExtractRestoresTheChoiceAndTheBoxIsInSync()
        {
            var controller = Choose("Brake Pedal", "Vehicle Speed", "Ignition");
            var config = CanModuleConfigFactory.Build(controller.SelectedCanSignals, controller.SelectedVehicle);
            using (var usb = new UsbController())
            {
                Assert.True(usb.TransferConfig(config));
                // The box's written flash equals the configuration bytes exactly.
                Assert.Equal(config.ToBytes(), WinUsbManager.Image);
                // The box's CRC over Size bytes comes back as two little-endian bytes and must
                // match the header's checksum.
                Assert.Equal(BitConverter.GetBytes(config.HeaderTable.Checksum), usb.GetConfigChecksum(config.HeaderTable.Size));

                var extracted = usb.ExtractConfig();
                var reopened = new CanModuleController();
                // The extracted GUI table carries the vehicle's Uuid and the chosen signals, which
                // are enough to rebuild the slot choice on a fresh controller.
                reopened.SelectedVehicle = reopened.AvailableVehicles.Single(v => v.Uuid == extracted.SoftwareGuiTable.VehicleUuid);
                SelectedInputFactory.UpdateCanSignalCollection(extracted.SoftwareGuiTable.InputSignals, reopened.SelectedVehicle, reopened.VehicleCanSignalCollection);
                Assert.Equal(controller.GetInputNames(), reopened.GetInputNames());
            }
        }

        [Theory]
        [InlineData(true, "checksum")]
        [InlineData(false, "no valid configuration")]
        public void ExtractRefusesABadChecksumOrHeader(bool badChecksum, string message)
        {
            var controller = Choose("Brake Pedal");
            var config = CanModuleConfigFactory.Build(controller.SelectedCanSignals, controller.SelectedVehicle);
            // XOR with 0x0101 changes both checksum bytes, so the stored value surely differs.
            // Clearing Reserved makes the header itself fail.
            if (badChecksum)
                config.HeaderTable.Checksum ^= 0x0101;
            else
                config.HeaderTable.Reserved = 0;
            using (var usb = new UsbController())
            {
                var errors = new List<string>();
                usb.CommunicationError += (s, e) => errors.Add(e.Message);
                // The transfer succeeds either way; only the extract checks the header and
                // checksum.
                Assert.True(usb.TransferConfig(config));
                // A refused extract gives null and raises exactly one CommunicationError, whose
                // message names the cause.
                Assert.Null(usb.ExtractConfig());
                Assert.Contains(message, errors.Single());
            }
        }

        [Fact]
        public void ConnectionPollFollowsTheBox()
        {
            using (var usb = new UsbController())
            {
                // While detached, the link reports not connected and commands give null. The
                // finally block reattaches so that later tests find the box.
                WinUsbManager.Detach();
                try
                {
                    Assert.False(usb.IsConnected);
                    Assert.Null(usb.GetFirmwareVersion());
                    Assert.Null(usb.GetConfigChecksum(100));
                }
                finally
                {
                    WinUsbManager.Attach();
                }
                Assert.True(usb.IsConnected);
                // The box sends "1.00" with a zero terminator, and the returned bytes decode to
                // exactly "1.00".
                Assert.Equal("1.00", System.Text.Encoding.ASCII.GetString(usb.GetFirmwareVersion()));
            }
        }
    }
}
