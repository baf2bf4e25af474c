using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Alrano.TransferManagers.Properties;
using System.Globalization;

namespace Alrano.TransferManagers
{
    /// <summary>
    /// The exception that is thrown when a transfer times out.
    /// </summary>
    [Serializable]
    public sealed class TransferTimeoutException : DeviceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransferTimeoutException"/> class.
        /// </summary>
        public TransferTimeoutException()
            : this(String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferTimeoutException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public TransferTimeoutException(String message)
            : this(message, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferTimeoutException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">
        /// An instance of <see cref="Exception"/> that represents the exception that is the cause
        /// of the current exception. If <paramref name="inner"/> is not null, the current exception is raised in
        /// a catch block that handles the inner exception.
        /// </param>
        public TransferTimeoutException(String message, Exception inner)
            : base(string.IsNullOrEmpty(message) ? Resources.timeoutOccured : message, inner)
        {
            // -1 marks that there is no elapsed period, so Message returns the base text alone. An
            // ElapsedPeriod later set to -1 is treated the same way.
            ElapsedPeriod = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferTimeoutException"/> class
        /// with a reference to the elapsed time in milliseconds of when the exception occurred.
        /// </summary>
        /// <param name="elapsedPeriod">The elapsed period of the timeout in milliseconds.</param>
        public TransferTimeoutException(Int32 elapsedPeriod)
        {
            // No message is passed down here, so base.Message is the framework's default exception
            // text, and Message appends the timeout line to it.
            ElapsedPeriod = elapsedPeriod;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferTimeoutException"/> class.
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
        private TransferTimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The key must match the one written in GetObjectData, and the stored value must
            // convert to Int32.
            ElapsedPeriod = info.GetInt32("ElapsedPeriod");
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
            // Base fields are written first, then ElapsedPeriod under the key that the
            // serialization constructor reads back.
            base.GetObjectData(info, context);
            info.AddValue("ElapsedPeriod", ElapsedPeriod);
        }

        /// <summary>
        /// Gets the elapsed time of the period in which the exception occurred.
        /// </summary>
        public Int32 ElapsedPeriod { get; internal set; }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        public override string Message
        {
            get
            {
                var message = base.Message;
                // Only the marker skips the timeout line. A period of 0 or any other negative
                // value is still printed.
                if (ElapsedPeriod == -1)
                {
                    return message;
                }

                // D2 pads to at least two digits: 5 gives "05", 1500 gives "1500" and -5 gives
                // "-05".
                string exceptionMessage = string.Format(CultureInfo.CurrentCulture, Resources.readTimeout, ElapsedPeriod.ToString("D2", CultureInfo.CurrentCulture));
                // An empty base message leaves only the timeout line; otherwise the two are joined
                // with a newline.
                return String.IsNullOrEmpty(message) ? exceptionMessage : message + System.Environment.NewLine + exceptionMessage;
            }
        }
    }
}
