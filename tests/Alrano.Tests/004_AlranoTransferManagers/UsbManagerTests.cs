/*
 * Checks UsbManager three ways. A configuration is written, queried and read back, an unknown
 * device id throws, and the HID information text lists attached devices. Attach and Detach change
 * the static set of detected devices, so the last test detaches in finally to leave that set as it
 * found it.
 */
using System.Collections.Generic;
using Alrano.TransferManagers;
using Alrano.TransferManagers.Usb;
using Xunit;

namespace Alrano.Tests.TransferManagers
{
    // Calls UsbManager as Cantrol's and Sapphire's Model/AsynchronousCommunication do.
    public class UsbManagerTests
    {
        [Fact]
        public void ConfigurationWrittenIsQueriedAndReadBack()
        {
            // QueryProductId: the first detected device.
            short productId = new List<UsbDevice>(UsbManager.DetectAlranoHids())[0].ProductId;
            // Header: signature 01 40, checksum 0x1234, size 10 (little-endian), then data.
            var table = new byte[] { 0x01, 0x40, 0x34, 0x12, 0x0A, 0x00, 1, 2, 3, 4 };
            using (var usbManager = new UsbManager())
            {
                Assert.True(usbManager.WriteConfigurationFile(productId, table, true));

                var info = usbManager.QueryConfigurationInfo(productId);
                // Taking the query result by byte, the checksum sits little-endian at 5 and 6, and
                // the size at 7 and 8.
                Assert.NotEqual(0, info[2]);
                // Bytes 0x34, 0x12 of the table's header come back as 0x1234.
                Assert.Equal(0x1234, info[5] + (info[6] << 8));
                Assert.Equal(10, info[7] + (info[8] << 8));
                Assert.Equal(table, usbManager.ReadConfigurationFile(productId));
            }
        }

        [Fact]
        public void UnknownDeviceThrowsDeviceNotFoundWithItsId()
        {
            using (var usbManager = new UsbManager())
            {
                // No device with id 0x63 is attached, so the query throws.
                var exception = Assert.Throws<DeviceNotFoundException>(() => usbManager.QueryFlashPatternTableInfo(0x63));
                Assert.Equal(0x63, exception.DeviceId);
                // The message gives the id in hex with a 0x prefix.
                Assert.Contains("Device Id: 0x63.", exception.Message);
            }
        }

        [Fact]
        public void HidInformationListsEachAttachedDevice()
        {
            UsbManager.Attach(0x1C, "01228B test head");
            try
            {
                var information = UsbManager.DetectAlranoHidInformation();
                // Vendor and product ids are written as four hex digits, so product 0x1C appears
                // as 001C.
                Assert.Contains("Vendor (107C)", information);
                Assert.Contains("Product (001C)", information);
                Assert.Contains("Product: 01228B test head", information);
            }
            finally
            {
                UsbManager.Detach(0x1C);
            }
            // Once detached, the device leaves no line in the text.
            Assert.DoesNotContain("001C", UsbManager.DetectAlranoHidInformation());
        }
    }
}
