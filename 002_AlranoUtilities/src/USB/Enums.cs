/*
 * USB packet mode, where Upload and Send alias Read and Write, plus internal read command codes.
 */
namespace Alrano.Utilities.USB {
    public enum PacketMode {
        Read,
        Write,
        Upload = Read,
        Send = Write
    }

    /// <summary>
    /// ReadCommand runs from Initial at 0 to DirectReadSequence at 7.
    /// </summary>
    internal enum ReadCommand {
        Initial = 0,
        ReadStatusPass = 1,
        ReadStatusFail,
        BufferReadyTrue,
        BufferReadyFalse,
        SendNextTrue,
        SendNextFalse,
        DirectReadSequence,
    }
}
