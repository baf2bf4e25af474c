// Stand-in for the Cantrol / CenCom Sapphire USB HID link (Alrano.TransferManagers.Usb.UsbManager): its wire
// protocol is not in the tree, so each attached device keeps its configuration file and flash pattern table in memory.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Alrano.TransferManagers.Properties;

namespace Alrano.TransferManagers.Usb
{
    /// <summary>
    /// Detects the attached Alrano USB human input devices and reads, writes and queries their stored files.
    /// </summary>
    public sealed class UsbManager : IDisposable
    {
        private const Int16 AlranoVendorId = 0x107C;
        private const Int32 PacketSize = 64;
        private const Byte ConfigurationInfo = 1;
        private const Byte FlashPatternTableInfo = 2;

        private static readonly Object Sync = new Object();
        private static readonly List<Device> Devices = new List<Device>();

        static UsbManager()
        {
            // One device is attached at start: a Generation 2 arm under Cantrol, the CenCom Sapphire otherwise.
            if (Assembly.GetEntryAssembly()?.GetName().Name == "Alrano.Cantrol")
                Attach(21, "Cantrol");
            else
                Attach(20, "CenCom Sapphire");
        }

        /// <summary>
        /// Reports the progress of a read or write in percent.
        /// </summary>
        public static event EventHandler<ProgressChangedEventArgs> ProgressChangedEvent;

        /// <summary>
        /// Reports each packet sent or received.
        /// </summary>
        public static event EventHandler<PacketTransmitEventArgs> PacketTransmitEvent;

        /// <summary>
        /// Returns the attached Alrano devices.
        /// </summary>
        public static IEnumerable<UsbDevice> DetectAlranoHids()
        {
            lock (Sync)
                return Devices.Select(device => device.UsbDevice).ToList();
        }

        /// <summary>
        /// Returns the human input information of every attached device; empty when none is attached.
        /// </summary>
        public static String DetectAlranoHidInformation()
        {
            return String.Concat(DetectAlranoHids().Select(device => device.HidInformation));
        }

        /// <summary>
        /// Attaches a device with an empty image.
        /// </summary>
        public static UsbDevice Attach(Int16 productId, String product)
        {
            var device = new Device();
            device.UsbDevice.VendorId = AlranoVendorId;
            device.UsbDevice.ProductId = productId;
            device.UsbDevice.VersionNumber = 0x0100;
            device.UsbDevice.Size = 12;
            device.UsbDevice.Manufacturer = "Alrano";
            device.UsbDevice.Product = product;
            device.UsbDevice.DevicePath = String.Format(CultureInfo.InvariantCulture, @"\\?\hid#vid_107c&pid_{0:x4}", productId);
            lock (Sync)
                Devices.Add(device);
            return device.UsbDevice;
        }

        /// <summary>
        /// Detaches the devices with the product id.
        /// </summary>
        public static void Detach(Int16 productId)
        {
            lock (Sync)
                Devices.RemoveAll(device => device.UsbDevice.ProductId == productId);
        }

        /// <summary>
        /// Returns a copy of the configuration file or flash pattern table stored in the device.
        /// </summary>
        public static Byte[] GetImage(Int16 productId, Boolean flashPatternTable)
        {
            lock (Sync)
            {
                var device = Find(productId);
                return (Byte[])(flashPatternTable ? device.FlashPatternTable : device.Configuration).Clone();
            }
        }

        /// <summary>
        /// Byte 2 is 0 and the software version follows in ASCII from byte 3.
        /// </summary>
        public Byte[] QuerySoftwareVersion(Int16 productId)
        {
            lock (Sync)
                Find(productId);
            var text = System.Text.Encoding.ASCII.GetBytes("1.00");
            var reply = new Byte[3 + text.Length];
            reply[0] = (Byte)productId;
            reply[1] = (Byte)(reply.Length - 2);
            text.CopyTo(reply, 3);
            return reply;
        }

        /// <summary>
        /// Replies the header of the stored configuration file: signature at 3-4, checksum at 5-6, size at 7-8.
        /// </summary>
        public Byte[] QueryConfigurationInfo(Int16 productId)
        {
            lock (Sync)
                return Info(productId, ConfigurationInfo, Find(productId).Configuration);
        }

        /// <summary>
        /// Replies the header of the stored flash pattern table: signature at 3-4, checksum at 5-6, size at 7-8.
        /// </summary>
        public Byte[] QueryFlashPatternTableInfo(Int16 productId)
        {
            lock (Sync)
                return Info(productId, FlashPatternTableInfo, Find(productId).FlashPatternTable);
        }

        public Byte[] ReadConfigurationFile(Int16 productId)
        {
            Byte[] data;
            lock (Sync)
                data = Find(productId).Configuration;
            return Transfer(data, Resources.readPacketDescriptionAndData);
        }

        public Byte[] ReadFlashPatternTable(Int16 productId)
        {
            Byte[] data;
            lock (Sync)
                data = Find(productId).FlashPatternTable;
            return Transfer(data, Resources.readPacketDescriptionAndData);
        }

        /// <summary>
        /// Stores the configuration file in the device; performReset has nothing to restart here.
        /// </summary>
        public Boolean WriteConfigurationFile(Int16 productId, Byte[] data, Boolean performReset)
        {
            lock (Sync)
                Find(productId);
            var stored = Transfer(data, Resources.writePacketDescriptionAndData);
            lock (Sync)
                Find(productId).Configuration = stored;
            return true;
        }

        /// <summary>
        /// Stores the flash pattern table in the device.
        /// </summary>
        public Boolean WriteFlashPatternTable(Int16 productId, Byte[] data, Boolean performReset)
        {
            lock (Sync)
                Find(productId);
            var stored = Transfer(data, Resources.writePacketDescriptionAndData);
            lock (Sync)
                Find(productId).FlashPatternTable = stored;
            return true;
        }

        /// <summary>
        /// Nothing is held open between calls.
        /// </summary>
        public void Dispose()
        {
        }

        private static Device Find(Int16 productId)
        {
            var device = Devices.Find(d => d.UsbDevice.ProductId == productId);
            if (device == null)
                throw new DeviceNotFoundException(productId);
            return device;
        }

        private static Byte[] Info(Int16 productId, Byte kind, Byte[] stored)
        {
            var reply = new Byte[9];
            reply[0] = (Byte)productId;
            reply[1] = (Byte)(reply.Length - 2);
            reply[2] = kind;
            Array.Copy(stored, 0, reply, 3, Math.Min(6, stored.Length));
            return reply;
        }

        /// <summary>
        /// Passes the data packet by packet, raising the packet and progress events, and returns a copy.
        /// </summary>
        private static Byte[] Transfer(Byte[] data, String description)
        {
            if (data == null || data.Length == 0)
                throw new TransferException(Resources.nullByteArrayMessage);

            for (Int32 offset = 0; offset < data.Length; offset += PacketSize)
            {
                var count = Math.Min(PacketSize, data.Length - offset);
                PacketTransmitEvent?.Invoke(null, new PacketTransmitEventArgs { Message = String.Format(CultureInfo.CurrentCulture, description, Environment.NewLine, BitConverter.ToString(data, offset, count)) });
                ProgressChangedEvent?.Invoke(null, new ProgressChangedEventArgs((offset + count) * 100 / data.Length, null));
            }
            return (Byte[])data.Clone();
        }

        private sealed class Device
        {
            public readonly UsbDevice UsbDevice = new UsbDevice();
            public Byte[] Configuration = new Byte[0];
            public Byte[] FlashPatternTable = new Byte[0];
        }
    }
}
