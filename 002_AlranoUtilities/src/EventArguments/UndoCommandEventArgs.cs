/*
 * Event data that pairs an UndoCommand with an IUndoHandler. The constructor sets both once,
 * getter-only properties expose them, and neither argument is checked for null.
 */
using System;
using Alrano.Utilities.Undo;

namespace Alrano.Utilities.EventArguments
{
    public class UndoCommandEventArgs : EventArgs
    {
        #region member variables

        UndoCommand _command;
        IUndoHandler _handler;

        #endregion

        #region constructors

        public UndoCommandEventArgs(UndoCommand command, IUndoHandler handler)
        {
            _command = command;
            _handler = handler;
        }

        #endregion

        #region properties

        public UndoCommand Command
        {
            get
            {
                return _command;
            }
        }
        public IUndoHandler Handler
        {
            get
            {
                return _handler;
            }
        }

        #endregion
    }
}
