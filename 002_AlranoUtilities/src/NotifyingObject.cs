/*
 * Base class that raises PropertyChanged on request, by name, with an optional sender other than
 * itself.
 */
using System.ComponentModel;

namespace Alrano.Utilities
{
	public class NotifyingObject : INotifyPropertyChanged
	{
		#region Implementation of INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string propertyName)
		{
			NotifyPropertyChanged(this, propertyName);
		}

		public void NotifyPropertyChanged(object sender, string propertyName)
		{
			// With no subscribers the event is null and the call does nothing.
			if (PropertyChanged != null)
			{
				PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion //Implementation of INotifyPropertyChanged
	}
}
