// Stand-in for the CAN module box over WinUSB (Alrano.Comm.WinUSB): the box is not here, so one box, attached
// at start with an erased flash, keeps its configuration image in memory and answers the command frames of
// Alrano.CanModule's ChipCommand (reset, version, read, write, erase, checksum) from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alrano.Utilities.Checksums;

namespace Alrano.Comm.WinUSB
{
    /// <summary>
    /// The WinUSB box: attach or detach it, and read the configuration image its flash holds.
    /// </summary>
    public static class WinUsbManager
    {
        private const byte ErasedByte = 0xFF;
        private const byte ResponseId = 0x80;
        private const byte ResponseOk = 0x00;
        private const byte ResponseInvalidId = 0xFF;

        private static readonly List<byte> Flash = new List<byte>();

        public static bool IsAttached { get; private set; } = true;

        /// <summary>
        /// The firmware version the box reports.
        /// </summary>
        public static string FirmwareVersion { get; set; } = "1.00";

        /// <summary>
        /// The written part of the flash; empty after an erase.
        /// </summary>
        public static byte[] Image => Flash.ToArray();

        public static void Attach()
        {
            IsAttached = true;
        }

        public static void Detach()
        {
            IsAttached = false;
        }

        /// <summary>
        /// Answers one command frame: command id, then its fields (device id 2 bytes, address 4, lengths 2, all
        /// little-endian). The reply echoes the id with 0x80 set, a status byte, the payload length and the payload.
        /// </summary>
        internal static byte[] Answer(byte[] frame)
        {
            byte command = frame[0];
            switch (command)
            {
                case 5: // reset
                    return Reply(command, new byte[0]);
                case 7: // version, zero terminated
                    return Reply(command, Encoding.ASCII.GetBytes(FirmwareVersion + "\0"));
                case 8: // read: device id, address, amount
                    return Reply(command, ReadFlash((int)BitConverter.ToUInt32(frame, 3), BitConverter.ToUInt16(frame, 7)));
                case 9: // write: device id, address, amount, data
                    var data = frame.Skip(9).Take(BitConverter.ToUInt16(frame, 7)).ToArray();
                    WriteFlash((int)BitConverter.ToUInt32(frame, 3), data);
                    return Reply(command, BitConverter.GetBytes((ushort)data.Length));
                case 10: // erase: device id, address
                    Flash.Clear();
                    return Reply(command, new byte[0]);
                case 11: // checksum: device id, start, length
                    var range = ReadFlash(BitConverter.ToUInt16(frame, 3), BitConverter.ToUInt16(frame, 5));
                    return Reply(command, BitConverter.GetBytes((ushort)CumulativeCrc16.CalculateCrc(range)));
                default:
                    return new byte[] { (byte)(ResponseId | command), ResponseInvalidId, 0, 0 };
            }
        }

        private static byte[] ReadFlash(int address, int amount)
        {
            return Enumerable.Range(address, amount).Select(i => i < Flash.Count ? Flash[i] : ErasedByte).ToArray();
        }

        private static void WriteFlash(int address, byte[] data)
        {
            while (Flash.Count < address + data.Length)
                Flash.Add(ErasedByte);
            for (int i = 0; i < data.Length; i++)
                Flash[address + i] = data[i];
        }

        private static byte[] Reply(byte command, byte[] payload)
        {
            return new byte[] { (byte)(ResponseId | command), ResponseOk }
                .Concat(BitConverter.GetBytes((ushort)payload.Length))
                .Concat(payload)
                .ToArray();
        }
    }
}
