/*
 * Popup window for editing the cruise mode of light outputs, where a selection can span five
 * lists: two LED ranges, high current outputs, traffic advisor outputs and an imported lightbar.
 * The constructor binds copy, paste and deselect commands to Ctrl+C, Ctrl+V and Ctrl+D. Copy
 * stores the cruise mode of the single selected output in CruiseModeToCopy, and paste writes a
 * clone of it into every selected output. The On, Off and Do Nothing buttons set the mode directly
 * on each selected output. Selection changes and lightbar toggle events keep ActiveConstrainedItem
 * pointing at the cruise mode picked last, and OK hides the window rather than closing it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input;
using Alrano.CanCom.Instructions;
using Alrano.CanCom.Output;
using Alrano.CanCom.Output.Enums;

namespace Alrano.CanCom.Hardware
{
    /// <summary>
    /// Interaction logic for SetCruise popup window.
    /// </summary>
    public partial class SetCruise
    {
        /// <summary>
        /// Cruise mode of the output most recently selected in a list or checked on the lightbar,
        /// or null when that selection is cleared; set by the selection and toggle handlers below.
        /// </summary>
        public static readonly DependencyProperty ActiveConstrainedItemProperty =
            DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(SetCruise));

        public static readonly DependencyProperty ActiveInputProperty =
            DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(SetCruise));

        public static readonly DependencyProperty LightbarMarginProperty =
            DependencyProperty.Register("LightbarMargin", typeof(Thickness), typeof(SetCruise));

        /// <summary>
        /// Flags read by the can-execute handlers; all start true, so the three commands begin
        /// enabled.
        /// </summary>
        private bool _copyCanExecute = true;
        private bool _deselectAllCanExecute = true;
        private bool _pasteCanExecute = true;

        /// <summary>
        /// Static fields, so one command object of each kind is shared by every SetCruise instance;
        /// each instance adds its own bindings in the constructor.
        /// </summary>
        public static RoutedCommand CopyCommand = new RoutedCommand();
        public static RoutedCommand DeselectAllCommand = new RoutedCommand();
        public static RoutedCommand PasteCommand = new RoutedCommand();

        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }

        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        /// <summary>
        /// Cruise mode taken by the last successful copy; null means there is nothing to paste, and
        /// each copy attempt resets it first.
        /// </summary>
        public ConstrainedPrimitiveType<CruiseMode> CruiseModeToCopy { get; set; }

        public Thickness LightbarMargin
        {
            get { return (Thickness)GetValue(LightbarMarginProperty); }
            set { SetValue(LightbarMarginProperty, value); }
        }

        /// <summary>
        /// Total selection across all five lists, used by copy and paste; for example, two LED 1-16
        /// items and one traffic advisor item give 3.
        /// </summary>
        public int SelectedItemsCount
        {
            get
            {
                return lbLedOutput1To16.SelectedItems.Count +
                       lbLedOutput17To32.SelectedItems.Count +
                       lbHighCurrentOutputs.SelectedItems.Count +
                       lbTAOutputs.SelectedItems.Count +
                       ImportedLightbar.SelectedItems.Count;
            }
        }

        public SetCruise()
        {
            InitializeComponent();

            // Starting with nothing copied makes a paste before any copy show CopyError2.
            CruiseModeToCopy = null;

            // The CommandBinding routes the command to its execute and can-execute handlers, and
            // the InputBinding makes Ctrl+C raise it; both sit on the window, so the key works
            // while focus is inside it.
            CommandBinding copyCommand = new CommandBinding(CopyCommand, CopyCommandExecute, CopyCommandCanExecute);
            CommandBindings.Add(copyCommand);
            KeyGesture copyShortcutKey = new KeyGesture(Key.C, ModifierKeys.Control);
            InputBinding copyShortcutCommand = new InputBinding(CopyCommand, copyShortcutKey);
            InputBindings.Add(copyShortcutCommand);

            CommandBinding pasteCommand = new CommandBinding(PasteCommand, PasteCommandExecute, PasteCommandCanExecute);
            CommandBindings.Add(pasteCommand);
            KeyGesture pasteShortcutKey = new KeyGesture(Key.V, ModifierKeys.Control);
            InputBinding pasteShortcutCommand = new InputBinding(PasteCommand, pasteShortcutKey);
            InputBindings.Add(pasteShortcutCommand);

            // Deselect is wired the same way, with Ctrl+D.
            CommandBinding deselectCommand = new CommandBinding(DeselectAllCommand, DeselectAllCommandExecute, DeselectAllCanExecute);
            CommandBindings.Add(deselectCommand);
            KeyGesture deselectShortcutKey = new KeyGesture(Key.D, ModifierKeys.Control);
            InputBinding deselectShortcutCommand = new InputBinding(DeselectAllCommand, deselectShortcutKey);
            InputBindings.Add(deselectShortcutCommand);
        }

        #region Copy Command

        /// <summary>
        /// Sets CanExecute from the flag and also marks the event handled, which stops the query
        /// from routing further; the constructor binds CopyCommandCanExecute instead, which leaves
        /// routing open.
        /// </summary>
        private void CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _copyCanExecute;
            e.Handled = true;
        }

        private void CopyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _copyCanExecute;
        }

        /// <summary>
        /// Copy succeeds only with exactly one selected item across all lists: more than one shows
        /// CopyError1, and none shows CopyError2.
        /// </summary>
        private void CopyCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Cleared first, so a copy that fails on the selection count leaves nothing to paste.
            CruiseModeToCopy = null;

            if (SelectedItemsCount > 1)
            {
                CopyError1 error1 = new CopyError1();
                error1.ShowDialog();
            }
            else
            {
                if (SelectedItemsCount < 1)
                {
                    CopyError2 error2 = new CopyError2();
                    error2.ShowDialog();
                }
                else
                {
                    // With the total at exactly one, only one list has a selection, so the order
                    // of these checks does not change the result.
                    if (lbLedOutput1To16.SelectedItems.Count == 1)
                    {
                        CruiseModeToCopy = (lbLedOutput1To16.SelectedItem as CoreOutput).CruiseMode;
                    }
                    else
                    {
                        if (lbLedOutput17To32.SelectedItems.Count == 1)
                        {
                            CruiseModeToCopy = (lbLedOutput17To32.SelectedItem as CoreOutput).CruiseMode;
                        }
                        else
                        {
                            if (lbTAOutputs.SelectedItems.Count == 1)
                            {
                                CruiseModeToCopy = (lbTAOutputs.SelectedItem as CoreOutput).CruiseMode;
                            }
                            else
                            {
                                if (lbHighCurrentOutputs.SelectedItems.Count == 1)
                                {
                                    CruiseModeToCopy = (lbHighCurrentOutputs.SelectedItem as CoreOutput).CruiseMode;
                                }
                                else
                                {
                                    if (ImportedLightbar.SelectedItems.Count == 1)
                                    {
                                        // The imported lightbar is read through its SelectedItems
                                        // collection, whose first entry is the only one at this
                                        // point.
                                        CruiseModeToCopy = ((CoreOutput)ImportedLightbar.SelectedItems[0]).CruiseMode;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Paste Command

        private void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _pasteCanExecute;
            e.Handled = true;
        }

        private void PasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _pasteCanExecute;
        }

        /// <summary>
        /// Paste first needs a copied mode (otherwise CopyError2, as for an empty copy) and then at
        /// least one selected target (otherwise PasteError).
        /// </summary>
        private void PasteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (CruiseModeToCopy != null)
            {
                if (SelectedItemsCount < 1)
                {
                    PasteError error = new PasteError();
                    error.ShowDialog();
                }
                else
                {
                    foreach (CoreOutput selectedOutput in lbLedOutput1To16.SelectedItems)
                    {
                        // Each target receives the result of a separate Clone() call rather than
                        // CruiseModeToCopy itself.
                        selectedOutput.CruiseMode = CruiseModeToCopy.Clone() as ConstrainedPrimitiveType<CruiseMode>;
                    }
                    foreach (CoreOutput selectedOutput in lbLedOutput17To32.SelectedItems)
                    {
                        selectedOutput.CruiseMode = CruiseModeToCopy.Clone() as ConstrainedPrimitiveType<CruiseMode>;
                    }
                    foreach (CoreOutput selectedOutput in lbHighCurrentOutputs.SelectedItems)
                    {
                        selectedOutput.CruiseMode = CruiseModeToCopy.Clone() as ConstrainedPrimitiveType<CruiseMode>;
                    }
                    foreach (CoreOutput selectedOutput in lbTAOutputs.SelectedItems)
                    {
                        selectedOutput.CruiseMode = CruiseModeToCopy.Clone() as ConstrainedPrimitiveType<CruiseMode>;
                    }
                    foreach (ImportLightbarOutput selectedOutput in ImportedLightbar.SelectedItems)
                    {
                        selectedOutput.CruiseMode = CruiseModeToCopy.Clone() as ConstrainedPrimitiveType<CruiseMode>;
                    }
                }
            }
            else
            {
                CopyError2 error2 = new CopyError2();
                error2.ShowDialog();
            }
        }

        #endregion

        #region Deselect All Command

        private void DeselectAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _deselectAllCanExecute;
            e.Handled = true;
        }

        private void DeselectAllCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _deselectAllCanExecute;
        }

        /// <summary>
        /// Clears every list's selection; the imported lightbar is cleared through its own
        /// ClearSelectedItems method rather than its SelectedItems collection.
        /// </summary>
        private void DeselectAllCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            lbHighCurrentOutputs.SelectedItems.Clear();
            lbLedOutput17To32.SelectedItems.Clear();
            lbLedOutput1To16.SelectedItems.Clear();
            lbTAOutputs.SelectedItems.Clear();
            ImportedLightbar.ClearSelectedItems();
        }

        #endregion

        /// <summary>
        /// Used by the Checked and Unchecked handlers: when the event came from a toggle button
        /// bound to a CoreOutput, checking makes that output's cruise mode active and unchecking
        /// sets it to null.
        /// </summary>
        private void AssignActiveConstraintItemFromLightbarControl(RoutedEventArgs e)
        {
            ToggleButton toggleButton = e.OriginalSource as ToggleButton;
            if (toggleButton != null)
            {
                CoreOutput coreOutput = toggleButton.DataContext as CoreOutput;
                if (coreOutput != null)
                {
                    ActiveConstrainedItem = toggleButton.IsChecked.Value ? coreOutput.CruiseMode : null;
                }
            }

            // Marked handled for every source, so these toggle events stop bubbling at this window
            // even when they were ignored.
            e.Handled = true;
        }

        /// <summary>
        /// Do Nothing also clears the children of the cruise mode's constraint before setting the
        /// mode, whereas On and Off keep existing constraints.
        /// </summary>
        private void btnDoNothing_Click(object sender, RoutedEventArgs e)
        {
            foreach (CoreOutput lightBarElement in lbLedOutput1To16.SelectedItems)
            {
                lightBarElement.CruiseMode.Constraint.Children.Clear();
                lightBarElement.CruiseMode.Property = CruiseMode.DoNothing;
            }
            foreach (CoreOutput lightBarElement in lbLedOutput17To32.SelectedItems)
            {
                lightBarElement.CruiseMode.Constraint.Children.Clear();
                lightBarElement.CruiseMode.Property = CruiseMode.DoNothing;
            }
            foreach (CoreOutput lightBarElement in lbTAOutputs.SelectedItems)
            {
                lightBarElement.CruiseMode.Constraint.Children.Clear();
                lightBarElement.CruiseMode.Property = CruiseMode.DoNothing;
            }
            foreach (CoreOutput lightBarElement in lbHighCurrentOutputs.SelectedItems)
            {
                lightBarElement.CruiseMode.Constraint.Children.Clear();
                lightBarElement.CruiseMode.Property = CruiseMode.DoNothing;
            }
            foreach (CoreOutput lightBarElement in ImportedLightbar.SelectedItems)
            {
                lightBarElement.CruiseMode.Constraint.Children.Clear();
                lightBarElement.CruiseMode.Property = CruiseMode.DoNothing;
            }
        }

        private void btnSetOff_Click(object sender, RoutedEventArgs e)
        {
            foreach (CoreOutput lightBarElement in lbLedOutput1To16.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.OFF;
            }
            foreach (CoreOutput lightBarElement in lbLedOutput17To32.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.OFF;
            }
            foreach (CoreOutput lightBarElement in lbTAOutputs.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.OFF;
            }
            foreach (CoreOutput lightBarElement in lbHighCurrentOutputs.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.OFF;
            }
            foreach (CoreOutput lightBarElement in ImportedLightbar.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.OFF;
            }
        }

        private void btnSetOn_Click(object sender, RoutedEventArgs e)
        {
            foreach (CoreOutput lightBarElement in lbLedOutput1To16.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.ON;
            }
            foreach (CoreOutput lightBarElement in lbLedOutput17To32.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.ON;
            }
            foreach (CoreOutput lightBarElement in lbTAOutputs.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.ON;
            }
            foreach (CoreOutput lightBarElement in lbHighCurrentOutputs.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.ON;
            }
            foreach (CoreOutput lightBarElement in ImportedLightbar.SelectedItems)
            {
                lightBarElement.CruiseMode.Property = CruiseMode.ON;
            }
        }

        /// <summary>
        /// Hiding keeps the window and its state so it can be shown again, which a closed window
        /// cannot be; only the imported lightbar selection is cleared first.
        /// </summary>
        private void btnSetCruiseOK_Click(object sender, RoutedEventArgs e)
        {
            ImportedLightbar.ClearSelectedItems();
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shared by the output lists; SelectionChanged also bubbles up from nested selectors, so
        /// only events whose original source is a ListBox are used.
        /// </summary>
        private void lbOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = e.OriginalSource as ListBox;
            if (listBox != null)
            {
                // The last entry of SelectedItems supplies the active mode; an emptied selection
                // sets it to null.
                ActiveConstrainedItem = (listBox.SelectedItems.Count > 0)
                                            ? (listBox.SelectedItems[listBox.SelectedItems.Count - 1] as CoreOutput).CruiseMode
                                            : null;
            }
        }

        private void Window_Checked(object sender, RoutedEventArgs e)
        {
            AssignActiveConstraintItemFromLightbarControl(e);
        }

        /// <summary>
        /// Lets the popup be dragged by pressing the left button anywhere that does not handle the
        /// press itself.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_Unchecked(object sender, RoutedEventArgs e)
        {
            AssignActiveConstraintItemFromLightbarControl(e);
        }
    }
}
