using System;
using System.ComponentModel;
using Alrano.CenCom.Sapphire.Properties;

namespace Alrano.CenCom.Sapphire.ViewModel
{
	/// <summary>
	/// This class represents a ViewModel that handles the various Input properties and settings.
	/// <para />
	/// Use the mvvm snippets to add bindable properties to this ViewModel.
	/// <para />
	/// You can access these properties in XAML via the following syntax:
	/// <code>
	/// <UserControl DataContext="{Binding InputPropertiesViewModel}" />
	/// </code>
	/// </summary>
	public class InputPropertiesViewModel : ViewModelBase
	{
		#region Data

		private bool _disposed;
		private ProgramViewModel _owner;

		#endregion // Data

		#region Properties

		/// <summary>
		/// Each of these properties forwards to the owner, so a read always returns the owner's
		/// current value.
		/// </summary>
		public InputViewModel ActiveInputViewModel => _owner.ActiveInputViewModel;
		public ButtonsColumnViewModel ButtonsColumnViewModel => _owner.ButtonsColumnViewModel;
		public OutputsColumnViewModel OutputsColumnViewModel => _owner.OutputsColumnViewModel;
		public PropertiesColumnViewModel PropertiesColumnViewModel => _owner.PropertiesColumnViewModel;
		public TonesColumnViewModel TonesColumnViewModel => _owner.TonesColumnViewModel;

		#endregion // Properties

		#region Member Functions

		/// <summary>
		/// Initialize a new instance of InputPropertiesViewModel
		/// </summary>
		public InputPropertiesViewModel(ProgramViewModel owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException(Strings.OwnerParameter);
			}

			_owner = owner;
			// This subscription keeps the instance reachable from the owner until Dispose removes
			// it.
			_owner.PropertyChanged += owner_PropertyChanged;
		}

		private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only ActiveInputViewModel is relayed. Changes to the column view-models raise no
			// notification from here.
			if (e.PropertyName == "ActiveInputViewModel")
			{
				OnPropertyChanged("ActiveInputViewModel");
			}
		}

		#endregion // Member Functions

		#region Inherited Virtual Functions

		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (_owner != null)
					{
						_owner.PropertyChanged -= owner_PropertyChanged;
					}
				}

				_disposed = true;
			}

			base.Dispose(disposing);
		}

		#endregion // Inherited Virtual Functions
	}
}
