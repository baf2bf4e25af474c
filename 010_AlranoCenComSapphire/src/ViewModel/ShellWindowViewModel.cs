/*
 * Top-level view model for the shell window. It creates the configuration, status bar data and
 * view model, the asynchronous communication object and three page view models, and then chooses
 * which page is shown. The pages live in ViewModels. ShowView moves the current item of that
 * collection's default view and copies it into CurrentViewModel, which the window binds its
 * content to. The constructor needs this order: first create everything, then subscribe to
 * ReadCompleted, then navigate to Welcome. A read that completes without error assembles the
 * configuration from the received bytes, builds the controller and switches to the Program page.
 * Dispose unhooks the read handler and disposes every owned object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.IO.Enums;
using Alrano.Infrastructure;

namespace Alrano.CenCom.Sapphire.ViewModel
{
	/// <summary>
	/// This class contains properties that the main View can data bind to.
	/// <para />
	/// Use the mvvm snippets to add bindable properties to this ViewModel.
	/// <para />
	/// You can access these properties in XAML via the following syntax:
	/// <code>
	/// <ContentControl Content="{Binding CurrentViewModel}"  />
	/// </code>
	/// </summary>
	public class ShellWindowViewModel : ViewModelBase
	{
		#region Data

		private bool _disposed;

		private string _activeFileName;
		private string _activeFilePath;

		/// <summary>
		/// Owned by this view model and disposed in Dispose after its ReadCompleted handler has
		/// been detached.
		/// </summary>
		private AsynchronousCommunication _asynchronousCommunication;
		private CenComConfiguration _configuration;
		private ChooseHardwareViewModel _chooseHardwareViewModel;

		private ViewModelBase _currentViewModel;

		private ICommand _navigateCommand;
		
		private ProgramViewModel _programViewModel;
		private StatusBarData _statusBarData;
		private StatusBarViewModel _statusBarViewModel;

		/// <summary>
		/// Holds the pages in the order Welcome, ChooseHardware, Program.
		/// </summary>
		private ObservableCollection<ViewModelBase> _viewModels;
		private WelcomeViewModel _welcomeViewModel;

		#endregion // Data

		#region Properties

		public string ActiveFileName
		{
			get => _activeFileName;

			set
			{
				if (value == _activeFileName)
				{
					return;
				}

				_activeFileName = value;
				OnPropertyChanged("ActiveFileName");
			}
		}

		public string ActiveFilePath
		{
			get => _activeFilePath;

			set
			{
				if (value == _activeFilePath)
				{
					return;
				}

				_activeFilePath = value;
				OnPropertyChanged("ActiveFilePath");
			}
		}

		/// <summary>
		/// Static, so it forwards StatusBarData's static name and needs no instance to bind to.
		/// </summary>
		public static string ApplicationName => StatusBarData.ApplicationName;
		public AsynchronousCommunication AsynchronousCommunication => _asynchronousCommunication;
		public CenComConfiguration Configuration => _configuration;
		public ChooseHardwareViewModel ChooseHardwareViewModel => _chooseHardwareViewModel;

		/// <summary>
		/// A reference to the current child view-model.
		/// </summary>
		public ViewModelBase CurrentViewModel
		{
			get => _currentViewModel;
			set
			{
				if (value == _currentViewModel)
				{
					return;
				}

				_currentViewModel = value;
				OnPropertyChanged("CurrentViewModel");
			}
		}

		/// <summary>
		/// Generic navigation command
		/// </summary>
		public ICommand NavigateCommand =>
			_navigateCommand ?? (_navigateCommand = new RelayCommand(param => NavigateCommandExecuted(param)));

		public ProgramViewModel ProgramViewModel => _programViewModel;
		public StatusBarData StatusBarData => _statusBarData;
		public StatusBarViewModel StatusBarViewModel => _statusBarViewModel;

		public ObservableCollection<ViewModelBase> ViewModels =>
			_viewModels ?? (_viewModels = new ObservableCollection<ViewModelBase>());

		public WelcomeViewModel WelcomeViewModel => _welcomeViewModel;

		#endregion // Properties

		#region Member Functions

		/// <summary>
		/// Constructs a ShellWindowViewModel
		/// </summary>
		public ShellWindowViewModel()
		{
			InitializeModelsAndViewModels();
			// This must follow InitializeModelsAndViewModels, because AsynchronousCommunication is
			// null until then.
			AsynchronousCommunication.ReadCompleted += AsynchronousCommunicationReadCompleted;

			NavigateCommand.Execute(MainNavigationPage.Welcome);
		}

		private void AsynchronousCommunicationReadCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Error == null)
			{
				// The sender must be a ReadOnlyCollection<byte>. Any other type makes the as-cast
				// null, and the List constructor then throws.
				var bytes = new List<byte>(sender as ReadOnlyCollection<byte>);

				Configuration.AssembleSystem(bytes.ToArray());
				((CoreController)Configuration.Controller).Build(ByteOrder.Inverted, false);

				NavigateCommand.Execute(MainNavigationPage.Program);
			}

			// Runs on success and on error alike, so any cursor override is always cleared.
			Mouse.OverrideCursor = null;
		}

		private void InitializeModelsAndViewModels()
		{
			_statusBarData = new StatusBarData(string.Empty, string.Empty);
			// Created before the page view models, so Configuration is already set when this is
			// passed to them.
			_configuration = new CenComConfiguration(ControlHeadIdentifier.A);

			_statusBarViewModel = new StatusBarViewModel(StatusBarData);
			_welcomeViewModel = new WelcomeViewModel();
			_chooseHardwareViewModel = new ChooseHardwareViewModel(this);
			_programViewModel = new ProgramViewModel(this);

			_asynchronousCommunication = new AsynchronousCommunication(StatusBarViewModel);

			ViewModels.Add(_welcomeViewModel);
			ViewModels.Add(_chooseHardwareViewModel);
			ViewModels.Add(_programViewModel);
		}

		private void NavigateCommandExecuted(object param)
		{
			// Null or any non-MainNavigationPage argument throws. A page value the switch does not
			// list changes nothing.
			if (param is MainNavigationPage == false)
			{
				throw new ArgumentException(Strings.NavigationPageParameter);
			}

			var mnp = (MainNavigationPage)param;

			switch (mnp)
			{
				case MainNavigationPage.ChooseHardware:
					ShowView(ChooseHardwareViewModel);
					break;

				case MainNavigationPage.Program:
					ShowView(ProgramViewModel);
					break;

				case MainNavigationPage.Welcome:
					ShowView(WelcomeViewModel);
					break;
			}
		}

		public void ShowView(ViewModelBase viewModel)
		{
			// A null view model leaves the current page unchanged.
			if (viewModel == null)
			{
				return;
			}

			// WPF returns the same default view for the same collection, so this current-item
			// position is shared with any binding on ViewModels.
			var collectionView = CollectionViewSource.GetDefaultView(ViewModels);

			if (collectionView != null)
			{
				// A view model that is not in ViewModels leaves CurrentItem null, and
				// CurrentViewModel then becomes null.
				collectionView.MoveCurrentTo(viewModel);
				CurrentViewModel = collectionView.CurrentItem as ViewModelBase;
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
					// The handler is detached first, before the communication object itself is
					// disposed further down.
					AsynchronousCommunication.ReadCompleted -= AsynchronousCommunicationReadCompleted;

					if (_welcomeViewModel != null)
					{
						_welcomeViewModel.Dispose();
					}

					if (_chooseHardwareViewModel != null)
					{
						_chooseHardwareViewModel.Dispose();
					}

					if (_programViewModel != null)
					{
						_programViewModel.Dispose();
					}

					if (_statusBarViewModel != null)
					{
						_statusBarViewModel.Dispose();
					}

					if (_asynchronousCommunication != null)
					{
						_asynchronousCommunication.Dispose();
					}

					if (_configuration != null)
					{
						_configuration.Dispose();
					}
				}

				_disposed = true;
			}

			base.Dispose(disposing);
		}

		#endregion // Inherited Virtual Functions
	}
}
