/*
 * Keeps traffic advisor (TA) settings in step with the instructions of the owner's active input
 * state. It covers the arm, front, rear and two expansion locations and works both ways: from
 * settings to instructions, and from instructions back to settings. Changing a setting runs an
 * Update...TAInstructions method, which takes out the rules behind that location's TA
 * instructions, removes and regenerates the instructions through TaInstructionHelper, and lets the
 * lightbar, accessory or output view models reparse. It then reinserts the rules at the new start
 * index and rewrites the GuiTaHelperInstruction that stores direction, invert flags and lamp
 * count. ParseInstructions goes the other way when the owner's active input changes, mostly
 * writing the backing fields directly so the setters do not regenerate anything. Expansion one is
 * read from controller AccessoryTwo and expansion two from AccessoryOne, and the UpdateAll...
 * methods walk every state of every input rather than only the active one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using log4net;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Cantrol.View;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.Logging.Log4Net;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.Cantrol.ViewModel
{
	/// <summary>
	/// View model behind the traffic advisor editor. It holds the owning ProgramViewModel, reads
	/// hardware from the owner's configuration, and overrides Dispose to detach the two event
	/// handlers it attaches in the constructor.
	/// </summary>
	public class TrafficAdvisorViewModel : ViewModelBase, IRuleViewModel
	{

		#region Privates

		/// <summary>
		/// Captured from the owner at construction and never reassigned; the lightbar, accessories
		/// and controller id are read through it on every call, so changes made inside that
		/// configuration object are seen here.
		/// </summary>
		private readonly Alrano.Cantrol.Model.CantrolConfiguration _configuration;
		/// <summary>
		/// Guards Dispose so the event handlers are detached at most once even if Dispose runs
		/// repeatedly.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// Source of the active input, the hardware choices and the lightbar, accessories and
		/// outputs view models this class asks to reparse; it is also the event source subscribed
		/// to in the constructor.
		/// </summary>
		private ProgramViewModel _owner;
		/// <summary>
		/// One logger shared by all instances, named after the declaring type found through
		/// reflection; it records the fallbacks taken when hardware choices are missing.
		/// </summary>
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);


		#endregion

		#region Public Properties

		/// <summary>
		/// Set only while EditRuleCommandExecuted has the rules dialog open, because the dialog's
		/// DataContext is this object and it binds through this property; it is set back to null
		/// once the rules are reinserted.
		/// </summary>
		public RulesWindowViewModel RulesWindowViewModel { get; set; }

		/// <summary>
		/// Gets and Sets the Active Arm Invert value
		/// </summary>
		/// -----------------------------------------------------------------
		public bool ActiveArmInvert
		{
			get { return _activeArmInvert; }
			set
			{
				// Returning on an unchanged value prevents a full remove-and-regenerate of the arm
				// instructions and their rules when a binding writes back the same value.
				if (value == _activeArmInvert) return;
				_activeArmInvert = value;
				// Only the arm instructions, their rules and the helper instruction are rebuilt;
				// the change notification comes afterwards, so bound views see the regenerated
				// state.
				UpdateArmTAInstructions();
				OnPropertyChanged("ActiveArmInvert");
			}
		}

		/// <summary>
		/// Gets and Sets the Active Arm TA Pattern
		/// </summary>
		/// -----------------------------------------------------------------
		public TAFlashPattern ActiveArmTAPattern
		{
			get { return _activeArmTAPattern; }
			set 
			{
				// A null pattern is ignored, so a binding cannot clear the arm pattern; clearing
				// goes through RemoveArmTaInstructions, which writes the backing field directly.
				if (value == null) return;
				if (value == _activeArmTAPattern) return;
				_activeArmTAPattern = value;
				UpdateArmTAInstructions();
				OnPropertyChanged("ActiveArmTAPattern");
			}
		}

		/// <summary>
		/// Gets and Sets the Active Direction
		/// </summary>
		/// -----------------------------------------------------------------		
		public TADirection ActiveDirection
		{
			get { return _activeDirection; }
			set
			{
				// Direction feeds every location's instructions and the helper instruction, so a
				// change here runs UpdateTAInstructions, which regenerates arm, front, rear and
				// both expansions in the active state.
				if (value == _activeDirection) return;
				_activeDirection = value;
				UpdateTAInstructions();
				OnPropertyChanged("ActiveDirection");
			}
		}

		/// <summary>
		/// Gets and Sets the Active Front Invert value
		/// </summary>
		/// -----------------------------------------------------------------
		public bool ActiveFrontInvert
		{
			get { return _activeFrontInvert; }
			set 
			{
				// A change to front invert also goes through UpdateTAInstructions, so every
				// location is regenerated, not only the front.
				if (value == _activeFrontInvert) return;
				_activeFrontInvert = value;
				UpdateTAInstructions();
				OnPropertyChanged("ActiveFrontInvert");
			}
		}

		/// <summary>
		/// Gets and Sets the Active Front TA Pattern
		/// </summary>
		/// -----------------------------------------------------------------
		public TAFlashPattern ActiveFrontTAPattern
		{
			get { return _activeFrontTAPattern; }
			set 
			{
				// Null is ignored for the same reason as the arm pattern;
				// RemoveFrontTACommandExecuted clears the backing field directly instead.
				if (value == null) return;
				if (value == _activeFrontTAPattern) return;
				_activeFrontTAPattern = value;
				UpdateFrontTAInstructions();
				OnPropertyChanged("ActiveFrontTAPattern");
			}
		}	

		/// <summary>
		/// Gets the Active Input View Model
		/// </summary>
		/// -----------------------------------------------------------------		
		public InputViewModel ActiveInputViewModel
		{
			// Not cached: each read follows the owner's current selection. Most instruction
			// methods dereference its ActiveStateViewModel without a null check, so they need an
			// active input with an active state.
			get { return this._owner.ActiveInputViewModel ; }
		}

		/// <summary>
		/// Gets and Sets the Active Rear Invert value
		/// </summary>
		/// -----------------------------------------------------------------
		public bool ActiveRearInvert
		{
			get { return _activeRearInvert; }
			set 
			{
				// Unlike front invert, rear invert regenerates only the rear instructions and
				// their rules.
				if (value == _activeRearInvert) return;
				_activeRearInvert = value;
				UpdateRearTAInstructions();
				OnPropertyChanged("ActiveRearInvert");
			}
		}

		/// <summary>
		/// Gets and Sets the Active Rear TA Pattern
		/// </summary>
		/// -----------------------------------------------------------------
		public TAFlashPattern ActiveRearTAPattern
		{
			get { return _activeRearTAPattern; }
			set
			{
				// Null is ignored here too; RemoveRearTACommandExecuted clears the backing field
				// directly.
				if (value == null) return;
				if (value == _activeRearTAPattern) return;
				_activeRearTAPattern = value;
				UpdateRearTAInstructions();
				OnPropertyChanged("ActiveRearTAPattern");
			}
		}

		/// <summary>
		/// Gets the list of available UNIQUE TA Flash Patterns
		/// </summary>
		/// -----------------------------------------------------------------
		public static Collection<TAFlashPattern> AvailableTAPatterns
		{
			get
			{
				// Static and taken straight from PatternReader, so every instance offers the same
				// pattern list for the pickers.
				return PatternReader.UniqueTAPatterns;
			}
		}

		/// <summary>
		/// Gets the Edit Rule Command
		/// </summary>
		/// -----------------------------------------------------------------
		public ICommand EditRuleCommand
		{
			get
			{
				if (_editRuleCommand == null)
				{
					// Built on first use and reused. The can-execute delegate passes the raw
					// command parameter on, and EditRuleCommandCanExecute throws unless it is a
					// TALocation, so every binding of this command needs a TALocation parameter.
					_editRuleCommand = new RelayCommand(param => EditRuleCommandExecuted(param), param => EditRuleCommandCanExecute(param));
				}
				return _editRuleCommand;
			}
		}

		/// <summary>
		/// Gets whether the arm TA options are enabled
		/// </summary>
		/// -----------------------------------------------------------------
		public bool EnableArmTAOptions
		{
			get
			{
				// The arm sub-options are only meaningful once an arm pattern is chosen, because
				// ActiveArmTAPattern cannot be set back to null through its setter.
				return ActiveArmTAPattern != null;
			}
		}

		/// <summary>
		/// Gets whether the direction options are enabled
		/// </summary>
		/// -----------------------------------------------------------------
		public bool EnableDirectionOptions
		{
			get
			{
				// Direction can be edited as soon as any location has a pattern. An expansion
				// counts only when it also has a lamp count, because AddExpansionTAInstructions
				// generates nothing without one.
				if (ActiveArmTAPattern != null) return true;
				if (ActiveFrontTAPattern != null) return true;
				if (ActiveRearTAPattern != null) return true;
				if (ExpansionOneTAPattern != null && ExpansionOneLampCount != null) return true;
				if (ExpansionTwoTAPattern != null && ExpansionTwoLampCount != null) return true;
				return false;
			}
		}

		/// <summary>
		/// The front invert option follows the front pattern: no pattern means no front
		/// instructions to invert.
		/// </summary>
		public bool EnableFrontInvert
		{
			get
			{
				return ActiveFrontTAPattern != null;
			}
		}

		/// <summary>
		/// Gets whether the lightbar has a front traffic advisor
		/// </summary>		
		/// -----------------------------------------------------------------
		public bool EnableFrontOptions
		{
			get
			{
				// Depends on the lightbar alone; accessories are not checked here, whereas
				// EnableRearOptions also looks at InnerEdge accessories.
				if (!this._configuration.Controller.Lightbar.HasFrontTrafficAdvisor)
				{
					return false;
				}
				return true;
			}
		}

		public bool EnableExpansionOneTaOptions
		{
			get
			{
				// Expansion one options are tied to AccessoryTwo and show only when its
				// AccessoryId is in _expansionIds; comparing with true turns the null from a
				// missing accessory into false.
				if (_configuration?.Controller?.AccessoryTwo != null && _expansionIds?.Contains(_configuration.Controller.AccessoryTwo.AccessoryId) == true)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Expansion one's invert choice follows its pattern, just as the front and rear invert
		/// options do.
		/// </summary>
		public bool EnableExpansionOneInvert
		{
			get
			{
				return ExpansionOneTAPattern != null;
			}
		}

		public bool EnableExpansionTwoTaOptions
		{
			get
			{
				// Mirror of expansion one, but checks AccessoryOne, the module that backs
				// expansion two.
				if (_configuration?.Controller?.AccessoryOne != null && _expansionIds?.Contains(_configuration.Controller.AccessoryOne.AccessoryId) == true)
				{
					return true;
				}

				return false;
			}
		}

		public bool EnableExpansionTwoInvert
		{
			get
			{
				return ExpansionTwoTAPattern != null;
			}
		}

		public bool EnableRearInvert
		{
			get
			{
				return ActiveRearTAPattern != null;
			}
		}

		/// <summary>
		/// Gets whether an accessory or the lightbar has a rear traffic advisor
		/// </summary>
		/// -----------------------------------------------------------------
		public bool EnableRearOptions
		{
			get
			{
				// The nested negations return false only when all three checks fail. Rear options
				// are enabled if AccessoryOne is an InnerEdge with a rear TA, or AccessoryTwo is,
				// or the lightbar has one.
				if (!(this._configuration.Controller.AccessoryOne is InnerEdge accessoryOne) || !accessoryOne.HasRearTrafficAdvisor)
				{
					if (!(this._configuration.Controller.AccessoryTwo is InnerEdge accessoryTwo) || !accessoryTwo.HasRearTrafficAdvisor)
					{
						if (!this._configuration.Controller.Lightbar.HasRearTrafficAdvisor)
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Gets and Sets the Has Rule Arm Property
		/// </summary>
		/// -----------------------------------------------------------------
		public bool HasRuleArm
		{
			get { return _hasRuleArm; }
			set
			{
				// The HasRule flags are written by UpdateHasRuleProperties after each
				// regeneration. ThrowAllOnPropertyChanged does not include them, so each setter
				// raises its own change.
				if (value == _hasRuleArm) return;
				_hasRuleArm = value;
				OnPropertyChanged("HasRuleArm");
			}
		}

		/// <summary>
		/// Gets and Sets the Has Rule Front Property
		/// </summary>
		/// -----------------------------------------------------------------
		public bool HasRuleFront
		{
			get { return _hasRuleFront; }
			set
			{
				if (value == _hasRuleFront) return;
				_hasRuleFront = value;
				OnPropertyChanged("HasRuleFront");
			}
		}

		/// <summary>
		/// Gets and Sets the Has Rule Rear Property
		/// </summary>
		/// -----------------------------------------------------------------
		public bool HasRuleRear
		{
			get { return _hasRuleRear; }
			set
			{
				if (value == _hasRuleRear) return;
				_hasRuleRear = value;
				OnPropertyChanged("HasRuleRear");
			}
		}

		/// <summary>
		/// Gets and Sets the Has Rule Expansion One Property
		/// </summary>
		/// -----------------------------------------------------------------
		public bool HasRuleExpansionOne
		{
			get { return _hasRuleExpansionOne; }
			set
			{
				if (value == _hasRuleExpansionOne) return;
				_hasRuleExpansionOne = value;
				OnPropertyChanged("HasRuleExpansionOne");
			}
		}

		/// <summary>
		/// Gets and Sets the Has Rule Expansion Two Property
		/// </summary>
		/// -----------------------------------------------------------------
		public bool HasRuleExpansionTwo
		{
			get { return _hasRuleExpansionTwo; }
			set
			{
				if (value == _hasRuleExpansionTwo) return;
				_hasRuleExpansionTwo = value;
				OnPropertyChanged("HasRuleExpansionTwo");
			}
		}

		/// <summary>
		/// Gets the Remove Arm Traffic Advisor Command
		/// </summary>
		/// -----------------------------------------------------------------
		public ICommand RemoveArmTACommand
		{
			get
			{
				if (_removeArmTACommand == null)
				{
					// Built on first use and reused; the command parameter is ignored and the
					// command is enabled while an arm pattern exists.
					_removeArmTACommand = new RelayCommand(param => RemoveArmTACommandExecuted(), param => RemoveArmTACommandCanExecute());
				}
				return _removeArmTACommand;
			}
		}

		/// <summary>
		/// Gets the Remove Front Traffic Advisor Command
		/// </summary>
		/// -----------------------------------------------------------------
		public ICommand RemoveFrontTACommand
		{
			get
			{
				if (_removeFrontTACommand == null)
				{
					// Enabled only while a front pattern exists; executing it clears the pattern
					// and invert flag and regenerates the front.
					_removeFrontTACommand = new RelayCommand(param => RemoveFrontTACommandExecuted(), param => RemoveFrontTACommandCanExecute());
				}
				return _removeFrontTACommand;
			}
		}

		/// <summary>
		/// Gets the Remove Rear Traffic Advisor Command
		/// </summary>
		/// -----------------------------------------------------------------
		public ICommand RemoveRearTACommand
		{
			get
			{
				if (_removeRearTACommand == null)
				{
					// Enabled only while a rear pattern exists; executing it clears the pattern
					// and invert flag and regenerates the rear.
					_removeRearTACommand = new RelayCommand(param => RemoveRearTACommandExecuted(), param => RemoveRearTACommandCanExecute());
				}
				return _removeRearTACommand;
			}
		}

		/// <summary>
		/// Gets and Sets the Update Control Head Display
		/// </summary>
		/// -----------------------------------------------------------------
		public bool UpdateControlHeadDisplay
		{
			get { return _updateControlHeadDisplay; }
			set
			{
				// Every location's add step ends by calling UpdateTADisplay with either its
				// direction or None depending on this flag, and the flag is stored in the helper
				// instruction, so a change regenerates all locations.
				if (value == _updateControlHeadDisplay) return;
				_updateControlHeadDisplay = value;
				UpdateTAInstructions();
				OnPropertyChanged("UpdateControlHeadDisplay");
			}
		}

		/// <summary>
		/// Has no equality check, so every write raises a change; it is only driven from the
		/// HasAcmIntegratedTa setter.
		/// </summary>
		public Visibility AcmIntegratedTaVisibility
		{
			get
			{
				return _acmIntegratedTaVisibility;
			}
			set
			{
				_acmIntegratedTaVisibility = value;
				OnPropertyChanged("AcmIntegratedTaVisibility");
			}
		}

		public bool HasAcmIntegratedTa
		{
			get
			{
				return _hasAcmIntegratedTa;
			}
			set
			{				
				// Visibility is updated before the field so the arm section hides or shows on the
				// same write, and a false value is also acted on when it repeats the current one.
				AcmIntegratedTaVisibility = value ? Visibility.Visible : Visibility.Collapsed;
				_hasAcmIntegratedTa = value;
				// Turning integrated lamps off clears the arm pattern and invert flag and
				// regenerates the arm instructions. This also happens when ParseInstructions or
				// the hardware handler assigns false.
				if (value == false)
				{
					RemoveArmTaInstructions();
				}
				OnPropertyChanged("HasAcmIntegratedTa");
			}
		}

		/// <summary>
		/// Lamp count choices come from the static list on ExpansionModule, so both expansion
		/// pickers offer the same values.
		/// </summary>
		public Collection<byte> ExpansionLampCounts
		{
			get { return ExpansionModule.SupportedLampCounts; }
		}

		/// <summary>
		/// Gets and Sets the Expansion One Lamp Count.  Also triggers an update of any TA patterns on expansion one.
		/// </summary>
		/// -----------------------------------------------------------------
		public byte? ExpansionOneLampCount
		{
			// The lamp count is stored on the AccessoryTwo ExpansionModule itself, not in this
			// view model. It reads null when AccessoryTwo is not an ExpansionModule, and the
			// setter then does nothing.
			get { return (_configuration?.Controller?.AccessoryTwo as ExpansionModule)?.TaLampCount; }
			set
			{
				var expansionModule = _configuration?.Controller?.AccessoryTwo as ExpansionModule;
				if (expansionModule == null) return;

				// The old count is kept because the TA outputs of an expansion depend on its lamp
				// count. Removal must use the old outputs: going from 4 to 6 lamps removes the
				// instructions on the 4-lamp outputs and then adds them on the 6-lamp outputs.
				var previousLampCount = expansionModule.TaLampCount;

				// There is no equality check, so writing the same count still regenerates
				// expansion one in every state that has a pattern on this module. Writing null
				// only removes the instructions, because AddExpansionTAInstructions needs a lamp
				// count.
				expansionModule.TaLampCount = value;
				UpdateAllExpansionTaInstructions(_configuration.Controller.AccessoryTwo, TALocation.ExpansionOne, ExpansionOneLampCount, ExpansionOneInvert, previousLampCount);
				OnPropertyChanged("ExpansionOneLampCount");
			}
		}

		/// <summary>
		/// Gets and Sets the Expansion Two Lamp Count.  Also triggers an update of any TA patterns on expansion two.
		/// </summary>
		/// -----------------------------------------------------------------
		public byte? ExpansionTwoLampCount
		{
			// Expansion two's lamp count lives on the AccessoryOne module.
			get { return (_configuration?.Controller?.AccessoryOne as ExpansionModule)?.TaLampCount; }
			set
			{
				var expansionModule = _configuration?.Controller?.AccessoryOne as ExpansionModule;
				if (expansionModule == null) return;

				// Kept for the same reason as in ExpansionOneLampCount, so that instructions on
				// the old output set are removed before the new ones are added.
				var previousLampCount = expansionModule.TaLampCount;

				expansionModule.TaLampCount = value;
				UpdateAllExpansionTaInstructions(_configuration.Controller.AccessoryOne, TALocation.ExpansionTwo, ExpansionTwoLampCount, ExpansionTwoInvert, previousLampCount);
				OnPropertyChanged("ExpansionTwoLampCount");
			}
		}

		/// <summary>
		/// Gets and Sets the Expansion One TA Pattern.  Also updates the instructions for expansion one.
		/// </summary>
		/// -----------------------------------------------------------------
		public TAFlashPattern ExpansionOneTAPattern
		{
			get { return _expansionOneTaPattern; }
			set
			{
				// Unlike the arm, front and rear patterns, null is accepted here. That is how
				// RemoveExpansionOneTACommandExecuted clears the pattern, which removes the
				// module's instructions and leaves AddExpansionTAInstructions with nothing to add.
				if (value == _expansionOneTaPattern) return;
				_expansionOneTaPattern = value;
				// A pattern change regenerates only the active state, whereas lamp count and
				// invert changes go through UpdateAllExpansionTaInstructions and touch every
				// state.
				UpdateExpansionTAInstructions(_configuration.Controller.AccessoryTwo, TALocation.ExpansionOne, ExpansionOneLampCount, ExpansionOneTAPattern, ExpansionOneInvert);
				// The full notification is raised so that EnableDirectionOptions and
				// EnableExpansionOneInvert, which depend on this pattern, refresh as well.
				ThrowAllOnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets and Sets the Expansion Two TA Pattern.  Also updates the instructions for expansion two.
		/// </summary>
		/// -----------------------------------------------------------------
		public TAFlashPattern ExpansionTwoTAPattern
		{
			get { return _expansionTwoTaPattern; }
			set
			{
				if (value == _expansionTwoTaPattern) return;
				_expansionTwoTaPattern = value;
				// Expansion two is regenerated from AccessoryOne with its own lamp count and
				// invert status.
				UpdateExpansionTAInstructions(_configuration.Controller.AccessoryOne, TALocation.ExpansionTwo, ExpansionTwoLampCount, ExpansionTwoTAPattern, ExpansionTwoInvert);
				ThrowAllOnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets the Remove Accessory One Lamp Count Command
		/// </summary>
		/// -----------------------------------------------------------------
		public ICommand RemoveAccessoryOneLampCountCommand
		{
			get
			{
				if (_removeAccessoryOneLampCountCommand == null)
				{
					// Enabled while expansion one has a lamp count; executing it first removes the
					// expansion one pattern and then clears the count.
					_removeAccessoryOneLampCountCommand = new RelayCommand(param => RemoveExpansionOneLampCountCommandExecuted(), param => RemoveExpansionOneLampCountCommandCanExecute());
				}
				return _removeAccessoryOneLampCountCommand;
			}
		}

		/// <summary>
		/// Gets the Remove Expansion Two Lamp Count Command
		/// </summary>
		/// -----------------------------------------------------------------
		public ICommand RemoveAccessoryTwoLampCountCommand
		{
			get
			{
				if (_removeAccessoryTwoLampCountCommand == null)
				{
					_removeAccessoryTwoLampCountCommand = new RelayCommand(param => RemoveExpansionTwoLampCountCommandExecuted(), param => RemoveExpansionTwoLampCountCommandCanExecute());
				}
				return _removeAccessoryTwoLampCountCommand;
			}
		}

		/// <summary>
		/// Gets the Remove Expansion One TA Command
		/// </summary>
		/// -----------------------------------------------------------------
		public ICommand RemoveAccessoryOneTACommand
		{
			get
			{
				if (_removeAccessoryOneTACommand == null)
				{
					// Enabled while expansion one has a pattern; executing it clears the pattern
					// and then the invert flag.
					_removeAccessoryOneTACommand = new RelayCommand(param => RemoveExpansionOneTACommandExecuted(), param => RemoveExpansionOneTACommandCanExecute());
				}
				return _removeAccessoryOneTACommand;
			}
		}

		/// <summary>
		/// Gets the Remove Expansion Two Traffic Advisor Command
		/// </summary>
		/// -----------------------------------------------------------------
		public ICommand RemoveAccessoryTwoTACommand
		{
			get
			{
				if (_removeAccessoryTwoTACommand == null)
				{
					_removeAccessoryTwoTACommand = new RelayCommand(param => RemoveExpansionTwoTACommandExecuted(), param => RemoveExpansionTwoTACommandCanExecute());
				}
				return _removeAccessoryTwoTACommand;
			}
		}

		/// <summary>
		/// Gets and Sets the Expansion One Invert Status.  Also updates the instructions for expansion one.
		/// </summary>
		/// -----------------------------------------------------------------
		public bool ExpansionOneInvert
		{
			// The invert status is stored on the module like the lamp count, and reads false when
			// AccessoryTwo is not an ExpansionModule.
			get { return (_configuration?.Controller?.AccessoryTwo as ExpansionModule)?.TaInvertStatus ?? false; }
			set
			{
				var expansionModule = _configuration?.Controller?.AccessoryTwo as ExpansionModule;
				if (expansionModule == null) return;
				if (value == expansionModule.TaInvertStatus) return;
				expansionModule.TaInvertStatus = value;
				// No previous lamp count is passed, so removal in each state uses the current
				// count; only the direction swap changes between the removed and the regenerated
				// instructions.
				UpdateAllExpansionTaInstructions(_configuration.Controller.AccessoryTwo, TALocation.ExpansionOne, ExpansionOneLampCount, ExpansionOneInvert);
				OnPropertyChanged("ExpansionOneInvert");
			}
		}

		/// <summary>
		/// Gets and Sets the Expansion Two Invert Status.  Also updates the instructions for expansion two.
		/// </summary>
		/// -----------------------------------------------------------------
		public bool ExpansionTwoInvert
		{
			get { return (_configuration?.Controller?.AccessoryOne as ExpansionModule)?.TaInvertStatus ?? false; }
			set
			{
				var expansionModule = _configuration?.Controller?.AccessoryOne as ExpansionModule;
				if (expansionModule == null) return;
				if (value == expansionModule.TaInvertStatus) return;
				expansionModule.TaInvertStatus = value;
				// Same as expansion one, but on AccessoryOne, and it rewrites every state that has
				// a pattern on that module.
				UpdateAllExpansionTaInstructions(_configuration.Controller.AccessoryOne, TALocation.ExpansionTwo, ExpansionTwoLampCount, ExpansionTwoInvert);
				OnPropertyChanged("ExpansionTwoInvert");
			}
		}

		#endregion

		#region Construction

		#pragma warning disable
		/// <summary>
		/// Initializes an instance of the TrafficAdvisorViewModel class
		/// </summary>
		/// <param name="owner">The Program ViewModel that owns it</param>
		/// -----------------------------------------------------------------
		public TrafficAdvisorViewModel(ProgramViewModel owner)
		{
			// A null owner is rejected up front because the constructor dereferences it
			// immediately and every member reaches through it.
			if (owner == null)
			{
				// ReSharper disable once NotResolvedInText
				throw new ArgumentNullException(Strings.OwnerParameter);
			}

			_owner = owner;
			// Reparses whenever the owner reports a new active input, so the fields always
			// describe the state being edited.
			_owner.PropertyChanged += owner_PropertyChanged;
            // ChooseHardwareViewModel is dereferenced here without a null check, so the owner must
            // already have one when this view model is built.
            _owner.ChooseHardwareViewModel.PropertyChanged += ChooseHardwareViewModelOnPropertyChanged;
			_configuration = owner.Configuration;
		}
		#pragma warning disable

		#endregion

		#region Methods - Instruction Helper Methods
		private void AddArmIntegratedTAInstructions()
		{
			// Light type and lamp count come from the hardware choices; when they are missing the
			// code falls back to Led and eight lamps and logs an error instead of stopping.
			var lightType = _owner?.ChooseHardwareViewModel?.LightType;
			if (lightType == null)
			{
				lightType = OutputType.Led;
				Log?.Error($"{nameof(AddArmIntegratedTAInstructions)} called when " + $"{nameof(this._owner.ChooseHardwareViewModel)} was null, defaulting to Led.", true);
			}
			AddArmIntegratedTAInstructions(ActiveInputViewModel?.ActiveStateViewModel, ActiveArmTAPattern, ActiveDirection, ActiveArmInvert, GetLampCount(), lightType.Value);
		}

		/// <summary>
		/// Works on any state, which lets UpdateAllArmTaInstructions reuse it for states other than
		/// the active one. Without a state or a pattern it adds nothing, so a cleared arm pattern
		/// leaves only the removal done beforehand.
		/// </summary>
		private void AddArmIntegratedTAInstructions(StateViewModel viewModel, TAFlashPattern pattern, TADirection direction, bool armInverted, int lampCount, OutputType lightType)
		{
			if (viewModel == null || pattern == null) return;

			// Inversion swaps Left and Right only: with armInverted, Left becomes Right and Right
			// becomes Left, and any other direction passes through unchanged.
			if ((direction == TADirection.Left) && armInverted)
			{
				direction = TADirection.Right;
			}
			else if ((direction == TADirection.Right) && armInverted)
			{
				direction = TADirection.Left;
			}

			// The bitmap depends on both lamp count and inverted direction and is marked on in the
			// state's on-instruction before any pattern instruction is added.
			var bitmap = TaInstructionHelper.GetBitmap(lampCount, direction);

			viewModel.State.UpdateOnInstruction(14, true, bitmap);

			var instructions = TaInstructionHelper.GetArmTaInstructions(pattern, lampCount, direction, lightType);

			// The generated pattern instructions are pushed onto the matching output view models
			// before they go into the state, so the outputs screen shows the same patterns.
			AssignTrafficAdvisorPatternsToArmIntegratedOutputs(instructions);

			// An existing single display-update instruction and its rules are removed first.
			// UpdateTADisplay below then gets the inverted direction, or None when
			// UpdateControlHeadDisplay is off.
			RemoveUpdateControlHeadDisplayFlash(viewModel);
			viewModel.Instructions.AddRange(instructions);
			viewModel.UpdateTADisplay(UpdateControlHeadDisplay ? direction : TADirection.None);
		}

		private void AddFrontTAInstructions()
		{
			// We need an ActiveFrontTAPattern, if we don't have one then we can't continue

			if (ActiveFrontTAPattern == null) return;

			// Get the Active Direction

			TADirection frontDirection = ActiveDirection;

			// Update the Active Direction if the Front Invert option is true

			if (ActiveDirection == TADirection.Left && ActiveFrontInvert)
			{
				// Front inversion swaps Left and Right the same way as the arm; any other
				// direction is kept as is.
				frontDirection = TADirection.Right;
			}
			if (ActiveDirection == TADirection.Right && ActiveFrontInvert)
			{
				frontDirection = TADirection.Left;
			}

            // Retrieve the Front TrafficAdvisor objects from the Lightbar

            Collection<TrafficAdvisor> frontTAs = 
                new Collection<TrafficAdvisor>(this._configuration.Controller.Lightbar.GetTrafficAdvisorCollection().Where(
                trafficAdvisor => TrafficAdvisor.FrontTrafficAdvisorFilter.Contains(trafficAdvisor.Location)).ToList());

            //  Get the Off Groups

            Collection<byte> lightbarOffGroup = this._configuration.Controller.Lightbar.FrontOffGroup;
			Collection<InstructionBase> taInstructions = new Collection<InstructionBase>();

			//  Go through all front traffic advisors and create the instructions necessary for the active TA pattern

			foreach (TrafficAdvisor ta in frontTAs)
			{
			    // Advisors with no outputs are skipped, so they get no on bits and no
			    // instructions.
			    if (ta.BitmapCollection.Count <= 0) continue;
                // The dual-port outputs for the same bitmap, looked up with LightType.Brake, are
                // also marked on, so both output sets are lit under the lightbar's device id.
                var dualBitmapCollection = this._configuration.Controller.Lightbar.GetDualPortIndexCollection(ta.BitmapCollection, LightType.Brake);

			    ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(this._configuration.Controller.Lightbar.DeviceId, true, ta.BitmapCollection);
			    ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(this._configuration.Controller.Lightbar.DeviceId, true, dualBitmapCollection);
			    // Instructions are generated per advisor and appended right away; the variable is
			    // overwritten on each pass, so it holds only the last advisor's set after the
			    // loop.
			    taInstructions = TaInstructionHelper.GetLightbarTaInstructions(this._configuration.Controller.Lightbar, ActiveFrontTAPattern, ta.Location, frontDirection);

			    this.ActiveInputViewModel.ActiveStateViewModel.Instructions.AddRange(taInstructions);

			    // The lightbar's off patterns are adjusted only when the lightbar has a front off
			    // group; with an empty group the advisor loop just moves on.
			    if (lightbarOffGroup.Count <= 0) continue;
			    this._owner.LightbarViewModel.UpdateOffPatternsFromTrafficAdvisor(ta.BitmapCollection, ActiveFrontTAPattern);
			}

			// If the instructions for the control head were added, and if we need to update the control head then update it, otherwise don't

			if (UpdateControlHeadDisplay)
			{
                // The front display uses the uninverted ActiveDirection, unlike the arm path,
                // which passes its inverted direction.
                ActiveInputViewModel.ActiveStateViewModel.UpdateTADisplay(ActiveDirection);
			}
			else
			{
                ActiveInputViewModel.ActiveStateViewModel.UpdateTADisplay(TADirection.None);
			}
		}

		    /// <summary>
	    ///     Add any Arm Integrated rule that may have existed
	    /// </summary>
	    /// <param name="armRules"></param>
	    private void AddArmRulesBack(RulesWindowViewModel armRules)
	    {
	        AddArmRulesBack(ActiveInputViewModel?.ActiveStateViewModel, armRules);
	    }

	    /// <summary>
	    /// Rules are reinserted just before the first arm TA instruction: each Insert at index++
	    /// keeps the rules in order and pushes the TA instructions after them. Nothing happens when
	    /// there are no rules or no arm TA instructions to anchor to.
	    /// </summary>
	    private void AddArmRulesBack(StateViewModel viewModel, RulesWindowViewModel armRules)
	    {
	        if (viewModel?.Instructions == null) return;
	        if (armRules?.RuleItemViewModels == null) return;

	        if (armRules.RuleItemViewModels.Count <= 0) return;

	        var index = GetArmIntegratedTAInstructionStartIndex(viewModel);
	        if (index == -1) return;

            // The offset is the size measure from GetArmIntegratedTAInstructionOffset. It is cast
            // to byte for GetInstructions, so values above 255 keep only their low eight bits.
            var offset = GetArmIntegratedTAInstructionOffset(viewModel);

            var instructions = armRules.GetInstructions((byte)offset);
	        if (instructions == null) return;

	        foreach (var instruction in instructions)
	        {
	            viewModel.Instructions.Insert(index++, instruction);
	        }
	    }

	    /// <summary>
	    /// Same reinsertion as the arm, but anchored on the first lightbar front TA instruction.
	    /// frontRules is dereferenced without a check, so it must not be null.
	    /// </summary>
	    private void AddFrontRulesBack(RulesWindowViewModel frontRules)
		{
            int index = -1;
            int offset = 0;

            if (frontRules.RuleItemViewModels.Count > 0)
            {
                index = GetFrontTAInstructionStartIndex();

                if (index != -1)
                {
                    offset = GetFrontTAInstructionOffset();

                    var instructions = frontRules.GetInstructions((byte)offset);

                    foreach (InstructionBase instruction in instructions)
                    {
                        ActiveInputViewModel.ActiveStateViewModel.Instructions.Insert(index++, instruction);
                    }
                }
            }
		}

		/// <summary>
		/// Same reinsertion anchored on the first lightbar rear TA instruction; rearRules must not
		/// be null.
		/// </summary>
		private void AddRearRulesBack(RulesWindowViewModel rearRules)
		{
            int index = -1;
            int offset = 0;

            if (rearRules.RuleItemViewModels.Count > 0)
            {
                index = GetRearTAInstructionStartIndex();

                if (index != -1)
                {
                    offset = GetRearTAInstructionOffset();

                    var instructions = rearRules.GetInstructions((byte)offset);

                    foreach (InstructionBase instruction in instructions)
                    {
                        ActiveInputViewModel.ActiveStateViewModel.Instructions.Insert(index++, instruction);
                    }
                }
            }
		}

		/// <summary>
		/// The state defaults to the active one, so UpdateExpansionTAInstructions and the
		/// all-states loop share this code. The index and offset are taken from the given state,
		/// not from the active one.
		/// </summary>
		private void AddExpansionRulesBack(RulesWindowViewModel expansionRules, IAccessory expansionModule, int? lampCount, StateViewModel stateViewModel = null)
		{
			int index = -1;
			int offset = 0;

			if (stateViewModel == null)
			{
				stateViewModel = ActiveInputViewModel?.ActiveStateViewModel;
			}

			if (stateViewModel == null) return;

			if (expansionRules.RuleItemViewModels.Count > 0)
			{
				index = GetExpansionTAInstructionStartIndex(expansionModule, lampCount, stateViewModel);

				if (index != -1)
				{
					offset = GetExpansionTAInstructionOffset(expansionModule, lampCount, stateViewModel);

					var instructions = expansionRules.GetInstructions((byte)offset);

					foreach (InstructionBase instruction in instructions)
					{
						stateViewModel.Instructions.Insert(index++, instruction);
					}
				}
			}

		}

		/// <summary>
		/// Rear generation mirrors the front but also takes in rear advisors from InnerEdge
		/// accessories, and it uses each advisor's own DeviceId and DualBitmapCollection instead of
		/// the lightbar's dual-port lookup.
		/// </summary>
		private void AddRearTAInstructions()
		{
			// We need an ActiveRearTAPattern, if we don't have one then we can't continue

			if (ActiveRearTAPattern == null) return;

			// Get the Active Direction

			TADirection rearDirection = ActiveDirection;

			// Update the Active Direction if the Rear Invert option is true

			if (ActiveDirection == TADirection.Left && ActiveRearInvert)
			{
				rearDirection = TADirection.Right;
			}
			if (ActiveDirection == TADirection.Right && ActiveRearInvert)
			{
				rearDirection = TADirection.Left;
			}

			// Attempt to get access to the Accessory One and Two potential TrafficAdvisors

			var accessoryOne = _configuration.Controller.AccessoryOne as InnerEdge;
			// An accessory that is not an InnerEdge casts to null and adds no advisors to the rear
			// list.
			var accessoryTwo = _configuration.Controller.AccessoryTwo as InnerEdge;

			// Create the List of TrafficAdvisors and the Instructions

			Collection<InstructionBase> taInstructions = new Collection<InstructionBase>();
            Collection<TrafficAdvisor> rearTAs = new Collection<TrafficAdvisor>(this._configuration.Controller.Lightbar.GetTrafficAdvisorCollection().Where((trafficAdvisor) => TrafficAdvisor.RearTrafficAdvisorFilter.Contains(trafficAdvisor.Location)).ToList());

            // Add the Traffic Advisors from both the Accessory Two and Accessory One

            if (accessoryOne != null)
			{
                // Accessory advisors are appended after the lightbar's, so their instructions
                // follow the lightbar's in the state.
                rearTAs.AddRange(accessoryOne.GetTrafficAdvisorCollection(TALocation.Rear));
			}

			if (accessoryTwo != null)
			{
                rearTAs.AddRange(accessoryTwo.GetTrafficAdvisorCollection(TALocation.Rear));
			}

			// Go through all rear traffic advisors and create the instructions necessary for the active TA pattern

            Collection<byte> lightbarOffGroup = this._configuration.Controller.Lightbar.RearOffGroup;

            foreach (TrafficAdvisor ta in rearTAs)
			{
			    if (ta.BitmapCollection.Count <= 0) continue;
			    // Each advisor marks its outputs on under its own device id, so lightbar and
			    // accessory outputs go to separate device entries.
			    this.ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(ta.DeviceId, true, ta.BitmapCollection);
			    this.ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(ta.DeviceId, true, ta.DualBitmapCollection);
			    taInstructions = TaInstructionHelper.GetTaInstructions(ta, ActiveRearTAPattern, ta.Location, rearDirection);

			    this.ActiveInputViewModel.ActiveStateViewModel.Instructions.AddRange(taInstructions);

			    // Check if the off group has been used and update the patterns accordingly

			    if (lightbarOffGroup.Count <= 0) continue;
			    this._owner.LightbarViewModel.UpdateOffPatternsFromTrafficAdvisor(ta.BitmapCollection, ActiveRearTAPattern);
			}

			// If the instructions for the control head were added, and if we need to update the control head then update it, otherwise don't

            if (UpdateControlHeadDisplay)
            {
                // As with the front, the display gets the uninverted ActiveDirection, or None when
                // UpdateControlHeadDisplay is off.
                ActiveInputViewModel.ActiveStateViewModel.UpdateTADisplay(ActiveDirection);
            }
            else
            {
                ActiveInputViewModel.ActiveStateViewModel.UpdateTADisplay(TADirection.None);
            }
		}

		/// <summary>
		/// Generates one expansion module's TA instructions into a state. A pattern and a lamp
		/// count are both required, and the default direction of None means the current
		/// ActiveDirection.
		/// </summary>
		private void AddExpansionTAInstructions(IAccessory accessory, byte? lampCount, TAFlashPattern pattern, bool inverted,
			TADirection direction = TADirection.None, StateViewModel stateViewModel = null)
		{
			if (pattern == null || lampCount == null) return;

			if (direction == TADirection.None)
			{
				// Callers rebuilding other states pass the direction stored in that state's helper
				// instruction; a stored None still falls back to ActiveDirection here.
				direction = ActiveDirection;
			}

			if ((direction == TADirection.Left) && inverted)
			{
				direction = TADirection.Right;
			}
			else if ((direction == TADirection.Right) && inverted)
			{
				direction = TADirection.Left;
			}

			// The advisor set depends on both lamp count and the inverted direction, and an
			// accessory that is not an ExpansionModule yields null and ends the method.
			var tas = (accessory as ExpansionModule)?.GetTrafficAdvisorCollection(lampCount.Value, direction);

			if (tas == null) return;

			if (stateViewModel == null)
			{
				stateViewModel = ActiveInputViewModel?.ActiveStateViewModel;
			}

			if (stateViewModel == null) return;

			Collection<InstructionBase> taInstructions;

			foreach (TrafficAdvisor ta in tas)
			{
				// Advisors with no outputs are skipped; each remaining one marks its normal and
				// dual outputs on before its pattern instructions are added.
				if (ta.BitmapCollection.Count <= 0) continue;

				// Update StateInstruction for this TrafficAdvisor

				stateViewModel.State.UpdateOnInstruction(ta.DeviceId, true, ta.BitmapCollection);
				stateViewModel.State.UpdateOnInstruction(ta.DeviceId, true, ta.DualBitmapCollection);

				// Generate instructions based on the TrafficAdvisor model

				taInstructions = TaInstructionHelper.GetTaInstructions(ta, pattern, ta.Location, direction);

				stateViewModel.Instructions.AddRange(taInstructions);
			}

			if (UpdateControlHeadDisplay)
			{
				// Expansion display updates use the inverted direction, matching the arm path
				// rather than the front and rear paths.
				stateViewModel.UpdateTADisplay(direction);
			}
			else
			{
				stateViewModel.UpdateTADisplay(TADirection.None);
			}
		}

		/// <summary>
		/// Copies each arm pattern instruction onto the output view model whose BitmapIndex equals
		/// the instruction's OutputNumber. An output number matching no output, or more than one,
		/// is skipped.
		/// </summary>
		private void AssignTrafficAdvisorPatternsToArmIntegratedOutputs(Collection<InstructionBase> instructions)
		{
			var trafficAdvisorInstructions = instructions.OfType<SingleBytePatternInstruction>();

			foreach (var instruction in trafficAdvisorInstructions)
			{
				var outputs = _owner.OutputsViewModel.OutputViewModels.Where(outputViewModel => outputViewModel.BitmapIndex == instruction.OutputNumber);
				if (outputs.Count() != 1) continue;
				// The output gets a pattern looked up by the instruction's pattern id, then the
				// instruction's phase and delay, and then a full notification so the outputs
				// screen refreshes.
				outputs.ElementAt(0).FlashPattern = PatternReader.GetTAPatternCloneById((FlashPatternId) instruction.Pattern);
				outputs.ElementAt(0).FlashPattern.Phase = instruction.Phase;
				outputs.ElementAt(0).FlashPattern.Delay = instruction.Delay;
				outputs.ElementAt(0).ThrowAllOnPropertyChanged();
			}
		}
        #endregion
		#region Methods

		private bool EditRuleCommandCanExecute(object param)
		{
			// A missing or non-TALocation parameter throws rather than disabling the command, so
			// the view must always bind a TALocation.
			if (!(param is TALocation))
			{
				throw new ArgumentException(Strings.Parameter);
			}

			// Convert the Parameter into an ID
			var location = (TALocation)param;

			switch (location)
			{
				case TALocation.Arm:

					return ActiveArmTAPattern != null;

				case TALocation.Front:

					return ActiveFrontTAPattern != null;

				case TALocation.ExpansionOne:

					// Expansions need a lamp count as well as a pattern, because without a lamp
					// count there are no instructions to attach rules to; any location not listed
					// returns false.
					return ExpansionOneTAPattern != null && ExpansionOneLampCount != null;

				case TALocation.ExpansionTwo:

					return ExpansionTwoTAPattern != null && ExpansionTwoLampCount != null;

				case TALocation.Rear:

					return ActiveRearTAPattern != null;
			}
			return false;
		}

		private void EditRuleCommandExecuted(object param)
		{
			if (!(param is TALocation))
			{
				throw new ArgumentException(Strings.Parameter);
			}

			var location = (TALocation)param;

			// Update Indexes

			int index = -1;
			int offset = 0;

			// Index and offset are found before the dialog opens; a missing anchor leaves index at
			// -1 and the method returns without showing the window.
			UpdateRulesIndexAndOffset(location, ref index, ref offset);

			// Quit if there was a problem getting the indexes

			if (index == -1) return;

			// Launch the window 

			var window = new RulesWindow { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };

			// The existing rules are taken out of the state and handed to the dialog, so the state
			// holds no rules for this location while the dialog is open.
			var instructions = ActiveInputViewModel.ActiveStateViewModel.State.RemoveRules(index);

			this.RulesWindowViewModel = new RulesWindowViewModel(_configuration, instructions, "Traffic Advisor " + location);
			window.DataContext = this;
			// ShowDialog blocks until the window closes; everything after it works on the edited
			// rules.
			window.ShowDialog();

            // Retrieve the instructions

		    var generatedInstructions = this.RulesWindowViewModel.GetInstructions((byte)offset);

            // Update the index, incase something was added or removed

            index = UpdateRulesIndex(location);

            //  Quit if there was a problem

		    if (index == -1) return;

            // Add the instructions back into the state

		    foreach (var instruction in generatedInstructions)
		    {
		        // Rules go back just before the first TA instruction of the location, in the order
		        // GetInstructions returned them.
		        ActiveInputViewModel.ActiveStateViewModel.Instructions.Insert(index++, instruction);
		    }

            // Update rule property

            UpdateHasRuleProperties();

            // Remove references

		    RulesWindowViewModel = null;
		}

		private int GetArmIntegratedTAInstructionOffset()
		{
            return GetArmIntegratedTAInstructionOffset(ActiveInputViewModel?.ActiveStateViewModel);
		}

        /// <summary>
        /// The offset is 4 plus the byte count of every pattern instruction on the
        /// SpecialDeviceId.Ta device, or 0 when there are none. For example, three instructions of
        /// 6 bytes each give 4 + 18 = 22.
        /// </summary>
        private int GetArmIntegratedTAInstructionOffset(StateViewModel viewModel)
        {
            if (viewModel?.Instructions == null) return 0;

            var instructions = viewModel.Instructions
                .OfType<SingleBytePatternInstruction>()
                .Where(instruction => instruction?.DeviceId == (byte)SpecialDeviceId.Ta)
                .ToList();

            if (instructions.Count == 0) return 0;

            int offset = 4;

            foreach (var instruction in instructions)
            {
                offset += instruction?.Bytes()?.Count ?? 0;
            }

            return offset;
        }

		private int GetArmIntegratedTAInstructionStartIndex()
		{
			return GetArmIntegratedTAInstructionStartIndex(ActiveInputViewModel?.ActiveStateViewModel);
		}

		/// <summary>
		/// Returns the position of the first pattern instruction on the SpecialDeviceId.Ta device,
		/// with no filter on output numbers, or -1 when there is none or no state.
		/// </summary>
		private int GetArmIntegratedTAInstructionStartIndex(StateViewModel viewModel)
		{
			if (viewModel?.Instructions == null) return -1;

			var instructions = viewModel.Instructions
				.OfType<SingleBytePatternInstruction>()
				.Where(instruction => instruction?.DeviceId == (byte)SpecialDeviceId.Ta)
				.ToList();

			if (instructions.Count == 0) return -1;

			return viewModel.Instructions.IndexOf(instructions.ElementAt(0));
		}

		/// <summary>
		/// Collects the output numbers of all lightbar front advisors and sums the byte counts of
		/// lightbar pattern instructions on those outputs. The result is 4 plus that sum, or 0 when
		/// none match.
		/// </summary>
		private int GetFrontTAInstructionOffset()
		{
			Collection<byte> taOutputCollection = new Collection<byte>();

			var tas = new Collection<TrafficAdvisor>(_configuration.Controller.Lightbar.GetTrafficAdvisorCollection().Where((trafficAdvisor) => TrafficAdvisor.FrontTrafficAdvisorFilter.Contains(trafficAdvisor.Location)).ToList());

			foreach (var ta in tas)
			{
				taOutputCollection.AddRange(ta.BitmapCollection);
			}

			var taInstructions =
				ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>()
					.Where(
						instruction =>
							(instruction.DeviceId == _configuration.Controller.Lightbar.DeviceId && taOutputCollection.Contains(instruction.OutputNumber)));

			if (taInstructions.Count() == 0) return 0;

			int offset = 4;

			foreach (InstructionBase instruction in taInstructions)
			{
				offset += instruction.Bytes().Count;
			}

			return offset;
		}

		private int GetFrontTAInstructionStartIndex()
		{
			return GetFrontTAInstructionStartIndex(ActiveInputViewModel?.ActiveStateViewModel);
		}

		/// <summary>
		/// Returns the index of the first lightbar pattern instruction on a front advisor output,
		/// or -1 when none exists; this index is where front rules are removed and reinserted.
		/// </summary>
		private int GetFrontTAInstructionStartIndex(StateViewModel viewModel)
		{
			if (viewModel?.Instructions == null) return -1;

			Collection<byte> taOutputCollection = new Collection<byte>();

			var trafficAdvisors = this._configuration.Controller.Lightbar.GetTrafficAdvisorCollection().Where((trafficAdvisor) => TrafficAdvisor.FrontTrafficAdvisorFilter.Contains(trafficAdvisor.Location)).ToList();

			if (trafficAdvisors == null) return -1;

			foreach (var trafficAdvisor in trafficAdvisors)
			{
				if (trafficAdvisor != null)
				{
					taOutputCollection.AddRange(trafficAdvisor.BitmapCollection);
				}
			}

			var instructions = viewModel.Instructions
				.OfType<SingleBytePatternInstruction>()
				.Where(instruction => instruction?.DeviceId == _configuration.Controller.Lightbar.DeviceId
					&& taOutputCollection.Contains(instruction.OutputNumber))
				.ToList();

			if (instructions.Count == 0) return -1;

			return viewModel.Instructions.IndexOf(instructions.ElementAt(0));
		}

		/// <summary>
		/// When no hardware choice gives an arm lamp count, eight lamps are assumed and the
		/// fallback is logged.
		/// </summary>
		private int GetLampCount()
		{
			var lampCount = _owner?.ChooseHardwareViewModel?.ActiveArmTaLampCount;
			if (lampCount == null)
			{
				lampCount = 8;
				Log?.Error($"{nameof(AddArmIntegratedTAInstructions)} called when " + $"{nameof(this._owner.ChooseHardwareViewModel)} was null, defaulting lamps to 8.", true);
			}
			return lampCount.Value;
		}

		private RulesWindowViewModel GetPreservedRulesWindowViewModel(TALocation location)
		{
			return GetPreservedRulesWindowViewModel(ActiveInputViewModel?.ActiveStateViewModel, location);
		}

		/// <summary>
		/// Takes the location's rules out of the state and wraps them in a new
		/// RulesWindowViewModel. The rules are gone from the state from then on, so callers must
		/// put them back with the matching Add...RulesBack or they are lost.
		/// </summary>
		private RulesWindowViewModel GetPreservedRulesWindowViewModel(StateViewModel viewModel, TALocation location)
		{
			if (viewModel == null) return null;

			// 1.) Get the startIndex

			var startIndex = UpdateRulesIndex(viewModel, location);

			// 2.) Preserve the State Rules

			var rules = viewModel.State.RemoveRules(startIndex);

			// 3.) Recreate the RulesWindowViewModel

			var rulesWindowViewModel = new RulesWindowViewModel(_configuration, rules, "Traffic Advisor " + location);

			return rulesWindowViewModel;
		}

		/// <summary>
		/// Same calculation as the front offset, restricted to lightbar rear advisors; accessory
		/// rear advisors are not counted.
		/// </summary>
		private int GetRearTAInstructionOffset()
		{
			Collection<byte> taOutputCollection = new Collection<byte>();

			var tas = new Collection<TrafficAdvisor>(_configuration.Controller.Lightbar.GetTrafficAdvisorCollection().Where((trafficAdvisor) => TrafficAdvisor.RearTrafficAdvisorFilter.Contains(trafficAdvisor.Location)).ToList());

			foreach (var ta in tas)
			{
				taOutputCollection.AddRange(ta.BitmapCollection);
			}

			var taInstructions =
				ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>()
					.Where(
                        instruction => instruction.DeviceId == this._configuration.Controller.Lightbar.DeviceId && taOutputCollection.Contains(instruction.OutputNumber));

			if (taInstructions.Count() == 0) return 0;

			int offset = 4;

			foreach (InstructionBase instruction in taInstructions)
			{
				offset += instruction.Bytes().Count;
			}

			return offset;
		}

		private int GetRearTAInstructionStartIndex()
		{
			return GetRearTAInstructionStartIndex(ActiveInputViewModel?.ActiveStateViewModel);
		}

		/// <summary>
		/// Returns the index of the first lightbar pattern instruction on a rear advisor output, or
		/// -1 when none exists.
		/// </summary>
		private int GetRearTAInstructionStartIndex(StateViewModel viewModel)
		{
			if (viewModel?.Instructions == null) return -1;

			Collection<byte> taOutputCollection = new Collection<byte>();

            var tas = this._configuration.Controller.Lightbar.GetTrafficAdvisorCollection().Where((trafficAdvisor) => TrafficAdvisor.RearTrafficAdvisorFilter.Contains(trafficAdvisor.Location)).ToList();

			if (tas == null) return -1;

			foreach (var ta in tas)
			{
				if (ta != null)
				{
					taOutputCollection.AddRange(ta.BitmapCollection);
				}
			}

			var instructions = viewModel.Instructions
				.OfType<SingleBytePatternInstruction>()
				.Where(instruction => instruction?.DeviceId == this._configuration.Controller.Lightbar.DeviceId
					&& taOutputCollection.Contains(instruction.OutputNumber))
				.ToList();

			if (instructions.Count == 0) return -1;

			return viewModel.Instructions.IndexOf(instructions.ElementAt(0));
		}

		/// <summary>
		/// Returns -1 when the state, module or lamp count is missing, and 0 when no instruction on
		/// the module's TA outputs exists. Otherwise it returns 4 plus the byte counts of those
		/// instructions, with the outputs worked out for the current ActiveDirection.
		/// </summary>
		private int GetExpansionTAInstructionOffset(IAccessory expansionModule, int? lampCount, StateViewModel stateViewModel = null)
		{
			var expansion = expansionModule as ExpansionModule;
			if (stateViewModel == null)
			{
				stateViewModel = ActiveInputViewModel?.ActiveStateViewModel;
			}
			if (stateViewModel?.Instructions == null || expansion == null || lampCount == null) return -1;

			var tas = expansion?.GetTrafficAdvisorCollection(lampCount.Value, ActiveDirection);

			if (tas == null) return -1;

			List<byte> taOutputCollection = new List<byte>();

			// Get the bitmap collection from the TAs (Combine them all)

			foreach (var ta in tas)
			{
				if (ta?.BitmapCollection != null)
				{
					taOutputCollection.AddRange(ta.BitmapCollection);
				}
			}

			// Get instructions for the Expansion Module that correspond to the output collection above

			var taInstructions =
				stateViewModel.Instructions.OfType<SingleBytePatternInstruction>()
					.Where(
						instruction =>
							(instruction.DeviceId == (byte)expansion.DeviceId && taOutputCollection.Contains(instruction.OutputNumber)));

			// Quit if there was no instruction found for the expansion module

			if (!taInstructions.Any()) return 0;

			int offset = 4;

			// Get the sizes of those instructions

			foreach (SingleBytePatternInstruction instruction in taInstructions)
			{
				offset += instruction?.Bytes()?.Count ?? 0;
			}

			return offset;
		}

		private int GetExpansionTAInstructionStartIndex(IAccessory expansionModule, int? lampCount)
		{
			return GetExpansionTAInstructionStartIndex(expansionModule, lampCount, ActiveInputViewModel?.ActiveStateViewModel);
		}

		/// <summary>
		/// Anchors expansion rules at the first pattern instruction on the module's TA outputs for
		/// the given lamp count and current ActiveDirection, or -1 when the inputs are missing or
		/// nothing matches.
		/// </summary>
		private int GetExpansionTAInstructionStartIndex(IAccessory expansionModule, int? lampCount, StateViewModel viewModel)
		{
			// Cast to an ExpansionModule
			var expansion = expansionModule as ExpansionModule;

			if (viewModel?.Instructions == null || expansion == null || lampCount == null) return -1;

			// Get the TrafficAdvisors on this accessory module

			var tas = expansion?.GetTrafficAdvisorCollection(lampCount.Value, ActiveDirection);

			if (tas == null) return -1;

			// Get the List of TA Output Indexes

			List<byte> taOutputCollection = new List<byte>();
			foreach (var ta in tas)
			{
				if (ta?.BitmapCollection != null)
				{
					taOutputCollection.AddRange(ta.BitmapCollection);
				}
			}

			var taInstructions = viewModel.Instructions
				.OfType<SingleBytePatternInstruction>()
				.Where(
					instruction =>
						(instruction.DeviceId == (byte)expansion.DeviceId && taOutputCollection.Contains(instruction.OutputNumber)))
				.ToList();
			if (taInstructions.Count == 0) return -1;

			return viewModel.Instructions.IndexOf(taInstructions.ElementAt(0));
		}

	    /// <summary>
	    /// Rebuilds the editor's fields from the active state's instructions. It writes backing
	    /// fields directly so the setters do not regenerate instructions, then refreshes the
	    /// HasRule flags and raises every change at the end.
	    /// </summary>
	    internal void ParseInstructions()
		{
			var accessoryOne = _configuration?.Controller?.AccessoryOne as InnerEdge;
			var accessoryTwo = _configuration?.Controller?.AccessoryTwo as InnerEdge;
			var trafficAdvisors = _configuration?.Controller?.Lightbar?.GetTrafficAdvisorCollection();
            var hasAcmIntegratedTa = _owner?.ChooseHardwareViewModel?.HasArmIntegratedLamps;
		    // Goes through the setter, so a false value also clears and regenerates the arm
		    // instructions before the rest of the parse runs.
		    HasAcmIntegratedTa = hasAcmIntegratedTa != null && (bool) hasAcmIntegratedTa;

			// The arm pattern is found only among SpecialDeviceId.Ta instructions on these eight
			// output numbers.
			var armOutputs = new Collection<byte>
			{
				0, 1, 2, 3, 4, 5, 6, 7
			};

			var armInstructions = ActiveInputViewModel.ActiveStateViewModel.Instructions
				.OfType<SingleBytePatternInstruction>()
				.Where(instruction => instruction.DeviceId == (byte)SpecialDeviceId.Ta
					&& armOutputs.Contains(instruction.OutputNumber));

			if (armInstructions.Count() == 0)
			{
				_activeArmTAPattern = null;
			}
			else
			{
				// Determine and set the pattern that is using the Arm outputs

				var patternId = (FlashPatternId)armInstructions.ElementAt(0).Pattern;

				// The first matching instruction decides the arm pattern.
				_activeArmTAPattern = PatternReader.GetUniqueTAPattern(patternId);

				// Determine the flasher type

			    if (_owner?.ChooseHardwareViewModel != null)
			    {
                    // The light type comes from the HighLow of the first arm instruction: 164
                    // selects StanardPhase and any other value selects Led.
                    _owner.ChooseHardwareViewModel.LightType = armInstructions.ElementAt(0).HighLow == 164 ? OutputType.StanardPhase : OutputType.Led;
			    }
				else
			    {
			        Log?.Error($"{nameof(ParseInstructions)} called when " + $"{nameof(this._owner.ChooseHardwareViewModel)} was null.");
			    }
			}

			// Get the front traffic advisors of the lightbar

			var frontTrafficAdvisors = new List<TrafficAdvisor>(trafficAdvisors.Where((trafficAdvisor) => TrafficAdvisor.FrontTrafficAdvisorFilter.Contains(trafficAdvisor.Location)));

			// Add the Traffic Advisor Accessories if there are any

			if (accessoryOne != null)
			{
				frontTrafficAdvisors.AddRange(accessoryOne.GetTrafficAdvisorCollection(TALocation.Front));
			}

			if (accessoryTwo != null)
			{
				frontTrafficAdvisors.AddRange(accessoryTwo.GetTrafficAdvisorCollection(TALocation.Front));
			}

			foreach (var ta in frontTrafficAdvisors)
			{
				var taOutputCollection = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>()
					.Where(
						instruction =>
							(instruction.DeviceId == ta.DeviceId && ta.BitmapCollection.Contains(instruction.OutputNumber)));

				if (taOutputCollection.Count() == 0)
				{
					_activeFrontTAPattern = null;
				}
				else
				{
					// We only need to grab one because all pattern ids on output collection for one TA should all be the same

					var patternId = (FlashPatternId)taOutputCollection.ElementAt(0).Pattern;

					// Only the first matching instruction of each advisor is used to decide the
					// pattern.
					_activeFrontTAPattern = PatternReader.GetUniqueTAPattern(patternId);
				}
			}

			var rearTrafficAdvisors = new List<TrafficAdvisor>(trafficAdvisors.Where((trafficAdvisor) => TrafficAdvisor.RearTrafficAdvisorFilter.Contains(trafficAdvisor.Location)));

			// Add the Traffic Advisor Accessories if there are any

			if (accessoryOne != null)
			{
				rearTrafficAdvisors.AddRange(accessoryOne.GetTrafficAdvisorCollection(TALocation.Rear));
			}

			if (accessoryTwo != null)
			{
				rearTrafficAdvisors.AddRange(accessoryTwo.GetTrafficAdvisorCollection(TALocation.Rear));
			}

			// foreach TrafficAdvisor 

			foreach (var ta in rearTrafficAdvisors)
			{
				var taOutputCollection = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>()
					.Where(
						instruction =>
							(instruction.DeviceId == ta.DeviceId && ta.BitmapCollection.Contains(instruction.OutputNumber)));

				if (taOutputCollection.Count() == 0)
				{
					_activeRearTAPattern = null;
				}
				else
				{
					// We only need to grab one because all pattern ids on output collection for one TA should all be the same

					var patternId = (FlashPatternId)taOutputCollection.ElementAt(0).Pattern;

					_activeRearTAPattern = PatternReader.GetUniqueTAPattern(patternId);
				}
			}

			// Set Expansion One

			var expansionAccessoryOne = _configuration?.Controller?.AccessoryTwo as ExpansionModule;
			var expansionAccessoryOneTAInstructions = new List<SingleBytePatternInstruction>();
			if (expansionAccessoryOne != null)
			{
				expansionAccessoryOneTAInstructions = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>()
					.Where(
						instruction =>
							(instruction.DeviceId == (byte)expansionAccessoryOne.DeviceId)).ToList();

				// Expansion one's pattern is taken from the first pattern instruction on the
				// AccessoryTwo device, whatever its output; with none, the cached pattern is null.
				short? patternId = expansionAccessoryOneTAInstructions?.FirstOrDefault()?.Pattern;

				_expansionOneTaPattern = patternId != null ? PatternReader.GetUniqueTAPattern((FlashPatternId)patternId.Value) : null;

				ExpansionOneInvert = expansionAccessoryOne.TaInvertStatus;
			}

			// Set Expansion Two
			var expansionAccessoryTwo = _configuration?.Controller?.AccessoryOne as ExpansionModule;
			var expansionAccessoryTwoTAInstructions = new List<SingleBytePatternInstruction>();

			if (expansionAccessoryTwo != null)
			{
				expansionAccessoryTwoTAInstructions = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>().Where(
							instruction =>
							(instruction.DeviceId == (byte)expansionAccessoryTwo.DeviceId)).ToList();

				short? patternId = expansionAccessoryTwoTAInstructions?.FirstOrDefault()?.Pattern;

				_expansionTwoTaPattern = patternId != null ? PatternReader.GetUniqueTAPattern((FlashPatternId)patternId.Value) : null;

				ExpansionTwoInvert = expansionAccessoryTwo.TaInvertStatus;
			}


			// These values will always updated regardless of the sections above

			var guiInstruction = ActiveInputViewModel.ActiveStateViewModel
				.Instructions
				.OfType<GuiTaHelperInstruction>()
				.Select(instruction => instruction)
				.ToList()
				.FirstOrDefault();

			if (guiInstruction != null)
			{
				// The lamp count is pushed back into the hardware choices, which are dereferenced
				// here without a null check.
				_owner.ChooseHardwareViewModel.ActiveArmTaLampCount = guiInstruction.LampCount;
				_updateControlHeadDisplay = guiInstruction.ControlHeadUpdateStatus;
				_activeArmInvert = guiInstruction.ArmIntegratedInvertStatus;
				_activeFrontInvert = guiInstruction.FrontInvertStatus;
				_activeRearInvert = guiInstruction.RearInvertStatus;
				_activeDirection = (TADirection)guiInstruction.DirectionHelper;
			}
			else
			{
				// Without a helper instruction, the same defaults as the field initializers are
				// used: no inversion, Left, and display updates on.
				_activeArmInvert = false;
				_activeFrontInvert = false;
				_activeRearInvert = false;
				_activeDirection = TADirection.Left;
				_updateControlHeadDisplay = true;
			}

            // Rule flags are recomputed after the fields are set, because the expansion lookups
            // need the lamp counts and the direction.
            UpdateHasRuleProperties();

			ThrowAllOnPropertyChanged();
		}

		private void RemoveArmIntegratedTAInstructions()
		{
			RemoveArmIntegratedTAInstructions(ActiveInputViewModel?.ActiveStateViewModel);
		}

		/// <summary>
		/// Removes the TA output instructions and the pattern instructions on outputs 0 to 7, both
		/// under the controller's ControllerId.
		/// </summary>
		private void RemoveArmIntegratedTAInstructions(StateViewModel viewModel)
		{
			if (viewModel?.State == null) return;

			Collection<byte> armOutputs = new Collection<byte>
			{
				0, 1, 2, 3, 4, 5, 6, 7
			};

			viewModel.State.RemoveTAOutputInstructions( ((byte)this._configuration.Controller.ControllerId));
			viewModel.State.RemoveSingleBytePatternInstructions(((byte)this._configuration.Controller.ControllerId), armOutputs);
		}

		private bool RemoveArmTACommandCanExecute()
		{
			return ActiveArmTAPattern != null;
		}

		private void RemoveArmTACommandExecuted()
		{
			RemoveArmTaInstructions();
		}

		private bool RemoveFrontTACommandCanExecute()
		{
			return ActiveFrontTAPattern != null;
		}

		/// <summary>
		/// The backing fields are cleared directly because the setters ignore null. Regenerating
		/// then only removes, since AddFrontTAInstructions returns without a pattern.
		/// </summary>
		private void RemoveFrontTACommandExecuted()
		{
			_activeFrontTAPattern = null;
			_activeFrontInvert = false;
			UpdateFrontTAInstructions();
		}

		/// <summary>
		/// Removal covers the lightbar and InnerEdge front advisors. For each advisor with outputs,
		/// both the TA lightbar instructions and the pattern instructions are removed on the normal
		/// and dual-port outputs under the lightbar device id, and the lightbar's patterns on those
		/// outputs are cleared.
		/// </summary>
		private void RemoveFrontTAInstructions()
		{
			var accessoryOne = _configuration.Controller.AccessoryOne as InnerEdge;
			var accessoryTwo = _configuration.Controller.AccessoryTwo as InnerEdge;

            Collection<TrafficAdvisor> trafficAdvisors = new Collection<TrafficAdvisor>(
                this._configuration.Controller.Lightbar.GetTrafficAdvisorCollection().Where((trafficAdvisor) => TrafficAdvisor.FrontTrafficAdvisorFilter.Contains(trafficAdvisor.Location)).ToList());

			if (accessoryOne != null)
			{
				trafficAdvisors.AddRange(accessoryOne.GetTrafficAdvisorCollection(TALocation.Front));
			}

			if (accessoryTwo != null)
			{
				trafficAdvisors.AddRange(accessoryTwo.GetTrafficAdvisorCollection(TALocation.Front));
			}

			//Remove Generic Lightbar Traffic Advisors and Expansion Traffic Advisors

			foreach (var ta in trafficAdvisors)
			{
				if (ta.BitmapCollection.Count > 0)
				{
                    var dualTABitmapCollection = this._configuration.Controller.Lightbar.GetDualPortIndexCollection(ta.BitmapCollection, LightType.Brake);

					ActiveInputViewModel.ActiveStateViewModel.State.RemoveTALightbarInstructions(ta.Location, ta.BitmapCollection, this._configuration.Controller.Lightbar.DeviceId);
					ActiveInputViewModel.ActiveStateViewModel.State.RemoveTALightbarInstructions(ta.Location, dualTABitmapCollection, this._configuration.Controller.Lightbar.DeviceId);

					ActiveInputViewModel.ActiveStateViewModel.State.RemoveSingleBytePatternInstructions(this._configuration.Controller.Lightbar.DeviceId, ta.BitmapCollection);
					ActiveInputViewModel.ActiveStateViewModel.State.RemoveSingleBytePatternInstructions(this._configuration.Controller.Lightbar.DeviceId, dualTABitmapCollection);

					_owner.LightbarViewModel.RemoveTrafficAdvisorPatterns(ta.BitmapCollection);
				}
			}

			// The lightbar's front upper advisor outputs are cleared separately after the loop, in
			// the same three steps.
			var frontUpperBitmaps = _configuration.Controller.Lightbar.FrontUpperTrafficAdvisorBitmapIndexes;
			if (frontUpperBitmaps.Count > 0)
			{
				ActiveInputViewModel.ActiveStateViewModel.State.RemoveTALightbarInstructions(TALocation.Front, frontUpperBitmaps, _configuration.Controller.Lightbar.DeviceId);
				ActiveInputViewModel.ActiveStateViewModel.State.RemoveSingleBytePatternInstructions(this._configuration.Controller.Lightbar.DeviceId, frontUpperBitmaps);
				this._owner.LightbarViewModel.RemoveTrafficAdvisorPatterns(frontUpperBitmaps);
			}
		}

		private bool RemoveRearTACommandCanExecute()
		{
			return ActiveRearTAPattern != null;
		}

		private void RemoveRearTACommandExecuted()
		{
			// Cleared directly for the same reason as the front; the regeneration that follows
			// only removes.
			_activeRearTAPattern = null;
			_activeRearInvert = false;
			UpdateRearTAInstructions();
		}

		/// <summary>
		/// Rear removal uses each advisor's own DeviceId and DualBitmapCollection. Patterns on the
		/// lightbar are cleared through LightbarViewModel and those on either InnerEdge accessory
		/// through AccessoriesViewModel.
		/// </summary>
		private void RemoveRearTAInstructions()
		{
			var accessoryOne = _configuration.Controller.AccessoryOne as InnerEdge;
			var accessoryTwo = _configuration.Controller.AccessoryTwo as InnerEdge;

            Collection<TrafficAdvisor> trafficAdvisors = new Collection<TrafficAdvisor>(
                this._configuration.Controller.Lightbar.GetTrafficAdvisorCollection().Where((trafficAdvisor) => TrafficAdvisor.RearTrafficAdvisorFilter.Contains(trafficAdvisor.Location)).ToList());

			if (accessoryOne != null)
			{
				trafficAdvisors.AddRange(accessoryOne.GetTrafficAdvisorCollection(TALocation.Rear));
			}

			if (accessoryTwo != null)
			{
				trafficAdvisors.AddRange(accessoryTwo.GetTrafficAdvisorCollection(TALocation.Rear));
			}
			
			foreach (var ta in trafficAdvisors)
			{
				if (ta.BitmapCollection.Count > 0)
				{
                    var dualTABitmapCollection = ta.DualBitmapCollection;

					ActiveInputViewModel.ActiveStateViewModel.State.RemoveTALightbarInstructions(ta.Location, ta.BitmapCollection, ta.DeviceId);
					ActiveInputViewModel.ActiveStateViewModel.State.RemoveTALightbarInstructions(ta.Location, dualTABitmapCollection, ta.DeviceId);

					ActiveInputViewModel.ActiveStateViewModel.State.RemoveSingleBytePatternInstructions(ta.DeviceId, ta.BitmapCollection);
					ActiveInputViewModel.ActiveStateViewModel.State.RemoveSingleBytePatternInstructions(ta.DeviceId, dualTABitmapCollection);

					if (ta.DeviceId == this._configuration.Controller.Lightbar.DeviceId)
					{
						_owner.LightbarViewModel.RemoveTrafficAdvisorPatterns(ta.BitmapCollection);
					}
					else if ((accessoryOne != null && ta.DeviceId == (byte)accessoryOne.DeviceId) ||
							 (accessoryTwo != null && ta.DeviceId == (byte)accessoryTwo.DeviceId))
					{
						_owner.AccessoriesViewModel.RemoveTrafficAdvisorPatterns(ta);
					}
				}
			}
		}

		/// <summary>
		/// Removes one expansion module's TA instructions on the outputs for the given lamp count
		/// and current ActiveDirection, in the given state or the active one.
		/// </summary>
		private void RemoveExpansionTAInstructions(IAccessory accessory, int lampCount, StateViewModel stateViewModel = null)
		{
			var tas = (accessory as ExpansionModule)?.GetTrafficAdvisorCollection(lampCount, ActiveDirection);

			if (tas == null) return;
			if (stateViewModel == null)
			{
				stateViewModel = ActiveInputViewModel?.ActiveStateViewModel;
			}
			if (stateViewModel == null) return;

			foreach (var ta in tas)
			{
				if (ta.BitmapCollection.Count > 0)
				{
					var dualTABitmapCollection = ta.DualBitmapCollection;

					stateViewModel.State.RemoveTALightbarInstructions(ta.Location, ta.BitmapCollection, ta.DeviceId);
					stateViewModel.State.RemoveTALightbarInstructions(ta.Location, dualTABitmapCollection, ta.DeviceId);

					stateViewModel.State.RemoveSingleBytePatternInstructions(ta.DeviceId, ta.BitmapCollection);
					stateViewModel.State.RemoveSingleBytePatternInstructions(ta.DeviceId, dualTABitmapCollection);
				}
			}
		}

        private void RemoveUpdateControlHeadDisplayFlash()
        {
            RemoveUpdateControlHeadDisplayFlash(ActiveInputViewModel?.ActiveStateViewModel);
        }

		/// <summary>
		/// Only a single display-update instruction is removed, together with its rules; with none,
		/// or with more than one, the state is left as is.
		/// </summary>
		private void RemoveUpdateControlHeadDisplayFlash(StateViewModel viewModel)
		{
			if (viewModel == null) return;

			// Count the TA Display Upgrade Instructions

			var displayInstructions =
				viewModel.Instructions.OfType<TaDisplayInstruction>()
					.Where(instruction => instruction != null && ((int)instruction.Pattern).Equals((int)FlashPatternId.UpdateTaDisplay)).ToList();

			// Check if there is an upgrade display and if it exists we need to remove it

			if (displayInstructions.Count == 1)
			{
				int index = viewModel.Instructions.IndexOf(displayInstructions.ElementAt(0));
				viewModel.State.RemoveRulesAndInstruction(index);
			}
		}

		private bool RemoveExpansionOneLampCountCommandCanExecute()
		{
			return ExpansionOneLampCount != null;
		}

		private void RemoveExpansionOneLampCountCommandExecuted()
		{
			// The pattern is removed first, while the old lamp count still gives the outputs to
			// clear; clearing the count afterwards then rewrites every state that still has a
			// pattern on the module.
			RemoveExpansionOneTACommandExecuted();
			ExpansionOneLampCount = null;
		}

		private bool RemoveExpansionTwoLampCountCommandCanExecute()
		{
			return ExpansionTwoLampCount != null;
		}

		private void RemoveExpansionTwoLampCountCommandExecuted()
		{
			RemoveExpansionTwoTACommandExecuted();
			ExpansionTwoLampCount = null;
		}

		private bool RemoveExpansionOneTACommandCanExecute()
		{
			return ExpansionOneTAPattern != null;
		}

		private void RemoveExpansionOneTACommandExecuted()
		{
			// The setter accepts null, which removes the module's instructions in the active
			// state; the invert flag is then reset on the module.
			ExpansionOneTAPattern = null;
			ExpansionOneInvert = false;
		}

		private bool RemoveExpansionTwoTACommandCanExecute()
		{
			return ExpansionTwoTAPattern != null;
		}

		private void RemoveExpansionTwoTACommandExecuted()
		{
			ExpansionTwoTAPattern = null;
			ExpansionTwoInvert = false;
		}

		/// <summary>
		/// Throws OnPropertyChanged for all fields except Rule Property flags
		/// </summary>
		/// -----------------------------------------------------------------		
		private void ThrowAllOnPropertyChanged()
		{
			OnPropertyChanged("ActiveArmTAPattern");
			OnPropertyChanged("ActiveArmInvert");
			OnPropertyChanged("ActiveDirection");
			OnPropertyChanged("ActiveFrontTAPattern");
			OnPropertyChanged("ActiveFrontInvert");
			OnPropertyChanged("ActiveRearTAPattern");
			OnPropertyChanged("ActiveRearInvert");
			OnPropertyChanged("EnableArmTAOptions");
			OnPropertyChanged("EnableDirectionOptions");
			OnPropertyChanged("EnableFrontInvert");
			OnPropertyChanged("EnableRearInvert");
			OnPropertyChanged("UpdateControlHeadDisplay");
			OnPropertyChanged("AcmIntegratedTaVisibility");
			OnPropertyChanged("ExpansionOneLampCount");
			OnPropertyChanged("ExpansionOneTAPattern");
			OnPropertyChanged("ExpansionTwoLampCount");
			OnPropertyChanged("ExpansionTwoTAPattern");
			OnPropertyChanged("EnableExpansionOneInvert");
			OnPropertyChanged("EnableExpansionTwoInvert");
			OnPropertyChanged("ExpansionOneInvert");
			OnPropertyChanged("ExpansionTwoInvert");
		}

		/// <summary>
		/// Adds and Removes the given instructions for the Arm Integrated TA
		/// </summary>
		/// -----------------------------------------------------------------
		private void UpdateArmTAInstructions()
		{
			// Store any rules that were entered and remove the instructions.  The arm has Traffic Advisor features
			// that need to be preserved.  Add it back to the collection after generating the instructions.  Otherwise
			// it will be lost.

			var armRules = GetPreservedRulesWindowViewModel(TALocation.Arm);

			RemoveArmIntegratedTAInstructions();
			AddArmIntegratedTAInstructions();
			_owner?.OutputsViewModel?.ParseInstructions();
			AddArmRulesBack(armRules);

            UpdateHasRuleProperties();
            UpdateGuiHelperInstruction();
		    ThrowAllOnPropertyChanged();
		}

		/// <summary>
		/// Removes Arm TA search pattern and then updates the Arm TA instructions.
		/// </summary>
		public void RemoveArmTaInstructions()
		{
			_activeArmTAPattern = null;
			_activeArmInvert = false;
			UpdateArmTAInstructions();
		}

		/// <summary>
		/// Searches all states for patterns on the given expansion module and regenerates their TA instructions
		/// </summary>
		public void UpdateAllExpansionTaInstructions(IAccessory accessory, TALocation location, byte? lampCount, bool inverted, byte? previousLampCount = null)
		{
			if (_owner?.InputViewModels == null || accessory == null) return;

			foreach (InputViewModel inputViewModel in _owner.InputViewModels)
			{
				if (inputViewModel?.StateViewModels == null) continue;

				foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
				{
					if (stateViewModel?.Instructions == null) continue;

					var gui = stateViewModel.Instructions.OfType<GuiTaHelperInstruction>()
						.Select(instruction => instruction)
						.ToList()
						.FirstOrDefault();

					if (gui == null) continue;

					var currentPattern = stateViewModel.Instructions.OfType<SingleBytePatternInstruction>()
						.Where(instruction => instruction.DeviceId == (byte)accessory.DeviceId)
						.FirstOrDefault();

					if (currentPattern == null) continue;

					// Grab the other Instruction Patterns

					var armPattern = GetTaFlashPattern(stateViewModel, TALocation.Arm);
					var frontPattern = GetTaFlashPattern(stateViewModel, TALocation.Front);
					var rearPattern = GetTaFlashPattern(stateViewModel, TALocation.Rear);
					var expansionOnePattern = GetTaFlashPattern(stateViewModel, TALocation.ExpansionOne);
					var expansionTwoPattern = GetTaFlashPattern(stateViewModel, TALocation.ExpansionTwo);

					// Get the rules for the expansion module, before getting any changes

					var expansionRules = GetPreservedRulesWindowViewModel(stateViewModel, location);

					// The removal count is taken from the previous count, then the new count, then
					// the largest supported count, then eight. Clearing a count of 4 removes the
					// 4-lamp outputs.
					RemoveExpansionTAInstructions(accessory,
						previousLampCount ?? lampCount ?? (int)(ExpansionModule.SupportedLampCounts?.Max() ?? 8), stateViewModel);

					// Get pattern one and update the instructions for this module

					var currentPatternById = PatternReader.GetUniqueTAPattern((FlashPatternId)currentPattern.Pattern);

					if (currentPatternById != null)
					{
						// Without a new lamp count nothing is added; rules are still passed on,
						// but with no anchor they are not reinserted.
						if (lampCount != null)
						{
							AddExpansionTAInstructions(accessory, lampCount, currentPatternById, inverted, (TADirection)gui.DirectionHelper, stateViewModel);
						}

						// Add any rules back

						AddExpansionRulesBack(expansionRules, accessory, lampCount, stateViewModel);

						// Recreate the GuiHelperInstruction

						UpdateGuiHelperInstruction(stateViewModel, armPattern, frontPattern, rearPattern, expansionOnePattern, expansionTwoPattern,
							gui.ControlHeadUpdateStatus, gui.ArmIntegratedInvertStatus, gui.FrontInvertStatus, gui.RearInvertStatus,
							gui.LampCount, (TADirection)gui.DirectionHelper);
					}
				}
			}

			// Refresh Screen
			UpdateHasRuleProperties();
			_owner?.AccessoriesViewModel?.ParseInstructions();
			ThrowAllOnPropertyChanged();
		}

		/// <summary>
		/// Updates all Arm Integrated patterns and associated traffic advisors throughout the program
		/// </summary>
		/// <param name="lampCount"></param>
		/// <param name="lightType"></param>
		public void UpdateAllArmTaInstructions(int lampCount, OutputType lightType)
		{
			if (_owner == null || _owner.InputViewModels == null) return;
			foreach (InputViewModel inputViewModel in _owner.InputViewModels)
			{
				if (inputViewModel == null || inputViewModel.StateViewModels == null) continue;

				foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
				{
					if (stateViewModel == null || stateViewModel.Instructions == null) continue;

					// Get the previous direction

					var gui = stateViewModel.Instructions.OfType<GuiTaHelperInstruction>()
						.Select(instruction => instruction)
						.ToList()
						.FirstOrDefault();

					if (gui == null) continue;

					// Update the Lamp Count

					gui.LampCount = lampCount;

					// Grab other instruction patterns

					var armPattern = GetTaFlashPattern(stateViewModel, TALocation.Arm);
					var frontPattern = GetTaFlashPattern(stateViewModel, TALocation.Front);
					var rearPattern = GetTaFlashPattern(stateViewModel, TALocation.Rear);
					var expansionOnePattern = GetTaFlashPattern(stateViewModel, TALocation.ExpansionOne);
					var expansionTwoPattern = GetTaFlashPattern(stateViewModel, TALocation.ExpansionTwo);

					// Update the Rules that are a TA Rule - preserve the other rules

					RulesWindowViewModel armRules = GetPreservedRulesWindowViewModel(stateViewModel, TALocation.Arm);

					// Remove any instructions, generate new Arm TA instructions, add back rules, create GuiHelperInstruction, recreate it

					RemoveArmIntegratedTAInstructions(stateViewModel);
					AddArmIntegratedTAInstructions(stateViewModel, armPattern, (TADirection)gui.DirectionHelper, gui.ArmIntegratedInvertStatus, lampCount, lightType);
					AddArmRulesBack(stateViewModel, armRules);
					UpdateGuiHelperInstruction(stateViewModel, armPattern, frontPattern, rearPattern, expansionOnePattern, expansionTwoPattern,
						gui.ControlHeadUpdateStatus, gui.ArmIntegratedInvertStatus, gui.FrontInvertStatus, gui.RearInvertStatus,
						gui.LampCount, (TADirection)gui.DirectionHelper);
				}
			}

            UpdateHasRuleProperties();
            _owner?.OutputsViewModel?.ParseInstructions();
            ThrowAllOnPropertyChanged();
		}

		/// <summary>
		/// Reads back the pattern used at a location in any state. The arm uses SpecialDeviceId.Ta
		/// outputs 0 to 7, the expansions use their current TA outputs, and the others use lightbar
		/// advisors whose Location equals the location exactly.
		/// </summary>
		private TAFlashPattern GetTaFlashPattern(StateViewModel viewModel, TALocation location)
		{
			if (viewModel?.Instructions == null) return null;

			IList<SingleBytePatternInstruction> instructions = null;

			if (TALocation.Arm == location)
			{
				var armOutputs = new Collection<byte>
				{
					0, 1, 2, 3, 4, 5, 6, 7
				};

				instructions = viewModel.Instructions
					.OfType<SingleBytePatternInstruction>()
					.Where(instruction => instruction?.DeviceId == (byte)SpecialDeviceId.Ta
										  && armOutputs.Contains(instruction.OutputNumber))
					.ToList();
			}
			else
			{
				// Get the device id and corresponding tas
				ExpansionModule accessory;
				ICollection<TrafficAdvisor> tas;
				List<TrafficAdvisor> lightbarTas;
				byte? lampCount;

				if (TALocation.ExpansionOne == location)
				{
					lampCount = ExpansionOneLampCount;
					if (lampCount == null) return null;
					accessory = _configuration?.Controller?.AccessoryTwo as ExpansionModule;
					if (accessory == null) return null;
					tas = accessory.GetTrafficAdvisorCollection((int)lampCount, ActiveDirection);
					if (tas == null) return null;

					var taOutputCollection = new List<byte>();
					foreach (var ta in tas)
					{
						if (ta?.BitmapCollection != null)
						{
							taOutputCollection.AddRange(ta.BitmapCollection);
						}
					}

					instructions = viewModel.Instructions.OfType<SingleBytePatternInstruction>()
						.Where(instruction =>	instruction.DeviceId == (byte)accessory.DeviceId && taOutputCollection.Contains(instruction.OutputNumber))
						.ToList();
				}
				else if (TALocation.ExpansionTwo == location)
				{
					lampCount = ExpansionTwoLampCount;
					if (lampCount == null) return null;
					accessory = _configuration?.Controller?.AccessoryOne as ExpansionModule;
					if (accessory == null) return null;
					tas = accessory.GetTrafficAdvisorCollection((int)lampCount, ActiveDirection);
					if (tas == null) return null;

					var taOutputCollection = new List<byte>();
					foreach (var ta in tas)
					{
						if (ta?.BitmapCollection != null)
						{
							taOutputCollection.AddRange(ta.BitmapCollection);
						}
					}				

					instructions = viewModel.Instructions.OfType<SingleBytePatternInstruction>()
						.Where(instruction => instruction.DeviceId == (byte)accessory.DeviceId && taOutputCollection.Contains(instruction.OutputNumber))
						.ToList();
				}
				else
				{
					lightbarTas = _configuration?.Controller?.Lightbar?.GetTrafficAdvisorCollection()
						?.Where(trafficAdvisor => trafficAdvisor.Location == location)?.ToList();
					if (lightbarTas == null) return null;

					foreach (var ta in lightbarTas)
					{
						if (ta == null) continue;

						instructions = viewModel.Instructions.OfType<SingleBytePatternInstruction>()
							.Where(instruction => instruction?.DeviceId == ta.DeviceId && ta.BitmapCollection.Contains(instruction.OutputNumber))
							.ToList();
					}
				}
			}

			if (instructions == null || instructions.Count == 0) return null;

			// Instructions whose Pattern is 0xff are passed over, and an Empty id gives null.
			var instruction1 = instructions.FirstOrDefault(instruction => instruction != null && instruction.Pattern != 0xff);
			if (instruction1 == null) return null;

			var flashPatternId =	(FlashPatternId)instruction1.Pattern;
			if(flashPatternId == FlashPatternId.Empty) return null;

		    // A failed lookup is swallowed and reported as null, so a pattern that cannot be
		    // resolved leaves that location empty in the rebuilt helper instruction.
		    try
		    {
		        return PatternReader.GetUniqueTAPattern(flashPatternId);
		    }
		    catch (Exception)
		    {
		        // ignored
		    }

		    return null;
		}

		/// <summary>
		/// Updates the Front Patterns
		/// </summary>
		/// -----------------------------------------------------------------
		public void UpdateFrontTAInstructions()
		{
			// Store any rules that were entered and remove the instructions.  The front has Traffic Advisor features
			// that need to be preserved.  Add it back to the collection after generating the instructions.  Otherwise
			// it will be lost.

			var frontRules = GetPreservedRulesWindowViewModel(TALocation.Front);

			RemoveFrontTAInstructions();
			AddFrontTAInstructions();
            _owner.LightbarViewModel.ParseInstructions();
			AddFrontRulesBack(frontRules);

            UpdateHasRuleProperties();
            UpdateGuiHelperInstruction();
		    ThrowAllOnPropertyChanged();
		}

		private void UpdateGuiHelperInstruction()
		{
			// Builds the active state's helper instruction from the current properties and
			// GetLampCount.
			UpdateGuiHelperInstruction(ActiveInputViewModel?.ActiveStateViewModel, ActiveArmTAPattern, ActiveFrontTAPattern, ActiveRearTAPattern, ExpansionOneTAPattern, ExpansionTwoTAPattern,
				UpdateControlHeadDisplay, ActiveArmInvert, ActiveFrontInvert, ActiveRearInvert, GetLampCount(), ActiveDirection);
		}

        /// <summary>
        /// Any existing helper instruction is removed first. A new one is added only when at least
        /// one location has a pattern, so a state with no TA pattern keeps no helper instruction.
        /// </summary>
        private void UpdateGuiHelperInstruction(StateViewModel viewModel, TAFlashPattern armTaPattern, TAFlashPattern frontTaPattern,
            TAFlashPattern rearTaPattern, TAFlashPattern expansionOnePattern, TAFlashPattern expansionTwoPattern,
            bool updateControlHeadDisplay, bool armInverted, bool frontInverted, bool rearInverted, int lampCount, TADirection direction)
		{
			if (viewModel?.Instructions == null) return;

			// Remove Existing Instruction
			viewModel.State.RemoveGuiTAHelperInstruction();

			// Check if there is a traffic advisor using ANY tracked items
			if (armTaPattern == null && frontTaPattern == null && rearTaPattern == null
				&& expansionOnePattern == null && expansionTwoPattern == null) return;

			// Create A New Instruction
			var guiTaHelperInstruction = new GuiTaHelperInstruction(14, (byte)InstructionIds.GuiHelperInstruction, direction)
			{
				ControlHeadUpdateStatus = updateControlHeadDisplay,
				ArmIntegratedInvertStatus = armInverted,
				FrontInvertStatus = frontInverted,
				RearInvertStatus = rearInverted,
				LampCount = lampCount
			};
			viewModel.Instructions.Add(guiTaHelperInstruction);
		}

        /// <summary>
        /// Each location's flag comes from the active state: its TA start index, when present, is
        /// passed to State.HasRule. Expansion one is checked on AccessoryTwo and expansion two on
        /// AccessoryOne.
        /// </summary>
        private void UpdateHasRuleProperties()
        {
            int ruleCounter = GetArmIntegratedTAInstructionStartIndex();
            HasRuleArm = UpdateHasRule(ruleCounter);

            ruleCounter = GetFrontTAInstructionStartIndex();
            HasRuleFront = UpdateHasRule(ruleCounter);

            ruleCounter = GetRearTAInstructionStartIndex();
            HasRuleRear = UpdateHasRule(ruleCounter);

            ruleCounter = GetExpansionTAInstructionStartIndex(_configuration?.Controller?.AccessoryTwo, (int?)ExpansionOneLampCount);
            HasRuleExpansionOne = UpdateHasRule(ruleCounter);

            ruleCounter = GetExpansionTAInstructionStartIndex(_configuration?.Controller?.AccessoryOne, (int?)ExpansionTwoLampCount);
            HasRuleExpansionTwo = UpdateHasRule(ruleCounter);
        }

        /// <summary>
        /// A -1 index means the location has no TA instructions, and therefore no rules.
        /// </summary>
        private bool UpdateHasRule(int index)
        {
            if (index == -1)
            {
                return false; 
            }
            return ActiveInputViewModel.ActiveStateViewModel.State.HasRule(index);
        }

		/// <summary>
		/// Copies the arm pattern to the front and rear where those locations are enabled,
		/// otherwise clears them. It sets the direction without the setter and regenerates only
		/// front and rear, whose update methods raise the change notifications.
		/// </summary>
		public void UpdateExistingTaInstructions(TADirection direction)
		{
			// Update The Active TA Patterns
			_activeRearTAPattern = EnableRearOptions ? ActiveArmTAPattern : null;
			_activeFrontTAPattern = EnableFrontOptions ? ActiveArmTAPattern : null;
			_activeDirection = direction;

			// Update the Instructions
			UpdateFrontTAInstructions();
			UpdateRearTAInstructions();
		}

		/// <summary>
		/// Updates the Expansion TA Patterns
		/// </summary>
		/// -----------------------------------------------------------------
		public void UpdateExpansionTAInstructions(IAccessory accessory, TALocation location, byte? lampCount, TAFlashPattern pattern, bool inverted)
		{
			// Stash Rules For Later
			var rules = GetPreservedRulesWindowViewModel(location);

			// Remove
			if (lampCount != null)
			{
				RemoveExpansionTAInstructions(accessory, lampCount.Value);
			}

			// Add
			AddExpansionTAInstructions(accessory, lampCount, pattern, inverted);

			// Parse For Update
			_owner?.AccessoriesViewModel?.ParseInstructions();

			// Recompute Rules
			AddExpansionRulesBack(rules, accessory, lampCount);

			// Update Rule Properties
            UpdateHasRuleProperties();
            UpdateGuiHelperInstruction();
		    ThrowAllOnPropertyChanged();
		}

		/// <summary>
		/// Updates the Rear Patterns
		/// </summary>
		/// -----------------------------------------------------------------
		public void UpdateRearTAInstructions()
		{
			// Store any rules that were entered and remove the instructions.  The rear has Traffic Advisor features
			// that need to be preserved.  Add it back to the collection after generating the instructions.  Otherwise
			// it will be lost.

			var rearRules = GetPreservedRulesWindowViewModel(TALocation.Rear);

			RemoveRearTAInstructions();
			AddRearTAInstructions();
			_owner.LightbarViewModel.ParseInstructions();
			_owner.AccessoriesViewModel.ParseInstructions();
			AddRearRulesBack(rearRules);

            UpdateHasRuleProperties();
            UpdateGuiHelperInstruction();
		    ThrowAllOnPropertyChanged();
		}

		private int UpdateRulesIndex(TALocation location)
		{
			return UpdateRulesIndex(ActiveInputViewModel?.ActiveStateViewModel, location);
		}

		/// <summary>
		/// Maps a location to its rule anchor in the given state; an unlisted location yields -1.
		/// </summary>
		private int UpdateRulesIndex(StateViewModel viewModel, TALocation location)
		{
			int index = -1;

			switch (location)
			{
				case TALocation.Arm:
					index = GetArmIntegratedTAInstructionStartIndex(viewModel);
					break;

				case TALocation.Front:
					index = GetFrontTAInstructionStartIndex(viewModel);
					break;

				case TALocation.Rear:
					index = GetRearTAInstructionStartIndex(viewModel);
					break;

				case TALocation.ExpansionOne:
					index = GetExpansionTAInstructionStartIndex(_configuration?.Controller?.AccessoryTwo, ExpansionOneLampCount.HasValue
						? (int)ExpansionOneLampCount
						: (int?)null, viewModel);
					break;

				case TALocation.ExpansionTwo:
					index = GetExpansionTAInstructionStartIndex(_configuration?.Controller?.AccessoryOne, ExpansionTwoLampCount.HasValue
						? (int)ExpansionTwoLampCount
						: (int?)null, viewModel);
					break;
			}

			return index;
		}

		/// <summary>
		/// Leaves index and offset unchanged for an unlisted location, so the caller's -1 makes
		/// EditRuleCommandExecuted return.
		/// </summary>
		private void UpdateRulesIndexAndOffset(TALocation location, ref int index, ref int offset)
		{
			switch (location)
			{
				case TALocation.Arm:
					index = GetArmIntegratedTAInstructionStartIndex();
					offset = GetArmIntegratedTAInstructionOffset();
					break;

				case TALocation.Front:
					index = GetFrontTAInstructionStartIndex();
					offset = GetFrontTAInstructionOffset();
					break;

				case TALocation.Rear:
					index = GetRearTAInstructionStartIndex();
					offset = GetRearTAInstructionOffset();
					break;

				case TALocation.ExpansionOne:
					index = GetExpansionTAInstructionStartIndex(_configuration?.Controller?.AccessoryTwo, ExpansionOneLampCount.HasValue
						? (int)ExpansionOneLampCount
						: (int?)null);
					offset = GetExpansionTAInstructionOffset(_configuration?.Controller?.AccessoryTwo, ExpansionOneLampCount.HasValue
						? (int)ExpansionOneLampCount
						: (int?)null);
					break;

				case TALocation.ExpansionTwo:
					index = GetExpansionTAInstructionStartIndex(_configuration?.Controller?.AccessoryOne, ExpansionTwoLampCount.HasValue
						? (int)ExpansionTwoLampCount
						: (int?)null);
					offset = GetExpansionTAInstructionOffset(_configuration?.Controller?.AccessoryOne, ExpansionTwoLampCount.HasValue
						? (int)ExpansionTwoLampCount
						: (int?)null);
					break;
			}
		}

		/// <summary>
		/// Adds and Removes the given instructions specified in the user GUI
		/// </summary>
		/// -----------------------------------------------------------------
		private void UpdateTAInstructions()
		{
			UpdateArmTAInstructions();
			UpdateFrontTAInstructions();
			UpdateRearTAInstructions();
			UpdateExpansionTAInstructions(_configuration?.Controller?.AccessoryTwo, TALocation.ExpansionOne, ExpansionOneLampCount, ExpansionOneTAPattern, ExpansionOneInvert);
			UpdateExpansionTAInstructions(_configuration?.Controller?.AccessoryOne, TALocation.ExpansionTwo, ExpansionTwoLampCount, ExpansionTwoTAPattern, ExpansionTwoInvert);
		}

		#region Event Handlers

		/// <summary>
		/// Handles any propert changes that are triggered when the program ViewModel is changed
		/// </summary>
		/// <param name="sender">Object passing the message, this is the program viewmodel</param>
		/// <param name="e">Arguments including the property name that changed</param>
		/// -----------------------------------------------------------------
		private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Check to see if the property that changed was the input view model

			if (e.PropertyName == "ActiveInputViewModel")
			{
				OnPropertyChanged("ActiveInputViewModel");

				// Initialize the values, hardware, model, and inputs with the currently selected Input View Model

				ParseInstructions();
			}
		}

        /// <summary>
        /// Mirrors the hardware choice into HasAcmIntegratedTa, so turning integrated lamps off
        /// clears the arm pattern at once.
        /// </summary>
        private void ChooseHardwareViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ("HasArmIntegratedLamps".Equals(e.PropertyName))
            {
                HasAcmIntegratedTa = _owner.ChooseHardwareViewModel.HasArmIntegratedLamps;
            }
        }

		#endregion

		#endregion

		#region IDisposable pattern

		/// <summary>
		/// Both handlers are detached only on an explicit dispose. The hardware handler is detached
		/// only if ChooseHardwareViewModel still exists, and base disposal runs every time.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					if (_owner != null)
					{
						_owner.PropertyChanged -= owner_PropertyChanged;
					    if (_owner.ChooseHardwareViewModel != null)
					    {
					        _owner.ChooseHardwareViewModel.PropertyChanged -= ChooseHardwareViewModelOnPropertyChanged;
					    }
					}
				}
				_disposed = true;
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Commands
		/// <summary>
		/// Accessory ids that EnableExpansionOneTaOptions and EnableExpansionTwoTaOptions treat as
		/// expansion modules.
		/// </summary>
		private readonly AccessoryId[] _expansionIds =
		{
			AccessoryId.ExpansionFixed,
			AccessoryId.ExpansionLarge,
			AccessoryId.ExpansionPeroneal,
			AccessoryId.EliteExpansionFixed,
			AccessoryId.EliteExpansionLarge,
			AccessoryId.EliteExpansionMid,
			AccessoryId.EliteExpansionPeroneal
		};

		private bool _activeArmInvert;
		private TAFlashPattern _activeArmTAPattern;
		/// <summary>
		/// Starts at Left, the same default ParseInstructions uses when a state has no helper
		/// instruction.
		/// </summary>
		private TADirection _activeDirection = TADirection.Left;
		private bool _activeFrontInvert;
		private TAFlashPattern _activeFrontTAPattern;
		private bool _activeRearInvert;
		private TAFlashPattern _activeRearTAPattern;
		private ICommand _editRuleCommand;
		private bool _hasRuleArm;
		private bool _hasRuleFront;
		private bool _hasRuleRear;
		private bool _hasRuleExpansionOne;
		private bool _hasRuleExpansionTwo;
		/// <summary>
		/// Starts true, matching the ParseInstructions default when no helper instruction is
		/// present.
		/// </summary>
		private bool _updateControlHeadDisplay = true;
		private ICommand _removeArmTACommand;
		private ICommand _removeFrontTACommand;
		private ICommand _removeRearTACommand;
        private Visibility _acmIntegratedTaVisibility;
        private bool _hasAcmIntegratedTa;

		/// <summary>
		/// Gets the expansion one cached Traffic Advisor Pattern Id
		/// </summary>
		/// --------------------------------------------------
		private TAFlashPattern _expansionOneTaPattern;

		private TAFlashPattern _expansionTwoTaPattern;

		/// <summary>
		/// Gets and triggers change for the remove expansion lamp count for expansion one Command
		/// </summary>
		/// -----------------------------------------------------------------
		private ICommand _removeAccessoryOneLampCountCommand;

		/// <summary>
		/// Gets and triggers change for the remove expansion lamp count expansion two module Command
		/// </summary>
		/// -----------------------------------------------------------------
		private ICommand _removeAccessoryTwoLampCountCommand;

		/// <summary>
		/// Gets and triggers change for the remove expansion traffic advisors expansion one Command
		/// </summary>
		/// -----------------------------------------------------------------
		private ICommand _removeAccessoryOneTACommand;

		/// <summary>
		/// Gets and triggers change for the remove expansion traffic advisor for expansion two
		/// </summary>
		/// -----------------------------------------------------------------
		private ICommand _removeAccessoryTwoTACommand;


        #endregion
    }
}
