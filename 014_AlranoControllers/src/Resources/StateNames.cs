using Alrano.IO.Enums;
using Alrano.Controllers.Resources;

namespace Alrano.Controllers.Resources
{
    /// <summary>
    /// Static class that provides a method for returning canned StateName objects.
    /// </summary>
    public static class StateNames
    {
        #region Fields

        /// <summary>
        /// The default state S0/S1.
        /// </summary>
        public static readonly string[] Default = new string[]
        {
            StateStrings.Default0,
            StateStrings.Default1,
        };

        /// <summary>
        /// The BackLightIntensity states S0, S1, S2, S3.
        /// </summary>
        public static readonly string[] BacklightIntensity = new string[]
        {
            StateStrings.BackLightIntensity0,
            StateStrings.BackLightIntensity1,
            StateStrings.BackLightIntensity2,
            StateStrings.BackLightIntensity3
        };

        /// <summary>
        /// The HandsFreeBuffer states S0/S1/S2/S3.
        /// </summary>
        public static readonly string[] HandsFreeBuffer = new string[]
        {
            StateStrings.HandsFreeBuffer0,
            StateStrings.HandsFreeBuffer1,
            StateStrings.HandsFreeBuffer2,
            StateStrings.HandsFreeBuffer3
        };

        /// <summary>
        /// The LightbarLightSensor states S0/S1.
        /// </summary>
        public static readonly string[] LightbarLightSensor = new string[]
        {
            StateStrings.LightbarLightSensor0,
            StateStrings.LightbarLightSensor1
        };

        /// <summary>
        /// The MultiStateFlood states OFF/LOW/HIGH.
        /// </summary>
        public static readonly string[] MultiStateFlood = new string[]
        {
            StateStrings.MultiStateFlood0,
            StateStrings.MultiStateFlood1,
            StateStrings.MultiStateFlood2
        };

        /// <summary>
        /// The MultiStateFloodAlleyLeft states OFF/LOW/HIGH.
        /// </summary>
        public static readonly string[] MultiStateFloodAlleyLeft = new string[]
        {
            StateStrings.MultiStateFlood0,
            StateStrings.MultiStateFlood1,
            StateStrings.MultiStateFlood2
        };

        /// <summary>
        /// The MultiStateFloodAlleyRight states OFF/LOW/HIGH.
        /// </summary>
        public static readonly string[] MultiStateFloodAlleyRight = new string[]
        {
            StateStrings.MultiStateFlood0,
            StateStrings.MultiStateFlood1,
            StateStrings.MultiStateFlood2
        };

        /// <summary>
        /// The TaDirection states S0/S1/S2/S3.
        /// </summary>
        public static readonly string[] TaDirection = new string[]
        {
            StateStrings.TaDirection0,
            StateStrings.TaDirection1,
            StateStrings.TaDirection2,
            StateStrings.TaDirection3
        };

        /// <summary>
        /// The TaFlash states S0/S1/S2/S3.
        /// </summary>
        public static readonly string[] TaFlash = new string[]
        {
            StateStrings.TaFlash0,
            StateStrings.TaFlash1,
            StateStrings.TaFlash2,
            StateStrings.TaFlash3
        };
        #endregion

        #region Methods

        /// <summary>
        /// Static method for getting state names based on the macro.
        /// </summary>
        /// <param name="macro">The macro whose state names are to be retrieved.</param>
        /// <returns>The state names for that macro.</returns>
        public static string[] GetStateNames(Macro macro)
        {
            // Only TaDirection and TaFlash have their own entries. Every other macro value falls
            // through to Default and gets two names. The flood, backlight, hands-free buffer and
            // light sensor arrays are never returned from here. A macro that needs its own names
            // must be given a case here as well as a field above.
            switch (macro)
            {
                case Macro.TaDirection:
                    // The shared static array is returned, not a copy. readonly only fixes the
                    // reference, so a caller that writes an element changes the names seen by
                    // every later caller.
                    return TaDirection;

                case Macro.TaFlash:
                    return TaFlash;

                default:
                    // The arrays were filled when the type was initialized, using the resource
                    // culture in effect at that moment. Changing StateStrings.Culture afterwards
                    // does not change the names returned here.
                    return Default;
            }
        }

        #endregion
    }
}
