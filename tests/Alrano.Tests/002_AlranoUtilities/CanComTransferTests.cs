/*
 * Tests the USB transfer path and several utilities. The transfer tests drive
 * TellarelUsbCommunication against the static CoreUsb device: AttachDevice gives it an image,
 * DetachDevice removes it, and PacketEvent reports progress per packet, which lets a handler swap
 * the image while a read is under way. Because that state is static and shared, each test
 * unsubscribes its handler or reattaches a device in a finally block. The remaining tests cover
 * the CRC, hex checks, byte order of config values, value equality and S19 output.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Alrano.Protocols.Usb;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.Decompiler;
using Alrano.Utilities.USB;
using Xunit;

namespace Alrano.Tests.AlranoUtilities
{
    /// <summary>
    /// CanCom extract and transfer through TellarelUsbCommunication and the CoreUsb stand-in
    /// (static state: one class, run in order).
    /// </summary>
    public class CanComTransferTests
    {
        const short VendorId = 0x107C;
        const short ProductId = 16;

        /// <summary>
        /// Repeatable test bytes: byte i is seed + 7 * i, wrapping past 255, so Image(3, 1) is 1,
        /// 8, 15.
        /// </summary>
        static byte[] Image(int length, byte seed)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(seed + 7 * i)).ToArray();
        }

        [Fact]
        public void Crc16OfTheCheckString()
        {
            // The ASCII digits 1 to 9 are the usual CRC check input, and 0xBB3D is the check value
            // of the CRC-16/ARC variant.
            Assert.Equal(0xBB3D, CumulativeCrc16.CalculateCrc(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void TransferThenExtractGivesTheFileBack()
        {
            // Starts from an empty device image, so the image compared below comes from this
            // write.
            CoreUsb.AttachDevice(new byte[0]);
            var file = Image(21, 3);
            int lastPercent = 0;
            System.EventHandler<System.ComponentModel.ProgressChangedEventArgs> progress = (s, e) => lastPercent = e.ProgressPercentage;
            TellarelUsbCommunication.PacketEvent += progress;
            try
            {
                TellarelUsbCommunication.WriteDataFile(file, VendorId, ProductId);
                Assert.Equal(file, CoreUsb.Image);
                // The last progress report of a complete write is 100 percent.
                Assert.Equal(100, lastPercent);

                Assert.Equal(file, TellarelUsbCommunication.ReadDataFile(VendorId, ProductId));
            }
            finally
            {
                TellarelUsbCommunication.PacketEvent -= progress;
            }
        }

        [Fact]
        public void ExtractThatPassesOnTheThirdTryReturnsTheFile()
        {
            // The image changes while the first two tries read it (the device has the next packet
            // ready when the progress event comes), so their data miss the header checksum; the
            // third try reads a steady image.
            var first = Image(24, 1);
            var second = (byte[])first.Clone();
            // Flipping one byte makes the second image differ from the first only at index 20.
            second[20] ^= 0xFF;
            CoreUsb.AttachDevice(first);
            int packets = 0;
            System.EventHandler<System.ComponentModel.ProgressChangedEventArgs> swap = (s, e) =>
            {
                packets++;
                if (packets == 1) CoreUsb.AttachDevice(second);
                if (packets == 4) CoreUsb.AttachDevice(first);
            };
            TellarelUsbCommunication.PacketEvent += swap;
            try
            {
                Assert.Equal(first, TellarelUsbCommunication.ReadDataFile(VendorId, ProductId));
                // Nine events mean three tries of three: after event 1 try one reads the changed
                // image, after event 4 try two switches back, and try three (events 7 to 9) reads
                // the first image throughout.
                Assert.Equal(9, packets);
            }
            finally
            {
                TellarelUsbCommunication.PacketEvent -= swap;
            }
        }

        [Fact]
        public void NoInterfaceBoxFailsWithADeviceException()
        {
            CoreUsb.DetachDevice();
            try
            {
                // Reading and writing both fail with the same exception when no device is
                // attached.
                Assert.Throws<AlranoDeviceException>(() => TellarelUsbCommunication.ReadDataFile(VendorId, ProductId));
                Assert.Throws<AlranoDeviceException>(() => TellarelUsbCommunication.WriteDataFile(Image(8, 0), VendorId, ProductId));
            }
            finally
            {
                // Reattached in finally so later tests in this class find a device even if an
                // assertion fails.
                CoreUsb.AttachDevice(new byte[0]);
            }
        }

        [Theory]
        [InlineData("12aF", false)]
        [InlineData("12^4", true)]
        [InlineData("12G4", true)]
        public void HexCheck(string text, bool notHex)
        {
            // Upper- and lower-case hex letters pass; a '^' or a letter past F makes the text not
            // hex.
            Assert.Equal(notHex, text.IsNotHex());
        }

        [Fact]
        public void LittleEndianValueFromHexGivesItsBytesInStoredOrderUnlessForcedBigEndian()
        {
            var value = new ConfigValue("1234", true, 2);
            Assert.Equal(new byte[] { 0x12, 0x34 }, value.ToByteArray(false));
            Assert.Equal(new byte[] { 0x34, 0x12 }, value.ToByteArray(true));
            // Read little endian, 0x12 is the low byte and 0x34 the high: 0x34 * 256 + 0x12 =
            // 0x3412, and Field reads its two bytes the same way.
            Assert.Equal(0x3412, value.ValueInt32);
            Assert.Equal(0x3412, new Alrano.Utilities.Fields.Field("Delay", 2, true, 0x12, 0x34).AsInt32);
        }

        [Fact]
        public void ValuesBuiltFromTheSameBytesAreEqualAndHashAlike()
        {
            var value = new ConfigValue(new Collection<byte> { 0x12, 0x34 }, false, 2);
            var same = new ConfigValue(new Collection<byte> { 0x12, 0x34 }, false, 2);
            // Equality and the hash code come from the bytes, not from the instance.
            Assert.Equal(value, same);
            Assert.Equal(value.GetHashCode(), same.GetHashCode());
        }

        [Fact]
        public void S19RecordPast4096BytesHoldsTheBytesAtItsAddress()
        {
            // Byte i holds i >> 8, so every byte from 0x1000 to 0x101F is 0x10.
            var data = new Collection<byte>(Enumerable.Range(0, 0x1020).Select(i => (byte)(i >> 8)).ToList());
            Assert.True(Alrano.Utilities.GlobalFunctions.BuildToS19(data, 0x1020));
            // BuildToS19 replaces the collection's contents with the record text, read back here
            // as UTF-16.
            var lines = Encoding.Unicode.GetString(data.ToArray()).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            // With 32 data bytes per record, record 0x80 starts at 0x80 * 32 = 0x1000: S1, count
            // 0x23 (two address bytes, 32 data bytes, one checksum), address 1000, then 32 bytes
            // of 10.
            Assert.StartsWith("S1231000" + string.Concat(Enumerable.Repeat("10", 32)), lines[0x80]);
        }
    }
}
