/*
 * Undo handler that records, undoes and redoes UndoCommand objects, and builds one from an
 * UndoOperation with source and set data.
 */
namespace Alrano.Utilities.Undo {
    public interface IUndoHandler {
        void AddCommand(UndoCommand command);
        void Undo(UndoCommand command);
        void Redo(UndoCommand command);
        UndoCommand SetUndoCommand(Utilities.Enums.UndoOperation command, object sourceData, object setData);
    }
}
