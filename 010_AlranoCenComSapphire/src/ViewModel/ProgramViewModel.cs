/*
 * View model behind the programming page: it builds one InputViewModel per controller input and
 * one OutputViewModel per output, creates the column and sub-page view models (each given this
 * instance), and tracks which input is active and which sub-page is shown. Applying a macro
 * rewrites the active input's instructions on the controller, resets any other input already
 * holding that macro or a paired gunlock macro, then recomputes which sub-page tabs are visible.
 * The input lists are built lazily on first access and rebuilt whenever CenComConfiguration raises
 * SystemAssembledEvent. Everything hooked up is unhooked and disposed in Dispose(bool).
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.ControlHeads;
using Alrano.Infrastructure;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Output;

namespace Alrano.CenCom.Sapphire.ViewModel
{
	public class ProgramViewModel : ViewModelBase
	{
		/// <summary>
		/// Guards the child cleanup in Dispose(bool) so it runs once; the base Dispose is still
		/// called on every call.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// Supplies the configuration and status bar at construction and receives the controller's
		/// product id on each system assembly.
		/// </summary>
		private ShellWindowViewModel _owner;

		private AccessoriesViewModel _accessoriesViewModel;
		private InputViewModel _activeInputViewModel;
		private ButtonsColumnViewModel _buttonsColumnViewModel;
		private readonly CenComConfiguration _configuration;
		private Subpage _currentSubpage;
		private ViewModelBase _currentSubViewModel;
		private ObservableCollection<InputViewModel> _inputViewModels;
		private ICommand _launchContextSensitiveHelpCommand;
		private LightbarViewModel _lightbarViewModel;
		private OutputsColumnViewModel _outputsColumnViewModel;
		private ObservableCollection<OutputViewModel> _outputViewModels;

		private InputPropertiesViewModel _inputPropertiesViewModel;
		private PropertiesColumnViewModel _propertiesColumnViewModel;

		private readonly StatusBarViewModel _statusBarViewModel;
		private ICommand _subNavigateCommand;
		private ObservableCollection<Subpage> _subpages;
		private ObservableCollection<ViewModelBase> _subViewModels;

		private TonesColumnViewModel _tonesColumnViewModel;
		private TaDirectionViewModel _taDirectionViewModel;
		private TaFlashViewModel _taFlashViewModel;
		private ICommand _updateActiveInputCommand;

		public AccessoriesViewModel AccessoriesViewModel { get { return _accessoriesViewModel; } }

		public InputViewModel ActiveInputViewModel
		{
			get { return _activeInputViewModel; }
			set
			{
				// passing in null would need to be converted to input off
				if(value == null)
					return;
				if(value == _activeInputViewModel) //same
					return;
				// IsChecked is reached through InputViewModels indexed by PhysicalId, so this
				// relies on each view model sitting at the index equal to its physical id.
				if(_activeInputViewModel != null)
					InputViewModels[_activeInputViewModel.PhysicalId].IsChecked = false; //decheck old one
				_activeInputViewModel = value;
				if(!InputViewModels[_activeInputViewModel.PhysicalId].IsChecked)
					InputViewModels[_activeInputViewModel.PhysicalId].IsChecked = true; //check new one
				// The new input's macro decides which Lightbar and Traffic Advisor tabs are shown,
				// so visibility is recomputed before listeners are notified.
				UpdateSubNavigationMenuTabVisibilities();
				OnPropertyChanged("ActiveInputViewModel");
			}
		}

		public ButtonsColumnViewModel ButtonsColumnViewModel { get { return _buttonsColumnViewModel; } }

		public ControlHeadIdentifier ControlHeadIdentifier { get { return _configuration.ControlHeadIdentifier; } }

		public CenComConfiguration Configuration { get { return _configuration; } }

		public Subpage CurrentSubpage
		{
			get { return _currentSubpage; }
			set
			{
				// passing in null need to be converted to lightbar
				if(value == null)
					return;
				if(value == _currentSubpage)
					return;
				// Leaving the Lightbar page clears the lightbar's selected lightheads.
				if(_currentSubpage != null && LightbarViewModel != null && _currentSubpage.Page == SubNavigationPage.Lightbar)
					LightbarViewModel.SelectedLightheads.ClearSelectedLightheads(LightbarViewModel.LightheadViewModels);
				_currentSubpage = value;
				// Changing the page also switches the displayed sub view model, because
				// SubNavigateCommand maps the page to its view model.
				SubNavigateCommand.Execute(value.Page);
				OnPropertyChanged("CurrentSubpage");
			}
		}

		public ViewModelBase CurrentSubViewModel
		{
			get { return _currentSubViewModel; }
			set
			{
				if(value == _currentSubViewModel) return;

				_currentSubViewModel = value;
				OnPropertyChanged("CurrentSubViewModel");
			}
		}

		public ObservableCollection<InputViewModel> InputViewModels
		{
			get
			{
				// First access builds the inputs and, through InitializeInputViewModels, every
				// column and sub-page view model and the filtered view, so reading this property
				// can have wide side effects.
				if(_inputViewModels == null)
					InitializeInputViewModels();
				return _inputViewModels;
			}
		}

		/// <summary>
		/// Filtered default view over the input collection; it is null until the inputs are built,
		/// either by a first read of InputViewModels or on system assembly.
		/// </summary>
		public ICollectionView InputViewModelsCollectionView { get; private set; }

		public ICommand LaunchContextSensitiveHelpCommand
		{
			get
			{
				if(_launchContextSensitiveHelpCommand == null)
					_launchContextSensitiveHelpCommand = new RelayCommand(param => LaunchContextSensitiveHelpCommandExecuted());
				return _launchContextSensitiveHelpCommand;
			}
		}

		public LightbarViewModel LightbarViewModel { get { return _lightbarViewModel; } }

		public OutputsColumnViewModel OutputsColumnViewModel { get { return _outputsColumnViewModel; } }

		public ObservableCollection<OutputViewModel> OutputViewModels
		{
			get
			{
				if(_outputViewModels == null)
					InitializeOutputViewModels();
				return _outputViewModels;
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"),
		SuppressMessage("Microsoft.Readability", "CA1505:AvoidUnmaintainableCode"),
		SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", MessageId = "_configuration")]
		public Visibility PhotocellInputVisibility
		{
			// Visible only when the controller's lightbar has AutoHighLow set. The getter raises
			// no notification, so code that changes the flag must call UpdatePhotocellVisibility.
			get { return _configuration.Controller.Lightbar.AutoHighLow ? Visibility.Visible : Visibility.Collapsed; }
		}

		public InputPropertiesViewModel InputPropertiesViewModel { get { return _inputPropertiesViewModel; } }

		public PropertiesColumnViewModel PropertiesColumnViewModel { get { return _propertiesColumnViewModel; } }

		public StatusBarViewModel StatusBarViewModel { get { return _statusBarViewModel; } }

		public ICommand SubNavigateCommand
		{
			get
			{
				if(_subNavigateCommand == null)
					_subNavigateCommand = new RelayCommand(param => SubNavigateCommandExecuted(param));
				return _subNavigateCommand;
			}
		}

		public ObservableCollection<Subpage> Subpages
		{
			get
			{
				if(_subpages == null)
					_subpages = InitializeNavigationSubpages();
				return _subpages;
			}
		}

		public ObservableCollection<ViewModelBase> SubViewModels
		{
			get
			{
				if(_subViewModels == null)
					_subViewModels = new ObservableCollection<ViewModelBase>();
				return _subViewModels;
			}
		}

		public TonesColumnViewModel TonesColumnViewModel { get { return _tonesColumnViewModel; } }

		public TaDirectionViewModel TaDirectionViewModel { get { return _taDirectionViewModel; } }

		public TaFlashViewModel TaFlashViewModel { get { return _taFlashViewModel; } }

		public ICommand UpdateActiveInputCommand
		{
			get
			{
				if(_updateActiveInputCommand == null)
					_updateActiveInputCommand = new RelayCommand(param => ActiveInputChanged(param));
				return _updateActiveInputCommand;
			}
		}

		public ProgramViewModel(ShellWindowViewModel owner)
		{
			if(owner == null)
				throw new ArgumentNullException(Strings.OwnerParameter);
			_owner = owner;
			_configuration = owner.Configuration;
			_statusBarViewModel = owner.StatusBarViewModel;
			// The event is static, so it references this instance until Dispose removes the
			// handler. ShowSubView ignores a null view model, so navigating to Properties before
			// the sub view models exist changes nothing.
			CenComConfiguration.SystemAssembledEvent += CenComConfiguration_SystemAssembledEvent;
			//aka load default for everything
			SubNavigateCommand.Execute(SubNavigationPage.Properties);
		}

		/// <summary>
		/// Accepts only a Macro (anything else is ignored) and assigns it to the active input,
		/// which must already be set. The wait cursor covers the controller rewrites.
		/// </summary>
		public void ApplyMacro(object param)
		{
			if(param == null)
				return;
			if(!(param is Macro))
				return;
			Mouse.OverrideCursor = Cursors.Wait;
			var macro = (Macro) param;
			// Location of another input already holding this macro; it chooses between the two
			// branches below.
			byte location = _configuration.Controller.HasDuplicateMacro(macro, ActiveInputViewModel.PhysicalId);
			var removedInstructions = new Collection<byte>();

			//handle gunlock migration
			HandleGunlockReplacement();

			//no duplicate macro
			if(location.Equals(255))
			{
				// Order matters: the active input's old reference instructions are removed before
				// the new macro loads, and reference instructions for the new macro are added
				// after it.
				removedInstructions = _configuration.Controller.RemoveReferencedInstructions(ActiveInputViewModel.PhysicalId);
				LoadNewMacro(macro, ActiveInputViewModel.PhysicalId);
				removedInstructions.AddRange(_configuration.Controller.AddNewMacroReferenceInstructions(macro, ActiveInputViewModel.PhysicalId));
			}
			//a duplicate macro exists and needs to be turned off to compensate
			else
			{
				// The input currently holding the duplicate Traffic Advisor macro has
				// EnableTurnOnOff set before it is reset to default.
				if(macro == Macro.TaFlash || macro == Macro.TaDirection)
					_inputViewModels[location].EnableTurnOnOff = true;

				// The duplicate holder is reset to default first, so the macro ends up only on the
				// active input.
				_configuration.Controller.LoadDefault(location);
				//remove old macro and attach reference instructions to remove old instruction
				removedInstructions = _configuration.Controller.RemoveReferencedInstructions(ActiveInputViewModel.PhysicalId);
				//add new macro instructions for working input and attach reference instructions
				removedInstructions.AddRange(_configuration.Controller.UpdateReferencedInstructions(location, ActiveInputViewModel.PhysicalId));
				// add new working instructions
				LoadNewMacro(macro, ActiveInputViewModel.PhysicalId);
			}

			//update UI
			OnPropertyChanged("ActiveInputViewModel");
			// May also switch the current sub-page when the new macro hides the page being shown.
			UpdateSubNavigationMenuTabVisibilities();
		    Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// The parameter must be a boxed byte physical id, so a boxed int from a binding throws
		/// ArgumentException. Reselecting the current input returns early.
		/// </summary>
		private void ActiveInputChanged(object param)
		{
			if(!(param is byte))
				throw new ArgumentException(Strings.Parameter);
			var physicalId = (byte) param;
			if(ActiveInputViewModel != null && ActiveInputViewModel == InputViewModels[physicalId])
				return;
			ActiveInputViewModel = InputViewModels[physicalId];
		}

		/// <summary>
		/// Gunlock macros come in pairs. If the active input holds GunlockArm or GunlockHold, the
		/// input holding GunlockPress is reset to default. If it holds GunlockPress, the input
		/// holding GunlockArm, or failing that GunlockHold, is reset. A location of 255 from
		/// GetMacroLocation resets nothing.
		/// </summary>
		private void HandleGunlockReplacement()
		{
			Macro oldMacro = ActiveInputViewModel.Input.GetMacro();
			if(oldMacro == Macro.GunlockArm || oldMacro == Macro.GunlockHold)
			{
				byte duplicateGunlockReplacementLocation = _configuration.Controller.GetMacroLocation(Macro.GunlockPress);
				if(!duplicateGunlockReplacementLocation.Equals(255))
				{
					LoadNewMacro(Macro.Default, duplicateGunlockReplacementLocation);
				}
			}
			else if(oldMacro == Macro.GunlockPress)
			{
				byte location = _configuration.Controller.GetMacroLocation(Macro.GunlockArm);
				if(location.Equals(255))
				{
					location = _configuration.Controller.GetMacroLocation(Macro.GunlockHold);
				}
				if(!location.Equals(255))
				{
					LoadNewMacro(Macro.Default, location);
				}
			}
		}

		private void InitializeInputViewModels()
		{
			_inputViewModels = new ObservableCollection<InputViewModel>();
			foreach(CoreInput input in _configuration.Controller.Inputs)
			{
				var inputViewModel = new InputViewModel(this, input);
				inputViewModel.ActiveStateViewModel = inputViewModel.StateViewModels[1];
				// Forwarded so a state change on any input re-notifies ActiveInputViewModel
				// bindings.
				inputViewModel.PropertyChanged += inputViewModel_PropertyChanged;
				_inputViewModels.Add(inputViewModel);
			}
			//create collection view
			InputViewModelsCollectionView = CollectionViewSource.GetDefaultView(_inputViewModels);
			// The filter only limits what the view shows for the current control head; the
			// collection still holds every input.
			InputViewModelsCollectionView.Filter = InputFilter;
			InitializeModelsAndViewModels();
			// Must follow InitializeModelsAndViewModels, because the ActiveInputViewModel setter
			// recomputes tab visibility, which needs _subpages built and CurrentSubpage set.
			ActiveInputChanged((byte) 0);
		}

		private void InitializeModelsAndViewModels()
		{
			_propertiesColumnViewModel = new PropertiesColumnViewModel(this);
			_buttonsColumnViewModel = new ButtonsColumnViewModel(this);
			_outputsColumnViewModel = new OutputsColumnViewModel(this);
			_tonesColumnViewModel = new TonesColumnViewModel(this);

			_inputPropertiesViewModel = new InputPropertiesViewModel(this);
			_lightbarViewModel = new LightbarViewModel(this);
			_taDirectionViewModel = new TaDirectionViewModel(this);
			_taFlashViewModel = new TaFlashViewModel(this);
			_accessoriesViewModel = new AccessoriesViewModel(this);

			// ShowSubView can only select view models that have been added here.
			SubViewModels.Add(_inputPropertiesViewModel);
			SubViewModels.Add(_lightbarViewModel);
			SubViewModels.Add(_taDirectionViewModel);
			SubViewModels.Add(_taFlashViewModel);
			SubViewModels.Add(_accessoriesViewModel);
			//setting default loaded subViewModels
			CurrentSubpage = Subpages[0];
			// The CurrentSubpage setter navigates only when the page changes. This call also
			// covers a rebuild where Subpages[0] was already current, so the new view models still
			// get displayed.
			SubNavigateCommand.Execute(CurrentSubpage.Page);
		}

		/// <summary>
		/// Rebuilds the output list from the controller, with no filter or event hookup.
		/// </summary>
		private void InitializeOutputViewModels()
		{
			_outputViewModels = new ObservableCollection<OutputViewModel>();
			foreach(CoreOutput output in _configuration.Controller.Outputs)
			{
				OutputViewModel outputViewModel = new OutputViewModel(output);
				_outputViewModels.Add(outputViewModel);
			}
		}

		/// <summary>
		/// Hides inputs by physical id. Each control head first excludes its own range (Class
		/// 13–22, MidLine 18–22, BL31 18, BL32 18–19, Visor 14–22), then ids 32–35 and any id up to
		/// 22 are shown and the rest hidden. For example, id 20 is hidden on MidLine, id 12 is
		/// shown there, id 33 is shown on every head and id 25 never is.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private bool InputFilter(object item)
		{
			var inputViewModel = item as InputViewModel;
			if(inputViewModel == null)
				return false;

			switch(_configuration.ControlHeadIdentifier)
			{
				case ControlHeadIdentifier.Class:
					if(inputViewModel.PhysicalId >= 13 && inputViewModel.PhysicalId <= 22)
						return false;
					break;
				case ControlHeadIdentifier.MidLine:
					if(inputViewModel.PhysicalId >= 18 && inputViewModel.PhysicalId <= 22)
						return false;
					break;
				case ControlHeadIdentifier.BL31:
					if(inputViewModel.PhysicalId.Equals((byte) 18))
						return false;
					break;
				case ControlHeadIdentifier.BL32:
					if(inputViewModel.PhysicalId.Equals((byte) 18) ||
					   inputViewModel.PhysicalId.Equals((byte) 19))
						return false;
					break;
				case ControlHeadIdentifier.Visor:
					if(inputViewModel.PhysicalId >= 14 && inputViewModel.PhysicalId <= 22)
						return false;
					break;
			}

			if(inputViewModel.PhysicalId.Equals((byte) 32) ||
			   inputViewModel.PhysicalId.Equals((byte) 33) ||
			   inputViewModel.PhysicalId.Equals((byte) 34) ||
			   inputViewModel.PhysicalId.Equals((byte) 35))
				return true;

			//All other inputs
			if(inputViewModel.PhysicalId <= 22)
				return true;
			return false;
		}

		/// <summary>
		/// Builds the five sub-pages in a fixed order that other code indexes by position: 0
		/// Properties, 1 Lightbar, 2 TaDirection, 3 TaFlash, 4 Accessories. Both Traffic Advisor
		/// pages share a label and brush. A missing key or a non-Brush resource yields a null
		/// brush.
		/// </summary>
		private ObservableCollection<Subpage> InitializeNavigationSubpages()
		{
			var resourceDictionary = new ResourceDictionary
			                             {Source = new Uri("pack://application:,,,/Alrano.CenCom.Sapphire;component/View/SubNavigationMenuViewResourceDictionary.xaml", UriKind.Absolute)};
			_subpages = new ObservableCollection<Subpage>();
			_subpages.Add(new Subpage(SubNavigationPage.Properties, "Properties", "Properties", resourceDictionary["Properties"] as Brush));
			_subpages.Add(new Subpage(SubNavigationPage.Lightbar, "Lightbar", "Lightbar", resourceDictionary["Lightbar"] as Brush));
			_subpages.Add(new Subpage(SubNavigationPage.TaDirection, "Traffic Advisor", "Traffic Advisor", resourceDictionary["TrafficAdvisor"] as Brush));
			_subpages.Add(new Subpage(SubNavigationPage.TaFlash, "Traffic Advisor", "Traffic Advisor", resourceDictionary["TrafficAdvisor"] as Brush));
			_subpages.Add(new Subpage(SubNavigationPage.Accessories, "Accessories", "Accessories", resourceDictionary["Accessories"] as Brush));
			return _subpages;
		}

		/// <summary>
		/// Keyword lookup falls back from the active input's macro to its abbreviation, then to the
		/// getting-started keyword. Enum.Parse throws if the abbreviation text is not an
		/// Abbreviation member name.
		/// </summary>
		private void LaunchContextSensitiveHelpCommandExecuted()
		{
			string keyword = Help.GetContextSensitiveHelpKeyword(ActiveInputViewModel.Input.GetMacro());
			if(string.IsNullOrEmpty(keyword))
			{
				var abbreviation = (Abbreviation) Enum.Parse(typeof(Abbreviation), ActiveInputViewModel.Abbreviation);
				keyword = Help.GetContextSensitiveHelpKeyword(abbreviation);
				if(string.IsNullOrEmpty(keyword))
				    keyword = Strings.GettingStartedContextSensitiveHelpKeyword;
			}

			Help.LaunchContextSensitiveHelp(keyword);
		}

		/// <summary>
		/// Dispatches a macro to the matching controller loader at the given location; a macro with
		/// no case loads nothing.
		/// </summary>
		private void LoadNewMacro(Macro macro, byte location)
		{
			switch(macro)
			{
				case Macro.AirHorn:
					_configuration.Controller.LoadAirHorn(location);
					break;
				case Macro.AuxOne:
					_configuration.Controller.LoadAuxOne(location);
					break;
				case Macro.AuxTwo:
					_configuration.Controller.LoadAuxTwo(location);
					break;
				case Macro.Default:
					_configuration.Controller.LoadDefault(location);
					break;
				case Macro.Gunlock:
					_configuration.Controller.LoadGunlock(location);
					break;
				case Macro.GunlockArm:
					_configuration.Controller.LoadGunlockArm(location);
					// Arm and Hold also load their press counterpart at the fixed location 17.
					_configuration.Controller.LoadGunlockPressArm(17);
					break;
				case Macro.GunlockHold:
					_configuration.Controller.LoadGunlockHold(location);
					_configuration.Controller.LoadGunlockPressHold(17);
					break;
				case Macro.HandsFree:
					_configuration.Controller.LoadHandsFree(location);
					break;
				case Macro.HornRing:
					_configuration.Controller.LoadHornRing(location);
					break;
				case Macro.RemoteInput1:
					_configuration.Controller.LoadRemoteInput1(location);
					break;
				case Macro.RemoteInput2:
					_configuration.Controller.LoadRemoteInput2(location);
					break;
				case Macro.LowPower:
					_configuration.Controller.LoadLowPower(location);
					break;
				case Macro.Manual:
					_configuration.Controller.LoadManual(location);
					break;
				case Macro.Radio:
					_configuration.Controller.LoadRadio(location);
					break;
				case Macro.Park:
                    _configuration.Controller.LoadParkKill(location);
					break;
                case Macro.Standby:
					_configuration.Controller.LoadStandby(location);
					break;
				case Macro.T3Off:
					_configuration.Controller.LoadT3(location);
					break;
				case Macro.TaDirection:
					_configuration.Controller.LoadTaDirection(location);
					// The TA view models are null until the input view models have been built, so
					// these guards skip the rear TA refresh in that case.
					if(TaDirectionViewModel == null)
						break;
					TAFlashPattern pattern = TaDirectionViewModel.RetrieveArmRearTAPattern();
					if(pattern == null)
						break;
					TaDirectionViewModel.AddRearTAInstructions(location, pattern);
					break;
				case Macro.TaFlash:
					_configuration.Controller.LoadTaFlash(location);
					//refresh TA parameters
					if(TaFlashViewModel == null)
						break;
					TaFlashViewModel.UpdateRearTAInstructions(location);
					break;
				case Macro.Wail:
					_configuration.Controller.LoadWail(location);
					break;
				case Macro.Yelp:
					_configuration.Controller.LoadYelp(location);
					break;
			}
		}

		/// <summary>
		/// Shows a view model by moving the default view of SubViewModels to it and reading back
		/// CurrentItem. For an item not in the collection, MoveCurrentTo leaves CurrentItem null,
		/// which would set CurrentSubViewModel to null.
		/// </summary>
		private void ShowSubView(ViewModelBase viewModel)
		{
			// passing in null creates null view do to invalid current item
			if(viewModel == null)
				return;
			ICollectionView collectionView = CollectionViewSource.GetDefaultView(SubViewModels);
			if(collectionView != null)
			{
				collectionView.MoveCurrentTo(viewModel);
				CurrentSubViewModel = collectionView.CurrentItem as ViewModelBase;
			}
		}

		/// <summary>
		/// The parameter must be a boxed SubNavigationPage, or ArgumentException is thrown. Each
		/// page maps to one sub view model, and a null one is ignored by ShowSubView.
		/// </summary>
		private void SubNavigateCommandExecuted(object param)
		{
			if(!(param is SubNavigationPage))
				throw new ArgumentException(Strings.NavigationPageParameter);
			var enumValue = (SubNavigationPage) param;
			switch(enumValue)
			{
				case SubNavigationPage.Properties:
					ShowSubView(InputPropertiesViewModel);
					break;
				case SubNavigationPage.Lightbar:
					ShowSubView(LightbarViewModel);
					break;
				case SubNavigationPage.TaDirection:
					ShowSubView(TaDirectionViewModel);
					break;
				case SubNavigationPage.TaFlash:
					ShowSubView(TaFlashViewModel);
					break;
				case SubNavigationPage.Accessories:
					ShowSubView(AccessoriesViewModel);
					break;
			}
		}

		/// <summary>
		/// Raises the change for PhotocellInputVisibility after the lightbar's AutoHighLow flag
		/// changes.
		/// </summary>
		public void UpdatePhotocellVisibility()
		{
			OnPropertyChanged("PhotocellInputVisibility");
		}

		/// <summary>
		/// Needs exactly five sub-pages, since positions 1–3 are used directly. The active macro
		/// leaves one visible tab among Lightbar, TaDirection and TaFlash, and jumps there first
		/// when the current page is being hidden. For example, selecting a TaFlash input while on
		/// Lightbar moves to Subpages[3] and hides tabs 1 and 2.
		/// </summary>
		private void UpdateSubNavigationMenuTabVisibilities()
		{
			if(_subpages.Count != 5)
				throw new ArgumentException(Strings.SubpageCountErrorMessage);
			if(ActiveInputViewModel.Input.GetMacro() == Macro.TaDirection)
			{
				if(CurrentSubpage.Page == SubNavigationPage.Lightbar || CurrentSubpage.Page == SubNavigationPage.TaFlash)
				{
					CurrentSubpage = Subpages[2];
					SubNavigateCommand.Execute(SubNavigationPage.TaDirection);
				}
				_subpages[1].Visibility = Visibility.Collapsed;
				_subpages[2].Visibility = Visibility.Visible;
				_subpages[3].Visibility = Visibility.Collapsed;
			}
			else if(ActiveInputViewModel.Input.GetMacro() == Macro.TaFlash)
			{
				if(CurrentSubpage.Page == SubNavigationPage.Lightbar || CurrentSubpage.Page == SubNavigationPage.TaDirection)
				{
					CurrentSubpage = Subpages[3];
					SubNavigateCommand.Execute(SubNavigationPage.TaFlash);
				}
				_subpages[1].Visibility = Visibility.Collapsed;
				_subpages[2].Visibility = Visibility.Collapsed;
				_subpages[3].Visibility = Visibility.Visible;
			}
			else
			{
				if(CurrentSubpage.Page == SubNavigationPage.TaDirection || CurrentSubpage.Page == SubNavigationPage.TaFlash)
				{
					CurrentSubpage = Subpages[1];
					SubNavigateCommand.Execute(SubNavigationPage.Lightbar);
				}
				_subpages[1].Visibility = Visibility.Visible;
				_subpages[2].Visibility = Visibility.Collapsed;
				_subpages[3].Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Lets other code force bindings on ActiveInputViewModel to refresh.
		/// </summary>
		public void ThrowPropertyChanged()
		{
			OnPropertyChanged("ActiveInputViewModel");
		}

		/// <summary>
		/// Runs on each system assembly. It passes the controller's product id to the owner's
		/// communication, rebuilds the input and output view models (which recreates the column and
		/// sub-page view models and reselects input 0), and rebuilds the lightheads. An accessory
		/// is recreated only when exactly one is present, and any wait cursor is cleared.
		/// </summary>
		private void CenComConfiguration_SystemAssembledEvent(object sender, EventArgs e)
		{
			_owner.AsynchronousCommunication.ProductId = this.Configuration.Controller.ProductId;
            InitializeInputViewModels();
			InitializeOutputViewModels();
			// LightbarViewModel is non-null here because InitializeInputViewModels has just
			// created it.
			LightbarViewModel.InitializeLightheadViewModels();
			if(_configuration.Controller.Accessories.Count == 1)
				AccessoriesViewModel.CreateAccessory(_configuration.Controller.Accessories[0].AccessoryId);

			OnPropertyChanged("ControlHeadIdentifier");
			Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// Fires for every input, not only the active one.
		/// </summary>
		private void inputViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "ActiveStateViewModel")
				OnPropertyChanged("ActiveInputViewModel");
		}

		/// <summary>
		/// Unsubscribes from the static event first, then detaches and disposes each input view
		/// model and every child view model created so far. The null checks cover models that were
		/// never built.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(!_disposed)
			{
				if(disposing)
				{
					CenComConfiguration.SystemAssembledEvent -= CenComConfiguration_SystemAssembledEvent;
					if(_inputViewModels != null)
					{
						foreach(InputViewModel inputViewModel in _inputViewModels)
						{
							inputViewModel.PropertyChanged -= inputViewModel_PropertyChanged;
							inputViewModel.Dispose();
						}
						_inputViewModels = null;
					}
					if(_inputPropertiesViewModel != null)
						_inputPropertiesViewModel.Dispose();
					if(_propertiesColumnViewModel != null)
						_propertiesColumnViewModel.Dispose();
					if(_buttonsColumnViewModel != null)
						_buttonsColumnViewModel.Dispose();
					if(_outputsColumnViewModel != null)
						_outputsColumnViewModel.Dispose();
					if(_tonesColumnViewModel != null)
						_tonesColumnViewModel.Dispose();
					if(_lightbarViewModel != null)
						_lightbarViewModel.Dispose();
					if(_taDirectionViewModel != null)
						_taDirectionViewModel.Dispose();
					if(_taFlashViewModel != null)
						_taFlashViewModel.Dispose();
					if(_accessoriesViewModel != null)
						_accessoriesViewModel.Dispose();
				}
				_disposed = true;
			}
			base.Dispose(disposing);
		}
	}
}
