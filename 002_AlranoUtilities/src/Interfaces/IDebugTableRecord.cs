/*
 * Table record with an offset that converts named property values to a byte and reports whether a
 * property change needs a rebuild.
 */
namespace Alrano.Utilities.Interfaces {
    public interface IDebugTableRecord {
        int TableOffset { get; set; }
        byte PropertyValueToByte(string propertyName, object propertyValue);
        bool PropertyChangeRequiresRebuild(string propertyName);
    }
}
