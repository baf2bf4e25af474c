using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

namespace Alrano.TransferManagers
{
    /// <summary>
    /// The base exception class for the exceptions invloved with communicating with Alrano USB Human Input devices (HID).
    /// </summary>
    [Serializable]
    public abstract class DeviceException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceException"/> class.
        /// </summary>
        internal DeviceException()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DeviceException(String message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">
        /// An instance of <see cref="Exception"/> that represents the exception that is the cause
        /// of the current exception. If <paramref name="inner"/> is not null, the current exception is raised in
        /// a catch block that handles the inner exception.
        /// </param>
        internal DeviceException(String message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceException"/> class.
        /// The constructor is called during deserialization to reconstitute the exception object transmitted over a
        /// stream.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        protected internal DeviceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
