/*
 * Drives a WPF page where the user picks traffic-advisor flash patterns for an arm and for the
 * front and rear lightbars, and turns those choices into per-output simulation patterns on the
 * active input's current state. Pattern names are read once, when the type is initialized, and
 * feed all three pattern combo boxes. Selecting a pattern, inverting it or changing direction
 * re-runs the arm mapping here, or asks the front and rear lamp-chooser dialogs to refresh their
 * outputs. Those dialogs are found as XAML resources and bound to this page's ActiveInput and
 * LightbarMargin. Combo selection or focus publishes the matching pattern as
 * ActiveConstrainedItem, and choosing a lightbar pattern raises a static event shared by every
 * page instance. ActiveInput must be set before most handlers run.
 */
namespace Alrano.CanCom.TrafficAdvisor
{
    using Alrano.CanCom.AmplifierIOModule;
    using Alrano.CanCom.Constraint;
    using Alrano.CanCom.FlashPattern;
    using Alrano.CanCom.Hardware;
    using Alrano.CanCom.Input;
    using Alrano.CanCom.Output;
    using Alrano.CanCom.Properties;
    using Alrano.Infrastructure;
    using Alrano.Utilities;
    using Alrano.Utilities.Enums;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for TrafficAdvisorPage.xaml
    /// </summary>
    public partial class TrafficAdvisorPage : UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// Static backing delegate for TAPatternsChosenEvent, so subscribers hear from every page
        /// instance; HandleFrontLightheads and HandleRearLightheads raise it with a null sender and
        /// empty EventArgs.
        /// </summary>
        static private EventHandler tAPatternsChosenEvent;

        /// <summary>
        /// Lamp-chooser dialogs resolved from XAML resources in the constructor; several handlers
        /// null-check them before use, and Dispose(true) closes both.
        /// </summary>
        private ChooseLampsFrontTA chooseLampsFrontDialog;
        private ChooseLampsRearTA chooseLampsRearDialog;

               #endregion Fields

        #region Constructor

        /// <summary>
        /// Runs once per AppDomain before the first page is built, so every page shares one pattern
        /// list and one display-name list; Select keeps source order, so index n in the display
        /// list names pattern n in UniqueTaPatterns as they stood at this moment.
        /// </summary>
        static TrafficAdvisorPage()
        {
            UniqueTaPatterns = PatternReader.UniqueTAPatterns;
            UniqueDisplayedTaPatterns = new ObservableCollection<string>(UniqueTaPatterns.Select(taPattern => taPattern.DisplayName));
        }

