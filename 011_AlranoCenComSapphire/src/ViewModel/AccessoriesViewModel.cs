/*
 * Backs the accessory programming tab: it keeps one view model per accessory slot (One and Two),
 * tracks which outputs the user has selected, and turns edits to pattern, phase, delay, cruise,
 * power and output type into calls on ProgrammingHelper for the owner's active input and the
 * active slot's device id. Selection events feed HandleIOutputSelected, which keeps
 * SelectedIOutputs in step and recomputes the combo-box values from it. Those values are written
 * to their backing fields by ref rather than through the setters, so that showing them does not
 * rewrite instructions. Switching slot, input, pattern mode or view mode first clears the
 * selection, then rebuilds or re-parses the affected accessory view models.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Alrano.CenCom.Sapphire.ViewModel
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;

  using Alrano.CenCom.Sapphire.Enums;
  using Alrano.CenCom.Sapphire.Model;
  using Alrano.CenCom.Sapphire.Properties;
  using Alrano.Infrastructure;
  using Alrano.IO;
  using Alrano.IO.Enums;
  using Alrano.IO.FlashPattern;
  using Alrano.IO.Interfaces;
   /// <summary>
  /// The AccessoriesViewModel
  /// </summary>
  public class AccessoriesViewModel : ViewModelBase
  {
    #region fields

    /// <summary>
    /// Taken from the owner in the constructor; every accessory lookup and every accessory change
    /// made through the Controller goes through this object.
    /// </summary>
    private readonly CenComConfiguration _configuration;

    /// <summary>
    /// Set once the first Dispose(true/false) pass has run, so the owner is unsubscribed and the
    /// accessory view models are disposed only once.
    /// </summary>
    private bool _disposed;

    #endregion

    #region Constructors

    /// <summary>
    /// Needs a non-null owner: it supplies both the configuration and the active input, and its
    /// PropertyChanged event drives re-parsing whenever the active input changes.
    /// </summary>
    public AccessoriesViewModel(ProgramViewModel owner)
    {
      if (owner == null)
      {
        throw new ArgumentNullException(Strings.OwnerParameter);
      }

       _owner = owner;
       // Removed again in Dispose; without that the owner would keep this view model alive and
       // keep calling it.
       _owner.PropertyChanged += this.owner_PropertyChanged;

      // Store configuration
      _configuration = owner.Configuration;

      // List.Find returns null when no accessory carries that DeviceId, so a slot with no
      // configured device gets a view model built around a null accessory.
      this.AccessoryOneViewModel = new IAccessoryViewModel(this, _configuration.Controller.Accessories.ToList().Find((IAccessory accessory) => accessory.DeviceId == DeviceId.Accessory1));
      this.AccessoryTwoViewModel = new IAccessoryViewModel(this, _configuration.Controller.Accessories.ToList().Find((IAccessory accessory) => accessory.DeviceId == DeviceId.Accessory2));

      // Update this.SelectedIOutputs relevent to the accessory they belong to
      this.ParseInstructions(this.AccessoryOneViewModel);
      // Both slots are parsed here, not only the active one, so either view already reflects the
      // stored instructions when the user switches to it.
      this.ParseInstructions(this.AccessoryTwoViewModel);
    }


    /// <summary>
    /// ActiveInputViewModel on this class only forwards to the owner, so the owner's notification
    /// is relayed under the same name. The old selection belongs to the previous input and is
    /// cleared before the active slot is re-parsed for the new one.
    /// </summary>
    void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
       if (e.PropertyName == "ActiveInputViewModel")
       {
          // Alert Accessory Tab of change in ctive input tab
          this.OnPropertyChanged("ActiveInputViewModel");
          // Clear output selections

          this.ClearAccessorySelectedIOutputs();
          this.ParseInstructions();

       }
    }

    #endregion

    #region methods

    /// <summary>
    /// Clear selected lightheads
    /// </summary>
    public void ClearAccessorySelectedIOutputs()
    {
      // Slots whose DeviceId is None are skipped; ClearSelectedLightheads receives
      // SelectedIOutputs together with the slot's own outputs.
      if ((this.AccessoryOneViewModel != null) && (this.AccessoryOneViewModel.DeviceId != DeviceId.None))
      {
        ProgrammingHelper.ClearSelectedLightheads(this.SelectedIOutputs, this.AccessoryOneViewModel.IOutputViewModels);
      }

      if ((this.AccessoryTwoViewModel != null) && (this.AccessoryTwoViewModel.DeviceId != DeviceId.None))
      {
        ProgrammingHelper.ClearSelectedLightheads(this.SelectedIOutputs, this.AccessoryTwoViewModel.IOutputViewModels);
      }
   }

    /// <summary>
    /// Source of the SelectedAccessory getter: it returns the description of the accessory
    /// configured for the active slot, or the Empty description when no accessory has that slot's
    /// DeviceId.
    /// </summary>
    private string GetSelectedAccessory()
    {
      List<IAccessory> accessories = new List<IAccessory>(_configuration.Controller.Accessories);

      switch (this.ActiveAccessoryView)
      {
        case AccessoryView.One:
          if (!accessories.Exists((IAccessory accessory) => accessory.DeviceId == DeviceId.Accessory1))
          {
            return EnumHelper.GetDescription(AccessoryId.Empty);
          }

          return EnumHelper.GetDescription(accessories.Find((IAccessory accessory) => accessory.DeviceId == DeviceId.Accessory1).AccessoryId);
        case AccessoryView.Two:
          if (!accessories.Exists((IAccessory accessory) => accessory.DeviceId == DeviceId.Accessory2))
          {
            return EnumHelper.GetDescription(AccessoryId.Empty);
          }

          return EnumHelper.GetDescription(accessories.Find((IAccessory accessory) => accessory.DeviceId == DeviceId.Accessory2).AccessoryId);
        default:
          // Only views One and Two are mapped; any other AccessoryView value is rejected instead
          // of returning a description.
          throw new InvalidEnumArgumentException(Strings.InvalidActiveAccessoryViewMessage);
      }
    }

    private string GetActiveAccessory()
    {
      if (_configuration.Controller.Accessories.Count == 0)
      {
        return EnumHelper.GetDescription(AccessoryId.Empty);
      }

      if (_configuration.Controller.Accessories.Count == 1)
      {
        return EnumHelper.GetDescription(_configuration.Controller.Accessories[0].AccessoryId);
      }

      throw new ArgumentException(Strings.InvalidAccessoriesCount);
    }

    /// <summary>
    /// Merges the plain flash patterns with the explicitly named bar patterns, adding a bar pattern
    /// only when no pattern with the same Id is already present. For example, if ids 3 and 5 are
    /// flash patterns and the bar list holds 5 and 9, the result holds 3, 5 and 9.
    /// </summary>
    private static ICollectionView InitializeAvailableFlashPatterns()
    {
      var patternCollection = new Collection<CoreFlashPattern>(PatternReader.FlashPatterns.ToList());
      var linkedPatternCollection = PatternReader.GetExplicitNameBarPatternCollection().Where(barPattern => !patternCollection.Exists(pattern => pattern.Id == barPattern.Id));
      patternCollection.AddRange(linkedPatternCollection);
      // The default collection view is returned so the combo box can bind to it;
      // AvailableFlashPatterns caches it after the first call.
      var view = CollectionViewSource.GetDefaultView(patternCollection);
      return view;
    }

    /// <summary>
    /// Parse the CenCom protocol instructions, and update the UI
    /// </summary>
    internal void ParseInstructions()
    {
       // Only the active slot is re-parsed; for any view other than One or Two nothing happens.
       switch (this.ActiveAccessoryView)
       {
          case AccessoryView.One:
             this.ParseInstructions(this.AccessoryOneViewModel);
             // Output-type controls are reapplied after parsing because the slot may now hold a
             // different accessory type.
             this.UpdateOutputTypeVisibility(this.AccessoryOneViewModel.AccessoryId);
             break;
          case AccessoryView.Two:
             this.ParseInstructions(this.AccessoryTwoViewModel);
             this.UpdateOutputTypeVisibility(this.AccessoryTwoViewModel.AccessoryId);
             break;
       }
    }

    internal void ParseInstructions(IAccessoryViewModel currentAccessoryViewModel)
    {
      // With no active input there are no instructions to read, so the outputs are left as they
      // are.
      if (this.ActiveInputViewModel == null)
      {
        return;
      }

      if (currentAccessoryViewModel == null)
      {
        return;
      }

      // Update SelectedIOutputs to be relevant to the current accessory
      ProgrammingHelper.ParsePatternInstructions(this.ActiveInputViewModel, (byte)currentAccessoryViewModel.DeviceId, currentAccessoryViewModel.IOutputViewModels);
      // All three parsers take the same input, the slot's DeviceId cast to byte, and the slot's
      // outputs; pattern, cruise and power instructions are read in that order.
      ProgrammingHelper.ParseCruiseInstructions(this.ActiveInputViewModel, (byte)currentAccessoryViewModel.DeviceId, currentAccessoryViewModel.IOutputViewModels);
      ProgrammingHelper.ParsePowerInstructions(this.ActiveInputViewModel, (byte)currentAccessoryViewModel.DeviceId, currentAccessoryViewModel.IOutputViewModels);
    }

    /// <summary>
    /// Shared CanExecute for the alternate-phase, simultaneous-phase and both delay commands.
    /// </summary>
    private Boolean PhaseDelayCommandCanExecute()
    {
      return this.EnablePhaseDelayControls;
    }

    private void RemoveBarPatternCommandExecuted()
    {
      // Goes through the ActiveBarPattern setter, so clearing the pattern also rewrites the
      // bar-pattern instructions for the selected outputs with a null pattern.
      this.ActiveBarPattern = null;
    }

    /// <summary>
    /// Enabled only while at least one output is selected; RemovePowerInstructionsCommandCanExecute
    /// applies the same rule.
    /// </summary>
    private Boolean RemoveCruiseInstructionsCommandCanExecute()
    {
      if (this.SelectedIOutputs == null)
      {
        return false;
      }

      if (this.SelectedIOutputs.Count <= 0)
      {
        return false;
      }

      return true;
    }

    private void RemoveCruiseInstructionsCommandExecuted()
    {
      // The backing field is written directly, skipping the setter's equality check, so the
      // instructions are rewritten with Program even when the mode already shows Program; the
      // notification is raised by hand afterwards.
      this._activeCruiseMode = CruiseMode.Program;

      switch (this.ActiveAccessoryView)
      {
         case AccessoryView.One:
            ProgrammingHelper.UpdateCruiseInstructions(this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, this._activeCruiseMode);
            break;
         case AccessoryView.Two:
            ProgrammingHelper.UpdateCruiseInstructions(this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, this._activeCruiseMode);
            break;
      }

      this.OnPropertyChanged("ActiveCruiseMode");
    }

    /// <summary>
    /// Each of the three setters runs its own instruction update; the phase and delay setters do
    /// nothing when the field already holds the value being assigned.
    /// </summary>
    private void RemoveFlashPatternCommandExecuted()
    {
      this.ActiveFlashPattern = null;
      this.ActivePhase = Phase.Synchronized;
      this.ActiveDelay = Delay.Undefined;
    }

    private Boolean RemovePowerInstructionsCommandCanExecute()
    {
      if (this.SelectedIOutputs == null)
      {
        return false;
      }

      if (this.SelectedIOutputs.Count <= 0)
      {
        return false;
      }

      return true;
    }

    private void RemovePowerInstructionsCommandExecuted()
    {
      // As with cruise removal, the field is set directly so PowerMode.Programmable is always
      // written out for the selection, even if it is already the displayed value.
      this._activePowerMode = PowerMode.Programmable;

      switch (this.ActiveAccessoryView)
      {
         case AccessoryView.One:
            ProgrammingHelper.UpdatePowerInstructions(this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, this._activePowerMode);
            break;
         case AccessoryView.Two:
            ProgrammingHelper.UpdatePowerInstructions(this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, this._activePowerMode);
            break;
      }

      this.OnPropertyChanged("ActivePowerMode");
    }

    /// <summary>
    /// Does nothing when the controller has no accessories. Setting ActiveAccessoryView goes
    /// through its setter, which rebuilds the slot's view model whenever the view actually changes.
    /// </summary>
    internal void SetDefaultSelectedAccessory(AccessoryView accessoryView, AccessoryId accessoryId)
    {
      if (_configuration.Controller.Accessories.Count == 0)
      {
        return;
      }

      this.ActiveAccessoryView = accessoryView;

      var activeAccessoryViewModel = accessoryView == AccessoryView.One
                          ? this.AccessoryOneViewModel
                          : this.AccessoryTwoViewModel;

      if (activeAccessoryViewModel != null)
      {
        // The field is written directly so the SelectedAccessory setter does not call
        // ChangeAccessoryOne or ChangeAccessoryTwo. First requires the description of the first
        // configured accessory to be one of the two entries AvailableAccessories builds; otherwise
        // it throws InvalidOperationException.
        this._selectedAccessory =
          this.AvailableAccessories.First(accessoryDescription => accessoryDescription == EnumHelper.GetDescription(_configuration.Controller.Accessories[0].AccessoryId));
        this.OnPropertyChanged("SelectedAccessory");
        this.OnPropertyChanged("AccessoryImageUri");
        this.OnPropertyChanged("AccessoryInformationMessage");
      }
      else
      {
        // This path does use the setter, so it sends the Empty accessory to the controller for the
        // active slot and rebuilds that slot's view model.
        this.SelectedAccessory = this.AvailableAccessories.First(accessory => accessory == EnumHelper.GetDescription(AccessoryId.Empty));
      }
    }

    /// <summary>
    /// Sets the selection of the same bitmap to all lightheads
    /// Certain outputs can be duplicated between lightheads
    /// These duplicated outputs are controlled by all lightheads simultaneously
    /// The output can only be controlled if selected from all the lightheads
    /// </summary>
    private void SetSelectedDuplicateBitmapLights(IOutputViewModel iOutputViewModel, bool value)
    {
      IAccessoryViewModel activeAccessoryViewModel = this.ActiveAccessoryView == AccessoryView.One
                                                  ? this.AccessoryOneViewModel
                                                  : this.AccessoryTwoViewModel;

      // With no view model for the active slot, an empty list is used and nothing is changed.
      List<IOutputViewModel> lightConfigurations = activeAccessoryViewModel != null ? activeAccessoryViewModel.IOutputViewModels.ToList() : new List<IOutputViewModel>();

      // Only outputs with the same BitmapIndex whose check state still differs from the clicked
      // output are touched. This keeps outputs that already agree from being set again.
      IEnumerable<IOutputViewModel> lightConfigurationsToModify = lightConfigurations
          .Where(outputViewModel => outputViewModel.BitmapIndex == iOutputViewModel.BitmapIndex && outputViewModel.IsChecked != iOutputViewModel.IsChecked);

      foreach (IOutputViewModel lightConfiguration in lightConfigurationsToModify)
      {
        lightConfiguration.IsChecked = value;
      }
    }

    private Boolean SimulateCommandCanExecute()
    {
       // Simulation is unavailable in the Custom and Power view modes and for a slot whose
       // accessory is Empty.
       if (this.ViewMode == LightheadViewMode.Custom || this.ViewMode == LightheadViewMode.Power)
       {
          return false;
       }

       IAccessoryViewModel activeAccessoryViewModel = this.ActiveAccessoryView == AccessoryView.One
                          ? this.AccessoryOneViewModel
                          : this.AccessoryTwoViewModel;

       if (activeAccessoryViewModel.AccessoryId == AccessoryId.Empty)
       {
          return false;
       }

       return true;
    }

    public void SimulateCommandExecuted()
    {
      IAccessoryViewModel activeAccessoryViewModel = this.ActiveAccessoryView == AccessoryView.One
                                                    ? this.AccessoryOneViewModel
                                                    : this.AccessoryTwoViewModel;

      if (activeAccessoryViewModel == null)
      {
        return;
      }

      var coreFlashPatterns = new List<CoreFlashPattern>();

      // SimulatorActive decides the direction: Run when it is true, Idle when it is false. The
      // same flag sets every output's lamp to Active or Inactive before the patterned outputs are
      // handled.
      PatternTimerState state = this.SimulatorActive ? PatternTimerState.Run : PatternTimerState.Idle;

      // The outputs are copied into a new list, so the loops below walk a snapshot rather than the
      // view model's live collection.
      var iOutputViewModels = new List<IOutputViewModel>(activeAccessoryViewModel.IOutputViewModels.OfType<IOutputViewModel>());

      foreach (IOutputViewModel iOutputViewModel in iOutputViewModels)
      {
        iOutputViewModel.LampState = this.SimulatorActive ? PatternLampState.Active : PatternLampState.Inactive;
      }

      IEnumerable<IOutputViewModel> patternedIOutputViewModels = iOutputViewModels.OfType<IOutputViewModel>().Where(ovm => !(ovm.FlashPattern == null));

        foreach (IOutputViewModel patternedIOutputViewModel in patternedIOutputViewModels)
      {
        // Update the pattern's state, run or idle
        if (patternedIOutputViewModel.FlashPattern.RootPatterns.Count > 0)
        {
          // Only patterns that have root patterns receive the timer state; patterns being started
          // are also collected in coreFlashPatterns.
          patternedIOutputViewModel.FlashPattern.State = state;

          if (state == PatternTimerState.Run)
          {
            coreFlashPatterns.Add(patternedIOutputViewModel.FlashPattern);
          }
        }
        else
        {
          // Update the lamp state for output views that do not contain a pattern
          patternedIOutputViewModel.LampState = PatternLampState.Active;
        }
      }

      coreFlashPatterns.ForEach(pattern => pattern.State = default(PatternTimerState));
    }

    private void SimultaneousPhaseCommandExecuted()
    {
      this.ActivePhase = Phase.Unsynchronized;
    }

    private void SynchDelayCommandExecuted()
    {
      this.ActiveDelay = Delay._00;
    }

    /// <summary>
    /// Rebuilds only the active slot. The old view model is disposed before it is replaced so it
    /// stops handling events, and output-type visibility is then recomputed for the new accessory.
    /// </summary>
    private void UpdateAccessoryViewModels()
    {
      List<IAccessory> accessories = new List<IAccessory>(_configuration.Controller.Accessories);

      switch (this.ActiveAccessoryView)
      {
        case AccessoryView.One:
            if (this.AccessoryOneViewModel != null)
            {
                this.AccessoryOneViewModel.Dispose();
            }

            // If no accessory has DeviceId Accessory1, Find returns null and view One is built
            // around a null accessory.
            this.AccessoryOneViewModel = new IAccessoryViewModel(this, accessories.Find((IAccessory accessory) => accessory.DeviceId == DeviceId.Accessory1));

            this.UpdateOutputTypeVisibility(this.AccessoryOneViewModel.AccessoryId);
            break;
        case AccessoryView.Two:
          if (this.AccessoryTwoViewModel != null)
          {
              this.AccessoryTwoViewModel.Dispose();
          }

          // When no device is configured as Accessory2, view Two is built with no accessory, as in
          // the constructor, so its edits never reach the Accessory1 device.
          IAccessory accessory = accessories.Find((IAccessory ac) => ac.DeviceId == DeviceId.Accessory2);
          if (accessory == null)
          {
             this.AccessoryTwoViewModel = new IAccessoryViewModel(this, null);
          }
          else
          {
            this.AccessoryTwoViewModel = new IAccessoryViewModel(this, accessories.Find((IAccessory acc) => acc.DeviceId == DeviceId.Accessory2));
          }

            
          this.UpdateOutputTypeVisibility(this.AccessoryTwoViewModel.AccessoryId);
          break;
      }
    }

    private void UpdateAlternatePhaseCommandExecuted()
    {
      IAccessoryViewModel activeAccessoryViewModel = this.ActiveAccessoryView == AccessoryView.One
                                               ? this.AccessoryOneViewModel
                                               : this.AccessoryTwoViewModel;

      if (activeAccessoryViewModel == null)
      {
        return;
      }

      foreach (IOutputViewModel iOutputViewModel in this.SelectedIOutputs)
      {
        // Each output is wrapped in its own one-item collection so that it gets its own phase
        // rather than one phase for the whole selection.
        ObservableCollection<IOutputViewModel> outputViewModels = new ObservableCollection<IOutputViewModel> { iOutputViewModel };
        // Input keeps Synchronized; any other output alternates by BitmapIndex parity. For
        // example, index 4 gives FrontEvenRearOdd and index 7 gives FrontOddRearEven. The Input
        // test comes first, so it wins even when that index is even.
        Phase activePhase = iOutputViewModel.BitmapIndex == (int)OutputLocation.Input
                          ? Phase.Synchronized
                          : iOutputViewModel.BitmapIndex % 2 == 0
                            ? Phase.FrontEvenRearOdd
                            : Phase.FrontOddRearEven;

        ProgrammingHelper.UpdateFlashPatternInstructions(this.ActiveInputViewModel, (byte)activeAccessoryViewModel.DeviceId, outputViewModels, activePhase);
      }

      // The displayed phase is recomputed from the selection through the field by ref, since going
      // through the ActivePhase setter would overwrite the mixed per-output phases with a single
      // value.
      ProgrammingHelper.UpdateActivePhase(ref this._activePhase, this.SelectedIOutputs);
      this.OnPropertyChanged("ActivePhase");
    }

    /// <summary>
    /// The output-type controls are shown only for E2WB and Strobe accessories.
    /// </summary>
    private void UpdateOutputTypeVisibility(AccessoryId id)
    {
        switch (id)
        {
            case AccessoryId.E2WB:
            case AccessoryId.Strobe:
                this.OutputTypeVisibility = Visibility.Visible;
                break;
            default:
                this.OutputTypeVisibility = Visibility.Collapsed;
                if (this.ViewMode == LightheadViewMode.OutputType)
                {
                    // The field is written directly, not through the ViewMode setter, so leaving
                    // OutputType mode here does not also clear the user's selection.
                    this._viewMode = LightheadViewMode.Pattern;
                    this.OnPropertyChanged("ViewMode");
                }
                break;
        }    
    }

    /// <summary>
    /// The combo box hands over an accessory description, which EnumHelper turns back into an
    /// AccessoryId. The controller then changes the accessory in the active slot, and the slot's
    /// view model is rebuilt from the updated accessory list.
    /// </summary>
    private void UpdateSelectedAccessory(string value)
    {
         // Get the accesory enumerator from the relevant description
      AccessoryId accessoryId = (AccessoryId)EnumHelper.GetEnumValue(typeof(AccessoryId), value);

      switch (ActiveAccessoryView)
      {
        case AccessoryView.One:
          _configuration.Controller.ChangeAccessoryOne(accessoryId);
          break;
        case AccessoryView.Two:
          _configuration.Controller.ChangeAccessoryTwo(accessoryId);
          break;
      }

      this.UpdateAccessoryViewModels();
    }

    /// <summary>
    /// Sets the selection of the lighting lightheads grouded by Grouping Group
    /// Grouping Group has been designated by GPIO
    /// The available Groups are 0 to n
    /// -1 reserved for none selected
    /// </summary>
    private void UpdateSelectedGroupedLights(LightheadViewModel selectedLightViewModel)
    {
      // Only already-selected lightheads are considered. A match needs the same LightingGroup, a
      // different BitmapIndex and a group other than -1. ToList gives a copy, so SelectedIOutputs
      // may change while the loop below runs. For example, selecting a group 2 lighthead at index
      // 3 unchecks a selected group 2 lighthead at index 5, but leaves a group 1 lighthead
      // checked.
      IEnumerable<LightheadViewModel> lightheadViewModels = this
          .SelectedIOutputs
          .OfType<LightheadViewModel>()
          .ToList()
          .Where(lightViewModel =>
              (lightViewModel.LightingGroup == selectedLightViewModel.LightingGroup)
              && (lightViewModel.BitmapIndex != selectedLightViewModel.BitmapIndex)
              && (lightViewModel.LightingGroup != -1)
          );

      foreach (LightheadViewModel lightheadViewModel in lightheadViewModels)
      {
        lightheadViewModel.IsChecked = false;
      }
    }

    private void UpdateUnsynchDelayCommandExecuted()
    {
      IAccessoryViewModel activeAccessoryViewModel = this.ActiveAccessoryView == AccessoryView.One
                                               ? this.AccessoryOneViewModel
                                               : this.AccessoryTwoViewModel;

      if (activeAccessoryViewModel == null)
      {
        return;
      }

      foreach (IOutputViewModel iOutputViewModel in this.SelectedIOutputs)
      {
        ObservableCollection<IOutputViewModel> outputViewModels = new ObservableCollection<IOutputViewModel> { iOutputViewModel };
        // The Input output gets no delay (_00); every other selected output gets _025. Each output
        // is written on its own, as in the alternate-phase command.
        Delay activeDelay = iOutputViewModel.BitmapIndex == (int)OutputLocation.Input
                            ? Delay._00
                            : Delay._025;

        ProgrammingHelper.UpdateFlashPatternInstructions(this.ActiveInputViewModel, (byte)activeAccessoryViewModel.DeviceId, outputViewModels, activeDelay);
      }

      // The displayed delay is recomputed from the selection by ref rather than set through
      // ActiveDelay, which would apply one delay to all selected outputs.
      ProgrammingHelper.UpdateActiveDelay(ref this._activeDelay, this.SelectedIOutputs);
      this.OnPropertyChanged("ActiveDelay");
    }

    #endregion

    #region event handlers

      public void LightheadViewModel_LightheadSelectedEvent(object sender, LightheadSelectedEventArgs e)
      {
         this.HandleIOutputSelected(e.LightheadViewModel);
      }

    /// <summary>
    /// Runs the shared selection handling, then also recomputes the displayed output type, which
    /// lighthead selection does not do.
    /// </summary>
    public void OutputViewModel_OutputSelectedEvent(object sender, OutputSelectedEventArgs e)
    {
       this.HandleIOutputSelected(e.OutputViewModel);

       ProgrammingHelper.UpdateActiveOutputType(ref this._activeOutputType, this.SelectedIOutputs);
       this.OnPropertyChanged("ActiveOutputType");
    }

    private void HandleIOutputSelected(IOutputViewModel iOutputViewModel)
    {
       // IsChecked has already changed when this runs, so its current value decides whether the
       // output joins or leaves SelectedIOutputs. Duplicate-bitmap outputs follow it either way.
       if (iOutputViewModel.IsChecked)
       {
          this.SelectedIOutputs.Add(iOutputViewModel);
          this.SetSelectedDuplicateBitmapLights(iOutputViewModel, true);

          // Group exclusivity applies only when a lighthead with a real group is checked in
          // Pattern view mode.
          if (iOutputViewModel is LightheadViewModel && (iOutputViewModel as LightheadViewModel).LightingGroup != -1 && this.ViewMode == LightheadViewMode.Pattern)
          {
             this.UpdateSelectedGroupedLights(iOutputViewModel as LightheadViewModel);
          }
       }
       else
       {
          this.SelectedIOutputs.Remove(iOutputViewModel);
          this.SetSelectedDuplicateBitmapLights(iOutputViewModel, false);
       }

       this.OnPropertyChanged("ControlsEnabled");

       // Only the combo box for the current PatternMode is recomputed from the selection.
       switch (this.PatternMode)
       {
          case PatternMode.Normal:
             ProgrammingHelper.UpdateActiveFlashPatternComboBox(ref this._activeFlashPattern, this.SelectedIOutputs, this.AvailableFlashPatterns.OfType<CoreFlashPattern>());
             this.OnPropertyChanged("ActiveFlashPattern");
             break;

          case PatternMode.Bar:
             ProgrammingHelper.UpdateActiveBarPatternComboBox(ref this._activeBarPattern, this.SelectedIOutputs, this.AvailableBarPatterns);
             this.OnPropertyChanged("ActiveBarPattern");
             break;
       }

       // Every value below is written into its backing field by ref and then announced, so the
       // setters, and the instruction writes they make, are not run just to display the
       // selection's current values.
       ProgrammingHelper.UpdateActivePhase(ref this._activePhase, this.SelectedIOutputs);
       this.OnPropertyChanged("ActivePhase");

       ProgrammingHelper.UpdateActiveDelay(ref this._activeDelay, this.SelectedIOutputs);
       this.OnPropertyChanged("ActiveDelay");

       ProgrammingHelper.UpdateActiveCruiseMode(ref this._activeCruiseMode, this.SelectedIOutputs);
       this.OnPropertyChanged("ActiveCruiseMode");

       ProgrammingHelper.UpdateActivePowerMode(ref this._activePowerMode, this.SelectedIOutputs);
       this.OnPropertyChanged("ActivePowerMode");
       this.OnPropertyChanged("EnableBarPatterns");
       this.OnPropertyChanged("EnableCruise");
       this.OnPropertyChanged("EnablePatterns");
       this.OnPropertyChanged("EnablePower");
       this.OnPropertyChanged("EnablePhaseDelayControls");
    }

    #endregion

   #region independent properties

   /// <summary>
   /// Starts on view Two, so a first assignment of view One in SetDefaultSelectedAccessory runs the
   /// full setter.
   /// </summary>
   private AccessoryView _activeAccessoryView = AccessoryView.Two;

    public AccessoryView ActiveAccessoryView
    {
        get
        {
            return _activeAccessoryView;
        }
        set
        {
            if (value == _activeAccessoryView)
                return;

            _activeAccessoryView = value;

            // The order matters: the selection is cleared against the current slot's outputs
            // before UpdateAccessoryViewModels disposes and replaces that slot's view model, and
            // parsing then fills the new one.
            ClearAccessorySelectedIOutputs();

            UpdateAccessoryViewModels();

            ParseInstructions();

            OnPropertyChanged("ActiveAccessoryView");
            OnPropertyChanged("AccessoryOneVisibility");
            OnPropertyChanged("AccessoryTwoVisibility");
            OnPropertyChanged("AvailableAccessories");
            OnPropertyChanged("SelectedAccessory");
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("AccessoryOneImageVisibility");
            OnPropertyChanged("AccessoryTwoImageVisibility");
        }
    }

    private BarPattern _activeBarPattern;

    /// <summary>
    /// Gets or sets the active bar pattern.
    /// </summary>
    /// <value>
    /// The active bar pattern.
    /// </value>
    public BarPattern ActiveBarPattern
    {
        get
        {
            return this._activeBarPattern;
        }
        // There is no equality check, so choosing the same bar pattern again still rewrites the
        // instructions. The active slot's outputs and PortMappingTableKey go to the helper along
        // with the selection.
        set
        {
            switch (this.ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.UpdateBarPatternInstructions(this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, this.AccessoryOneViewModel.IOutputViewModels, value, this.AccessoryOneViewModel.PortMappingTableKey);
                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.UpdateBarPatternInstructions(this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, this.AccessoryTwoViewModel.IOutputViewModels, value, this.AccessoryTwoViewModel.PortMappingTableKey);
                    break;
            }

            this._activeBarPattern = value;
            this.OnPropertyChanged("ActiveBarPattern");
        }
    }

    private CruiseMode _activeCruiseMode;

    /// <summary>
    /// Gets or sets the active cruise mode.
    /// </summary>
    /// <value>
    /// The active cruise mode.
    /// </value>
    public CruiseMode ActiveCruiseMode
    {
        get
        {
            return this._activeCruiseMode;
        }
        // An equal value is ignored. Otherwise the new mode is written for every selected output
        // of the active slot's device before it is stored and announced.
        set
        {
            if (value == this._activeCruiseMode)
                return;

            switch (this.ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.UpdateCruiseInstructions(this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, value);

                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.UpdateCruiseInstructions(this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, value);

                    break;
            }

            this._activeCruiseMode = value;
            this.OnPropertyChanged("ActiveCruiseMode");
        }
    }

    private Delay _activeDelay = Delay.Undefined;

    public Delay ActiveDelay
    {
        get
        {
            return this._activeDelay;
        }
        // An equal value is ignored; a new delay is applied to every selected output at once,
        // unlike the per-output delay command.
        set
        {
            if (value == this._activeDelay)
                return;

            switch (this.ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.UpdateFlashPatternInstructions(this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, value);

                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.UpdateFlashPatternInstructions(this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, value);

                    break;
            }

            this._activeDelay = value;
            this.OnPropertyChanged("ActiveDelay");
        }
    }

    private CoreFlashPattern _activeFlashPattern;

    public CoreFlashPattern ActiveFlashPattern
    {
        get
        {
            return this._activeFlashPattern;
        }
        // No equality check. The delay and phase fields are passed by ref, so the helper can write
        // them, which is why ActiveDelay, ActivePhase and EnablePhaseDelayControls are announced
        // as well.
        set
        {
            switch (this.ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.UpdateFlashPatternInstructions(this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, this.AccessoryOneViewModel.IOutputViewModels, value, ref this._activeDelay, ref this._activePhase);
                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.UpdateFlashPatternInstructions(this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, this.AccessoryTwoViewModel.IOutputViewModels, value, ref this._activeDelay, ref this._activePhase);
                    break;
            }

            this._activeFlashPattern = value;
            this.OnPropertyChanged("ActiveFlashPattern");
            OnPropertyChanged("ActiveDelay");                 
            OnPropertyChanged("ActivePhase");
            OnPropertyChanged("EnablePhaseDelayControls");

        }
    }

      #endregion

   private OutputType _activeOutputType;

   /// <summary>
   /// Gets or sets the type of the active output.
   /// </summary>
   /// <value>
   /// The type of the active output.
   /// </value>
   public OutputType ActiveOutputType
   {
      get
      {
         return this._activeOutputType;
      }
      // Unlike the other setters, this one also passes the configuration to the helper, and it has
      // no equality check.
      set
      {
         switch (this.ActiveAccessoryView)
         {
            case AccessoryView.One:
               ProgrammingHelper.UpdateFlashPatternInstructions(this._configuration, this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, value);
               break;
            case AccessoryView.Two:
               ProgrammingHelper.UpdateFlashPatternInstructions(this._configuration, this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, value);
               break;
         }

         this._activeOutputType = value;
         this.OnPropertyChanged("ActiveOutputType");
      }
   }

   private Phase _activePhase;

    public Phase ActivePhase
    {
        get
        {
            return this._activePhase;
        }
        // An equal value is ignored; a new phase is applied to all selected outputs of the active
        // slot's device at once.
        set
        {
            if (value == this._activePhase)
                return;

            switch (this.ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.UpdateFlashPatternInstructions(this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, value);

                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.UpdateFlashPatternInstructions(this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, value);

                    break;
            }

            this._activePhase = value;
            this.OnPropertyChanged("ActivePhase");
        }
    }

    private PowerMode _activePowerMode;

    /// <summary>
    /// Gets or sets the active power mode.
    /// </summary>
    /// <value>
    /// The active power mode.
    /// </value>
    public PowerMode ActivePowerMode
    {
        get
        {
            return this._activePowerMode;
        }
        // An equal value is ignored. The power instructions for the selection are written before
        // the field changes, so a helper exception leaves the old mode displayed.
        set
        {
            if (value == this._activePowerMode)
                return;

            switch (this.ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.UpdatePowerInstructions(this.ActiveInputViewModel, (byte)this.AccessoryOneViewModel.DeviceId, this.SelectedIOutputs, value);

                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.UpdatePowerInstructions(this.ActiveInputViewModel, (byte)this.AccessoryTwoViewModel.DeviceId, this.SelectedIOutputs, value);

                    break;
            }

            this._activePowerMode = value;
            this.OnPropertyChanged("ActivePowerMode");
        }
    }


    /// <summary>
    /// Each command is created on first access and then cached, so bindings always get the same
    /// instance.
    /// </summary>
    public ICommand AlternatePhaseCommand { get { return _alternatePhaseCommand ?? (_alternatePhaseCommand = new RelayCommand(param => this.UpdateAlternatePhaseCommandExecuted(), param => this.PhaseDelayCommandCanExecute())); } }

   private ICommand _alternatePhaseCommand;

    /// <summary>
    /// Builds a new two-entry list on every read, Empty and DigitalBarLightingModule, whatever
    /// accessory is configured.
    /// </summary>
    public Collection<string> AvailableAccessories
    {
        get
        {
            _availableAccessories = new Collection<string>
            {
                EnumHelper.GetDescription(AccessoryId.Empty),
                EnumHelper.GetDescription(AccessoryId.DigitalBarLightingModule)
            };

            return this._availableAccessories;
        }
    }

    private Collection<string> _availableAccessories;

    public static Collection<BarPattern> AvailableBarPatterns
    {
        get
        {
            return PatternReader.UniqueBarPatterns;
        }
    }


    private ICollectionView _availableFlashPatterns;

    /// <summary>
    /// Built lazily once and then reused, so later changes to the pattern lists are not reflected
    /// in this view.
    /// </summary>
    public ICollectionView AvailableFlashPatterns
    {
        get
        {
            if (_availableFlashPatterns == null)
            {
                _availableFlashPatterns = InitializeAvailableFlashPatterns();
            }

            return _availableFlashPatterns;
        }
    }


    /// <summary>
    /// True only when SelectedIOutputs has at least one entry; HandleIOutputSelected announces it
    /// after every selection change.
    /// </summary>
    public Boolean ControlsEnabled
    {
        get
        {
            if (this.SelectedIOutputs == null)
            {
                return false;
            }

            if (this.SelectedIOutputs.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

    public ICommand DeselectAllCommand { get { return _deselectAllCommand ?? (_deselectAllCommand = new RelayCommand(param => this.ClearAccessorySelectedIOutputs())); } }

   private ICommand _deselectAllCommand;


    /// <summary>
    /// Accessory choice is locked while the simulator runs; the SimulatorActive setter announces
    /// this property.
    /// </summary>
    public Boolean EnableAccessory
    {
        get
        {
            return !this.SimulatorActive;
        }
    }


    /// <summary>
    /// An empty selection disables bar patterns. Otherwise view One needs a BarLightingModule
    /// accessory and view Two needs a DigitalBarLightingModule accessory.
    /// </summary>
    public Boolean EnableBarPatterns
    {
        get
        {
            if (this.SelectedIOutputs.Count == 0)
            {
                return false;
            }

            switch (this.ActiveAccessoryView)
            {
                case AccessoryView.One:
                    if ((this.AccessoryOneViewModel == null || this.AccessoryOneViewModel.AccessoryId != AccessoryId.BarLightingModule))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case AccessoryView.Two:
                    if ((this.AccessoryTwoViewModel == null || this.AccessoryTwoViewModel.AccessoryId != AccessoryId.DigitalBarLightingModule))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                default:
                    return false;
            }
        }
    }

    public Boolean EnableCruise
    {
        get
        {
            if (this.SelectedIOutputs.Count == 0)
            {
                return false;
            }

            return true;
        }
    }

    public Boolean EnablePatterns
    {
        get
        {
            if (this.SelectedIOutputs.Count == 0)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// True when any selected output already carries a flash pattern, or when a flash pattern is
    /// shown in the combo box. An empty selection with no active pattern gives false.
    /// </summary>
    public Boolean EnablePhaseDelayControls
    {
        get
        {
            bool patternedLights = this.SelectedIOutputs.Any(ovm => ovm.FlashPattern != null);
            if (patternedLights)
            {
               return true;
            }

            bool displayCustomLights = (this.ActiveFlashPattern != null);
            return displayCustomLights;
        }
    }

    public Boolean EnablePower
    {
        get
        {
            if (this.SelectedIOutputs.Count == 0)
            {
                return false;
            }

            return true;
        }
    }

      #region view modes - tabs
      private PatternMode _patternMode = PatternMode.Normal;

      /// <summary>
      /// Gets or sets the mode.
      /// </summary>
      /// <value>
      /// The mode.
      /// </value>
      public PatternMode PatternMode
      {
         get
         {
            return this._patternMode;
         }
         // The selection is cleared before the mode changes, because HandleIOutputSelected
         // recomputes a different combo box in each mode.
         set
         {
            if (value == this._patternMode)
               return;

            this.ClearAccessorySelectedIOutputs();

            this._patternMode = value;
            this.OnPropertyChanged("PatternMode");
         }
      }


      private LightheadViewMode _viewMode = LightheadViewMode.Pattern;

      /// <summary>
      /// Gets or sets the view mode.
      /// </summary>
      /// <value>
      /// The view mode.
      /// </value>
      public LightheadViewMode ViewMode
      {
         get
         {
            return this._viewMode;
         }
         // Changing mode clears the selection first, so grouped and duplicate selection rules from
         // the old mode do not carry over.
         set
         {
            if (value == this._viewMode)
               return;

            this.ClearAccessorySelectedIOutputs();

            this._viewMode = value;
            this.OnPropertyChanged("ViewMode");
         }
      }
      #endregion


   public ICommand RemoveBarPatternCommand { get { return _removeBarPatternCommand ?? (_removeBarPatternCommand = new RelayCommand(param => this.RemoveBarPatternCommandExecuted())); } }

    private ICommand _removeBarPatternCommand;


   public ICommand RemoveCruiseInstructionsCommand { get { return _removeCruiseInstructionsCommand ?? (_removeCruiseInstructionsCommand = new RelayCommand(param => this.RemoveCruiseInstructionsCommandExecuted(), param => this.RemoveCruiseInstructionsCommandCanExecute())); } }

   private ICommand _removeCruiseInstructionsCommand;

   public ICommand RemoveFlashPatternCommand { get { return _removeFlashPatternCommand ?? (_removeFlashPatternCommand = new RelayCommand(param => this.RemoveFlashPatternCommandExecuted())); } }

   private ICommand _removeFlashPatternCommand;


   public ICommand RemovePowerInstructionsCommand { get { return _removePowerInstructionsCommand ?? (_removePowerInstructionsCommand = new RelayCommand(parm => this.RemovePowerInstructionsCommandExecuted(), param => this.RemovePowerInstructionsCommandCanExecute())); } }

   private ICommand _removePowerInstructionsCommand;

   private Visibility _outputTypeVisibility;
   public Visibility OutputTypeVisibility
   {
      get
      {
         return this._outputTypeVisibility;
      }
      // Raises a notification only when the visibility actually changes.
      set
      {
         if (value == this._outputTypeVisibility)
            return;

         this._outputTypeVisibility = value;
         this.OnPropertyChanged("OutputTypeVisibility");
      }
   }
      #region selected accessory

   private String _selectedAccessory;

    public String SelectedAccessory
    {
        // Each read recomputes the value from the configuration and overwrites the field, so the
        // setter's equality check compares against the last value read.
        get
        {
            this._selectedAccessory = this.GetSelectedAccessory();            

            return this._selectedAccessory;
        }
        set
        {
            // A null is ignored, since the binding can push one when the list is rebuilt, and so
            // is the current value. Otherwise the controller's accessory is changed and the slot
            // rebuilt before the field is stored.
            if (value == null)
                return;

            if (value == this._selectedAccessory)
                return;

            this.UpdateSelectedAccessory(value);

            this._selectedAccessory = value;

            this.OnPropertyChanged("SelectedAccessory");
            this.OnPropertyChanged("AccessoryOneImageVisibility");
            this.OnPropertyChanged("AccessoryTwoImageVisibility");
        }
    }
      #endregion

    private ObservableCollection<IOutputViewModel> _selectedIOutputs;

    /// <summary>
    /// Created on first access and never replaced, so every binding and helper call works on the
    /// same collection instance.
    /// </summary>
    public ObservableCollection<IOutputViewModel> SelectedIOutputs
    {
        get
        {
            if (this._selectedIOutputs == null)
            {
                this._selectedIOutputs = new ObservableCollection<IOutputViewModel>();
            }

            return this._selectedIOutputs;
        }
    }


   public ICommand SimulateCommand { get { return _simulateCommand ?? (_simulateCommand = new RelayCommand(param => this.SimulateCommandExecuted(), param => this.SimulateCommandCanExecute())); } }

   private ICommand _simulateCommand;
   #region SimulatorActive

   private Boolean _simulatorActive;

    /// <summary>
    /// Only stores and announces the flag; the simulation itself runs through SimulateCommand,
    /// which reads this flag.
    /// </summary>
    public Boolean SimulatorActive
    {
        get
        {
            return this._simulatorActive;
        }
        set
        {
            if (value == this._simulatorActive)
                return;

            this._simulatorActive = value;
            this.OnPropertyChanged("SimulatorActive");
            this.OnPropertyChanged("EnableAccessory");
        }
    }
    #endregion

    public ICommand SimultaneousPhaseCommand { get { return _simultaneousPhaseCommand ?? (_simultaneousPhaseCommand = new RelayCommand(param => this.SimultaneousPhaseCommandExecuted(), param => this.PhaseDelayCommandCanExecute())); } }

   private ICommand _simultaneousPhaseCommand;


    public ICommand SynchDelayCommand { get { return _synchDelayCommand ?? (_synchDelayCommand = new RelayCommand(param => this.SynchDelayCommandExecuted(), param => this.PhaseDelayCommandCanExecute())); } }

    private ICommand _synchDelayCommand;

    public ICommand UnsynchDelayCommand { get { return _unsynchDelayCommand ?? (_unsynchDelayCommand = new RelayCommand(param => this.UpdateUnsynchDelayCommandExecuted(), param => this.PhaseDelayCommandCanExecute())); } }

   private ICommand _unsynchDelayCommand;


    public IAccessoryViewModel AccessoryOneViewModel
    {
        get
        {
            return this._accessoryOneViewModel;
        }
        set
        {
            if (value == this._accessoryOneViewModel)
                return;

            this._accessoryOneViewModel = value;
            this.OnPropertyChanged("AccessoryOneViewModel");
        }
    }

    public Visibility AccessoryOneVisibility
    {
       get
       {
          if (this.ActiveAccessoryView != AccessoryView.One)
             return Visibility.Collapsed;

          return Visibility.Visible;
       }
    }

    private IAccessoryViewModel _accessoryOneViewModel;

    /// <summary>
    /// Visible only when view One is active and its accessory is Strobe. Reading it requires
    /// AccessoryOneViewModel to be non-null in that case.
    /// </summary>
    public Visibility AccessoryOneImageVisibility
    {
        get
        {
            switch (this.ActiveAccessoryView)
            {
                case AccessoryView.One:
                    if (this.AccessoryOneViewModel.AccessoryId != AccessoryId.Strobe)
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;
                case AccessoryView.Two:
                    return Visibility.Collapsed;


                default:
                    return Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Mirror of the slot One image rule: Visible only when view Two is active with a Strobe
    /// accessory.
    /// </summary>
    public Visibility AccessoryTwoImageVisibility
    {
        get
        {
            switch (this.ActiveAccessoryView)
            {

                
                case AccessoryView.One:
                    return Visibility.Collapsed;
                case AccessoryView.Two:
                    if (this.AccessoryTwoViewModel.AccessoryId != AccessoryId.Strobe)
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;


                default:
                    return Visibility.Collapsed;
            }
        }
    }

    public IAccessoryViewModel AccessoryTwoViewModel
    {
        get
        {
            return this._accessoryTwoViewModel;
        }
        set
        {
            if (value == this._accessoryTwoViewModel)
                return;

            this._accessoryTwoViewModel = value;
            this.OnPropertyChanged("AccessoryTwoViewModel");
        }
    }
   public Visibility AccessoryTwoVisibility
   {
      get
      {
         if (this.ActiveAccessoryView != AccessoryView.Two)
            return Visibility.Collapsed;

         return Visibility.Visible;
      }
   }

    private IAccessoryViewModel _accessoryTwoViewModel;

    /// <summary>
    /// Not stored here; it always reads the owner's current input, which owner_PropertyChanged
    /// relays.
    /// </summary>
    public InputViewModel ActiveInputViewModel
    {
       get { return _owner.ActiveInputViewModel; }
    }

    private ProgramViewModel _owner;

    #region methods

    /// <summary>
    /// Runs its cleanup once. With disposing true it unsubscribes from the owner and disposes both
    /// accessory view models; the base Dispose is called on every call, including repeated ones.
    /// </summary>
    protected override void Dispose(Boolean disposing)
    {
      if (!this._disposed)
      {
        if (disposing)
        {
          if (this._owner != null)
          {
            this._owner.PropertyChanged -= this.owner_PropertyChanged;
          }

          if (this.AccessoryOneViewModel != null)
          {
            this.AccessoryOneViewModel.Dispose();
          }

          if (this.AccessoryTwoViewModel != null)
          {
            this.AccessoryTwoViewModel.Dispose();
          }
        }

        this._disposed = true;
      }

      base.Dispose(disposing);
    }

    #endregion
  }
}
