using System;

namespace Alrano.TransferManagers
{
    /// <summary>
    /// Provides data for the PacketTransmit event.
    /// </summary>
    public class PacketTransmitEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PacketTransmitEventArgs"/> class.
        /// </summary>
        public PacketTransmitEventArgs()
        { }

        /// <summary>
        /// Gets or sets a message associated with the event.
        /// </summary>
        public string Message { get; set; }
    }
}
