namespace Alrano.CanCom.ControlHead
{
    /// <summary>
    /// Backlight mode
    /// </summary>
    public enum BacklightMode
    {
        /// <summary>
        /// No backlight mode selected.
        /// </summary>
        Empty = 0,

        /// <summary>
        /// Backlight is controlled by analog input.
        /// </summary>
        AnalogInput = 1,

        /// <summary>
        /// Backlight is controlled by selected value.
        /// </summary>
        ByValue = 2,

        /// <summary>
        /// Backlight is controlled by digital input.
        /// </summary>
        DigitalInput = 3,
    }
}
