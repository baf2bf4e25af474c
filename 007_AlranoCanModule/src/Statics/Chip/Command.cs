namespace Alrano.CanModule.Statics.Chip
{
  using System;

  public static class Command
  {
    #region Methods

    /// <summary>
    /// Command codes run from 0x1 to 0xb.
    /// </summary>
    public const Byte DIAG_MSG_BOOT = 0x1;
    public const Byte DIAG_MSG_EXPANSION = 0x2;
    public const Byte DIAG_MSG_USER = 0x3;
    /// <summary>
    /// The original single-line notes are kept beside each value.
    /// </summary>
    public const Byte DIAG_MSG_CANBOOT = 0x4;   /**< \brief Send Msg to Host before CAN Boot(Unused) */
    public const Byte DIAG_MSG_RESET = 0x5;     /**< \brief Hard reset chip */
    public const Byte DIAG_MSG_RQSTBOOT = 0x6;  /**< \brief Request Boot Loader */
    public const Byte DIAG_MSG_VERSION = 0x7;   /**< \brief Request Boot Loader Version */
    public const Byte DIAG_MSG_READ = 0x8;      /**< \brief Read flash */
    public const Byte DIAG_MSG_WRITE = 0x9;     /**< \brief Write flash */
    public const Byte DIAG_MSG_ERASE = 0xa;
    public const Byte DIAG_MSG_CHECKSUM = 0xb;

    #endregion
  }
}
