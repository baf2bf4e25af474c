using System.Collections;
using Alrano.Utilities.Interfaces;

namespace Alrano.Utilities.Undo
{
    /// <summary>
    /// Linear history of IMemento entries. _index marks the current entry and entries after it form
    /// the redo stack. -1 means empty.
    /// </summary>
    public class UndoBuffer
    {
        private const int BUFFER_MAX = 150; //how many actions should we remember before removing the oldest ones?
        private ArrayList _buffer = new ArrayList();
        private int _index = -1;

        public bool CanUndo
        {
            // Entry 0 is the base state, so undo needs Index > 0. Undo steps back first, so at
            // Index 1 it returns entry 0.
            get { return Index > 0; }
        }

        public bool CanRedo
        {
            get { return _buffer.Count > Index + 1; }
        }

        public bool AtTop
        {
            get { return Index == _buffer.Count - 1; }
        }

        public bool IsEmpty
        {
            get { return Index < 0; }
        }

        public int Count
        {
            get { return _buffer.Count; }
        }

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// Gets or sets a bool that indicates whether or not we have run out of room in the buffer
        /// </summary>
        public bool HadOverflow { get; set; }

        /// <summary>
        /// Returns the action on top of the undo stack.
        /// </summary>
        public string UndoText
        {
            get
            {
                string retVal = string.Empty;
                // Reads entry _index - 1, the entry Undo will return.
                if (_index > 0)
                    retVal = ((IMemento)_buffer[_index - 1]).Action;
                return retVal;
            }
        }

        /// <summary>
        /// Returns the action on the next to come off the redo stack.
        /// </summary>
        public string RedoText
        {
            get
            {
                string retVal = string.Empty;
                if (_index + 1 < _buffer.Count)
                    retVal = ((IMemento)_buffer[_index + 1]).Action;
                return retVal;
            }
        }

        /// <summary>
        /// Used to assigned a standard action to the Undo stack
        /// </summary>
        /// <param name="value"></param>
        public void AssignLastActionText(string value)
        {
            ((IMemento)_buffer[_index - 1]).Action = value;
        }
        /// <summary>
        /// Returns a list of commands currently on the undo stack.
        /// </summary>
        public ArrayList UndoCommands
        {
            // Includes the current entry. With Index -1 the range is empty.
            get { return _buffer.GetRange(0, _index + 1); }
        }

        /// <summary>
        /// Returns a list of commands currently on the redo stack.
        /// </summary>
        public ArrayList RedoCommands
        {
            // Everything after the current entry. For example, Count 5 and Index 2 give entries 3
            // and 4.
            get { return _buffer.GetRange(_index + 1, _buffer.Count - (_index + 1)); }
        }

        /// <summary>
        /// Creates a new UndoBuffer and clears it.
        /// </summary>
        public UndoBuffer()
        {
            _buffer = new ArrayList();
            _index = -1;
        }

        /// <summary>
        /// Pushes a new IMemento onto the back of our buffer. Used for base state
        /// </summary>
        /// <param name="memento"></param>
        public void PushCurrentState(IMemento memento)
        {

            // Appends without moving Index or dropping redo entries. Callers set Index themselves.
            _buffer.Add(memento);
        }
        public void RemoveCurrentState()
        {

            // The previous entry becomes current.
            _buffer.RemoveAt(Index);
            _index--;
        }
        /// <summary>
        /// Do a command.  Add it to our buffer once we have successfully done it.
        /// </summary>
        /// <param name="memento">IMemento instance that contains our action.</param>
        public void Do(IMemento memento)
        {

            // Advance first so the new memento lands right after the current entry.
            Index++;

            if (_buffer.Count > _index)
            {
                // Drops the redo entries. For example, Count 5 with Index now 3 removes entries 3
                // and 4.
                _buffer.RemoveRange(_index, _buffer.Count - _index); //clear out the redo stack if we are no longer at the consistent end of our changes
            }

            // Trimming happens before the add, so the buffer holds at most BUFFER_MAX + 1 = 151
            // entries. Dropping entry 0 shifts every position down by one, which is why _index is
            // decremented.
            if (_buffer.Count > BUFFER_MAX)
            {
                _buffer.RemoveAt(0); //remove the oldest one if we are at max. This should get the newest history, and lose the oldest
                _index--;
                HadOverflow = true;
            }


            _buffer.Add(memento);
        }

        /// <summary>
        /// Updates the current item on the buffer
        /// </summary>
        /// <param name="memento"></param>
        public void Update(IMemento memento)
        {
            // Replaces the current entry in place and leaves redo entries alone.
            _buffer[_index] = memento;
        }

        /// <summary>
        /// Undo the previous action.
        /// </summary>
        /// <returns>IMemento instance with the undo command.</returns>
        public IMemento Undo()
        {
            // Guard with CanUndo. At Index 0 the read at -1 throws ArgumentOutOfRangeException.
            _index--;
            return (IMemento)_buffer[_index];
        }

        /// <summary>
        /// Redo the previously undone action.
        /// </summary>
        /// <returns>IMemento instance with the redo command.</returns>
        public IMemento Redo()
        {
            // Guard with CanRedo. At the last entry the read past the end throws.
            _index++;
            return (IMemento)_buffer[_index];
        }

        /// <summary>
        /// Gets the IMemento that would be returned if the stack was Undone.
        /// </summary>
        /// <returns>Next IMemento up for Undo.</returns>
        public IMemento Peek()
        {
            return (IMemento)_buffer[_index];
        }

        /// <summary>
        /// Flush the buffer.
        /// </summary>
        public void Flush()
        {
            _buffer.Clear();
            // Resets to the same empty state the constructor sets.
            _index = -1;
        }
    }
}
