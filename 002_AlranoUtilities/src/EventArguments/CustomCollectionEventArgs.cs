/*
 * Event data holding one integer index, fixed when constructed and exposed read-only.
 */
using System;

namespace Alrano.Utilities.EventArguments
{
	public class CustomCollectionEventArgs : EventArgs
	{
		#region Constructors
		public CustomCollectionEventArgs(int index)
		{
			_index = index;
		}

		#endregion Constructors

		int _index;
		public int Index
		{
			get { return _index; }
		}
	}
}
