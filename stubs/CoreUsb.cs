// Stand-in for Alrano.Protocols.Usb.CoreUsb, the HID link to the CanCom interface box (not in the tree).
// It keeps the device's file image in memory and answers TellarelUsbCommunication's 9-byte reports from it.
using System;
using System.Collections.Generic;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.USB;

namespace Alrano.Protocols.Usb
{
    public class CoreUsb
    {
        const short DeviceVendorId = 0x107C;
        const short DeviceProductId = 16;

        static bool attached = true;
        static byte[] image = new byte[0];

        bool connected;
        byte[] reply;
        int readPosition;
        List<byte> received;
        int writeCrc;
        int writeLength;

        /// <summary>
        /// Attaches a device holding the given file image.
        /// </summary>
        public static void AttachDevice(byte[] fileImage)
        {
            image = fileImage ?? new byte[0];
            attached = true;
        }

        /// <summary>
        /// Removes the device; a later Connect fails.
        /// </summary>
        public static void DetachDevice()
        {
            attached = false;
        }

        /// <summary>
        /// The file image the device holds.
        /// </summary>
        public static byte[] Image
        {
            get { return image; }
        }

        public PrimitiveFunctions.HidAttributes DeviceAttributes { get; private set; }

        public void Connect(short vendorId, short productId)
        {
            if (!attached || vendorId != DeviceVendorId || productId != DeviceProductId)
                throw new AlranoDeviceException("No CanCom interface box is connected.");

            connected = true;
            reply = null;
            received = null;
            DeviceAttributes = new PrimitiveFunctions.HidAttributes { Size = 9, VendorId = vendorId, ProductId = productId };
        }

        public void Disconnect()
        {
            connected = false;
            reply = null;
            received = null;
        }

        public void WriteData(byte[] report)
        {
            if (!connected)
                throw new AlranoDeviceException("The CanCom interface box is not connected.");

            if (received != null)
            {
                ReceivePacket(report);
                return;
            }

            switch (report[1])
            {
                case 0x10:
                    writeCrc = (report[2] << 8) + report[3];
                    writeLength = report[4] + (report[5] << 8);
                    received = new List<byte>();
                    reply = Report(0x11, 0x01);
                    break;
                case 0x20:
                    if (report[2] == 0x00 && report[3] == 0x00 && report[4] == 0x00)
                    {
                        // Initial (or a failed read's status): the header with checksum and size.
                        var crc = CumulativeCrc16.CalculateCrc(image, 6);
                        reply = Report(0x21, (byte)crc, (byte)(crc >> 8), (byte)image.Length, (byte)(image.Length >> 8));
                    }
                    else if (report[3] == 0x01 && report[4] == 0x01)
                    {
                        readPosition = 0;
                        reply = DataPacket();
                    }
                    else if (report[4] == 0x01)
                    {
                        readPosition += 8;
                        reply = DataPacket();
                    }
                    else
                    {
                        reply = null;
                    }
                    break;
                default:
                    reply = null;
                    break;
            }
        }

        public byte[] ReadData()
        {
            if (!connected || reply == null)
                throw new DeviceIOException("The CanCom interface box did not answer.");

            var result = reply;
            reply = null;
            return result;
        }

        void ReceivePacket(byte[] report)
        {
            for (int i = 1; i <= 8 && received.Count < writeLength; i++)
                received.Add(report[i]);

            byte status = 0;
            if (received.Count == writeLength)
            {
                var data = received.ToArray();
                received = null;
                if (CumulativeCrc16.CalculateCrc(data) == writeCrc)
                {
                    image = data;
                    status = 1;
                }
            }
            reply = Report(0x11, status, 0x01);
        }

        byte[] DataPacket()
        {
            var packet = new byte[9];
            for (int i = 0; i < 8 && readPosition + i < image.Length; i++)
                packet[i + 1] = image[readPosition + i];
            return packet;
        }

        static byte[] Report(params byte[] bytes)
        {
            var report = new byte[9];
            bytes.CopyTo(report, 1);
            return report;
        }
    }
}
