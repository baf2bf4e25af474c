/*
 * Two-valued choice between adding and removing.
 */
namespace Alrano.Utilities.Enums {
    public enum AddOrRemove {
        Add,
        Remove
    }
}
