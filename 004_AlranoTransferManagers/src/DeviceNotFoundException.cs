using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Alrano.TransferManagers.Properties;

namespace Alrano.TransferManagers
{
    /// <summary>
    /// The exception that is thrown when the specified device is not found.
    /// </summary>
    [Serializable]
    public sealed class DeviceNotFoundException : DeviceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotFoundException"/> class.
        /// </summary>
        public DeviceNotFoundException()
            : this(String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public DeviceNotFoundException(String message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the device that was not found.</param>
        /// <param name="inner">
        /// The <see cref="Exception"/> (in VB, <i>Exception</i>) instance that caused the current exception.
        /// </param>
        public DeviceNotFoundException(String message, Exception inner)
            : base(String.IsNullOrEmpty(message) ? Resources.deviceNotFound : message, inner)
        {
            // Byte.MaxValue (255) marks that there is no device id, so Message returns the base
            // text alone. A real device id of 0x00FF is read the same way.
            DeviceId = Byte.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotFoundException"/> class
        /// with a reference to the device that was not found.
        /// </summary>
        /// <param name="deviceId">The id of the device that couldn't be found.</param>
        public DeviceNotFoundException(Int16 deviceId)
        {
            // No message is passed down here, so base.Message is the framework's default exception
            // text, and Message appends the device id line to it.
            DeviceId = deviceId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotFoundException"/> class.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the device that was not found.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains the contextual information about the source or destination.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="info" /> parameter is null or <see cref="Exception.HResult">Exception.HResult</see>
        /// is zero (0).
        /// </exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="Exception.HResult">Exception.HResult</see>
        /// is zero (0).
        /// </exception>
        private DeviceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The key must match the one written in GetObjectData, and the stored value must
            // convert to Int16.
            DeviceId = info.GetInt16("DeviceId");
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo"/> with information
        /// about the exception.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being
        /// thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="info" /> parameter is null.
        /// </exception>
        /// <security action="LinkDemand" permset="SecurityPermission">
        /// Requires serialization permission to control the exception transfer through a serialized stream.
        /// </security>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Base fields are written first, then DeviceId under the key that the serialization
            // constructor reads back.
            base.GetObjectData(info, context);
            info.AddValue("DeviceId", DeviceId);
        }

        /// <summary>
        /// Gets or sets the device id that wasn't found on the USB interface.
        /// </summary>
        public short DeviceId { get; internal set; }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        public override string Message
        {
            get
            {
                var message = base.Message;
                // Only the marker value skips the device id line. Any other id, including 0, is
                // printed.
                if (DeviceId == Byte.MaxValue)
                {
                    return message;
                }

                // X2 gives at least two hex digits: DeviceId 10 becomes "0A" and 0x123 stays
                // "123". A negative id prints its 16-bit pattern, so -1 becomes "FFFF".
                var exceptionMessage = string.Format(CultureInfo.CurrentCulture, Resources.deviceNotFoundDeviceId, DeviceId.ToString("X2", CultureInfo.CurrentCulture));
                // An empty base message leaves only the device id line; otherwise the two are
                // joined with a newline.
                return String.IsNullOrEmpty(message) ? exceptionMessage : message + System.Environment.NewLine + exceptionMessage;
            }
        }
    }
}
