using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Alrano.Utilities.Checksums;
using Alrano.Utilities.USB;

namespace Alrano.Protocols.Usb
{
    /// <summary>
    /// Wrapper class for CoreUsb
    /// </summary>
    public static class TellarelUsbCommunication
    {
        #region Fields (2)

        /// <summary>
        /// One 9-byte buffer shared by every call. These static methods are not safe to run at the
        /// same time.
        /// </summary>
        private static byte[] IOBuffer = new byte[9];
        private static readonly CoreUsb usb = new CoreUsb();

        #endregion Fields

        #region Events (1)

        public static event EventHandler<ProgressChangedEventArgs> PacketEvent;

        #endregion Events

        #region Methods (10)

        // Public Methods (7) 

        /// <summary>
        /// Connects to the TELLAREL Device.
        /// </summary>
        public static void Connect(short vendorId, short productId)
        {
            usb.Connect(vendorId, productId);
        }

        /// <summary>
        /// This function retreives all data stored on a TELLAREL device.
        /// </summary>
        /// <param name="vendorId">The hibit integer USB vendor ID.</param>
        /// <param name="productId">The hibit integer USB product ID.</param>
        /// <returns>A list of bytes read from the TellaRel device.</returns>
        public static byte[] ReadDataFile(short vendorId, short productId)
            {
            // Tries up to three times. It stops early once a read passes the checksum.
            Int32 ReadChecksum = 0;
            Int32 DataSize = 0;
            byte[] dataFile = null;
            int loopCount = 3;
            bool loop = true;
            try
            {
                do
                {
                    usb.Connect(vendorId, productId);

                    usb.WriteData(BuildReadCommand(ReadCommand.Initial));

                    IOBuffer = usb.ReadData();
                    // 0x21 marks the header reply. Bytes 2–3 hold the checksum and bytes 4–5 hold
                    // the size, both low byte first.
                    if (IOBuffer[1] == 0x21)
                    {
                        // For example, IOBuffer[2]=0x34 and IOBuffer[3]=0x12 give a checksum of
                        // 0x1234.
                        ReadChecksum = ((IOBuffer[3] << 8) + IOBuffer[2]);
                        DataSize = ((IOBuffer[5] << 8) + IOBuffer[4]);
                        dataFile = new byte[DataSize];
                        // A reported size of zero skips the packet read and uses up one attempt.
                        if (dataFile.Length > 0)
                        {
                            readPackets(DataSize).CopyTo(dataFile, 0);

                            // The checksum calculation is passed an offset of 6, so it must agree
                            // with how the device computes its checksum.
                            if (ReadChecksum != CumulativeCrc16.CalculateCrc(dataFile, 6))
                            {
                                Alrano.Utilities.GlobalFunctions.DisplayOutputMessage(Alrano.Utilities.Enums.AlertType.Error, Alrano.Utilities.Properties.Resources.checkSumError);
                                usb.WriteData(BuildReadCommand(ReadCommand.ReadStatusFail));
                            }
                            else
                            {
                                usb.WriteData(BuildReadCommand(ReadCommand.ReadStatusPass));
                                loop = false;
                            }
                        }
                    }
                    else
                    {
                        Alrano.Utilities.GlobalFunctions.DisplayOutputMessage(Alrano.Utilities.Enums.AlertType.Error, Alrano.Utilities.Properties.Resources.incorrectReadResponse);
                    }
                    --loopCount;
                } while (loopCount != 0 && loop != false);

            }
            catch (AlranoDeviceException WDEx)
            {
                throw WDEx;
            }
            finally
            {
                usb.Disconnect();
            }

            if (dataFile != null && !loop)
                return dataFile;
            else
                return new byte[0];
        }

        /// <summary>
        /// This function reads a single packet from TELLAREL Device.
        /// </summary>
        /// <returns>9 Bytes of data</returns>
        public static byte[] ReadPacket()
        {
            byte[] senseData = new byte[9];
            senseData = usb.ReadData();
            return senseData;
        }

        /// <summary>
        /// This function handles shutting down the Tellarel USB interface.
        /// </summary>
        public static void ShutdownUsb()
        {
            usb.Disconnect();
        }

