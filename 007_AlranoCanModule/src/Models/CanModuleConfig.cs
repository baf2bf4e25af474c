/*
 * Gathers the six tables of a CAN module configuration and flattens them into one byte image. The
 * header comes first, then the message, input, trip point and function tables as stored, then the
 * GUI table. CalculateChecksum runs a CRC-16 over that image.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Alrano.IO.Enums;
using Alrano.Utilities.Checksums;

using Alrano.WPF;

namespace Alrano.CanModule.Models
{
    public class CanModuleConfig
    {
        #region Properties

        public CanModuleHeader HeaderTable { get; set; }

        public Collection<byte> MessageTable { get; set; }

        public Collection<byte> InputTable { get; set; }

        public Collection<byte> TripPointTable { get; set; }

        public Collection<byte> FunctionTable { get; set; }

        public CanModuleGuiTable SoftwareGuiTable { get; set; }

        #endregion Properties



        #region Methods

        public Collection<byte> ToBytes()
        {
            var config = new List<byte>();
            config.AddRange(HeaderTable.Bytes(ByteOrder.Little));
            config.AddRange(MessageTable);
            config.AddRange(InputTable);
            config.AddRange(TripPointTable);
            config.AddRange(FunctionTable);
            config.AddRange(SoftwareGuiTable.Bytes(ByteOrder.Little));

            return new Collection<byte>(config);
        }

        /// <summary>
        /// The 6 equals Chip.Settings.CHECKSUM_OFFSET and the combined size of the header's first
        /// three fields, Signature, Checksum and Size, at two bytes each.
        /// </summary>
        public ushort CalculateChecksum()
        {
            //
            // We need to exlude the Checksum bytes in this calculation!
            // 
            return (ushort)CumulativeCrc16.CalculateCrc(ToBytes(), 6);
        }

        #endregion Methods
    }
}
