using System;
#if !PocketPC
using System.Runtime.Serialization;
using System.Windows;
#endif


namespace Alrano.Utilities
{
#if !PocketPC
    [Serializable()]
#endif
    /// <summary>
    /// General class for handling application exceptions.
    /// </summary>
    public class AlranoApplicationException : Exception
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public AlranoApplicationException() : base() { }
        /// <summary>
        /// Initializes an instance using a message that describes the exception.
        /// </summary>
        /// <param name="message"></param>
        public AlranoApplicationException(string message) : base(message) { }
        /// <summary>
        /// Initializies an instance using a message and information about the originating exception.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public AlranoApplicationException(string message, Exception innerException) : base(message, innerException) { }

#if !PocketPC
        /// <summary>
        /// Deserializes an instance.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected AlranoApplicationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
#endif
    }
}
