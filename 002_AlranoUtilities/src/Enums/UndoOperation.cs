/*
 * Kinds of undoable operation, with Empty at 0 as the default value.
 */
namespace Alrano.Utilities.Enums {
    public enum UndoOperation {
        Empty,
        Move,
        Add,
        Delete,
        Expand,
        Combine,
        Change,
        Distribute,
        UndoDistribute,
        Resize,
        Program,
        Optimize,
        Configure,
    }
}
