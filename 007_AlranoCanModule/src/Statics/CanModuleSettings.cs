/*
 * Collects the constants for CAN module sizes, defaults and identifiers used across the models and
 * the view model.
 */
using System;

namespace Alrano.CanModule.Statics
{
    public static class CanModuleSettings
    {
        public const string Baud0 = "6";
        public const string Baud1 = "0";
        public const string BytecodeExecutionLimit = "0";
        public const string ConnectionTimeout = "5000"; // <-- In Milliseconds
        public const UInt16 HeaderSignature = 0x0100;
        public const UInt16 HeaderSize = 23;
        public const byte Reserved = 0xFF;
        public const int MessageIdSize = 4;
        public const int MessageFlagSize = 2;
        /// <summary>
        /// 4 ID bytes + 2 flag bytes = 6, the exact length that CanMessage.SetMessage accepts.
        /// </summary>
        public const int MessageSize = MessageIdSize + MessageFlagSize;

        public const int SignalEntrySize = 13;
        public const int TripPointEntrySize = 3;

        public const byte GuiNull = 0xFF;
        public const int GuiTableInputIdOffset = 17;
        /// <summary>
        /// 1 version byte + 16 UUID bytes + 16 input bytes, in the order CanModuleGuiTable.Bytes
        /// writes them.
        /// </summary>
        public const int GuiTableLength = 33;
        public const int GuiTableUuidOffset = 1;
        public const byte GuiVersion = 1;

        public const int GuiSize = 17;

        public const int CanInputMax = 8;

        /// <summary>
        /// The view model reads this as whole seconds for its connection poll timer.
        /// </summary>
        public const int UsbPolling = 1;

        public const string CanInputName = "Can";
        public const string CanInputAbbreviation = "CAN";

        public static readonly byte[] InputIds = new byte[] { 31, 42, 43, 44, 45, 46, 47, 48 };
    }
}
