/*
 * Records one undoable change: the object it touched, an optional companion object, either an
 * index or a list of objects with a count and a length, the operation kind, and redo data built
 * from the changed value. The constructors fill these fields, and callers read them back through
 * the properties. Text combines the operation's name with the redo label.
 */
using System;
using System.Collections;
using System.Windows.Controls;

using Alrano.Utilities.Enums;

namespace Alrano.Utilities.Undo
{
    public class UndoCommand : IUndoable
    {
        #region Private Members

        private RedoInfo redoData;
        private Object persistedData = null;
        private Object persistedDataCompanion = null;
        /// <summary>
        /// Count, length and index stay 0 unless the constructor that takes them or a property
        /// setter assigns them.
        /// </summary>
        private int persistedCountHolder = 0;
        private int persistedLength = 0;
        private int persistedIndex = 0;
        /// <summary>
        /// Created empty for every instance. The list constructors copy the caller's items into it,
        /// and the property returns this same list rather than a copy.
        /// </summary>
        private ArrayList persistedDataList = new ArrayList();

        #endregion

        #region Properties

        public RedoInfo RedoData
        {
            get { return redoData; }
            set { redoData = value; }
        }

        public UndoOperation Command { get; set; }

        public virtual String Text
        {
            // Joins the operation's name and the redo label with one space, so with no label set
            // the text ends in a trailing space.
            get { return Command.ToString() + " " + RedoData.Label; }
        }

        public Object PersistedData
        {
            get { return persistedData; }
            set { persistedData = value; }
        }

        public Object PersistedDataCompanion
        {
            get { return persistedDataCompanion; }
            set { persistedDataCompanion = value; }
        }
        
        public int PersistedCountHolder
        {
            get { return persistedCountHolder; }
            set { persistedCountHolder = value; }
        }
        
        public ArrayList PersistedDataList
        {
            get { return persistedDataList; }
        } 

        public int PersistedLength
        {
            get { return persistedLength; }
            set { persistedLength = value; }
        } 
        public int PersistedIndex
        {
            get { return persistedIndex; }
            set { persistedIndex = value; }
        }

        #endregion

        #region UndoCommand Members

        public void Undo()
        {
        }

        public void Redo()
        {
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The shorter constructors all chain to the five-argument one, passing a null companion
        /// when none is given, index 0 when none is given and, for the first, null change data.
        /// </summary>
        public UndoCommand(Object data, UndoOperation cmd) : this(data, null, cmd, 0, null) { }

        public UndoCommand(Object data, UndoOperation cmd, Object changeData) : this(data, null, cmd, 0, changeData) { }

        public UndoCommand(Object data, UndoOperation cmd, int index, Object changeData) : this(data, null, cmd, index, changeData) { }

        public UndoCommand(Object data, Object cmdData, UndoOperation cmd, Object changeData) : this(data, cmdData, cmd, 0, changeData) { }

        public UndoCommand(Object data, Object cmdData, UndoOperation cmd, int index, Object changeData)
        {           
            persistedData = data;
            if (cmdData != null)
                persistedDataCompanion = cmdData;
            // The change data is stored in the redo record before SetRedoLabel derives the label
            // from that same object.
            redoData.Data = changeData;
            SetRedoLabel(changeData);
            Command = cmd;
            persistedIndex = index;
        }
        
        public UndoCommand(Object data, ArrayList objects, int count, int length, UndoOperation cmd, Object changeData)
        {          
            persistedData = data;
            persistedCountHolder = count;
            persistedLength = length;
            redoData.Data = changeData;

            // AddRange copies the element references, so later changes to the caller's ArrayList
            // do not reach this command, and a null list throws. The index stays 0 on this path.
            this.persistedDataList.AddRange(objects);

            SetRedoLabel(changeData);

            Command = cmd;
        }

        public UndoCommand(Object data, Object cmdData, ArrayList objects, int count, int length, UndoOperation cmd, Object changeData)
        {
            persistedData = data;
            persistedCountHolder = count;

            if (cmdData != null)
                persistedDataCompanion = cmdData;

            persistedLength = length;
            redoData.Data = changeData;

            this.persistedDataList.AddRange(objects);

            SetRedoLabel(changeData);

            Command = cmd;
        } 

        #endregion

        /// <summary>
        /// The label is the Name of a DataHolder, or else the change object's type name. With null
        /// change data the label is left as it was.
        /// </summary>
        private void SetRedoLabel(Object changeData)
        {
            if (changeData != null)
            {
                DataHolder holder = changeData as DataHolder;

                if (holder != null)
                {
                    redoData.Label = holder.Name;
                    return;
                }

                redoData.Label = changeData.GetType().Name;
            }
        }
    }
}