        /// <summary>
        /// The three pattern inputs are created before InitializeComponent, so they already hold
        /// objects when the XAML loads.
        /// </summary>
        public TrafficAdvisorPage()
        {
            this.ArmTAPatternInput = new TAFlashPattern { PatternType = PatternType.ARM_WARNING };
            this.FrontLightbarTAPatternInput = new TAFlashPattern { PatternType = PatternType.LIGHTBAR_FRONT_WARNING };
            this.RearLightbarTAPatternInput = new TAFlashPattern { PatternType = PatternType.LIGHTBAR_REAR_WARNING };

            this.InitializeComponent();
            this.chooseLampsFrontDialog = this.TryFindResource("ChooseLampsFrontDataSource") as ChooseLampsFrontTA;
            this.chooseLampsRearDialog = this.TryFindResource("ChooseLampsRearDataSource") as ChooseLampsRearTA;

            // One Binding description is applied to both dialogs; each SetBinding makes its own
            // expression, so assigning this page's ActiveInput later reaches both dialogs without
            // further code.
            var activeInputBinding = new Binding { Source = this, Path = new PropertyPath(ActiveInputProperty) };

            this.chooseLampsFrontDialog.SetBinding(ChooseLampsFrontTA.ActiveInputProperty, activeInputBinding);
            this.chooseLampsRearDialog.SetBinding(ChooseLampsRearTA.ActiveInputProperty, activeInputBinding);

            // Same arrangement for LightbarMargin: the dialogs read the page's value through the
            // binding instead of holding their own copy.
            var lightbarMarginBinding = new Binding { Source = this, Path = new PropertyPath(LightbarMarginProperty) };

            this.chooseLampsFrontDialog.SetBinding(ChooseLampsFrontTA.LightbarMarginProperty, lightbarMarginBinding);
            this.chooseLampsRearDialog.SetBinding(ChooseLampsRearTA.LightbarMarginProperty, lightbarMarginBinding);

            // All three combo boxes share one static collection, so selected indices mean the same
            // pattern in each list.
            this.cbTaPatterns.ItemsSource = UniqueDisplayedTaPatterns;
            this.cbRearLightbarPatterns.ItemsSource = UniqueDisplayedTaPatterns;
            this.cbFrontLightbarPatterns.ItemsSource = UniqueDisplayedTaPatterns;
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Custom accessors update the static delegate without a lock, so subscriptions from
        /// different threads are not lost.
        /// </summary>
        public static event EventHandler TAPatternsChosenEvent
        {
            add
            {
                // Lock-free loop: snapshot the field, build the combined delegate, and let
                // CompareExchange write it only if the field still equals the snapshot. If another
                // thread changed it meanwhile, CompareExchange returns that newer value, the check
                // fails and the loop retries from it. For example, if A and B both read null, A's
                // write succeeds, B gets A's delegate back and combines again, ending with both
                // handlers.
                EventHandler _handler = tAPatternsChosenEvent;
                EventHandler _assumed;

                do
                {
                    _assumed = _handler;
                    EventHandler _new = (EventHandler)Delegate.Combine(_assumed, value);
                    _handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref tAPatternsChosenEvent, _new, _assumed);
                } while (_handler != _assumed);
            }
            // Same retry loop as add; Delegate.Remove of a handler not in the list returns the
            // list unchanged, and removing the last handler leaves the field null.
            remove
            {
                EventHandler _handler = tAPatternsChosenEvent;
                EventHandler _assumed;

                do
                {
                    _assumed = _handler;
                    EventHandler _new = (EventHandler)Delegate.Remove(_assumed, value);
                    _handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref tAPatternsChosenEvent, _new, _assumed);
                } while (_handler != _assumed);
            }
        }

        #endregion Events

        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so the default is null; handlers check it because events
        /// can fire before the owner assigns an input.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty =
            DependencyProperty.Register(
                "ActiveInput",
                typeof(CoreInput),
                typeof(TrafficAdvisorPage));

        /// <summary>
        /// The registered name is "ArmTAPatternInput", matching the CLR wrapper below, so XAML
        /// bindings use that name rather than the field name.
        /// </summary>
        public static readonly DependencyProperty ArmTAPatternProperty =
            DependencyProperty.Register(
                "ArmTAPatternInput",
                typeof(TAFlashPattern),
                typeof(TrafficAdvisorPage));

        public static readonly DependencyProperty CurrentControllerProperty =
            DependencyProperty.Register(
                "CurrentController",
                typeof(CoreController),
                typeof(TrafficAdvisorPage));

        public static readonly DependencyProperty FrontLightbarTAPatternProperty =
            DependencyProperty.Register(
                "FrontLightbarTAPatternInput",
                typeof(TAFlashPattern),
                typeof(TrafficAdvisorPage));

        public static readonly DependencyProperty RearLightbarTAPatternProperty =
            DependencyProperty.Register(
                "RearLightbarTAPatternInput",
                typeof(TAFlashPattern),
                typeof(TrafficAdvisorPage));

        /// <summary>
        /// Being a Thickness, its default without metadata is a zero Thickness, not null.
        /// </summary>
        public static readonly DependencyProperty LightbarMarginProperty =
            DependencyProperty.Register(
                "LightbarMargin",
                typeof(Thickness),
                typeof(TrafficAdvisorPage));

        /// <summary>
        /// Holds whichever pattern input last had its combo selected or focused, or null after a
        /// pattern is removed or User Options is turned on.
        /// </summary>
        public static readonly DependencyProperty ActiveConstrainedItemProperty =
            DependencyProperty.Register(
                "ActiveConstrainedItem",
                typeof(IConstrained),
                typeof(TrafficAdvisorPage));

        #endregion Dependency Properties

        #region Properties

        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)this.GetValue(ActiveConstrainedItemProperty); }
            set { this.SetValue(ActiveConstrainedItemProperty, value); }
        }

        public CoreInput ActiveInput
        {
            get { return (CoreInput)this.GetValue(ActiveInputProperty); }
            set { this.SetValue(ActiveInputProperty, value); }
        }

        public TAFlashPattern ArmTAPatternInput
        {
            get { return (TAFlashPattern)this.GetValue(ArmTAPatternProperty); }
            set { this.SetValue(ArmTAPatternProperty, value); }
        }

        public CoreController CurrentController
        {
            get { return (CoreController)this.GetValue(CurrentControllerProperty); }
            set { this.SetValue(CurrentControllerProperty, value); }
        }

        private string PreviousColor { get; set; }

        public TAFlashPattern FrontLightbarTAPatternInput
        {
            get { return (TAFlashPattern)this.GetValue(FrontLightbarTAPatternProperty); }
            set { this.SetValue(FrontLightbarTAPatternProperty, value); }
        }

        public Thickness LightbarMargin
        {
            get { return (Thickness)this.GetValue(LightbarMarginProperty); }
            set { this.SetValue(LightbarMarginProperty, value); }
        }

        public TAFlashPattern RearLightbarTAPatternInput
        {
            get { return (TAFlashPattern)this.GetValue(RearLightbarTAPatternProperty); }
            set { this.SetValue(RearLightbarTAPatternProperty, value); }
        }

        /// <summary>
        /// Public and static, so it is shared by every page and by the three combo boxes of each.
        /// </summary>
        public static ObservableCollection<string> UniqueDisplayedTaPatterns { get; set; }

        private static ObservableCollection<TAFlashPattern> UniqueTaPatterns { get; set; }

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// arm inversion checkbox value change event handler
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void ArmInversion_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Inversion can toggle while the page loads, before ActiveInput is set, so the null
            // check guards the dereference below.
            if (null != this.ActiveInput)
            {
                if (this.ActiveInput.ActiveState.ArmTAFlashPattern.DisplayName != "None")
                {
                    this.AssignArmTAPatternsForSimulation();
                }
            }
        }

        /// <summary>
        /// update the outputpatterns based on armtaflashpattern
        /// </summary>
        private void AssignArmTAPatternsForSimulation()
        {
            // Maps the arm pattern onto the eight arm outputs of the active state, giving each
            // used output its own copy of the pattern and a distinct one-bit phase, and clearing
            // the outputs that the lamp count leaves out. TAOutputsPatterns must therefore hold at
            // least eight entries. The lamp count is read here into a local that the phase loop
            // decrements.
            int lampCount = this.ActiveInput.ActiveState.ArmTAFlashPattern.LampCount;

            // Later changes and the per-output copies start from the value Clone returns; this
            // method never reassigns the state's own ArmTAFlashPattern property.
            var dumpPattern = this.ActiveInput.ActiveState.ArmTAFlashPattern.Clone() as TAFlashPattern;

            // With no pattern chosen, nothing is written, so the outputs keep whatever they
            // already had.
            if (dumpPattern.DisplayName == Alrano.CanCom.Properties.Resources.None)
            {
                return;
            }

            // The updated pattern replaces dumpPattern and becomes the template for every output
            // below.
            dumpPattern = PatternReader.UpdateTaPatternIdAndFirmwareName(dumpPattern, true);

            IEnumerable<int> phaseOneOutputs = Enumerable.Empty<int>();
            IEnumerable<int> unselectedPhaseOutputsFalse = Enumerable.Empty<int>();

            // Each supported count from 4 to 8 picks which of outputs 0-7 light and which are
            // cleared, always using the outer pairs 0,1 and 6,7. For example, 6 lamps use
            // 0,1,3,4,6,7 and clear 2 and 5. Any other count leaves both lists empty, so the loops
            // below change nothing.
            switch (lampCount)
            {
                    //Handling all Arm lamp counts.
                case 8:
                    phaseOneOutputs = new[] { 0, 1, 2, 3, 4, 5, 6, 7 };
                    break;
                case 7:
                    phaseOneOutputs = new[] { 0, 1, 2, 3, 5, 6, 7 };
                    unselectedPhaseOutputsFalse = new[] { 4 };
                    break;
                case 6:
                    phaseOneOutputs = new[] { 0, 1, 3, 4, 6, 7 };
                    unselectedPhaseOutputsFalse = new[] { 2, 5 };
                    break;
                case 5:
                    phaseOneOutputs = new[] { 0, 1, 3, 6, 7 };
                    unselectedPhaseOutputsFalse = new[] { 2, 4, 5 };
                    break;
                case 4:
                    phaseOneOutputs = new[] { 0, 1, 6, 7 };
                    unselectedPhaseOutputsFalse = new[] { 2, 3, 4, 5 };
                    break;
            }

            // Inversion and left-right operation each reverse the firing order; when both apply,
            // the two reversals cancel and the original order is used.
            if (this.ActiveInput.ActiveState.ArmTAFlashPattern.InvertTAPattern)
            {
                phaseOneOutputs = phaseOneOutputs.Reverse();
            }

            if (this.ActiveInput.ActiveState.ArmTAFlashPattern.Operation == TAOperatingMode.LeftRight)
            {
                phaseOneOutputs = phaseOneOutputs.Reverse();
            }

            // Outputs not used at this lamp count get an empty CoreFlashPattern so an earlier,
            // larger count leaves no lit lamp behind.
            for (int i = 0; i < unselectedPhaseOutputsFalse.Count(); i++)
            {
                this.ActiveInput.ActiveState.TAOutputsPatterns[unselectedPhaseOutputsFalse.ElementAt(i)].OutputPattern = new CoreFlashPattern();
            }

            // The loop bound comes from the output list, not lampCount, so decrementing lampCount
            // inside does not shorten the loop.
            for (int j = 0; j < phaseOneOutputs.Count(); j++)
            {
                this.ActiveInput.ActiveState.TAOutputsPatterns[phaseOneOutputs.ElementAt(j)].OutputPattern = dumpPattern.Clone() as TAFlashPattern;
                // Phases are single bits counting down: the first output in the order gets
                // 2^(lampCount-1). With 6 lamps in order 0,1,3,4,6,7, the phases are
                // 32,16,8,4,2,1; with 8 lamps the first is 128, which still fits in the byte cast.
                // Reversing the order swaps which end gets the high bit.
                this.ActiveInput.ActiveState.TAOutputsPatterns[phaseOneOutputs.ElementAt(j)].OutputPattern.Phase = (PatternPhase)(byte)Math.Pow(2, lampCount - 1);
                lampCount--;
            }
        }

        /// <summary>
        /// handles moreinfo button click
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void btnMoreInfo_Click(object sender, RoutedEventArgs e)
        {
            // Shows the extra-options grid over the page; the OK handler below hides it again.
            this.gridAdditionalInfo.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// handles OK button click after User Option setting is done from moreinfo grid
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void btnAdditionalInfoOK_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed, so the grid keeps its layout space.
            this.gridAdditionalInfo.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// remove arm pattern for simulation
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void btnRemoveTAPattern_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection can raise the combo's SelectionChanged. With index -1,
            // cbPatterns_SelectionChanged skips the arm mapping but still sets
            // ActiveConstrainedItem. The null assignment after it makes the cleared state win.
            this.cbTaPatterns.SelectedIndex = -1;
            // A fresh ARM_WARNING input replaces the old one, dropping its inversion and other
            // settings.
            this.ArmTAPatternInput = new TAFlashPattern { PatternType = PatternType.ARM_WARNING };
            this.ActiveConstrainedItem = null;
            // Only the output patterns are emptied; TaOutputEnabled flags stay as they were.
            this.ClearArmPatternsForSimulation();
        }

        /// <summary>
        /// lamp count change event handler
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void cbArmTALampCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Lamp count only matters once an input exists. In User Options mode, every output is
            // enabled and then the unused ones are disabled for the new count. Otherwise the arm
            // mapping is recomputed, but only when a TA pattern is selected.
            if (this.ActiveInput != null)
            {
                //This logic works only if User Options is selected.
                if (this.cbArmTALampCount.Text.Length != 0 && this.ActiveInput.ActiveState.ArmTAFlashPattern.UseOutputPagePatterns)
                {
                    // Re-enabling all outputs first means a switch from a smaller to a larger
                    // count restores outputs disabled earlier, since
                    // UpdateTaOutputsBasedOnLampCount only disables.
                    foreach (CoreOutput tempOutputChannel in this.ActiveInput.ActiveState.TAOutputsPatterns)
                    {
                        tempOutputChannel.TaOutputEnabled = true;
                    }

                    this.UpdateTaOutputsBasedOnLampCount();
                    return;
                }

                if (this.cbArmTALampCount.Text.Length != 0 && !this.ActiveInput.ActiveState.ArmTAFlashPattern.UseOutputPagePatterns
                    && this.cbTaPatterns.SelectedIndex != -1)
                {
                    this.AssignArmTAPatternsForSimulation();
                }
            }
        }

        /// <summary>
        /// checkbox event handler for User options of arm pattern
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void chkbxUseOutputPatterns_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats the indeterminate state
            // like unchecked.
            if (this.chkbxUseOutputPatterns.IsChecked == true)
            {
                // Entering User Options: enable all outputs, then disable the ones unused at the
                // current lamp count, and reset the arm pattern choice so the page's own patterns
                // no longer drive the outputs.
                foreach (CoreOutput tempOutputChannel in this.ActiveInput.ActiveState.TAOutputsPatterns)
                {
                    tempOutputChannel.TaOutputEnabled = true;
                }

                this.UpdateTaOutputsBasedOnLampCount();
                this.cbTaPatterns.SelectedIndex = -1;
                this.ArmTAPatternInput.InvertTAPattern = false;
                // Inversion and target output type go back to their neutral values, false and
                // BOTH, while User Options is on.
                this.ArmTAPatternInput.TargetOutputType = TargetOutputType.BOTH;
                this.ActiveConstrainedItem = null;
                return;
            }

            // Deferred query, run by Count() below; it reflects the outputs at that moment.
            var tempOutputs = from coreOutput in this.ActiveInput.ActiveState.TAOutputsPatterns where coreOutput.TaOutputEnabled select coreOutput;

            // if no output is enabled there is no need to clear patterns under User Options
            if (tempOutputs.Count() > 0)
            {
                var clearPatternsDialog = new ClearTA();
                clearPatternsDialog.ShowDialog();
                // DialogResult is null if the dialog closed without a result, so only an explicit
                // true clears the outputs.
                if (clearPatternsDialog.DialogResult.HasValue && clearPatternsDialog.DialogResult.Value)
                {
                    // Confirmed: every output gets an empty pattern and is disabled, undoing what
                    // User Options set up.
                    foreach (CoreOutput tempOutputChannel in this.ActiveInput.ActiveState.TAOutputsPatterns)
                    {
                        tempOutputChannel.OutputPattern = new CoreFlashPattern();
                        tempOutputChannel.TaOutputEnabled = false;
                    }
                }
                else
                {
                    // Declined: the box is checked again. If this handler is also attached to
                    // Checked, that re-runs the entering branch above, which re-enables all
                    // outputs and then disables the ones unused at the lamp count.
                    this.chkbxUseOutputPatterns.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// clear patterns used in simulation
        /// </summary>
        private void ClearArmPatternsForSimulation()
        {
            // Replaces every output's pattern with an empty one, whatever the lamp count; enabled
            // flags are left alone.
            for (int i = 0; i < this.ActiveInput.ActiveState.TAOutputsPatterns.Count; i++)
            {
                this.ActiveInput.ActiveState.TAOutputsPatterns[i].OutputPattern = new CoreFlashPattern();
            }
        }

        /// <summary>
        /// called when lamp count is chosen for the arm pattern
        /// </summary>
        public void UpdateTaOutputsBasedOnLampCount()
        {
            // Public, so other code can reapply the lamp-count rule; it reads the count from the
            // combo's selected ComboBoxItem, whose content must parse as an integer.
            ComboBoxItem comboItem = this.cbArmTALampCount.Items[this.cbArmTALampCount.SelectedIndex] as ComboBoxItem;

            int lampCount = Int32.Parse(comboItem.Content.ToString());

                // Disables and empties the same output indices that
                // AssignArmTAPatternsForSimulation clears for each count; the two switches must
                // stay in step. Count 8 or any other value disables nothing, and no case
                // re-enables outputs, so callers enable all outputs first.
                switch (lampCount)
                {
                    case 7:
                        this.ActiveInput.ActiveState.TAOutputsPatterns[4].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[4].TaOutputEnabled = false;
                        break;

                    case 6:
                        this.ActiveInput.ActiveState.TAOutputsPatterns[2].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[2].TaOutputEnabled = false;
                        this.ActiveInput.ActiveState.TAOutputsPatterns[5].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[5].TaOutputEnabled = false;
                        break;

                    case 5:
                        this.ActiveInput.ActiveState.TAOutputsPatterns[2].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[2].TaOutputEnabled = false;
                        this.ActiveInput.ActiveState.TAOutputsPatterns[4].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[4].TaOutputEnabled = false;
                        this.ActiveInput.ActiveState.TAOutputsPatterns[5].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[5].TaOutputEnabled = false;
                        break;

                    case 4:
                        this.ActiveInput.ActiveState.TAOutputsPatterns[2].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[2].TaOutputEnabled = false;
                        this.ActiveInput.ActiveState.TAOutputsPatterns[3].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[3].TaOutputEnabled = false;
                        this.ActiveInput.ActiveState.TAOutputsPatterns[4].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[4].TaOutputEnabled = false;
                        this.ActiveInput.ActiveState.TAOutputsPatterns[5].OutputPattern = new CoreFlashPattern();
                        this.ActiveInput.ActiveState.TAOutputsPatterns[5].TaOutputEnabled = false;
                        break;
                }
        }

        /// <summary>
        /// handles click of choose lamps button for rear pattern
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void btnChooseLampsRear_Click(object sender, RoutedEventArgs e)
        {
            // Opens the rear lamp chooser modally; this handler returns only after the dialog
            // closes.
            this.chooseLampsRearDialog.ShowDialog();
        }

        /// <summary>
        /// removes rear lightbar pattern
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void btnRemoveRearLightbarPattern_Click(object sender, RoutedEventArgs e)
        {
            // Clears the rear choice in three places: the combo selection, a fresh rear pattern
            // input, and the RearLampSelected flag on every lighthead. The dialog's simulation
            // outputs are cleared too when the dialog exists.
            this.cbRearLightbarPatterns.SelectedIndex = -1;
            this.RearLightbarTAPatternInput = new TAFlashPattern { PatternType = PatternType.LIGHTBAR_REAR_WARNING };

            foreach (ImportLightbarOutput lightHead in this.ActiveInput.ActiveState.LightbarPatterns)
            {
                lightHead.RearLampSelected = false;
            }

            if (null != this.chooseLampsRearDialog)
            {
                this.chooseLampsRearDialog.ClearOutputPatternsForSimulation();
            }
        }

        /// <summary>
        /// remove rear lightbar pattern label mouseenter event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void lblFlashPatterns2_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover highlight for the remove-rear-pattern label; MouseLeave restores LightGray.
            this.lblFlashPatterns2.Foreground = Brushes.PaleTurquoise;
        }

        /// <summary>
        /// remove rear lightbar pattern label mouseleave event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void lblFlashPatterns2_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblFlashPatterns2.Foreground = Brushes.LightGray;
        }

        /// <summary>
        /// happens when the rear inversion checkbox changes
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">eventarguments</param>
        private void RearInversion_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Rear inversion only changes the rear outputs, which the rear dialog recomputes.
            if (null != this.chooseLampsRearDialog)
            {
                this.chooseLampsRearDialog.UpdateRearOutputsForSimulation();
            }
        }

        /// <summary>
        /// handles click event of choose lamps button for front pattern
        /// </summary>
        /// <param name="sender">event sennder</param>
        /// <param name="e">event arguments</param>
        private void btnChooseLampsFront_Click(object sender, RoutedEventArgs e)
        {
            // Front counterpart of the rear chooser; opens modally.
            this.chooseLampsFrontDialog.ShowDialog();
        }

        /// <summary>
        /// remove front lightbar pattern
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void btnRemoveFrontLightbarPattern_Click(object sender, RoutedEventArgs e)
        {
            this.cbFrontLightbarPatterns.SelectedIndex = -1;
            // Unlike the rear reset, the fresh front input starts inverted and located LEFT.
            this.FrontLightbarTAPatternInput = new TAFlashPattern { PatternType = PatternType.LIGHTBAR_FRONT_WARNING, InvertTAPattern = true, Location = TALocation.LEFT };

            foreach (ImportLightbarOutput lightHead in this.ActiveInput.ActiveState.LightbarPatterns)
            {
                lightHead.FrontLampSelected = false;
            }

            if (null != this.chooseLampsFrontDialog)
            {
                this.chooseLampsFrontDialog.ClearOutputPatternsForSimulation();
            }
        }

        /// <summary>
        /// handle front inversion checkbox change
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void FrontInversion_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Front inversion only affects the front outputs, so only the front dialog is asked to
            // recompute.
            if (null != this.chooseLampsFrontDialog)
            {
                this.chooseLampsFrontDialog.UpdateFrontOutputsForSimulation();
            }
        }

        /// <summary>
        /// front lightbar remove pattern mouseenter
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void lblFlashPatterns1_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover highlight for the remove-front-pattern label; MouseLeave restores LightGray.
            this.lblFlashPatterns1.Foreground = Brushes.PaleTurquoise;
        }

        /// <summary>
        /// front lightbar pattern remove mouseleave event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void lblFlashPatterns1_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblFlashPatterns1.Foreground = Brushes.LightGray;
        }

        #endregion Event Handlers

        #region Methods

        /// <summary>
        /// Handles dispose
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: do the work with disposing true, then skip finalization.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handles dispose
        /// </summary>
        /// <param name="disposing">is dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            // Dialogs are closed only on an explicit Dispose, not from a finalizer path.
            if (disposing)
            {
                this.chooseLampsFrontDialog.Close();
                this.chooseLampsRearDialog.Close();
            }
        }

        /// <summary>
        /// set active constrained item
        /// </summary>
        /// <param name="sender">sender</param>
        private void AssignConstrainedItemToComboBoxSelectedItem(object sender)
        {
            // Maps the sending combo box to its pattern input. The property is cleared first, so a
            // combo box that matches none of the three leaves it null. A sender that is not a
            // ComboBox leaves it untouched.
            var combo = sender as ComboBox;

            if (combo != null)
            {
                this.ActiveConstrainedItem = null;
                if (combo.Equals(this.cbFrontLightbarPatterns))
                {
                    this.ActiveConstrainedItem = this.FrontLightbarTAPatternInput;
                }
                else if (combo.Equals(this.cbRearLightbarPatterns))
                {
                    this.ActiveConstrainedItem = this.RearLightbarTAPatternInput;
                }
                else if (combo.Equals(this.cbTaPatterns))
                {
                    this.ActiveConstrainedItem = this.ArmTAPatternInput;
                }
            }
        }

        /// <summary>
        /// selction changed event handler for arm, rear and front patterns
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void cbPatterns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A -1 index comes from the remove buttons or User Options clearing the selection;
            // recalculation is skipped then, but the constrained item below is still updated.
            if (sender == this.cbRearLightbarPatterns)
            {
                if (this.cbRearLightbarPatterns.SelectedIndex != -1)
                {
                    this.HandleRearLightheads();
                }
            }
            else if (sender == this.cbFrontLightbarPatterns)
            {
                if (this.cbFrontLightbarPatterns.SelectedIndex != -1)
                {
                    this.HandleFrontLightheads();
                }
            }
            else if (sender == this.cbTaPatterns)
            {
                if (this.cbTaPatterns.SelectedIndex != -1)
                {
                    this.AssignArmTAPatternsForSimulation();
                }
            }
            // Runs for every sender, so the latest combo touched decides ActiveConstrainedItem.
            this.AssignConstrainedItemToComboBoxSelectedItem(sender);
        }

        /// <summary>
        /// to assign the active constrainedItem to SIM page
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void cbPatterns_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus alone also switches ActiveConstrainedItem, so clicking into a combo without
            // changing it still selects its pattern.
            this.AssignConstrainedItemToComboBoxSelectedItem(sender);
        }

        /// <summary>
        /// direction radio button event handler for the arm pattern
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">eventarguments</param>
        private void Direction_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Direction affects front, rear and arm outputs, so all three are recomputed; the
            // dialog pair is refreshed only when both exist.
            if ((null != this.chooseLampsFrontDialog) && (null != this.chooseLampsRearDialog))
            {
                this.chooseLampsFrontDialog.UpdateFrontOutputsForSimulation();
                this.chooseLampsRearDialog.UpdateRearOutputsForSimulation();
            }

            //if this method is called in the start, the active input may not be set yet.
            if (this.ActiveInput != null && this.ActiveInput.ActiveState.ArmTAFlashPattern.DisplayName != Alrano.CanCom.Properties.Resources.None)
            {
                this.AssignArmTAPatternsForSimulation();
            }
        }

        /// <summary>
        /// update front outputs
        /// </summary>
        private void HandleFrontLightheads()
        {
            // Deferred query over the lightbar heads with FrontLampSelected set; Count() runs it
            // twice below.
            var frontLightheadList = from lighthead in this.ActiveInput.ActiveState.LightbarPatterns where lighthead.FrontLampSelected == true select lighthead;

            // The static event fires before the lamp check, so subscribers are notified even when
            // the chooser dialog opens next.
            if (TrafficAdvisorPage.tAPatternsChosenEvent != null)
            {
                TrafficAdvisorPage.tAPatternsChosenEvent(null, new EventArgs());
            }

            // Between 4 and 8 selected lamps, the current selection is reused; otherwise the
            // chooser opens modally. For example, 3 selected lamps open the dialog, while 6 go
            // straight to UpdateFrontOutputsForSimulation.
            if (frontLightheadList.Count() < 4 || frontLightheadList.Count() > 8)
            {
                this.chooseLampsFrontDialog.ShowDialog();
            }
            else
            {
                this.chooseLampsFrontDialog.UpdateFrontOutputsForSimulation();
            }
        }

        /// <summary>
        ///  update rear outputs
        /// </summary>
        private void HandleRearLightheads()
        {
            // Rear counterpart of HandleFrontLightheads: same event, same 4-to-8 lamp rule, using
            // RearLampSelected and the rear dialog.
            var rearLightheadList = from lighthead in this.ActiveInput.ActiveState.LightbarPatterns where lighthead.RearLampSelected == true select lighthead;

            if (TrafficAdvisorPage.tAPatternsChosenEvent != null)
            {
                TrafficAdvisorPage.tAPatternsChosenEvent(null, new EventArgs());
            }

            if (rearLightheadList.Count() < 4 || rearLightheadList.Count() > 8)
            {
                this.chooseLampsRearDialog.ShowDialog();
            }
            else
            {
                this.chooseLampsRearDialog.UpdateRearOutputsForSimulation();
            }
        }

        /// <summary>
        /// called when simulatorpage is loaded and while switching from product explorer too
        /// </summary>
        public void UpdateSimulatorOutputs()
        {
            // Rebuilds all simulation outputs in order: front, rear, then arm. Lightbars whose
            // state pattern is None are skipped, and the dialogs are used only if they exist.
            // ActiveInput must be set before this is called.
            if (null != this.chooseLampsFrontDialog)
            {
                if (this.ActiveInput.ActiveState.FrontLightbarTAFlashPattern.DisplayName != Alrano.CanCom.Properties.Resources.None)
                {
                    this.HandleFrontLightheads();
                }
            }

            if (null != this.chooseLampsRearDialog)
            {
                if (this.ActiveInput.ActiveState.RearLightbarTAFlashPattern.DisplayName != Alrano.CanCom.Properties.Resources.None)
                {
                    this.HandleRearLightheads();
                }
            }

            // The arm pass depends on the combo selection, not on the state's pattern name; the
            // mapping itself still returns early if that name is None.
            if (this.cbTaPatterns.SelectedIndex != -1)
            {
                this.AssignArmTAPatternsForSimulation();
            }
        }
        #endregion Methods
    }
}
