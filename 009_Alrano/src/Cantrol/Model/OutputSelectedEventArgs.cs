/*
 * Wraps an OutputViewModel so an event can hand it to its handlers.
 */
using Alrano.Cantrol.ViewModel;
using System;

namespace Alrano.Cantrol.Model
{
	public class OutputSelectedEventArgs : EventArgs
	{
		public OutputViewModel OutputViewModel
		{
			get;
			// Only the constructor sets this.
			private set;
		}

		public OutputSelectedEventArgs( OutputViewModel outputViewModel )
			: base()
		{
			OutputViewModel = outputViewModel;
		}
	}
}
