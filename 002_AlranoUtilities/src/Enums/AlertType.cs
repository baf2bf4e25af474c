/*
 * Kinds of alert message, including a clear kind and a colored informational kind.
 */
namespace Alrano.Utilities.Enums {
    public enum AlertType {
        Warning,
        Error,
        Informational,
        Ready,
        Succeed,
        Custom,
        Clear,
        InformationalColored,
    }
}
