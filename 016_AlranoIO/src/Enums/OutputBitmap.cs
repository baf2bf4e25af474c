namespace Alrano.IO.Enums
{
    /// <summary>
    /// Output bitmaps with a fixed meaning.
    /// </summary>
    public static class OutputBitmap
    {
        public const byte ExternalSiren = 0x30;
    }
}
