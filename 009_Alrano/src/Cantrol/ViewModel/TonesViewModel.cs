/*
 * Lets the user pick a siren sequence from a filtered, sorted catalogue, preview it as a looping
 * sound, and attach it to the active input's state as a tone or override-tone instruction for one
 * of two targets: the controller's own device id or the external siren device id. The Add, Edit
 * and Remove commands are built lazily and take the device id, the current tone and setter
 * callbacks, so one method serves both targets. When the owner reports a new ActiveInputViewModel,
 * ParseInstructions rebuilds the tone, override and rule flags from that input's instruction list.
 * Changing the type, compliance or zone selection re-applies the catalogue filter. Instruction
 * edits go through ActiveInputViewModel.ActiveStateViewModel, so an active input with a state must
 * exist before any command or override toggle runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Interfaces;
using Alrano.IO.Siren;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Cantrol.View;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.WPF;
using Alrano.WPF.Controls;

namespace Alrano.Cantrol.ViewModel
{
    /// <summary>
    /// View model for the tones panel; it keeps a parallel set of properties for the primary siren
    /// and for the external siren and keeps them in step with the instructions of the owner's
    /// active input.
    /// </summary>
    public class TonesViewModel : ViewModelBase, IRuleViewModel
    {
        #region Fields

        /// <summary>
        /// Device id written into instructions that target the external siren; the primary siren's
        /// commands use the controller's ControllerId instead.
        /// </summary>
        private const byte ExternalSirenDeviceId = 48;
        private const byte PrimarySirenDeviceId = 14;
        /// <summary>
        /// The three PA button ids below are compared with the active input's PhysicalId. The one
        /// that applies depends on the configuration's ControlHeadIdentifier.
        /// </summary>
        private const byte QControlHeadPAButton = 12;
        private const byte Q2ControlHeadPAButton = 14;
        private const byte DefaultControlHeadPAButton = 39;
        /// <summary>
        /// Passed to RulesWindowViewModel.GetInstructions after the rules dialog closes.
        /// </summary>
        private const int CancelRuleInstructionType = 4;

        /// <summary>
        /// Taken from the owner once at construction; the Controller and ControlHeadIdentifier are
        /// read from it on every command.
        /// </summary>
        private readonly CantrolConfiguration _configuration;
        private ProgramViewModel _owner;
        /// <summary>
        /// Holds the player of the preview that is playing, so a later toggle or a selection change
        /// can stop and dispose it.
        /// </summary>
        private SoundPlayer _soundPlayer;

        #region RelayCommand

        private ICommand _addToneCommand;
        private ICommand _addExternalSirenToneCommand;
        private ICommand _editRuleCommand;
        private ICommand _editExternalSirenRuleCommand;
        private ICommand _playPauseCommand;
        private ICommand _removeToneCommand;
        private ICommand _removeExternalSirenToneCommand;

        #endregion //RelayCommand

        #region Bindable Properties

        /// <summary>
        /// Backing fields for the bindable properties; ParseInstructions writes several of them
        /// directly to avoid the setter side effects.
        /// </summary>
        private bool _hasRule;
        private bool _hasExternalSirenRule;
        private bool _pAOverrideStatus;
        private bool _playOverrideTone;
        private bool _playExternalSirenOverrideTone;
        private bool _playOverrideToneEnabled;
        private bool _playExternalSirenOverrideToneEnabled;
        private bool _previewToneActive;

        private string _selectedCompliance;
        private string _selectedType;
        private string _selectedZone;

        private SirenSequence _selectedSequence;
        private SirenSequence _toneToPlay;
        private SirenSequence _externalSirenToneToPlay;

        private ICollectionView _availableSirenSequences;
        private ICollectionView _sequenceCompliances;
        private ICollectionView _sequenceTypes;
        private ICollectionView _sequenceZones;

        #endregion //Bindable Properties

        #endregion //Fields

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="TonesViewModel"/> class.
        /// </summary>
        public TonesViewModel(ProgramViewModel owner)
        {
            // A null owner is rejected because every property relies on its ActiveInputViewModel
            // and Configuration.
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }
            _owner = owner;
            // Subscribing here is how ParseInstructions runs when the owner switches inputs;
            // nothing in this class unsubscribes.
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
        }

        #endregion //Construction

        #region Bindable Properties

        public RulesWindowViewModel RulesWindowViewModel { get; set; }
        /// <summary>
        /// Forwards to the owner with no cached copy, so it always reflects the owner's current
        /// input; owner_PropertyChanged re-raises the change for bindings.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get
            {
                return this._owner.ActiveInputViewModel;
            }
        }

        #region RelayCommand

        public ICommand AddToneCommand
        {
            get
            {
                if (this._addToneCommand == null)
                {
                    // The tone, override flag and setters are read when the command executes, not
                    // when it is built, so the current ToneToPlay and PlayOverrideTone are used.
                    // The setters write the public properties so their notifications and side
                    // effects run.
                    this._addToneCommand = new RelayCommand(param => this.AddToneCommandExecuted((byte)_configuration.Controller.ControllerId, this.ToneToPlay, this.PlayOverrideTone, sequence => this.ToneToPlay = sequence, hasRule => this.HasRule = hasRule), param => this.AddToneCommandCanExecute(this.ToneToPlay));
                }
                return this._addToneCommand;
            }
        }

        public ICommand AddExternalSirenToneCommand
        {
            get
            {
                if (this._addExternalSirenToneCommand == null)
                {
                    // Same flow as AddToneCommand but aimed at ExternalSirenDeviceId and the
                    // external siren's tone, override flag and rule flag.
                    this._addExternalSirenToneCommand = new RelayCommand(param => this.AddToneCommandExecuted(ExternalSirenDeviceId, this.ExternalSirenToneToPlay, this.PlayExternalSirenOverrideTone, sequence => this.ExternalSirenToneToPlay = sequence, hasRule => this.HasExternalSirenRule = hasRule), param => this.AddToneCommandCanExecute(this.ExternalSirenToneToPlay));
                }
                return this._addExternalSirenToneCommand;
            }
        }

        public ICommand EditRuleCommand
        {
            get
            {
                if (this._editRuleCommand == null)
                {
                    // Can execute only while a primary tone is assigned; the rules dialog edits
                    // the rules attached to that tone's instruction.
                    this._editRuleCommand = new RelayCommand(param => this.EditRuleCommandExecuted((byte)this._configuration.Controller.ControllerId, hasRule => this.HasRule = hasRule), param => this.EditRuleCommandCanExecute(this.ToneToPlay));
                }
                return this._editRuleCommand;
            }
        }

        public ICommand EditExternalSirenRuleCommand
        {
            get
            {
                if (this._editExternalSirenRuleCommand == null)
                {
                    this._editExternalSirenRuleCommand = new RelayCommand(param => this.EditRuleCommandExecuted(ExternalSirenDeviceId, hasRule => this.HasExternalSirenRule = hasRule), param => this.EditRuleCommandCanExecute(this.ExternalSirenToneToPlay));
                }
                return this._editExternalSirenRuleCommand;
            }
        }

        public ICommand PlayPauseCommand
        {
            get
            {
                if (this._playPauseCommand == null)
                {
                    // The command parameter is passed through and only type-checked; the play or
                    // stop decision comes from PreviewToneActive.
                    this._playPauseCommand = new RelayCommand(param => this.PlayPauseCommandExecuted(param), param => this.PlayPauseCommandCanExecute());
                }
                return this._playPauseCommand;
            }
        }

        public ICommand RemoveToneCommand
        {
            get
            {
                if (this._removeToneCommand == null)
                {
                    // Removes the primary tone's instruction and clears ToneToPlay and HasRule
                    // through the callbacks.
                    this._removeToneCommand = new RelayCommand(param => this.RemoveToneCommandExecuted((byte)this._configuration.Controller.ControllerId, this.ToneToPlay, sequence => this.ToneToPlay = sequence, hasRule => this.HasRule = hasRule), param => this.RemoveToneCommandCanExecute(this.ToneToPlay));
                }
                return this._removeToneCommand;
            }
        }

        public ICommand RemoveExternalSirenToneCommand
        {
            get
            {
                if (this._removeExternalSirenToneCommand == null)
                {
                    // External siren counterpart of RemoveToneCommand.
                    this._removeExternalSirenToneCommand = new RelayCommand(param => this.RemoveToneCommandExecuted(ExternalSirenDeviceId, this.ExternalSirenToneToPlay, sequence => this.ExternalSirenToneToPlay = sequence, hasRule => this.HasExternalSirenRule = hasRule), param => this.RemoveToneCommandCanExecute(this.ExternalSirenToneToPlay));
                }
                return this._removeExternalSirenToneCommand;
            }
        }

        #endregion //RelayCommand

        /// <summary>
        /// A new collection is built on each read, so raising "UsedSequences" after an add or
        /// remove is enough to refresh bindings. It lists the controller's sequence names sorted by
        /// name, with duplicates kept.
        /// </summary>
        public Collection<string> UsedSequences
        {
            get
            {
                return new Collection<string>((from sequence in _configuration.Controller.SirenSequences
                                               orderby sequence.Name
                                               select sequence.Name).ToList());
            }
        }

        public bool HasExternalSiren
        {
            get
            {
                return _configuration.Controller.HasExternalSiren;
            }
        }

        public bool HasRule
        {
            get
            {
                return _hasRule;
            }
            set
            {
                // Each setter returns early on an unchanged value, so notifications fire only on
                // real changes.
                if (value == _hasRule) { return; }
                _hasRule = value;
                OnPropertyChanged("HasRule");
            }
        }

        public bool HasExternalSirenRule
        {
            get
            {
                return _hasExternalSirenRule;
            }
            set
            {
                if (value == _hasExternalSirenRule) { return; }
                _hasExternalSirenRule = value;
                OnPropertyChanged("HasExternalSirenRule");
            }
        }

        public bool PAOverrideStatus
        {
            get
            {
                return this._pAOverrideStatus;
            }
            set
            {
                if (value == this._pAOverrideStatus) { return; }
                this._pAOverrideStatus = value;
                this.OnPropertyChanged("PAOverrideStatus");
            }
        }
        /// <summary>
        /// For the primary siren the override flag is tied to PrimarySirenDeviceId, not the
        /// ControllerId used by the commands and by ParseInstructions.
        /// </summary>
        public bool PlayOverrideTone
        {
            get
            {
                return this._playOverrideTone;
            }
            set
            {
                if (value == this._playOverrideTone) { return; }
                // Swaps the existing instruction between plain and override form before the new
                // value is stored and published. The helper works from its argument, not the
                // field.
                this.UpdateToneInstructionsOnOverrideChanged(value, PrimarySirenDeviceId);
                this._playOverrideTone = value;
                this.OnPropertyChanged("PlayOverrideTone");
            }
        }
        public bool PlayExternalSirenOverrideTone
        {
            get
            {
                return this._playExternalSirenOverrideTone;
            }
            set
            {
                if (value == this._playExternalSirenOverrideTone) { return; }
                // Same in-place swap for the external siren device id.
                this.UpdateToneInstructionsOnOverrideChanged(value, ExternalSirenDeviceId);
                this._playExternalSirenOverrideTone = value;
                this.OnPropertyChanged("PlayExternalSirenOverrideTone");
            }
        }
        public bool PlayOverrideToneEnabled
        {
            get
            {
                return this._playOverrideToneEnabled;
            }
            set
            {
                if (value == this._playOverrideToneEnabled) { return; }
                this._playOverrideToneEnabled = value;
                this.OnPropertyChanged("PlayOverrideToneEnabled");
            }
        }
        public bool PlayExternalSirenOverrideToneEnabled
        {
            get
            {
                return this._playExternalSirenOverrideToneEnabled;
            }
            set
            {
                if (value == this._playExternalSirenOverrideToneEnabled) { return; }
                this._playExternalSirenOverrideToneEnabled = value;
                this.OnPropertyChanged("PlayExternalSirenOverrideToneEnabled");
            }
        }
        public bool PreviewToneActive
        {
            get
            {
                return this._previewToneActive;
            }
            set
            {
                if (value == this._previewToneActive) { return; }
                this._previewToneActive = value;
                this.OnPropertyChanged("PreviewToneActive");
            }
        }
        /// <summary>
        /// Null is ignored, so a binding that clears the selection leaves the previous value and
        /// filter in place.
        /// </summary>
        public string SelectedCompliance
        {
            get
            {
                return _selectedCompliance;
            }
            set
            {
                if (value == null) { return; }
                if (value == _selectedCompliance) { return; }
                _selectedCompliance = value;
                OnPropertyChanged("SelectedCompliance");
                // Re-runs the filter on the shared catalogue view right away; the first call here
                // also creates that view through AvailableSirenSequences.
                this.FilterAvailableSirenSequences();
            }
        }
        public ICollectionView SequenceCompliances
        {
            get
            {
                if (_sequenceCompliances == null)
                {
                    // Created on first read; InitializeSequenceCompliances also sets
                    // SelectedCompliance to the "Any" entry.
                    _sequenceCompliances = InitializeSequenceCompliances();
                }
                return _sequenceCompliances;
            }
        }
        public SirenSequence SelectedSequence
        {
            get
            {
                return this._selectedSequence;
            }
            set
            {
                // Changing the selection while a preview plays stops and disposes the player and
                // clears PreviewToneActive, so the sound never belongs to a sequence that is no
                // longer selected.
                if (value == this._selectedSequence) { return; }

                if (this.PreviewToneActive)
                {
                    this.PreviewToneActive = false;
                    if (this._soundPlayer != null)
                    {
                        this._soundPlayer.Stop();
                        this._soundPlayer.Dispose();
                    }
                }

                this._selectedSequence = value;
                this.OnPropertyChanged("SelectedSequence");
            }
        }
        public string SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                // Same rules as SelectedCompliance: null and unchanged values are ignored, and any
                // other value re-filters the catalogue.
                if (value == null) { return; }
                if (value == _selectedType) { return; }
                _selectedType = value;
                OnPropertyChanged("SelectedType");
                this.FilterAvailableSirenSequences();
            }
        }
        public ICollectionView SequenceTypes
        {
            get
            {
                if (_sequenceTypes == null)
                {
                    _sequenceTypes = InitializeSequenceTypes();
                }
                return _sequenceTypes;
            }
        }

        public string SelectedZone
        {
            get
            {
                return _selectedZone;
            }
            set
            {
                // Same rules as SelectedCompliance, applied to the countries list.
                if (value == null) { return; }
                if (value == _selectedZone) { return; }
                _selectedZone = value;
                OnPropertyChanged("SelectedZone");
                this.FilterAvailableSirenSequences();
            }
        }
        public ICollectionView SequenceZones
        {
            get
            {
                if (_sequenceZones == null)
                {
                    _sequenceZones = InitializeSequenceZones();
                }
                return _sequenceZones;
            }
        }

        public SirenSequence ToneToPlay
        {
            get
            {
                return _toneToPlay;
            }
            set
            {
                // Assigning null also forces PlayOverrideTone off, whose setter turns an override
                // instruction back into a plain one if exactly one exists. PlayOverrideToneEnabled
                // then follows whether a tone is assigned.
                if (value == _toneToPlay) { return; }
                _toneToPlay = value;
                OnPropertyChanged("ToneToPlay");

                if(value == null)
                {
                    PlayOverrideTone = false;
                }
                PlayOverrideToneEnabled = value != null;
            }
        }
        public SirenSequence ExternalSirenToneToPlay
        {
            get
            {
                return _externalSirenToneToPlay;
            }
            set
            {
                // External siren counterpart: null clears the external override flag and disables
                // its toggle; a non-null tone enables it.
                if (value == _externalSirenToneToPlay) { return; }
                _externalSirenToneToPlay = value;
                OnPropertyChanged("ExternalSirenToneToPlay");
                
                if(value == null)
                {
                    PlayExternalSirenOverrideTone = false;
                }
                PlayExternalSirenOverrideToneEnabled = value != null;
            }
        }

        public ICollectionView AvailableSirenSequences
        {
            get
            {
                // Created on first read. It is the default view of the static catalogue
                // collection, so the filter and sort set here also apply to any other binding that
                // shows that same collection through its default view.
                if (_availableSirenSequences == null)
                {
                    _availableSirenSequences = InitializeAvailableSirenSequences();
                }
                return _availableSirenSequences;
            }
        }

        #endregion //Bindable Properties

        #region RelayCommand Methods

        #region AddToneCommand

        /// <summary>
        /// Adding is refused while the active input is the PA button of the configured control
        /// head. Example: with a Q head and PhysicalId 12 it returns false. Otherwise it needs a
        /// selected catalogue sequence and no tone yet assigned to that target.
        /// </summary>
        private bool AddToneCommandCanExecute(SirenSequence toneToPlay)
        {
            switch(this._configuration.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Q:
                    if(this.ActiveInputViewModel.PhysicalId.Equals(QControlHeadPAButton)) { return false; }
                    break;
                case ControlHeadIdentifier.Q2:
                    if(this.ActiveInputViewModel.PhysicalId.Equals(Q2ControlHeadPAButton)) { return false; }
                    break;
                default:
                    if(this.ActiveInputViewModel.PhysicalId.Equals(DefaultControlHeadPAButton)) { return false; }
                    break;
            }
            return SelectedSequence != null && toneToPlay == null;
        }

        /// <summary>
        /// toneToPlay is the target's current tone. If one exists it is removed first, which leaves
        /// at most one tone instruction per device.
        /// </summary>
        private void AddToneCommandExecuted(byte deviceId, SirenSequence toneToPlay, bool playOverrideTone, Action<SirenSequence> setTone, Action<bool> hasRule)
        {
            if(toneToPlay != null)
            {
                this.RemoveToneCommandExecuted(deviceId, toneToPlay, setTone, hasRule);
            }

            byte sirenToneIndex;
            // The slot lookup runs only once the controller already holds 15 or more sequences. A
            // result of Byte.MaxValue shows the dialog and returns before anything is assigned or
            // added.
            if(this._configuration.Controller.SirenSequences.Count >= 15)
            {
                sirenToneIndex = this._configuration.Controller.GetSirenToneIndex(this.SelectedSequence.Name);
                if(sirenToneIndex.Equals(Byte.MaxValue))
                {
                    TonesViewModel.ShowTooManyTonesErrorDialog();
                    return;
                }
            }

            // The target gets a clone of the catalogue entry, not the entry itself. Changes to the
            // assigned tone do not touch the catalogue item still shown as SelectedSequence.
            toneToPlay = SelectedSequence.Clone() as SirenSequence;
            setTone(toneToPlay);

            // The index comes from the controller's sequence list after the setter has run. That
            // index is what the instruction stores, and what EditRuleCommandExecuted and
            // ParseInstructions use later to look the sequence back up.
            byte toneIndex = this._configuration.Controller.GetSirenSequenceIndex(toneToPlay);

            // The current override flag decides which kind of instruction is added; the flag's
            // setter can swap the kind later.
            if(playOverrideTone)
            {
                this.ActiveInputViewModel.ActiveStateViewModel.State.AddOverrideToneInstruction(toneIndex, deviceId);
            }
            else
            {
                this.ActiveInputViewModel.ActiveStateViewModel.State.AddToneInstruction(toneIndex, deviceId);
            }
            // The controller's sequence list may have changed, so the name list is rebuilt for
            // bindings.
            this.OnPropertyChanged("UsedSequences");
        }

        #endregion //AddToneCommand

        #region EditRuleCommand

        private bool EditRuleCommandCanExecute(SirenSequence toneToPlay)
        {
            // Editing rules needs an assigned tone. The Executed method still throws if no single
            // matching instruction is found.
            if(toneToPlay != null) { return true; }
            return false;
        }

        private void EditRuleCommandExecuted(byte deviceId, Action<bool> hasRule)
        {
            // Exactly one tone or override instruction must exist for the device; otherwise
            // GetToneInstructionIndex returns -1 and this throws.
            int toneInstructionIndex = GetToneInstructionIndex(deviceId);
            if(toneInstructionIndex == -1) { throw new ArgumentException(Strings.ToneInstructionNotFoundErrorMessage); }

            // The instruction's ToneIndex is a position in the controller's SirenSequences, which
            // gives the name shown in the rules dialog.
            byte toneIndex = (this.ActiveInputViewModel.ActiveStateViewModel.Instructions[toneInstructionIndex] as IToneInstruction).ToneIndex;
            string toneName = this._configuration.Controller.SirenSequences[toneIndex].Name;

            RulesWindow rulesWindow = new RulesWindow
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The collection returned by RemoveRules seeds the dialog's view model; whatever the
            // dialog returns is inserted back into the instruction list afterwards.
            Collection<InstructionBase> instructions = this.ActiveInputViewModel.ActiveStateViewModel.State.RemoveRules(toneInstructionIndex);

            this.RulesWindowViewModel = new RulesWindowViewModel(_configuration, instructions, toneName);
            // The window binds to this object, so it reaches the dialog's state through the
            // RulesWindowViewModel property set just above.
            rulesWindow.DataContext = this;
            rulesWindow.ShowDialog();

            // Read after the modal dialog closes, so it holds the instructions as the user left
            // them.
            Collection<InstructionBase> newInstructions = this.RulesWindowViewModel.GetInstructions(CancelRuleInstructionType);

            // Searched again because removing the rules can shift the tone instruction's position.
            toneInstructionIndex = GetToneInstructionIndex(deviceId);

            if (toneInstructionIndex == -1) { throw new ArgumentException(Strings.ToneInstructionNotFoundErrorMessage); }

            foreach(InstructionBase instruction in newInstructions)
            {
                // The post-increment inserts the rules in order ahead of the tone instruction.
                // Example: tone at 5 with two rules gives rules at 5 and 6 and moves the tone to
                // 7.
                this.ActiveInputViewModel.ActiveStateViewModel.Instructions.Insert(toneInstructionIndex++, instruction);
            }

            this.UpdateHasRuleProperty(deviceId, hasRule);
            // Cleared so the dialog's state does not linger until the next edit.
            this.RulesWindowViewModel = null;
        }

        /// <summary>
        /// Reports through the callback so the same code sets HasRule or HasExternalSirenRule; with
        /// no single tone instruction the flag is false.
        /// </summary>
        private void UpdateHasRuleProperty(byte deviceId, Action<bool> hasRule)
        {
            int toneInstructionIndex = GetToneInstructionIndex(deviceId);

            if (toneInstructionIndex == -1)
            {
                hasRule(false);
            }
            else
            {
                hasRule(this.ActiveInputViewModel.ActiveStateViewModel.State.HasRule(toneInstructionIndex));
            }
        }

        #endregion //EditRuleCommand

        #region PlayPauseCommand

        private bool PlayPauseCommandCanExecute()
        {
            if (SelectedSequence != null) { return true; }
            return false;
        }

        /// <summary>
        /// A non-boolean parameter throws. A true PreviewToneActive (bound to the play/pause
        /// toggle) starts a preview, and false stops one.
        /// </summary>
        private void PlayPauseCommandExecuted(object param)
        {
            if (!(param is Boolean)) { throw new ArgumentException(Strings.InvalidParameterType); }

            if (this.PreviewToneActive)
            {
                // A sequence without a WAV stream plays nothing and PreviewToneActive stays true.
                if (SelectedSequence.WavFileStream == null) { return; }
                this._soundPlayer = new SoundPlayer(this.SelectedSequence.WavFileStream);
                // The stream object belongs to the sequence and is reused on every preview, so it
                // is rewound before playback.
                this._soundPlayer.Stream.Position = 0;
                this._soundPlayer.PlayLooping();
            }
            else
            {
                // Stopping when no preview was started is a no-op.
                if (this._soundPlayer != null)
                {
                    this._soundPlayer.Stop();
                    this._soundPlayer.Dispose();
                }
            }
        }

        #endregion //PlayPauseCommand

        #region RemoveToneCommand

        /// <summary>
        /// Same PA button rule as AddToneCommandCanExecute; outside it, removal needs an assigned
        /// tone.
        /// </summary>
        private bool RemoveToneCommandCanExecute(SirenSequence toneToPlay)
        {
            switch(this._configuration.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Q:
                    if(this.ActiveInputViewModel.PhysicalId.Equals(QControlHeadPAButton)) { return false; }
                    break;
                case ControlHeadIdentifier.Q2:
                    if(this.ActiveInputViewModel.PhysicalId.Equals(Q2ControlHeadPAButton)) { return false; }
                    break;
                default:
                    if(this.ActiveInputViewModel.PhysicalId.Equals(DefaultControlHeadPAButton)) { return false; }
                    break;
            }
            return toneToPlay != null;
        }

        private void RemoveToneCommandExecuted(byte deviceId, SirenSequence toneToPlay, Action<SirenSequence> setTone, Action<bool> hasRule)
        {
            // Both instruction kinds are removed, so removal works whichever form the override
            // flag left in place.
            this.ActiveInputViewModel.ActiveStateViewModel.State.RemoveToneInstruction(deviceId);
            this.ActiveInputViewModel.ActiveStateViewModel.State.RemoveOverrideToneInstruction(deviceId);
            this._configuration.Controller.UpdateToneInstructionIndexes(toneToPlay);

            // HasRule is re-evaluated after the removal; with the instruction gone it becomes
            // false.
            this.UpdateHasRuleProperty(deviceId, hasRule);
            
            // Clearing through the setter also turns the override flag off. That setter finds no
            // override instruction left to swap, so the instruction list is not touched again.
            setTone(null);
            this.OnPropertyChanged("UsedSequences");
        }

        /// <summary>
        /// Shows a dialog that tells the user how many siren tones are allowed in a configuration.
        /// </summary>
        private static void ShowTooManyTonesErrorDialog()
        {
            AlranoDialogWindowViewModel dialogWindowViewModel = new AlranoDialogWindowViewModel();
            AlranoDialogWindowView dialogWindowView = new AlranoDialogWindowView(dialogWindowViewModel);
            dialogWindowViewModel.DefaultButton = AlranoDialogWindowDefaultButton.AcceptOrContinue;
            dialogWindowViewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            dialogWindowViewModel.ButtonOneResult = AlranoDialogWindowResult.OK;
            dialogWindowViewModel.WindowTitle = "Siren Sequences Error";
            dialogWindowViewModel.WindowHeader = "Siren Tone Limit Reached";
            dialogWindowViewModel.WindowText = "You can only use 15 unique siren tones in a configuration.";
            dialogWindowView.ShowDialog();
        }

        #endregion //RemoveToneCommand

        #endregion //RelayCommand Methods

        #region Methods

        /// <summary>
        /// Each of the three criteria passes when its selection equals Strings.Any; otherwise the
        /// sequence's list must be non-null and contain the selection. All three must pass.
        /// Example: Compliance set to a specific value and a sequence whose Compliances is null
        /// makes the sequence hidden.
        /// </summary>
        private bool FilterAvailableSirenSequences(object item)
        {
            SirenSequence sirenSequence = item as SirenSequence;

            bool contains_Type = (this.SelectedType == Strings.Any) ? true :
                                 (sirenSequence.Categories != null) && sirenSequence.Categories.Contains(this.SelectedType);
            bool contains_Compliance = (this.SelectedCompliance == Strings.Any) ? true :
                                       (sirenSequence.Compliances != null) && sirenSequence.Compliances.Contains(this.SelectedCompliance);
            bool contains_Zone = (this.SelectedZone == Strings.Any) ? true :
                                 (sirenSequence.Countries != null) && sirenSequence.Countries.Contains(this.SelectedZone);

            return contains_Type && contains_Compliance && contains_Zone;
        }

        private void FilterAvailableSirenSequences()
        {
            // The predicate reads the selection properties on each evaluation, so Refresh is
            // needed after every selection change.
            this.AvailableSirenSequences.Filter = new Predicate<object>(this.FilterAvailableSirenSequences);
            this.AvailableSirenSequences.Refresh();
        }

        /// <summary>
        /// Plain tone instructions are searched first, then override ones, and each search counts
        /// only if it finds exactly one match for the device. Example: two plain tones for the
        /// device and one override gives the override's index; no single match in either search
        /// gives -1.
        /// </summary>
        private int GetToneInstructionIndex(byte deviceId)
        {
            IEnumerable<ToneInstruction> instructions = this.ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<ToneInstruction>()
                                                                                                                    .Where(instruction => instruction.DeviceId == deviceId);
                
            if (instructions.Count() == 1)
            {
                return this.ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instructions.ElementAt(0));
            }

            IEnumerable<OverrideToneInstruction> overrideInstructions = this.ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<OverrideToneInstruction>()
                                                                                                                                    .Where(instruction => instruction.DeviceId == deviceId);

            if (overrideInstructions.Count() == 1)
            {
                return this.ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(overrideInstructions.ElementAt(0));
            }

            return -1;
        }

        private static ICollectionView InitializeAvailableSirenSequences()
        {
            // The default view of the static catalogue, sorted ascending by Name.
            ICollectionView sequences = CollectionViewSource.GetDefaultView(SirenToneCollection.DefaultSirenSequences);
            sequences.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            return sequences;
        }

        /// <summary>
        /// Flattens the compliance lists, skipping sequences whose list is null, into a sorted list
        /// without duplicates. Strings.Any is put first and selected, and selecting it triggers the
        /// catalogue filter.
        /// </summary>
        private ICollectionView InitializeSequenceCompliances()
        {
            List<string> compliances = (from sequence in SirenToneCollection.DefaultSirenSequences
                                        where (sequence.Compliances != null)
                                        from compliance in sequence.Compliances
                                        orderby compliance
                                        select compliance)
                           .Distinct().ToList();

            compliances.Insert(0, Strings.Any);
            this.SelectedCompliance = compliances[0];

            return CollectionViewSource.GetDefaultView(compliances);
        }

        private ICollectionView InitializeSequenceTypes()
        {
            // Same build as the compliances list but over Categories, feeding SelectedType.
            List<string> categories = (from sequence in SirenToneCollection.DefaultSirenSequences
                                       where (sequence.Categories != null)
                                       from category in sequence.Categories
                                       orderby category
                                       select category)
                            .Distinct().ToList();

            categories.Insert(0, Strings.Any);
            this.SelectedType = categories[0];

            return CollectionViewSource.GetDefaultView(categories);
        }

        private ICollectionView InitializeSequenceZones()
        {
            // Same build over Countries, feeding SelectedZone.
            List<string> countries = (from sequence in SirenToneCollection.DefaultSirenSequences
                                      where (sequence.Countries != null)
                                      from country in sequence.Countries
                                      orderby country
                                      select country)
                            .Distinct().ToList();

            countries.Insert(0, Strings.Any);
            this.SelectedZone = countries[0];

            return CollectionViewSource.GetDefaultView(countries);
        }

        /// <summary>
        /// Takes input instructions and parses them for tone and override tone properties.
        /// </summary>
        private void ParseInstructions()
        {
            // PAOverrideStatus is false only when the active input is the PA button of the
            // configured control head.
            switch(this._configuration.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Q:
                    this.PAOverrideStatus = !this.ActiveInputViewModel.PhysicalId.Equals(QControlHeadPAButton); break;
                case ControlHeadIdentifier.Q2:
                    this.PAOverrideStatus = !this.ActiveInputViewModel.PhysicalId.Equals(Q2ControlHeadPAButton); break;
                default:
                    this.PAOverrideStatus = !this.ActiveInputViewModel.PhysicalId.Equals(DefaultControlHeadPAButton); break;
            }

            // The state's index lookups return Byte.MaxValue when no instruction of that kind
            // exists for the device. Any other value is used below as a position in the
            // controller's SirenSequences.
            byte primaryToneInstructionIndex = this.ActiveInputViewModel.ActiveStateViewModel.State.GetToneInstructionIndex((byte)_configuration.Controller.ControllerId);
            byte overrideToneInstructionIndex = this.ActiveInputViewModel.ActiveStateViewModel.State.GetOverrideToneInstructionIndex((byte)_configuration.Controller.ControllerId);
            byte externalSirenToneInstructionIndex = this.ActiveInputViewModel.ActiveStateViewModel.State.GetToneInstructionIndex(ExternalSirenDeviceId);
            byte externalSirenOverrideToneInstructionIndex = this.ActiveInputViewModel.ActiveStateViewModel.State.GetOverrideToneInstructionIndex(ExternalSirenDeviceId);

            // Fields are written directly so the PlayOverrideTone setters do not swap instructions
            // while the state is only being read; notifications are raised by hand.
            this._playOverrideTone = !overrideToneInstructionIndex.Equals(Byte.MaxValue);
            this.OnPropertyChanged("PlayOverrideTone");

            this._playExternalSirenOverrideTone = !externalSirenOverrideToneInstructionIndex.Equals(Byte.MaxValue);
            this.OnPropertyChanged("PlayExternalSirenOverrideTone");

            if (!primaryToneInstructionIndex.Equals(Byte.MaxValue))
            {
                this._toneToPlay = _configuration.Controller.SirenSequences[primaryToneInstructionIndex].Clone() as SirenSequence;
                this.PlayOverrideToneEnabled = true;
            }

            // Runs after the plain tone check, so if both a plain and an override instruction
            // exist, the override's sequence wins.
            if (!overrideToneInstructionIndex.Equals(Byte.MaxValue))
            {
                this._toneToPlay = _configuration.Controller.SirenSequences[overrideToneInstructionIndex].Clone() as SirenSequence;
                this.PlayOverrideToneEnabled = true;
            }

            // With neither instruction present the field is cleared. PlayOverrideToneEnabled is
            // not reset on this path.
            if (primaryToneInstructionIndex.Equals(Byte.MaxValue) && overrideToneInstructionIndex.Equals(Byte.MaxValue))
            {
                this._toneToPlay = null;
            }

            if (!externalSirenToneInstructionIndex.Equals(Byte.MaxValue))
            {
                this._externalSirenToneToPlay = _configuration.Controller.SirenSequences[externalSirenToneInstructionIndex].Clone() as SirenSequence;
                this.PlayExternalSirenOverrideToneEnabled = true;
            }

            if (!externalSirenOverrideToneInstructionIndex.Equals(Byte.MaxValue))
            {
                this._externalSirenToneToPlay = _configuration.Controller.SirenSequences[externalSirenOverrideToneInstructionIndex].Clone() as SirenSequence;
                this.PlayExternalSirenOverrideToneEnabled = true;
            }

            if (externalSirenToneInstructionIndex.Equals(Byte.MaxValue) && externalSirenOverrideToneInstructionIndex.Equals(Byte.MaxValue))
            {
                this._externalSirenToneToPlay = null;
            }

            // Raised once here because the tone fields were set without their setters.
            this.OnPropertyChanged("ToneToPlay");
            this.OnPropertyChanged("ExternalSirenToneToPlay");

            // Rule flags are recomputed from the new input's instruction list for both targets.
            UpdateHasRuleProperty((byte)this._configuration.Controller.ControllerId, hasRule => HasRule = hasRule);
            UpdateHasRuleProperty(ExternalSirenDeviceId, hasRule => HasExternalSirenRule = hasRule);
        }

        /// <summary>
        /// Public so other code can make bindings re-read HasExternalSiren and the external
        /// override toggle after the controller's external siren setting changes.
        /// </summary>
        public void UpdateExternalSirenProperties()
        {
            OnPropertyChanged("HasExternalSiren");
            OnPropertyChanged("PlayExternalSirenOverrideToneEnabled");
        }

        private void UpdateToneInstructionsOnOverrideChanged(bool value, byte deviceId)
        {
            // Turning override on replaces the device's single plain tone instruction, in the same
            // position and with the same ToneIndex, by an override instruction; turning it off
            // does the reverse. With zero or several matches nothing changes.
            if(value)
            {
                IEnumerable<ToneInstruction> instructions = this.ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<ToneInstruction>()
                                                                                                                        .Where(instruction => instruction.DeviceId == deviceId);

                if (instructions.Count() == 1)
                {
                    int index = this.ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instructions.ElementAt(0));
                    this.ActiveInputViewModel.ActiveStateViewModel.Instructions[index] = new OverrideToneInstruction(deviceId, instructions.ElementAt(0).ToneIndex);
                }
            }
            else
            {
                IEnumerable<OverrideToneInstruction> instructions = this.ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<OverrideToneInstruction>()
                                                                                                                                .Where(instruction => instruction.DeviceId == deviceId);
                if (instructions.Count() == 1)
                {
                    int index = this.ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instructions.ElementAt(0));
                    this.ActiveInputViewModel.ActiveStateViewModel.Instructions[index] = new ToneInstruction(deviceId, instructions.ElementAt(0).ToneIndex);
                }
            }
        }

        #endregion //Methods

        #region Event Handlers

        void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of active input matters. Bindings on ActiveInputViewModel are
            // refreshed first, then all tone state is re-read from the new input.
            if(e.PropertyName == "ActiveInputViewModel")
            {
                this.OnPropertyChanged("ActiveInputViewModel");
                this.ParseInstructions();
            }
        }

        #endregion //Event Handlers
    }
}
