namespace Alrano.IO.Interfaces
{
    /// <summary>
    /// A tone instruction keeps track of the active Siren profile index
    /// </summary>
    public interface IToneInstruction
    {
        /// <summary>
        /// Gets or sets the index of the tone.
        /// </summary>
        byte ToneIndex { get; }

        /// <summary>
        /// Sets the index of the tone.
        /// </summary>
        /// <param name="toneIndex">Index of the tone.</param>
        void SetToneIndex(byte toneIndex);
    }
}