        /// <summary>
        /// This function writes a binary file to a TellaRel device.
        /// </summary>
        /// <param name="data">The file in bytes to write to the device.</param>
        /// <param name="vendorId">The hibit integer USB vendor ID.</param>
        /// <param name="productId">The hibit integer USB product ID.</param>
        public static void WriteDataFile(IEnumerable<byte> data, short vendorId, short productId)
        {
            int loopCount = 3;
            bool loop = true;
            try
            {
                do
                {
                    usb.Connect(vendorId, productId);

                    sendWriteCommand(data);

                    IOBuffer = usb.ReadData();


                    // Reply 0x11 with byte 2 set to 0x01 means the device accepted the write
                    // command. Only then are packets sent.
                    if (IOBuffer[1] == 0x11 && IOBuffer[2] == 0x01)
                    {
                        // writePackets returns true on failure.
                        if (writePackets(data))
                        {
                            Alrano.Utilities.GlobalFunctions.DisplayOutputMessage(Alrano.Utilities.Enums.AlertType.Error, Alrano.Utilities.Properties.Resources.dataPacketError);
                        }
                        else
                        {
                            // At this point IOBuffer holds the last packet reply from
                            // writePackets, not the command reply.
                            if ((IOBuffer[1] == 0x11))
                            {
                                if (IOBuffer[2] == 0x01)
                                {
                                    Alrano.Utilities.GlobalFunctions.DisplayOutputMessage(Alrano.Utilities.Enums.AlertType.Succeed, Alrano.Utilities.Properties.Resources.dataPacketWritten);
                                    loop = false;
                                }
                                else
                                {
                                    Alrano.Utilities.GlobalFunctions.DisplayOutputMessage(Alrano.Utilities.Enums.AlertType.Error, Alrano.Utilities.Properties.Resources.dataPacketError);
                                }
                            }
                            else
                            {
                                Alrano.Utilities.GlobalFunctions.DisplayOutputMessage(Alrano.Utilities.Enums.AlertType.Error, Alrano.Utilities.Properties.Resources.incorrectWriteResponse);
                            }
                        }
                    }
                    else
                    {
                        Alrano.Utilities.GlobalFunctions.DisplayOutputMessage(Alrano.Utilities.Enums.AlertType.Error, Alrano.Utilities.Properties.Resources.eraseControlPointError);
                    }
                    loopCount--;
                } while (loopCount != 0 && loop != false);
            }
            catch (AlranoDeviceException WDEx)
            {
                throw WDEx;
            }
            finally
            {
                usb.Disconnect();
            }
        }

        /// <summary>
        /// This function writes one packet to the TellaRel device.
        /// </summary>
        /// <param name="data">The data as byte to be written to the device.</param>
        public static void WritePacket(IEnumerable<byte> data)
        {
            var datasend = new List<byte>(data);
            usb.WriteData(datasend.ToArray());
        }

        // End Public Methods 

        #region Internal Methods (3)

        static byte[] BuildReadCommand(ReadCommand command)
        {
            byte[] outbuffs = new byte[9];
            // The first byte is always 0x00, which is the HID report ID, and 0x20 is the read
            // opcode. The remaining bytes carry the flags for each command.
            outbuffs[0] = 0x00;
            outbuffs[1] = 0x20;
            switch (command)
            {
                case ReadCommand.Initial:
                    for (int i = 0x02; i <= 0x08; i++) { outbuffs[i] = 0x00; }
                    break;
                case ReadCommand.ReadStatusFail:
                    outbuffs[2] = 0x00;
                    for (int i = 0x03; i <= 0x08; i++) { outbuffs[i] = 0x00; }
                    break;
                case ReadCommand.ReadStatusPass:
                    outbuffs[2] = 0x01;
                    for (int i = 0x03; i <= 0x08; i++) { outbuffs[i] = 0x00; }
                    break;
                case ReadCommand.BufferReadyFalse:
                    outbuffs[2] = 0x00;
                    outbuffs[3] = 0x00;

                    for (int i = 0x04; i <= 0x08; i++) { outbuffs[i] = 0x00; }
                    break;
                case ReadCommand.BufferReadyTrue:
                    outbuffs[2] = 0x00;
                    outbuffs[3] = 0x01;

                    for (int i = 0x04; i <= 0x08; i++) { outbuffs[i] = 0x00; }
                    break;
                case ReadCommand.SendNextFalse:
                    outbuffs[2] = 0x00;
                    outbuffs[3] = 0x00;
                    outbuffs[4] = 0x00;

                    for (int i = 0x05; i <= 0x08; i++) { outbuffs[i] = 0x00; }
                    break;
                case ReadCommand.SendNextTrue:
                    outbuffs[2] = 0x00;
                    outbuffs[3] = 0x00;
                    outbuffs[4] = 0x01;

                    for (int i = 0x05; i <= 0x08; i++) { outbuffs[i] = 0x00; }
                    break;
                case ReadCommand.DirectReadSequence:
                    outbuffs[2] = 0x00;
                    outbuffs[3] = 0x01;
                    outbuffs[4] = 0x01;

                    for (int i = 0x05; i <= 0x08; i++) { outbuffs[i] = 0x00; }
                    break;
                default:
                    break;
            }
            return outbuffs;
        }

