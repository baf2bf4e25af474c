/*
 * Wraps a CoreInput for data binding: it exposes the input's name, abbreviation and physical id,
 * and it builds one StateViewModel for each of the input's states. When items are added to or
 * removed from that wrapper collection, the change is copied into the input's own States list. The
 * view model listens to the owning ProgramViewModel, so a change of active input raises Name and
 * Abbreviation again. The input's macro, together with IsChecked, decides EnableTurnOnOff. Dispose
 * detaches both event handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.Infrastructure;

namespace Alrano.CenCom.Sapphire.ViewModel
{
	/// <summary>
	/// This class represents a ViewModel that handles the various Input properties and settings.
	/// <para />
	/// Use the mvvm snippets to add bindable properties to this ViewModel.
	/// </summary>
	public class InputViewModel : ViewModelBase
	{
		#region Data

		private bool _disposed;

		private CoreInput _input;
		private ProgramViewModel _owner;

		private StateViewModel _activeStateViewModel;
		private ICommand _applyMacroCommand;
		private bool _enableTurnOnOff;
		private bool _isChecked;
		private bool _isSetOn;
		private bool _isSetOff;

		/// <summary>
		/// Built lazily by the StateViewModels getter, in the same order as _input.States.
		/// </summary>
		private ObservableCollection<StateViewModel> _stateViewModels;

		#endregion // Data

		#region Properties

		public string Abbreviation => _input.Abbreviation;

		public StateViewModel ActiveStateViewModel
		{
			get => _activeStateViewModel;

			set
			{
				// Null is ignored, so once a state is active the property can be changed but never
				// cleared.
				if (value == null)
				{
					return;
				}

				if (value == _activeStateViewModel)
				{
					return;
				}

				_activeStateViewModel = value;
				OnPropertyChanged("ActiveStateViewModel");
			}
		}

		/// <summary>
		/// Created on the first read and cached. The command parameter goes unchanged to the
		/// owner's ApplyMacro.
		/// </summary>
		public ICommand ApplyMacroCommand => _applyMacroCommand ?? (_applyMacroCommand = new RelayCommand(param => _owner.ApplyMacro(param)));

		public bool EnableTurnOnOff
		{
			get => _enableTurnOnOff;

			set
			{
				if (value == _enableTurnOnOff)
				{
					return;
				}

				_enableTurnOnOff = value;

				OnPropertyChanged("EnableTurnOnOff");
			}
		}

		public CoreInput Input => _input;

		public bool IsChecked
		{
			get => _isChecked;

			set
			{
				if (value == _isChecked)
				{
					return;
				}

				var macro = _input.GetMacro();

				// The turn-on/off option is disabled when the input is checked or uses either
				// Steady2FlashesOn macro. For example, unchecking an input whose macro is
				// something else gives true, and checking any input gives false. EnableTurnOnOff
				// raises its notification before IsChecked does.
				EnableTurnOnOff = macro != Macro.Steady2FlashesOnRising && macro != Macro.Steady2FlashesOnFalling && !value;

				_isChecked = value;

				OnPropertyChanged("IsChecked");
			}
		}

		public bool IsSetOn
		{
			get => _isSetOn;

			set
			{
				if (value == _isSetOn)
				{
					return;
				}

				_isSetOn = value;

				OnPropertyChanged("IsSetOn");
			}
		}

		public bool IsSetOff
		{
			get => _isSetOff;

			set
			{
				if (value == _isSetOff)
				{
					return;
				}

				_isSetOff = value;

				OnPropertyChanged("IsSetOff");
			}
		}

		public string Name => _input.Name;

		public byte PhysicalId => _input.PhysicalId;

		/// <summary>
		/// Reading this property builds the collection on first access, so even the constructor's
		/// first use triggers InitializeStateViewModels.
		/// </summary>
		public ObservableCollection<StateViewModel> StateViewModels
		{
			get
			{
				if (_stateViewModels == null)
				{
					InitializeStateViewModels();
				}

				return _stateViewModels;
			}
		}
		#endregion // Properties

		#region Member Functions

		/// <summary>
		/// Initialize a new instance of InputViewModel
		/// </summary>
		public InputViewModel(ProgramViewModel owner, CoreInput input)
		{
			if (input == null)
			{
				throw new ArgumentNullException(Strings.InputParameter);
			}

			if (owner == null)
			{
				throw new ArgumentNullException(Strings.OwnerParameter);
			}

			if (owner.Configuration == null)
			{
				throw new ArgumentNullException(Strings.OwnerConfigurationParameter);
			}

			_owner = owner;
			_owner.PropertyChanged += owner_PropertyChanged;
			_input = input;
			// _input must be set before this line, because the getter reads _input.States. The
			// input must have at least two states, or indexing at 1 throws.
			ActiveStateViewModel = StateViewModels[1];
			// The handler is subscribed only after the initial build, so the Adds made while
			// building are not copied back into _input.States.
			StateViewModels.CollectionChanged += StateViewModels_CollectionChanged;
			var macro = _input.GetMacro();
			// _isChecked starts out false here, so only the macro decides the initial value.
			EnableTurnOnOff = macro != Macro.Steady2FlashesOnRising && macro != Macro.Steady2FlashesOnFalling;
		}

		public void InitializeStateViewModels()
		{
			_stateViewModels = new ObservableCollection<StateViewModel>();

			foreach (var state in _input.States)
			{
				_stateViewModels.Add(new StateViewModel(state));
			}
		}

		private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ActiveInputViewModel")
			{
				OnPropertyChanged("Abbreviation");
				OnPropertyChanged("Name");
			}
		}

		private void StateViewModels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					// Only the first new item is read, which matches ObservableCollection raising
					// one Add per item. The item's state is appended to the end of _input.States.
					_input.States.Add((e.NewItems[0] as StateViewModel).State);
					break;

				// Replace, Move and Reset actions are not handled, so _input.States is left
				// unchanged for them.
				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					if (e.OldItems == null)
					{
						return;
					}

					_input.States.Remove((e.OldItems[0] as StateViewModel).State);

					// Each remaining state is renumbered from its current position. For example,
					// removing index 1 of four states turns the former 2 and 3 into 1 and 2.
					foreach (var state in StateViewModels)
					{
						state.UpdateNameAndIndex(StateViewModels.IndexOf(state));
					}
					break;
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

					StateViewModels.CollectionChanged -= StateViewModels_CollectionChanged;
				}

				_disposed = true;
			}

			base.Dispose(disposing);
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Name))
			{
				// For example, PhysicalId 10 and Name "Horn" give "[0x0A] Horn". A null or empty
				// Name falls back to the type's full name.
				return string.Format(CultureInfo.InvariantCulture, "[0x{0}] {1}", PhysicalId.ToString("X2", CultureInfo.InvariantCulture), Name);
			}

			return GetType().ToString();
		}

		#endregion // Inherited Virtual Functions
	}
}
