/*
 * Color scheme choice, where Default is the same value as Light.
 */
namespace Alrano.Utilities.Enums {
    public enum ColorMode {
        Light,
        Dark,
        Green,
        Blue,
        Default = Light,
    }
}
