/*
 * Converts between CanModuleHeader and its 23-byte form. Build(bytes) throws on null or
 * wrong-length input and returns null when the leading tag differs or VerifyCanModuleHeader
 * rejects the result. Build(vehicle) starts a header for a new configuration from vehicle
 * settings, leaving checksum, size and the other table offsets at their defaults.
 */
namespace Alrano.CanModule.Factories
{
  using System;

  using Alrano.CanModule.Models;

  public static class CanModuleHeaderFactory
  {
    #region Methods

    public static CanModuleHeader Build(Byte[] bytes)
    {
      if (bytes == null)
        throw new ArgumentNullException("bytes");

      if (bytes.Length != 23)
        throw new ArgumentOutOfRangeException("bytes");

      // Two-byte fields are read with BitConverter in the machine's byte order at even offsets,
      // while the baud codes and Reserved are single bytes at 14, 15 and 22.
      var canModuleTag = BitConverter.ToUInt16(bytes, 0);

      // CAN_MOD_TAG (0x0100)
      if (canModuleTag != 0x0100)
        return null;

      var header = new CanModuleHeader()
      {
        Checksum = BitConverter.ToUInt16(bytes, 2),
        Size = BitConverter.ToUInt16(bytes, 4),

        CanMessageTableOffset = BitConverter.ToUInt16(bytes, 6),
        InputTableOffset = BitConverter.ToUInt16(bytes, 8),
        TripPointTableOffset = BitConverter.ToUInt16(bytes, 10),
        FunctionListOffset = BitConverter.ToUInt16(bytes, 12),

        BaudCodePort0 = bytes[14],
        BaudCodePort1 = bytes[15],
        ConnectionTimeout = BitConverter.ToUInt16(bytes, 16),

        BytecodeExecutionLimit = BitConverter.ToUInt16(bytes, 18),
        SoftwareOffset = BitConverter.ToUInt16(bytes, 20),

        Reserved = bytes[22],
      };

      if (!VerifyCanModuleHeader(header))
        return null;

      return header;
    }

    public static CanModuleHeader Build(Vehicle vehicle)
    {
      var header = new CanModuleHeader()
      {
        CanMessageTableOffset = 23,

        BaudCodePort0 = vehicle.BaudCode0,
        BaudCodePort1 = vehicle.BaudCode1,
        ConnectionTimeout = vehicle.ConnectionTimeout,

        BytecodeExecutionLimit = vehicle.BytecodeExecutionLimit,
        Reserved = 0xFF,
      };

      return header;
    }

    public static Boolean VerifyCanModuleHeader(CanModuleHeader header)
    {
      // 0x17 is 23, the header length, so a header passes only if its message table starts
      // directly after it.
      if (header.CanMessageTableOffset != 0x17)
        return false;

      if (header.Reserved != 0xFF)
        return false;

      return true;

    }

    #endregion
  }
}
