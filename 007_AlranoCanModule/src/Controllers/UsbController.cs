/*
 * Reads, verifies and writes a CAN module's configuration over USB, and queries its firmware
 * version and a checksum. Each public operation first makes sure the device is connected,
 * connecting on demand, then sends a command frame through the USB manager and checks the reply. A
 * good reply echoes the command id with the high bit set in byte 0, has a zero status in byte 1
 * and a payload length in bytes 2–3, with the payload itself starting at byte 4. Failures raise
 * CommunicationError and return null or false; exceptions are thrown only for null or too-short
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alrano.CanModule.Factories;
using Alrano.CanModule.IO;
using Alrano.CanModule.Localization;
using Alrano.CanModule.Models;
using Alrano.Comm.WinUSB;
using Alrano.Core.Model;
using Alrano.Utilities.ExtensionMethods;
using Alrano.Utilities.Helpers;
using Alrano.WPF;

namespace Alrano.CanModule.Controllers
{
    public class UsbController : IDisposable
    {
        public event EventHandler<StatusTextEventArgs> CommunicationError;
        /// <summary>
        /// Not a passive check: if the manager exists but is not connected, this attempts a
        /// connection.
        /// </summary>
        public bool IsConnected => UsbVerifyDevice(_usbMgr);

        public byte[] GetConfigChecksum(ushort length)
        {
            if (!UsbVerifyDevice(_usbMgr))
                return null;

            return UsbChecksum(length);
        }

        public byte[] GetFirmwareVersion()
        {
            if (!UsbVerifyDevice(_usbMgr))
                return null;

            return UsbFirmwareVersion();
        }

        public CanModuleConfig ExtractConfig()
        {
            if (!UsbVerifyDevice(_usbMgr))
            {
                ThrowCommunicationError(UserMessages.UsbErrorConnection);
                return null;
            }

            // The 23-byte header is read first because its Size tells how many bytes the full
            // configuration read must fetch.
            var header = ReadConfigHeaderFromUsb();
            if (header == null)
            {
                ThrowCommunicationError(UserMessages.CanModuleErrorConfig);
                return null;
            }

            var config = ReadConfigFromUsb(header.Size);
            if (config == null)
            {
                ThrowCommunicationError(UserMessages.CanModuleErrorConfig);
                return null;
            }

            // Recomputes the checksum from the parsed data and rejects the configuration if it
            // differs from the value stored in its header.
            if (config.HeaderTable.Checksum != config.CalculateChecksum())
            {
                ThrowCommunicationError(UserMessages.CanModuleErrorChecksum);
                return null;
            }

            return config;
        }

        public bool TransferConfig(CanModuleConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config");

            if (!UsbVerifyDevice(_usbMgr))
            {
                ThrowCommunicationError(UserMessages.UsbErrorConnection);
                return false;
            }

            // Writing only happens after a successful erase; a failed erase has already raised
            // CommunicationError inside UsbVerifyResponse.
            if (!UsbErase())
                return false;

            return UsbWrite(config.ToBytes().ToArray());
        }

        #region Private Methods

        private CanModuleConfig ReadConfigFromUsb(ushort configLength)
        {
            // 23 matches the header length read in ReadConfigHeaderFromUsb, so a full
            // configuration can never be shorter than its header.
            if (configLength < 23)
                throw new ArgumentOutOfRangeException("configLength");

            var bytes = UsbRead(configLength);
            return bytes == null ? null : CanModuleConfigFactory.Build(new Collection<byte>(bytes));
        }

        private CanModuleHeader ReadConfigHeaderFromUsb()
        {
            var bytes = UsbRead(23);
            return bytes == null ? null : CanModuleHeaderFactory.Build(bytes);
        }

        private ushort ReadLengthFromResponse(byte[] response)
        {
            if (response == null)
                throw new ArgumentNullException("response");

            // Reads the payload length from reply bytes 2 and 3; callers must have checked that
            // the reply has at least 4 bytes.
            return BitConverter.ToUInt16(response, 2);
        }

        private byte[] SendUsbCommand(byte[] command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            return _usbMgr.Send(command, 1);
        }

        private void ThrowCommunicationError(string msg)
        {
            // The event is raised only when someone is subscribed; otherwise the error is silently
            // dropped and only the null or false return remains.
            if (CommunicationError != null)
                CommunicationError(this, new StatusTextEventArgs { Message = msg });
        }

        private byte[] UsbChecksum(ushort length)
        {
            var result = SendUsbCommand(ChipCommand.GetMessageChecksum(length));
            // The payload length comes from the reply itself and is not compared with the
            // requested length.
            if (!UsbVerifyResponse(result, 11))
                return null;
            var len = ReadLengthFromResponse(result);
            return result.GetRange(4, len).ToArray();
        }

        private bool UsbErase()
        {
            var result = SendUsbCommand(ChipCommand.GetMessageErase());
            return UsbVerifyResponse(result, 10);
        }

        private byte[] UsbFirmwareVersion()
        {
            var result = SendUsbCommand(ChipCommand.GetMessageFirmwareVersion());
            if (!UsbVerifyResponse(result, 7))
                return null;
            var len = ReadLengthFromResponse(result);
            // A zero in the last payload byte is dropped: with len 6, the payload spans indices
            // 4–9, so if result[9] is 0, five bytes (indices 4–8) are returned.
            var realLen = result[3 + (int)len] == 0 ? len - 1 : len;
            return result.GetRange(4, (int)realLen).ToArray();
        }

        private byte[] UsbRead(ushort length)
        {
            var result = SendUsbCommand(ChipCommand.GetMessageRead(length));
            // The reply's length field must equal the requested length; reading 23 returns
            // result[4..26], and any mismatch yields null.
            return UsbVerifyResponseAndLength(result, 8, length) ? result.GetRange(4, length).ToArray() : null;
        }

        private bool UsbReset()
        {
            var result = SendUsbCommand(ChipCommand.GetMessageReset());
            return UsbVerifyResponse(result, 5);
        }

        private static bool UsbVerifyDevice(UsbCommunication manager)
        {
            if (manager == null)
                return false;

            // Connect is only tried when the manager reports that it is not already connected.
            return manager.IsConnected || manager.Connect();
        }

        private bool UsbVerifyResponse(IList<byte> response, byte commandId)
        {
            if (response == null)
            {
                ThrowCommunicationError(UserMessages.UsbUnknownResponse);
                return false;
            }

            if (response.Count < 4)
            {
                ThrowCommunicationError(UserMessages.UsbEmptyResponse);
                return false;
            }

            // The device answers with the command id plus the high bit, so a read (id 8) must come
            // back as 0x88.
            if ((0x80 | commandId) != response[0])
            {
                ThrowCommunicationError(UserMessages.UsbErrorId);
                return false;
            }

            if (response[1] != 0x00)
            {
                ThrowCommunicationError(UserMessages.UsbErrorStatus);
                return false;
            }

            return true;
        }

        private bool UsbVerifyResponseAndLength(byte[] response, byte commandId, ushort length = 0)
        {
            if (!UsbVerifyResponse(response, commandId))
                return false;

            // Safe to index here because UsbVerifyResponse has already guaranteed at least 4
            // bytes.
            var receivedLength = BitConverter.ToUInt16(response, 2);
            if (length != receivedLength)
            {
                ThrowCommunicationError(UserMessages.UsbErrorLength);
                return false;
            }

            return true;
        }

        private bool UsbWrite(byte[] value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            var sizeOfWrite = (ushort)value.Length;
            var result = SendUsbCommand(ArrayHelper.Combine(ChipCommand.GetMessageWrite(sizeOfWrite), value));
            // A write reply must carry exactly 2 payload bytes, which hold the byte count the
            // device reports having written.
            if (!UsbVerifyResponseAndLength(result, 9, 2))
                return false;
            // Bytes 4–5 of the reply are compared with the size that was sent in the write header.
            var sizeOfWriteReceived = BitConverter.ToUInt16(result.ToArray(), 4);
            if (sizeOfWrite != sizeOfWriteReceived)
            {
                ThrowCommunicationError(UserMessages.UsbErrorWriteLength);
                return false;
            }
            return true;
        }

        #endregion

        #region IDisposable Interface

        bool _disposed;
        /// <summary>
        /// The controller creates and owns this manager for a fixed device interface GUID and
        /// releases it in Dispose.
        /// </summary>
        UsbCommunication _usbMgr = new UsbCommunication(new Guid("B174AEDA-95C4-4BCA-8512-6C32ACB2E4C1"));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _usbMgr.Disconnect();
                    (_usbMgr as IDisposable)?.Dispose();
                    // After this the manager is null, so UsbVerifyDevice returns false:
                    // IsConnected reports false and the public calls fail with null or false
                    // instead of touching the device.
                    _usbMgr = null;
                }
            }
            // Set outside the disposing branch, so a second Dispose call does nothing.
            _disposed = true;
        }

        #endregion
    }
}
