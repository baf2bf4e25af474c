namespace Alrano.CanModule.Statics.Chip
{
  using System;

  public static class Responses
  {
    #region Methods

    /// <summary>
    /// The response identifier is 0x80.
    /// </summary>
    public const Byte ID = 0x80;

    /** \brief Request successful. */
    public const Byte RSP_OK = 0x00;
    /** \brief Request failed: invalid ID. */
    public const Byte RSP_INVALID_ID = 0xff;
    /** \brief Request failed: parameter error. */
    public const Byte RSP_PARAM_ERROR  = 0xfe;
    /** \brief Request failed: overflow error. */
    public const Byte RSP_OVERF_ERROR  = 0xfd;
    /** \brief Request failed: timeout. */
    public const Byte RSP_TIMEOUT  = 0xfc;
    /** \brief Request failed: response length error. */
    public const Byte RSP_RSPLEN_ERROR = 0xfb;
    /** \brief Request failed: command failed. */
    public const Byte RSP_GENERROR = 0xfa;

    /// <summary>
    /// This continues the descending failure codes below RSP_GENERROR.
    /// </summary>
    public const Byte RSP_OP_FAILED = 0xF9;

    #endregion
  }
}
