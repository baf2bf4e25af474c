/*
 * Drives a WPF page that assigns flash patterns, phase, delay and load type to the outputs
 * selected across four list boxes. Selection changes keep SelectedOutputsStack in pick order; its
 * last entry becomes ActiveConstrainedItem and drives what the pattern combo box and phase and
 * delay radio buttons show. Changes made in the controls go into UserPattern and are then pushed
 * to every selected output. Each push matches the selected items to ActiveInput.ActiveState
 * collections by ConnectorDesignator. Copy and paste move one output's pattern to others, and
 * isDeselecting makes the update helpers do nothing while Deselect All clears the selections.
 */
using Alrano.CanCom.FlashPattern;
using Alrano.Infrastructure;
using Alrano.Utilities.Converters.Binding;
using Alrano.Utilities.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrano.CanCom.FlashPattern.Enums;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.Output
{
    /// <summary>
    /// Interaction logic for OutputsPage.xaml
    /// </summary>
    public partial class OutputsPage : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region Public Properties
        //Published
        public static RoutedCommand CopyCommand = new RoutedCommand();
        public static RoutedCommand PasteCommand = new RoutedCommand();
        public static RoutedCommand DeselectAllCommand = new RoutedCommand();
        public static RoutedCommand SimulateCommand = new RoutedCommand();

        /// <summary>
        /// The ActiveConstrainedItem Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ActiveConstrainedItemProperty
            = DependencyProperty.Register("ActiveConstrainedItem",
            typeof(IConstrained), typeof(OutputsPage));

        /// <summary>
        /// The ActiveInput Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty
            = DependencyProperty.Register("ActiveInput",
            typeof(CoreInput), typeof(OutputsPage));

        /// <summary>
        /// The UserPattern Dependency Property.
        /// </summary>
        public static readonly DependencyProperty UserPatternProperty
            = DependencyProperty.Register("UserPattern",
            typeof(CoreFlashPattern), typeof(OutputsPage));

        /// <summary>
        /// The pattern of the most recently selected output, or null when no output is selected;
        /// its ParentLabel is set to that output's ToString text.
        /// </summary>
        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }

        /// <summary>
        /// Source of the output collections that every update helper writes into; those helpers
        /// only read it once some list box has a selection, so it must be set before the user
        /// selects outputs.
        /// </summary>
        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        /// <summary>
        /// Set only by the copy command and read by paste; it holds the source output's own pattern
        /// object, and paste hands each target its own Clone result.
        /// </summary>
        public CoreFlashPattern PatternToCopy { get; set; }

        /// <summary>
        /// Outputs in the order they were selected, so the last entry is the most recent; entries
        /// are removed by matching ConnectorDesignator and pattern DisplayName.
        /// </summary>
        public List<CoreOutput> SelectedOutputsStack { get; set; }

        /// <summary>
        /// Total selection across all four list boxes; copy needs exactly 1, and paste needs at
        /// least 1.
        /// </summary>
        public int SelectedOutputsCount
        {
            get
            {
                return lbLedOutput1To16.SelectedItems.Count + lbLedOutput17To32.SelectedItems.Count
                    + lbHighCurrentOutputs.SelectedItems.Count + lbTAOutputs.SelectedItems.Count;
            }
        }

        /// <summary>
        /// Built once per process from PatternReader.FlashPatterns and shared by every page
        /// instance as the combo box source and as the lookup list for matching patterns by
        /// DisplayName.
        /// </summary>
        private static List<CoreFlashPattern> FlashPatterns { get; set; }

        /// <summary>
        /// Working pattern edited by the controls; slider and radio handlers read its Phase, Delay
        /// and TargetOutputType and push them to the selected outputs.
        /// </summary>
        public CoreFlashPattern UserPattern
        {
            get { return (CoreFlashPattern)GetValue(UserPatternProperty); }
            set { SetValue(UserPatternProperty, value); }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// True only inside DeselectAllCommandExecute, so that selection events raised by clearing
        /// the list boxes do not write patterns or reset controls.
        /// </summary>
        private bool isDeselecting = false;
        #endregion

        #region Constructors
        static OutputsPage()
        {
            // The List constructor copies the reader's elements into a new list, so IndexOf and
            // Find below work on this list.
            FlashPatterns = new List<CoreFlashPattern>(PatternReader.FlashPatterns);
        }

        public OutputsPage()
        {
            // Created before InitializeComponent so that controls built from the markup find a
            // pattern object from the start.
            UserPattern = new CoreFlashPattern();

            SelectedOutputsStack = new List<CoreOutput>();

            InitializeComponent();

            // Items are CoreFlashPattern instances, which is why cbFlashPatterns_Updated casts
            // SelectedItem to that type.
            cbFlashPatterns.ItemsSource = FlashPatterns;

            // Bindings inside the main grid resolve against this page, including UserPattern and
            // the dependency properties above.
            gridMainContent.DataContext = this;

            // Sets the default phase and delay choices; no output is selected yet, so the update
            // helpers change no output.
            rbAsyncronous.IsChecked = true;
            rb0MilliSec.IsChecked = true;

            // Each command is bound to this page and gets a Ctrl shortcut: C to copy, V to paste
            // and D to deselect all.
            var copyCommandBinding = new CommandBinding(CopyCommand,
                CopyCommandExecute, CopyCommandCanExecute);
            this.CommandBindings.Add(copyCommandBinding);

            var copyKeyGesture = new KeyGesture(Key.C, ModifierKeys.Control);
            var copyKeyBinding = new InputBinding(CopyCommand, copyKeyGesture);
            this.InputBindings.Add(copyKeyBinding);

            var pasteCommandBinding = new CommandBinding(PasteCommand,
                PasteCommandExecute, PasteCommandCanExecute);
            this.CommandBindings.Add(pasteCommandBinding);

            var pasteKeyGesture = new KeyGesture(Key.V, ModifierKeys.Control);
            var pasteKeyBinding = new InputBinding(PasteCommand, pasteKeyGesture);
            this.InputBindings.Add(pasteKeyBinding);

            var deselectAllCommandBinding = new CommandBinding(DeselectAllCommand,
                DeselectAllCommandExecute, DeselectAllCommandCanExecute);
            this.CommandBindings.Add(deselectAllCommandBinding);

            var deselectAllKeyGesture = new KeyGesture(Key.D, ModifierKeys.Control);
            var deselectAllKeyBinding = new InputBinding(DeselectAllCommand, deselectAllKeyGesture);
            this.InputBindings.Add(deselectAllKeyBinding);
        }
        #endregion

        #region Event Handlers
        private void CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void CopyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Copies the pattern of exactly one selected output; with more than one or none selected,
        /// an error dialog is shown and PatternToCopy stays null.
        /// </summary>
        private void CopyCommandExecute(object sender, RoutedEventArgs e)
        {
            // Cleared first so that a failed copy leaves nothing for a later paste.
            PatternToCopy = null;

            if (SelectedOutputsCount > 1)
            {
                //More than one item selected
                CopyError1 copyError1 = new CopyError1();
                copyError1.ShowDialog();
                return;
            }
            else if (SelectedOutputsCount < 1)
            {
                //Not enough items selected
                CopyError2 copyError2 = new CopyError2();
                copyError2.ShowDialog();
                return;
            }

            // Clears the combo box so it no longer shows a pattern while the selection is being
            // cleared below.
            cbFlashPatterns.SelectedIndex = -1;

            // Only one list can hold the single selection, so this chain picks that list, takes
            // its output's pattern and then clears that list, which removes the output from the
            // stack through lbs_SelectionChanged.
            if (lbLedOutput1To16.SelectedItems.Count == 1)
            {
                PatternToCopy = (lbLedOutput1To16.SelectedItem as CoreOutput).OutputPattern;
                lbLedOutput1To16.SelectedItems.Clear();
            }
            else if (lbLedOutput17To32.SelectedItems.Count == 1)
            {
                PatternToCopy = (lbLedOutput17To32.SelectedItem as CoreOutput).OutputPattern;
                lbLedOutput17To32.SelectedItems.Clear();
            }
            else if (lbTAOutputs.SelectedItems.Count == 1)
            {
                PatternToCopy = (lbTAOutputs.SelectedItem as CoreOutput).OutputPattern;
                lbTAOutputs.SelectedItems.Clear();
            }
            else if (lbHighCurrentOutputs.SelectedItems.Count == 1)
            {
                PatternToCopy = (lbHighCurrentOutputs.SelectedItem as CoreOutput).OutputPattern;
                lbHighCurrentOutputs.SelectedItems.Clear();
            }
        }

        private void DeselectAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void DeselectAllCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Clears every selection and the stack without letting the resulting selection events
        /// write patterns to outputs.
        /// </summary>
        private void DeselectAllCommandExecute(object sender, RoutedEventArgs e)
        {
            // Must be set before the Clear calls, because each Clear raises lbs_SelectionChanged
            // and the guarded helpers check this flag.
            isDeselecting = true;

            // Emptied first so that the selection events raised below find no entries to remove
            // and no last entry to make active.
            SelectedOutputsStack.Clear();

            lbHighCurrentOutputs.SelectedItems.Clear();
            lbLedOutput17To32.SelectedItems.Clear();
            lbLedOutput1To16.SelectedItems.Clear();
            lbTAOutputs.SelectedItems.Clear();

            RestoreDefaultOutputSettings();
            ActiveConstrainedItem = null;

            isDeselecting = false;
        }

        private void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void PasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Applies the copied pattern to every selected output in all four lists; with nothing
        /// copied, the copy error dialog is shown instead.
        /// </summary>
        private void PasteCommandExecute(object sender, RoutedEventArgs e)
        {
            if (PatternToCopy != null)
            {
                if (SelectedOutputsCount < 1)
                {
                    //Not enough items selected
                    PasteError pasteError = new PasteError();
                    pasteError.ShowDialog();
                    return;
                }

                // fromPaste true makes UpdateListBox take the constraint from the copied pattern
                // rather than keeping each target's own constraint.
                UpdateSelectedOutputs(PatternToCopy, true);
            }
            else
            {
                //No item to paste
                CopyError2 copyError2 = new CopyError2();
                copyError2.ShowDialog();
            }
        }

        private void SimulateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Starts or stops the pattern simulation for the LED and high-current outputs of the
        /// active state, depending on the toggle that raised the command.
        /// </summary>
        private void SimulateExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var patterns = new List<CoreFlashPattern>();
            var outputs = new List<CoreOutput>(ActiveInput.ActiveState.LedOutput1To16Patterns);
            outputs.AddRange(ActiveInput.ActiveState.LedOutput17To32Patterns);
            outputs.AddRange(ActiveInput.ActiveState.HighCurrentOutputsPatterns);

            var toggle = e.OriginalSource as System.Windows.Controls.Primitives.ToggleButton;
            // Start only when the event came from a ToggleButton that is now checked; any other
            // source, or an unchecked toggle, means Stop.
            var state = toggle != null && toggle.IsChecked.Value ? PatternTimerState.Start : PatternTimerState.Stop;

            // For example, on Start an output with two pattern definitions is set to Start and
            // collected for the reset below, while an output whose pattern has no definitions just
            // gets its lamp turned on.
            foreach (var output in outputs)
            {
                if (output.OutputPattern != null)
                {
                    // Only patterns with at least one definition get a timer state; a pattern with
                    // none is treated as a steady lamp.
                    if (output.OutputPattern.PatternDefinitions.Count > 0)
                    {
                        output.OutputPattern.State = state;
                        if (state == PatternTimerState.Start)
                        {
                            //start all patterns, and then reset all them.
                            patterns.Add(output.OutputPattern);
                        }
                    }
                    else
					{
                        // On Stop this value is replaced below, so the steady-on lamp only lasts
                        // while simulating.
                        output.LampState = PatternLampState.TurnedOn;
					}
                }

                // Runs for every output, including those whose OutputPattern is null, so after a
                // Stop every lamp in the list reads TurnedOff.
                if (state == PatternTimerState.Stop)
                {
                    output.LampState = PatternLampState.TurnedOff;
                }
            }

            //reset all of them
            patterns.ForEach(pattern => pattern.State = PatternTimerState.Reset);

            //Ensure that shared patterns are stopped
            if (state == PatternTimerState.Stop)
            {
                // Also stops the patterns in OutputsMaster, which the loop above does not cover.
                foreach (var output in ActiveInput.ActiveState.OutputsMaster)
                {
                    output.OutputPattern.State = state;
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Restores the default values on the Output settings (Pattern, Group, Phase, Delay) 
        /// to their original state
        /// </summary>
        private void RestoreDefaultOutputSettings()
        {
            // Does nothing while deselecting, so controls keep their values during a Deselect All.
            if (!isDeselecting)
            {
                cbFlashPatterns.SelectedIndex = -1;

                // Load type goes back to Relay on UserPattern itself, since there is no radio
                // button to reset for it here.
                UserPattern.TargetOutputType = TargetOutputType.Relay;

                rbAsyncronous.IsChecked = true;
                sliderPhase.Value = 0;

                rb0MilliSec.IsChecked = true;
                sliderDelay.Value = 0;
            }
        }

        /// <summary>
        /// Loads an output's pattern into the controls, or resets the controls when the pattern's
        /// DisplayName is not in the library list.
        /// </summary>
        private void UpdateOutputSettingsWithSelectedPattern(CoreFlashPattern pattern)
        {
            var flashPatternPhaseConverter = new ValueToPatternPhaseConverter();

            // Find returns null when no library pattern has this DisplayName, and IndexOf(null)
            // gives -1, which leaves the combo box empty and takes the else branch.
            cbFlashPatterns.SelectedIndex = FlashPatterns.IndexOf(FlashPatterns.Find(p => p.DisplayName == pattern.DisplayName));

            if (cbFlashPatterns.SelectedIndex != -1)
            {
                // UserPattern gets its own Clone result, so later control edits go through the
                // push helpers rather than straight into the output's pattern.
                UserPattern = pattern.Clone() as CoreFlashPattern;

                // Phase0 selects the asynchronous button, Phase180 the synchronous button, and any
                // other phase the custom button.
                if (pattern.Phase == PatternPhase.Phase0)
                {
                    rbAsyncronous.IsChecked = true;
                }
                else if (pattern.Phase == PatternPhase.Phase180)
                {
                    rbSyncronous.IsChecked = true;
                }
                else // Its a custom phase
                {
                    rbCustomPhase.IsChecked = true;
                }

                // A delay of 0 or 10 picks the matching fixed button; any other value, for example
                // 25, picks the custom delay button.
                if (pattern.Delay == 0)
                {
                    rb0MilliSec.IsChecked = true;
                }
                else if (pattern.Delay == 10)
                {
                    rb10MilliSec.IsChecked = true;
                }
                else // Its a custom delay
                {
                    rbCustomDelay.IsChecked = true;
                }
            }
            else
            {
                UserPattern = new CoreFlashPattern();
                RestoreDefaultOutputSettings();
            }
        }

        /// <summary>
        /// Updates the list box pattern of the selected outputs if they are not empty
        /// </summary>
        /// <param name="updatedPattern">The new pattern to use fo the selected outputs</param>
        private void UpdateSelectedOutputs(CoreFlashPattern updatedPattern, bool fromPaste)
        {
            // Each list with a selection is handed its own collection from the active state; lists
            // with nothing selected are skipped, and ActiveInput is not read for them.
            if (!isDeselecting)
            {
                if (lbLedOutput1To16 != null && lbLedOutput1To16.SelectedItems.Count != 0)
                {
                    UpdateListBox(updatedPattern, lbLedOutput1To16, ActiveInput.ActiveState.LedOutput1To16Patterns, fromPaste);
                }
                if (lbLedOutput17To32 != null && lbLedOutput17To32.SelectedItems.Count != 0)
                {
                    UpdateListBox(updatedPattern, lbLedOutput17To32, ActiveInput.ActiveState.LedOutput17To32Patterns, fromPaste);
                }
                if (lbTAOutputs != null && lbTAOutputs.SelectedItems.Count != 0)
                {
                    UpdateListBox(updatedPattern, lbTAOutputs, ActiveInput.ActiveState.TAOutputsPatterns, fromPaste);
                }
                if (lbHighCurrentOutputs != null && lbHighCurrentOutputs.SelectedItems.Count != 0)
                {
                    UpdateListBox(updatedPattern, lbHighCurrentOutputs, ActiveInput.ActiveState.HighCurrentOutputsPatterns, fromPaste);
                }
            }
        }

        /// <summary>
        /// Replaces the pattern of each selected output with a clone of updatedPattern, choosing
        /// which constraint to carry over.
        /// </summary>
        private void UpdateListBox(CoreFlashPattern updatedPattern, ListBox listBox,
            ObservableCollection<CoreOutput> patterns, bool fromPaste)
        {
            if (!isDeselecting)
			{
                IConstraint existingConstraint;
                // Selected items are matched to the collection by ConnectorDesignator, so the
                // collection's output is the one changed; every collection item with that
                // designator is updated.
                foreach (CoreOutput selectedOutput in listBox.SelectedItems)
                {
                    foreach (CoreOutput output in patterns)
                    {
                        if (selectedOutput.ConnectorDesignator == output.ConnectorDesignator)
                        {
                                // Read before the pattern is replaced: on paste the copied
                                // pattern's constraint is used, otherwise the output's current
                                // one, which would be gone after the next line.
                                existingConstraint = fromPaste ? updatedPattern.Constraint : output.OutputPattern.Constraint;

                                // Each output gets its own Clone result rather than a shared
                                // updatedPattern.
                                output.OutputPattern = updatedPattern.Clone() as CoreFlashPattern;

                            // A pattern whose FlashPatternId is None keeps whatever constraint its
                            // clone carries; any other ID gets a clone of the chosen constraint.
                            if (output.OutputPattern.FlashPatternId != FlashPatternTellarelId.None)
                                {
                                    output.OutputPattern.Constraint = existingConstraint.Clone() as IConstraint;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same designator matching as UpdateListBox, but changes only Delay on the output's
        /// existing pattern instead of replacing the pattern.
        /// </summary>
        private void UpdateListBoxDelay(byte delay, ListBox listBox,
            ObservableCollection<CoreOutput> patterns)
        {
            if (!isDeselecting)
            {
                foreach (CoreOutput selectedOutput in listBox.SelectedItems)
                {
                    foreach (CoreOutput output in patterns)
                    {
                        if (selectedOutput.ConnectorDesignator == output.ConnectorDesignator)
                        {
                            output.OutputPattern.Delay = delay;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same designator matching, changing only TargetOutputType on each matched output's
        /// existing pattern.
        /// </summary>
        private void UpdateListBoxLoad(TargetOutputType load, ListBox listBox,
            ObservableCollection<CoreOutput> patterns)
        {
            if (!isDeselecting)
            {
                foreach (CoreOutput selectedOutput in listBox.SelectedItems)
                {
                    foreach (CoreOutput output in patterns)
                    {
                        if (selectedOutput.ConnectorDesignator == output.ConnectorDesignator)
                        {
                            output.OutputPattern.TargetOutputType = load;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same designator matching, changing only Phase on each matched output's existing pattern.
        /// </summary>
        private void UpdateListBoxPhase(PatternPhase phase, ListBox listBox,
            ObservableCollection<CoreOutput> patterns)
        {
            if (!isDeselecting)
            {
                foreach (CoreOutput selectedOutput in listBox.SelectedItems)
                {
                    foreach (CoreOutput output in patterns)
                    {
                        if (selectedOutput.ConnectorDesignator == output.ConnectorDesignator)
                        {
                            output.OutputPattern.Phase = phase;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the list box delay of the selected outputs if they are not empty
        /// </summary>
        /// <param name="delay">The new desiered delay of the selected outputs</param>
        private void UpdateSelectedOutputsDelay(byte delay)
        {
            // Guarded like UpdateSelectedOutputs and visits the same four lists; the load and
            // phase variants below follow this same shape.
            if (!isDeselecting)
            {
                if (lbLedOutput1To16 != null && lbLedOutput1To16.SelectedItems.Count != 0)
                {
                    UpdateListBoxDelay(delay, lbLedOutput1To16, ActiveInput.ActiveState.LedOutput1To16Patterns);
                }
                if (lbLedOutput17To32 != null && lbLedOutput17To32.SelectedItems.Count != 0)
                {
                    UpdateListBoxDelay(delay, lbLedOutput17To32, ActiveInput.ActiveState.LedOutput17To32Patterns);
                }
                if (lbTAOutputs != null && lbTAOutputs.SelectedItems.Count != 0)
                {
                    UpdateListBoxDelay(delay, lbTAOutputs, ActiveInput.ActiveState.TAOutputsPatterns);
                }
                if (lbHighCurrentOutputs != null && lbHighCurrentOutputs.SelectedItems.Count != 0)
                {
                    UpdateListBoxDelay(delay, lbHighCurrentOutputs, ActiveInput.ActiveState.HighCurrentOutputsPatterns);
                }
            }
        }

        private void UpdateSelectedOutputsLoad(TargetOutputType load)
        {
            if (!isDeselecting)
            {
                if (lbLedOutput1To16 != null && lbLedOutput1To16.SelectedItems.Count != 0)
                {
                    UpdateListBoxLoad(load, lbLedOutput1To16, ActiveInput.ActiveState.LedOutput1To16Patterns);
                }
                if (lbLedOutput17To32 != null && lbLedOutput17To32.SelectedItems.Count != 0)
                {
                    UpdateListBoxLoad(load, lbLedOutput17To32, ActiveInput.ActiveState.LedOutput17To32Patterns);
                }
                if (lbTAOutputs != null && lbTAOutputs.SelectedItems.Count != 0)
                {
                    UpdateListBoxLoad(load, lbTAOutputs, ActiveInput.ActiveState.TAOutputsPatterns);
                }
                if (lbHighCurrentOutputs != null && lbHighCurrentOutputs.SelectedItems.Count != 0)
                {
                    UpdateListBoxLoad(load, lbHighCurrentOutputs, ActiveInput.ActiveState.HighCurrentOutputsPatterns);
                }
            }
        }

        /// <summary>
        /// Updates the list box phase of the selected outputs if they are not empty
        /// </summary>
        /// <param name="phase">The new desiered phase of the selected outputs</param>
        private void UpdateSelectedOutputsPhase(PatternPhase phase)
        {
            if (!isDeselecting)
            {
                if (lbLedOutput1To16 != null && lbLedOutput1To16.SelectedItems.Count != 0)
                {
                    UpdateListBoxPhase(phase, lbLedOutput1To16, ActiveInput.ActiveState.LedOutput1To16Patterns);
                }
                if (lbLedOutput17To32 != null && lbLedOutput17To32.SelectedItems.Count != 0)
                {
                    UpdateListBoxPhase(phase, lbLedOutput17To32, ActiveInput.ActiveState.LedOutput17To32Patterns);
                }
                if (lbTAOutputs != null && lbTAOutputs.SelectedItems.Count != 0)
                {
                    UpdateListBoxPhase(phase, lbTAOutputs, ActiveInput.ActiveState.TAOutputsPatterns);
                }
                if (lbHighCurrentOutputs != null && lbHighCurrentOutputs.SelectedItems.Count != 0)
                {
                    UpdateListBoxPhase(phase, lbHighCurrentOutputs, ActiveInput.ActiveState.HighCurrentOutputsPatterns);
                }
            }
        }

        /// <summary>
        /// Adds to the end of the stack, or removes the first entry with the same
        /// ConnectorDesignator and pattern DisplayName.
        /// </summary>
        private void UpdateSelectedOutputsStack(CoreOutput output, bool addToStack)
        {
            if (addToStack)
            {
                SelectedOutputsStack.Add(output);
            }
            else // remove
            {
                if (SelectedOutputsStack.Count != 0)
                {
                    // When no entry matches, Find returns null and Remove(null) removes nothing,
                    // so the stack is left as it was.
                    SelectedOutputsStack.Remove(SelectedOutputsStack.Find(
                    outputToRemove => outputToRemove.ConnectorDesignator == output.ConnectorDesignator &&
                                      outputToRemove.OutputPattern.DisplayName == output.OutputPattern.DisplayName));
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clears the pattern on the selected outputs by applying a new blank CoreFlashPattern and
        /// resetting the controls.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            UserPattern = new CoreFlashPattern();

            RestoreDefaultOutputSettings();
            // fromPaste false means each output's previous constraint is reapplied if the blank
            // pattern's FlashPatternId is not None.
            UpdateSelectedOutputs(UserPattern, false);

            ActiveConstrainedItem = null;
        }

        /// <summary>
        /// Applies the pattern chosen in the combo box to every selected output; a null selection,
        /// as after SelectedIndex = -1, changes nothing.
        /// </summary>
        private void cbFlashPatterns_Updated(object sender, EventArgs e)
        {
            CoreFlashPattern pattern = cbFlashPatterns.SelectedItem as CoreFlashPattern;

            if (pattern != null)
            {
                // Properties are copied into the existing UserPattern rather than swapping in the
                // library object, so library entries are not changed.
                UserPattern.CopyPropertiesNoConstraints(pattern);
                // fromPaste false keeps each output's current constraint when the new pattern is
                // applied.
                UpdateSelectedOutputs(UserPattern, false);
                
                // The most recently selected output becomes the active constrained item. With an
                // empty stack there is none.
                ActiveConstrainedItem = SelectedOutputsStack.Count == 0 ?
                    null : SelectedOutputsStack[SelectedOutputsStack.Count - 1].OutputPattern;

                if (ActiveConstrainedItem != null)
                {
                    ActiveConstrainedItem.ParentLabel =
                    SelectedOutputsStack.Count == 0 ? string.Empty : SelectedOutputsStack[SelectedOutputsStack.Count - 1].ToString();
                }
            }
        }
        #endregion

        #region TA Functions
        /// <summary>
        /// When the TA grid becomes disabled and the arm TA pattern does not use this page's
        /// patterns, every selection is cleared so no hidden TA output stays selected.
        /// </summary>
        private void gridTAOutputs_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!gridTAOutputs.IsEnabled && !ActiveInput.ActiveState.ArmTAFlashPattern.UseOutputPagePatterns)
            {
                // Passing nulls works because the handler reads neither sender nor event
                // arguments.
                DeselectAllCommandExecute(null, null);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Shared by all four list boxes; keeps the stack and active item in step with the
        /// selection, then fills the controls from the selection.
        /// </summary>
        private void lbs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Replaced below before any use whenever an item was added or removed.
            CoreOutput selectedOuput = new CoreOutput();

            // Only a single added item is pushed; when several are added at once the stack is left
            // unchanged.
            if (e.AddedItems.Count == 1)
            {
                selectedOuput = e.AddedItems[0] as CoreOutput;

                ActiveConstrainedItem = selectedOuput.OutputPattern;
                ActiveConstrainedItem.ParentLabel = selectedOuput.ToString();

                UpdateSelectedOutputsStack(selectedOuput, true);
            }

            // After removing one output, the previous entry on the stack, if any, becomes active;
            // for example, with stack [A, B], removing B makes A active again.
            if (e.RemovedItems.Count == 1)
            {
                selectedOuput = e.RemovedItems[0] as CoreOutput;

                UpdateSelectedOutputsStack(selectedOuput, false);

                if (SelectedOutputsStack.Count != 0)
                {
                    ActiveConstrainedItem = SelectedOutputsStack[SelectedOutputsStack.Count - 1].OutputPattern;
                    ActiveConstrainedItem.ParentLabel = SelectedOutputsStack[SelectedOutputsStack.Count - 1].ToString();
                }
                else
                {
                    ActiveConstrainedItem = null;
                }
            }
            else if (e.RemovedItems.Count > 1)
			{
                // Removing several items at once takes each of them off the stack and resets the
                // controls; the output just added and other lists' selections stay on the stack.
                foreach (CoreOutput removedOutput in e.RemovedItems)
                    UpdateSelectedOutputsStack(removedOutput, false);
                UserPattern = new CoreFlashPattern();
                RestoreDefaultOutputSettings();
            }

            // One selected output loads its pattern into the controls; several load the most
            // recent one only when they all share one LinqExpressionHelper key.
            if (SelectedOutputsStack.Count != 0)
            {
                if (SelectedOutputsStack.Count == 1)
                {
                    UpdateOutputSettingsWithSelectedPattern(SelectedOutputsStack[SelectedOutputsStack.Count - 1].OutputPattern);
                }
                else
                {
                    // Groups the selected outputs by their patterns' LinqExpressionHelper; one
                    // group means they all share one key, for example A and B both set to the same
                    // pattern.
                    if (SelectedOutputsStack.GroupBy(output => output.OutputPattern.LinqExpressionHelper, 
                        outputGroup => outputGroup).Count() == 1)
                    {
                        UpdateOutputSettingsWithSelectedPattern(SelectedOutputsStack[SelectedOutputsStack.Count - 1].OutputPattern);
                    }
                    else
                    {
                        // With mixed patterns the combo box is cleared, but UserPattern and the
                        // radio buttons keep their last values.
                        cbFlashPatterns.SelectedIndex = -1;
                    }
                }
            }
            else if (!isDeselecting)
            {
                // No selection left outside a Deselect All, so the working pattern and controls go
                // back to their defaults.
                UserPattern = new CoreFlashPattern();
                RestoreDefaultOutputSettings();
            }
        }

        /// <summary>
        /// Moves the delay slider to a fixed value for the fixed choices; choosing custom leaves
        /// the slider where it is.
        /// </summary>
        private void rbDelay_Checked(object sender, RoutedEventArgs e)
        {
            if (rb0MilliSec.IsChecked.Value)
            {
                sliderDelay.Value = 0;
            }
            if (rb10MilliSec.IsChecked.Value)
            {
                sliderDelay.Value = 10;
            }
        }

        /// <summary>
        /// Pushes the load type currently held in UserPattern to every selected output.
        /// </summary>
        private void rbLoad_Checked(object sender, RoutedEventArgs e)
        {
            UpdateSelectedOutputsLoad(UserPattern.TargetOutputType);
        }

        /// <summary>
        /// Hides both phase notes first; sliderPhase_ValueChanged shows one again only when custom
        /// phase is chosen at 0 or 180.
        /// </summary>
        private void rbPhase_Checked(object sender, RoutedEventArgs e)
        {
            lblPhaseInfo180.Visibility = Visibility.Hidden;
            lblPhaseInfo0.Visibility = Visibility.Hidden;

            if (rbAsyncronous.IsChecked.Value)
            {
                sliderPhase.Value = 0;
            }

            if (rbSyncronous.IsChecked.Value)
            {
                sliderPhase.Value = 180;
            }
        }

        /// <summary>
        /// Rounds the slider value, shows it and pushes it to the selected outputs; for example,
        /// 9.6 rounds to 10 and is stored as Delay 10.
        /// </summary>
        private void sliderDelay_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double value = Math.Round(e.NewValue);
            DelayNumber.Text = value.ToString();

            // Stored first so that UpdateSelectedOutputsDelay pushes the rounded value instead of
            // the raw slider value.
            UserPattern.Delay = (byte)value;

            UpdateSelectedOutputsDelay(UserPattern.Delay);
        }

        /// <summary>
        /// Pushes UserPattern.Phase, not the slider value itself, then updates the phase notes.
        /// </summary>
        private void sliderPhase_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateSelectedOutputsPhase(UserPattern.Phase);

            // A custom phase set to 180 or 0 shows a note for that value; any other combination
            // hides both notes.
            if (sliderPhase.Value == 180 && rbCustomPhase.IsChecked == true)
            {
                lblPhaseInfo180.Visibility = Visibility.Visible;
            }
            else if (sliderPhase.Value == 0 && rbCustomPhase.IsChecked == true)
            {
                lblPhaseInfo0.Visibility = Visibility.Visible;
            }
            else
            {
                lblPhaseInfo180.Visibility = Visibility.Hidden;
                lblPhaseInfo0.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,
                    new PropertyChangedEventArgs(propName));
            }
        }
        #endregion
    }
}
