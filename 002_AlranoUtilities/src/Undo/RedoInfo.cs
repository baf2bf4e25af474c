using System;

namespace Alrano.Utilities.Undo
{
    /// <summary>
    /// The redo payload of an UndoCommand and the label shown for it.
    /// </summary>
    public struct RedoInfo
    {
        public Object Data { get; set; }

        public String Label { get; set; }
    }
}
