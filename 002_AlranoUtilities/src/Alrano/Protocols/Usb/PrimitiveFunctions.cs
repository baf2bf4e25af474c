using System;

namespace Alrano.Protocols.Usb
{
    /// <summary>
    /// Types of the HID primitives under CoreUsb.
    /// </summary>
    public static class PrimitiveFunctions
    {
        /// <summary>
        /// The attributes a HID device reports when it is opened.
        /// </summary>
        public struct HidAttributes
        {
            public Int32 Size { get; set; }

            public Int16 VendorId { get; set; }

            public Int16 ProductId { get; set; }

            public Int16 VersionNumber { get; set; }
        }
    }
}
