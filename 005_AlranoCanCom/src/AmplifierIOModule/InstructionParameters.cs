namespace Alrano.CanCom.AmplifierIOModule
{
    /// <summary>
    /// Index of each field in the parameter bytes of a set command (InputNumber, StateNumber).
    /// </summary>
    public enum ManualInput
    {
        InputPhysicalId = 0,
        State = 1
    }

    /// <summary>
    /// Index of the tone field in the parameter bytes of a tone or override tone command.
    /// </summary>
    public enum SirenTonePattern
    {
        ToneToPlay = 0
    }

    /// <summary>
    /// Index of each field in the parameter bytes of a pattern mask command (PatternIndex, Delay,
    /// Phase, MaxOnTimeLowPowerDutyCycle, Bitmap).
    /// </summary>
    public enum PatternMask
    {
        PatternDelay = 1,
        PatternPhase = 2,
        DutyCycle = 3
    }

    /// <summary>
    /// Index of the field in the parameter bytes of the GUI TA page helper comment.
    /// </summary>
    public enum GuiTaInversion
    {
        GuiTaInversion = 0
    }
}
