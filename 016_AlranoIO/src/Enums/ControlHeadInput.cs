namespace Alrano.IO.Enums
{
    /// <summary>
    /// Named inputs of the control heads.
    /// </summary>
    public enum ControlHeadInput
    {
        InputB1 = 0,
        InputX12 = 1,
        Microphone = 2,
        MicDPadUp = 3,
        MicDPadDown = 4
    }
}
