/*
 * Builds the command byte arrays sent to the chip. Each starts with a one-byte command id,
 * followed, depending on the command, by the device id, the memory address and 16-bit values in
 * BitConverter's byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrano.CanModule.Statics;
using Alrano.Utilities.ExtensionMethods;
using Alrano.WPF;

namespace Alrano.CanModule.IO
{
    public static class ChipCommand
    {
        public static byte[] GetMessageChecksum(ushort range)
        {
            // Checksum command 11 sends start 6 and length range minus 6. For example, range 100
            // gives the bytes of 6 then 94. A range below 6 wraps around in the ushort cast.
            return Append(
                Append(
                    AppendDeviceId(CreateList<byte>(11)),
                    BitConverter.GetBytes((ushort) 6)),
                BitConverter.GetBytes((ushort) (range - 6))).ToArray();
        }

        public static byte[] GetMessageErase()
        {
            // Erase command 10 carries no length, only the device id and memory address.
            return AppendMemoryAddress(AppendDeviceId(CreateList<byte>(10))).ToArray();
        }

        public static byte[] GetMessageRead(ushort amount)
        {
            return BuildReadWriteMessage(8, BitConverter.GetBytes(amount));
        }

        public static byte[] GetMessageFirmwareVersion()
        {
            return new byte[] {7};
        }

        public static byte[] GetMessageReset()
        {
            return new byte[] {5};
        }

        public static byte[] GetMessageWrite(ushort amount)
        {
            return BuildReadWriteMessage(9, BitConverter.GetBytes(amount));
        }

        private static IList<T> Append<T>(IList<T> current, IList<T> addition)
        {
            // Adds to the same list and returns it, which lets the builders chain calls on one
            // growing list.
            current.AddRange(addition);
            return current;
        }

        private static IList<byte> AppendDeviceId(IList<byte> current)
        {
            return Append(current, Statics.Chip.Settings.DEVICE_ID);
        }

        private static IList<byte> AppendMemoryAddress(IList<byte> current)
        {
            return Append(current, Statics.Chip.Settings.MEMORY_ADDRESS);
        }

        /// <summary>
        /// Read (8) and write (9) share one layout: command id, device id, memory address, then the
        /// byte count.
        /// </summary>
        private static byte[] BuildReadWriteMessage(byte commandId, byte[] amount)
        {
            return Append(AppendMemoryAddress(AppendDeviceId(CreateList(commandId))), amount).ToArray();
        }

        private static IList<T> CreateList<T>(T current)
        {
            return new List<T> {current};
        }
    }
}
