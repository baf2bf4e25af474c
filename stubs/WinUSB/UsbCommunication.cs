// Stand-in for the CAN module box over WinUSB (Alrano.Comm.WinUSB): the link to the box that WinUsbManager keeps;
// it connects while the box is attached and hands each command frame to it.
using System;

namespace Alrano.Comm.WinUSB
{
    /// <summary>
    /// A WinUSB link to the box with the given device interface Guid.
    /// </summary>
    public class UsbCommunication
    {
        private bool connected;

        public UsbCommunication(Guid deviceInterfaceGuid)
        {
        }

        /// <summary>
        /// Detaching the box drops the link; Connect opens it again.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (!WinUsbManager.IsAttached)
                    connected = false;
                return connected;
            }
        }

        public bool Connect()
        {
            connected = WinUsbManager.IsAttached;
            return connected;
        }

        public void Disconnect()
        {
            connected = false;
        }

        /// <summary>
        /// Sends a command frame and returns the box's reply, or null when not connected.
        /// </summary>
        public byte[] Send(byte[] data, int timeout)
        {
            return IsConnected ? WinUsbManager.Answer(data) : null;
        }
    }
}
