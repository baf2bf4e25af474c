using System.ComponentModel;

using Alrano.CanModule.Models;

namespace Alrano.CanModule.ViewModels
{
	/// <summary>
	/// One CAN input of the box: its input id and the vehicle signal chosen for it (null when none).
	/// </summary>
	public class CanSignalViewModel : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Events



		#region Properties

		public byte InputId { get; set; }

		private CanSignal selectedCanSignal;
		public CanSignal SelectedCanSignal {
			get { return selectedCanSignal; }
			set {
				if (selectedCanSignal == value)
					return;

				selectedCanSignal = value;

				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedCanSignal"));
			}
		}

		#endregion Properties



		#region Methods

		public void ResetCanSignal()
		{
			SelectedCanSignal = null;
		}

		#endregion Methods
	}
}
