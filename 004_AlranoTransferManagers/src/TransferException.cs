using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Alrano.TransferManagers
{
    /// <summary>
    /// The exception that is thrown when a transfer error occurs.
    /// </summary>
    [Serializable]
    public sealed class TransferException : DeviceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransferException"/> class.
        /// </summary>
        public TransferException()
            : this(String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public TransferException(String message)
            : this(message, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">
        /// An instance of <see cref="Exception"/> that represents the exception that is the cause
        /// of the current exception. If <paramref name="inner"/> is not null, the current exception is raised in
        /// a catch block that handles the inner exception.
        /// </param>
        public TransferException(String message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferException"/> class.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being
        /// thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="info" /> parameter is null or <see cref="Exception.HResult">Exception.HResult</see>
        /// is zero (0).
        /// </exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="Exception.HResult">Exception.HResult</see>
        /// is zero (0).
        /// </exception>
        private TransferException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
