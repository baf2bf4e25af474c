/*
 * Object that can undo and redo itself.
 */
namespace Alrano.Utilities.Undo {
    public interface IUndoable {
        void Undo();
        void Redo();
    }
}
