namespace Alrano.IO.Enums
{
    /// <summary>
    /// The values are not contiguous: 1, 5 to 11 and 14 are unassigned.
    /// </summary>
    public enum InputMode
    {
        PressOnReleaseOff = 0,
        PressOnPressOff = 2,
        PressOnDoublePressOff = 3,
        PressOnHoldOff = 4,
        VariableTimer = 12,
        SecurityTimer = 13,
        Analog = 15
    }
}
