using System;
using System.Collections;

namespace Alrano.Utilities.Undo
{
	// an internal structure fousr all our operations that need to be synced at a given time
	//
	//Our undo manager is below, with a bit of BLT flavoring...

	[Obsolete("UndoBuffer")]
	public class UndoManager
	{
		public event EventHandler ChangeOccurred;

		/// <summary>
		/// Pairs a command with an optional handler. When a handler is present, it performs the
		/// undo or redo instead of the command itself.
		/// </summary>
		private class UndoInfo
		{
			public UndoCommand _undoCommand;    //  This is our undo command, with which we can undo/redo the operation
			public IUndoHandler _undoHandler;   //  This is the undo handler for this particular info   
		}

		public UndoManager()
		{
			UndoList = new ArrayList();
			RedoStack = new Stack();
		}

		// Helper function that cleans up everything in our undo list
		//
		private void ClearUndo()
		{
			while (UndoList.Count > 0)
			{
				// Entries are taken off the end one at a time and their references are nulled, so
				// no command or handler stays reachable through an entry.
				var info = (UndoInfo)UndoList[UndoList.Count - 1];
				UndoList.RemoveAt(UndoList.Count - 1);
				info._undoCommand = null;
				info._undoHandler = null;
			}
		}

		// Helper function that cleans up everything in our redo stack
		//
		private void ClearRedo()
		{
			while (RedoStack.Count > 0)
			{
				var info = (UndoInfo)RedoStack.Pop();
				info._undoCommand = null;
				info._undoHandler = null;
			}
		}

		//  All public members and properties are below
		//

		//  Access our undo list directly
		//  *  this is needed to enable freezables.
		public ArrayList UndoList;

		//  Access our redo stack directly
		//  *  this is needed to enable freezables.
		public Stack RedoStack;

		//  Add a new command to our undo queue
		//
		public void AddUndoCommand(UndoCommand cmd)
		{
			var cmdInfo = new UndoInfo();

			cmdInfo._undoCommand = cmd;
			cmdInfo._undoHandler = null;

			UndoList.Add(cmdInfo);

			// Listeners are told before the redo stack is cleared, so a handler reading CanRedo
			// here still sees the old redo entries.
			if (ChangeOccurred != null) { ChangeOccurred(null, null); }

			// if we add a new undo command, we need to clear the redo stack
			ClearRedo();
		}

		//  Add a new command to our undo queue that references an undo handler
		//
		public void AddUndoCommand(UndoCommand cmd, IUndoHandler undoHandler)
		{
			// The command is queued first and the handler is attached afterwards, so
			// ChangeOccurred fires while the entry has no handler yet.
			AddUndoCommand(cmd);

			if (UndoList.Count > 0)
			{
				var info = (UndoInfo)UndoList[UndoList.Count - 1];
				info._undoHandler = undoHandler;

				GlobalFunctions.RefreshUndoRedoToolButtons();
			}
		}

		//  Check if we can undo an operation
		//
		public bool CanUndo
		{
			get { return UndoList.Count > 0; }
		}

		//  Check if we can redo an operation
		//
		public bool CanRedo
		{
			get { return RedoStack.Count > 0; }
		}

		//  Undo the last operation in our queue
		//
		public void Undo()
		{
			if (!CanUndo) return; // No sense even trying to do this...

			// Last in, first out: the newest entry is undone and then moved onto the redo stack.
			// If Undo throws, the entry has already left the undo list and is lost.
			var cmdInfo = (UndoInfo)UndoList[UndoList.Count - 1];
			UndoList.RemoveAt(UndoList.Count - 1);

			if (cmdInfo._undoHandler != null)
			{
				cmdInfo._undoHandler.Undo(cmdInfo._undoCommand);
			}
			else
			{
				cmdInfo._undoCommand.Undo();
			}

			if (ChangeOccurred != null) { ChangeOccurred(null, null); }

			RedoStack.Push(cmdInfo);

			//  And we're done...
			GlobalFunctions.RefreshUndoRedoToolButtons();

		}

		//  Redo the last operation which we undid
		//
		public void Redo()
		{
			if (!CanRedo) return; // No sense even trying to do this...

			var cmdInfo = (UndoInfo)RedoStack.Pop();

			if (cmdInfo._undoHandler != null)
			{
				cmdInfo._undoHandler.Redo(cmdInfo._undoCommand);
			}
			else
			{
				cmdInfo._undoCommand.Redo();
			}

			// A redone entry goes back on the end of the undo list without clearing the redo
			// stack, so the remaining redos stay available.
			UndoList.Add(cmdInfo);

			//  And we're done...
			GlobalFunctions.RefreshUndoRedoToolButtons();

			if (ChangeOccurred != null) { ChangeOccurred(null, null); }
		}

		//  Retrieve the text associated with the next undo item.  For use only with UI controls.
		//
		public string UndoText
		{
			get
			{
				UndoCommand cmd = NextUndoCommand;
				if (cmd == null)
				{
					return "";
				}
				else
				{
					return cmd.Text;
				}
			}
		}

		//  Retrieve the text associated with the next redo item.  For use only with UI controls.
		//
		public string RedoText
		{
			get
			{
				UndoCommand cmd = NextRedoCommand;
				if (cmd == null)
				{
					return "";
				}
				else
				{
					return cmd.Text;
				}
			}
		}

		//  Get the next command to be executed.  For use only with UI controls.
		//
		public UndoCommand NextUndoCommand
		{
			get
			{
				if (UndoList.Count == 0) return null;
				var info = (UndoInfo)UndoList[UndoList.Count - 1];
				return info._undoCommand;
			}
		}

		//  Get the next command to be redone.  For use only with UI controls.
		//
		public UndoCommand NextRedoCommand
		{
			get
			{
				if (RedoStack.Count == 0) return null;
				var info = (UndoInfo)RedoStack.Peek();
				return info._undoCommand;
			}
		}

		//  Get all of our undo commands for the UI to use.  Returns an ArrayList
		//  of UndoCommand objects.
		//
		public ArrayList UndoCommands
		{
			get
			{
				// Returns null rather than an empty list when there is nothing to undo. Items run
				// oldest to newest, so the next undo is last.
				if (UndoList.Count == 0) return null;
				var ar = new ArrayList(UndoList.Count);

				foreach (object obj in UndoList)
				{
					var info = obj as UndoInfo;
					if (info != null)
					{
						ar.Add(info._undoCommand);
					}
				}

				return ar;
			}
		}

		//  Get all of our redo commands for the UI to use.  Returns an ArrayList
		//  of UndoCommand objects.
		//
		public ArrayList RedoCommands
		{
			get
			{
				// Stack enumeration runs from the top, so the first item is the next redo. Returns
				// null when the stack is empty.
				if (RedoStack.Count == 0) return null;
				var ar = new ArrayList(RedoStack.Count);

				foreach (object obj in RedoStack)
				{
					var info = obj as UndoInfo;
					if (info != null)
					{
						ar.Add(info._undoCommand);
					}
				}

				return ar;
			}
		}

		//  Clear all of the redo and undo queues
		//
		public void ClearUndoRedo()
		{
			ClearUndo();
			ClearRedo();

			//  And we're done...
			GlobalFunctions.RefreshUndoRedoToolButtons();
		}
	}
}
