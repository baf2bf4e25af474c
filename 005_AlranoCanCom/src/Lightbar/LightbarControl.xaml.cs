/*
 * A WPF control that lets the user select light-head toggle buttons and then assign flash patterns
 * to them or simulate them. Check and uncheck handlers keep selectedButtons in step with the
 * buttons. SelectedItems and SetFlashPattern read outputs from each button's DataContext. Simulate
 * does not use the selection; it drives the pattern and lamp states of ActiveInput's active state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input;
using Alrano.CanCom.Output;
using Alrano.Utilities.Enums;
using System.Collections.ObjectModel;

namespace Alrano.CanCom.Lightbar
{
    /// <summary>
    /// Interaction logic for LightbarControl.xaml
    /// </summary>
    public partial class LightbarControl : UserControl
    {
        /// <summary>
        /// Holds buttons in the order they were checked; the toggle handlers add and remove
        /// entries.
        /// </summary>
        List<ButtonBase> selectedButtons = new List<ButtonBase>();

        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(LightbarControl));

        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }
        public bool AutoHighLow
        {
            get;
            set;
        }
        public int Length
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a new collection on each read; a button whose DataContext is not an
        /// ImportLightbarOutput gives a null entry.
        /// </summary>
        public ObservableCollection<ImportLightbarOutput> SelectedItems
        {
            get
            {
                var items = from toggleButton in selectedButtons
                            select toggleButton.DataContext as ImportLightbarOutput;
                return new ObservableCollection<ImportLightbarOutput>(items);
            }
        }

        public LightbarControl()
        {
            this.InitializeComponent();
        }

        public void ClearSelectedItems()
        {
            // Iterates over a copy, so a handler that removes the button from selectedButtons
            // while it is unchecked cannot change the list being enumerated.
            List<ButtonBase> copy = new List<ButtonBase>(selectedButtons);

            foreach (ToggleButton buttonBase in copy)
            {
                buttonBase.IsChecked = false;
            }
        }

        /// <summary>
        /// Removes only the first matching entry for the sender.
        /// </summary>
        private void tgBtnDeselectedLightHead(object sender, RoutedEventArgs e)
        {
            selectedButtons.Remove(sender as ButtonBase);
        }

        private void tgBtnSelectedLightHead(object sender, RoutedEventArgs e)
        {
            selectedButtons.Add(sender as ButtonBase);
        }

        public void SetFlashPattern(CoreFlashPattern selectedCoreFlashPattern, PatternTimerState patternTimerState)
        {
            foreach (ToggleButton toggleButton in selectedButtons)
            {
                ImportLightbarOutput output = toggleButton.DataContext as ImportLightbarOutput;

                if (output != null)
                {

                    // Each output gets its own clone, so later state changes on one output's
                    // pattern do not reach the others or the source pattern.
                    output.OutputPattern = selectedCoreFlashPattern.Clone() as CoreFlashPattern;
                    output.OutputPattern.State = patternTimerState;
                }
            }
        }

        /// <summary>
        /// Outputs whose pattern has definitions get the requested state. Outputs whose pattern has
        /// no definitions are switched steadily on instead. Outputs with no pattern are left alone
        /// unless the simulation is stopping.
        /// </summary>
        public void Simulate(PatternTimerState state)
        {
            var selectedPatternList = new List<CoreFlashPattern>();

            foreach (ImportLightbarOutput output in ActiveInput.ActiveState.LightbarPatterns)
            {
                if (output.OutputPattern != null)
                {
                    if (output.OutputPattern.PatternDefinitions.Count > 0)
                    {
                        output.OutputPattern.State = state;
                        if (state == PatternTimerState.PlayPreview)
                        {
                            selectedPatternList.Add(output.OutputPattern);
                        }
                    }
                    else
                    {
                        output.LampState = PatternLampState.On;
                    }

                }
                // Runs for every output, so StopSimulation turns off even a lamp that was switched
                // on just above.
                if (state == PatternTimerState.StopSimulation)
                {
                    output.LampState = PatternLampState.Off;
                }
            }

            // With PlayPreview, every pattern set to PlayPreview in the loop is set to Stop here,
            // so it ends in Stop. With any other state the list is empty.
            selectedPatternList.ForEach(pattern => { pattern.State = PatternTimerState.Stop; });

            // On stop, the state is also pushed to every pattern in OutputsMaster, not only to the
            // lightbar outputs.
            if (state == PatternTimerState.StopSimulation)
            {
                foreach (CoreOutput output in ActiveInput.ActiveState.OutputsMaster)
                {
                    output.OutputPattern.State = state;
                }
            }
        }
    }
}
