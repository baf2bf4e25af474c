/*
 * Wraps a LightheadViewModel so an event can hand it to its handlers.
 */
using Alrano.Cantrol.ViewModel;
using System;

namespace Alrano.Cantrol.Model
{
	public class LightheadSelectedEventArgs : EventArgs
	{
		public LightheadViewModel LightheadViewModel
		{
			get;
			// Set only by the constructor; a null argument is stored as given.
			private set;
		}

		public LightheadSelectedEventArgs( LightheadViewModel lightheadViewModel )
			: base()
		{
			LightheadViewModel = lightheadViewModel;
		}
	}
}
