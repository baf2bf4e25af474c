/*
 * Converts a CanModuleGuiTable to and from bytes. One overload builds it from a vehicle id and the
 * eight user-chosen input slots, and the other reads it back from a byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrano.CanModule.Models;
using Alrano.Utilities.Helpers;

namespace Alrano.CanModule.Factories
{
    public static class CanModuleGuiTableFactory
    {
        public static CanModuleGuiTable Build(Guid uuid, IList<CanSignal> userInputs)
        {
            if (userInputs == null)
            {
                throw new ArgumentNullException("userInputs");
            }
            // Exactly eight slots are required. Null entries are kept as empty slots rather than
            // removed, so each slot keeps its position.
            if (8 != userInputs.Count)
            {
                throw new ArgumentOutOfRangeException("userInputs");
            }
            var unsetId = Enumerable.Repeat((byte) 0xff, 2).ToArray();
            // Each of the eight slots stores its two-byte AlranoId, with 0xFFFF for empty slots,
            // giving 16 bytes in all.
            return new CanModuleGuiTable
            {
                VehicleUuid = uuid,
                InputSignals =
                    userInputs.SelectMany(i => i != null && i.AlranoId != null ? i.AlranoId : unsetId).ToArray()
            };
        }

        public static CanModuleGuiTable Build(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            // 33 bytes covers byte 0, which is skipped, the 16-byte Guid at offsets 1 to 16, and
            // 16 bytes of input ids at 17 to 32. Any further bytes are ignored.
            if (bytes.Length < 33)
            {
                throw new ArgumentOutOfRangeException("bytes");
            }
            return new CanModuleGuiTable
            {
                VehicleUuid = new Guid(bytes.GetSubArray(1, 16)),
                InputSignals = bytes.GetSubArray(17, 16)
            };
        }
    }
}