        /// <summary>
        /// This function reads a block of data of the given size from the device, 8 bytes per packet.
        /// </summary>
        /// <param name="arraySize">The number of bytes to read.</param>
        /// <returns>The bytes read from the device.</returns>

        static byte[] readPackets(int arraySize)
        {
            byte[] arrayBuffer = new byte[arraySize];
            usb.WriteData(BuildReadCommand(ReadCommand.DirectReadSequence));

            int bytesRead = 0;
            do
            {
                IOBuffer = usb.ReadData();
                // Each reply carries 8 data bytes at indexes 1–8. Bytes beyond arraySize in the
                // last packet are dropped.
                for (int i = 0x01; i <= 0x08; i++)
                {
                    if (bytesRead < arraySize)
                    {
                        arrayBuffer[bytesRead] = IOBuffer[i];
                        bytesRead++;
                    }
                }

                usb.WriteData(BuildReadCommand(ReadCommand.SendNextTrue));

                // For example, 16 of 40 bytes gives 40 percent. Integer division rounds down.
                var progress = (100 * bytesRead) / arraySize;
                if (PacketEvent != null)
                    PacketEvent(null, new ProgressChangedEventArgs(progress, null));
            } while (bytesRead != arraySize);
            return arrayBuffer;
        }

        static void sendWriteCommand(IEnumerable<byte> writeData)
        {
            var arrayBuffer = new List<byte>(writeData);

            // The CRC is computed over all of the data, and its high byte is sent first.
            var tellarel_CrcChecksum = CumulativeCrc16.CalculateCrc(writeData);

            IOBuffer[0] = 0x00;
            IOBuffer[1] = 0x10;
            var tempHigh = (byte)((tellarel_CrcChecksum >> 8) & 0xFF);

            IOBuffer[2] = tempHigh;
            IOBuffer[3] = (byte)(tellarel_CrcChecksum & 0xFF);

            // The length is sent low byte first, the reverse of the CRC's byte order. Only 16 bits
            // of the count are sent.
            IOBuffer[4] = (byte)(arrayBuffer.Count & 0xFF);
            IOBuffer[5] = (byte)((arrayBuffer.Count >> 8) & 0xFF);

            usb.WriteData(IOBuffer);
        }

        static bool writePackets(IEnumerable<byte> writeData)
        {
            var arrayBuffer = new List<byte>(writeData);
            bool fail = false;
            int errorCount = 0;
            int i = 0;

            /* Write each packet to the TellaRel until all data has been sent
             * or the device reports a failure.
             */

            do
            {
                //Write 8 bytes of data, if no data remains fill with 0
                IOBuffer[0] = 0x00;
                for (int j = 1; j < 9; j++)
                {
                    // i moves across packets, and the final packet is padded with zeros up to 8
                    // bytes.
                    IOBuffer[j] = i < arrayBuffer.Count ? arrayBuffer[i++] : (byte)0x00;
                }

                // Write packet to TellaRel; the reply replaces IOBuffer, so a retry sends this copy
                var packet = (byte[])IOBuffer.Clone();
                do
                {
                    usb.WriteData(packet);                                    // Write the packet to the TELLAREL
                    IOBuffer = usb.ReadData();              // Read returned packet         

                    // Check Packet for sequence number and status
                    
                    if ((IOBuffer[1] == 0x11) && (IOBuffer[3] == 1))
                    {
                        errorCount = 0;
                        fail = false;
                        break;
                    }
                    else
                    {
                        errorCount++;
                        fail = errorCount >= 3;
                    }
                } while (fail == false && errorCount < 3);

                // Throws DivideByZeroException when the data is empty.
                var progress = (100 * i) / arrayBuffer.Count;
                if (PacketEvent != null)
                    PacketEvent(null, new ProgressChangedEventArgs(progress, null));

            } while ((i < arrayBuffer.Count) && (fail == false));

            // Disconnects before returning. Callers must reconnect before sending anything more.
            usb.Disconnect();
            return fail;
        }

        #endregion Internal Methods

        #endregion Methods

        #region Properties (1)

        /// <summary>
        /// A property which contains critical device attribute information. This property
        /// must be populated before the device is connected or else a AlranoDeviceException
        /// will be thrown.
        /// </summary>
        public static Alrano.Protocols.Usb.PrimitiveFunctions.HidAttributes DeviceAttributes
        {
            get
            {
                return usb.DeviceAttributes;
            }
        }

        #endregion Properties
    }
}
