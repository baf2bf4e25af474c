using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Alrano.TransferManagers.Properties;
using System.Globalization;
using System.Security.Permissions;
namespace Alrano.TransferManagers.Usb
{
    /// <summary>
    /// Represents the topmost structuring of Alrano USB human input device attributes.
    /// </summary>
    public class UsbDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UsbDevice"/> class.
        /// </summary>
        public UsbDevice()
        {
            // The strings start non-null because HidInformation calls ToString on Manufacturer,
            // Product and SerialNumber. Assigning null through an internal setter would make that
            // getter throw.
            Manufacturer = string.Empty;
            Product = "Unknown USB Device";
            SerialNumber = string.Empty;
            Size = 0;
            VendorId = 0;
            // Find matches on DevicePath alone, so an instance left at this empty path only
            // matches a detected device whose path is also empty.
            DevicePath = string.Empty;
            ProductId = 0;
            VersionNumber = 0;
        }

        /// <summary>
        /// Gets all human input information about the device.
        /// </summary>
        public String HidInformation
        {
            get
            {
                var sb = new StringBuilder();
                // X4 prints at least four hex digits: VendorId 0x4D8 gives "04D8", and a negative
                // Int16 prints its 16-bit pattern, so -1 gives "FFFF".
                sb.AppendLine(String.Format(CultureInfo.CurrentCulture, Resources.vendorStrAndData, VendorId.ToString("X4", CultureInfo.CurrentCulture)));
                sb.AppendLine(String.Format(CultureInfo.CurrentCulture, Resources.productStrAndData, ProductId.ToString("X4", CultureInfo.CurrentCulture)));
                sb.AppendLine(String.Format(CultureInfo.CurrentCulture, Resources.versionStrAndData, VersionNumber.ToString("X4", CultureInfo.CurrentCulture)));
                // Size is an Int32, so 64 prints as "0040" and a negative Size prints eight hex
                // digits.
                sb.AppendLine(String.Format(CultureInfo.CurrentCulture, Resources.sizeStrAndData, Size.ToString("X4", CultureInfo.CurrentCulture)));
                sb.AppendLine(String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Resources.manufacturerStr, Manufacturer.ToString(CultureInfo.CurrentCulture)));
                sb.AppendLine(String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Resources.productStr, Product.ToString(CultureInfo.CurrentCulture)));
                sb.AppendLine(String.Format(CultureInfo.CurrentCulture, "{0}: {1}", Resources.serialNumberStr, SerialNumber.ToString(CultureInfo.CurrentCulture)));
                sb.AppendLine(Resources.divider);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the usb device attributes manufacturer.
        /// </summary>
        public String Manufacturer { get; internal set; }

        /// <summary>
        /// Gets the usb device's path.
        /// </summary>
        internal String DevicePath { get; set; }

        /// <summary>
        /// Gets the usb device attributes associated product.
        /// </summary>
        public String Product { get; internal set; }

        /// <summary>
        /// Gets the usb device attributes associated product id.
        /// </summary>
        public Int16 ProductId { get; internal set; }

        /// <summary>
        /// Gets the usb device attributes associated serial number.
        /// </summary>
        public String SerialNumber { get; internal set; }

        /// <summary>
        /// Gets the usb device attributes associated size.
        /// </summary>
        public Int32 Size { get; internal set; }

        /// <summary>
        /// Gets the usb device attributes associated vendor id.
        /// </summary>
        public Int16 VendorId { get; internal set; }

        /// <summary>
        /// Gets the usb device attributes associated version number.
        /// </summary>
        public Int16 VersionNumber { get; internal set; }

        /// <summary>
        /// Detects whether the Alrano USB Human Input device is attached to the machine and returns the matching device.
        /// </summary>
        /// <returns>Returns a <see cref="UsbDevice"/> if its ids are matched; otherwise, returns null.</returns>
        /// <exception cref="DeviceNotFoundException">Thrown when the device was not found.</exception>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.ControlThread)]
        public UsbDevice Find()
        {
            UsbDevice usbDevice;
            // The results are copied into a List so that List.Find can be used below.
            var deviceCollection = new List<UsbDevice>(UsbManager.DetectAlranoHids());

            try
            {
                // Compares DevicePath by exact string equality. The first match wins, and null is
                // returned when none match.
                usbDevice = deviceCollection.Find(device => device.DevicePath == DevicePath);
            }
            catch (ArgumentNullException uae)
            {
                // Setting DeviceId after construction replaces the 255 marker, so Message includes
                // the id line unless ProductId is 255.
                var exception = new DeviceNotFoundException(uae.Message, uae.InnerException) { DeviceId = ProductId };
                throw exception;
            }

            return usbDevice;
        }
    }
}
