/*
 * A draggable WPF window that edits the PowerMode of outputs selected across five lists:
 * lbLedOutput1To16, lbLedOutput17To32, lbHighCurrentOutputs, lbTAOutputs and ImportedLightbar.
 * Buttons set PowerMode.Property on every selected output to On, to Off, or to 0 with its
 * constraint children cleared. Ctrl+C copies the PowerMode of exactly one selected output into
 * PowerModeToCopy, Ctrl+V pastes a clone of it onto each selected output, and Ctrl+D clears all
 * selections. Paste therefore depends on a successful copy first, and each rejected copy or paste
 * opens the CopyError1, CopyError2 or PasteError window. Selection changes and toggle-button
 * checks publish the PowerMode being edited through ActiveConstrainedItem, and OK hides the window
 * instead of closing it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Input;
using Alrano.CanCom.Output;
using Alrano.CanCom.Output.Enums;

namespace Alrano.CanCom.Hardware
{
    /// <summary>
    /// Interaction logic for SetPower.xaml
    /// </summary>
    public partial class SetPower : Window
    {
        #region Properties

        /// <summary>
        /// Dependency property holding the PowerMode currently being edited; list selection changes
        /// and lightbar toggle checks set it, and it is null when nothing is active.
        /// </summary>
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

        public Thickness LightbarMargin
        {
            get { return (Thickness)GetValue(LightbarMarginProperty); }
            set { SetValue(LightbarMarginProperty, value); }
        }

        /// <summary>
        /// Holds the copied output's own PowerMode object, not a clone, so edits made to that
        /// output before pasting change what gets pasted; null means there is nothing to paste.
        /// </summary>
        public ConstrainedPrimitiveType<PowerMode> PowerModeToCopy { get; set; }

        /// <summary>
        /// Total selection across all five lists; for example, two outputs in lbLedOutput1To16 plus
        /// one in lbTAOutputs gives 3, which copy rejects but paste accepts.
        /// </summary>
        public int SelectedItemsCount
        {
            get
            {
                return lbLedOutput1To16.SelectedItems.Count
                     + lbLedOutput17To32.SelectedItems.Count
                     + lbHighCurrentOutputs.SelectedItems.Count
                     + lbTAOutputs.SelectedItems.Count
                     + ImportedLightbar.SelectedItems.Count;
            }
        }

        #endregion Properties

        /// <summary>
        /// Each flag starts as true and is the value its matching CanExecute handler reports, so
        /// the command stays enabled for as long as the flag is true.
        /// </summary>
        private bool _copyCanExecute = true;
        /// <summary>
        /// The commands are static and shared by every SetPower instance; each instance attaches
        /// its own handlers and key bindings in the constructor.
        /// </summary>
        public static RoutedCommand CopyCommand = new RoutedCommand();
        private bool _deselectAllCanExecute = true;
        public static RoutedCommand DeselectAllCommand = new RoutedCommand();
        private bool _pasteCanExecute = true;
        public static RoutedCommand PasteCommand = new RoutedCommand();
        /// <summary>
        /// Registering these as dependency properties lets WPF bindings read them and be notified
        /// when they change.
        /// </summary>
        public static readonly DependencyProperty ActiveConstrainedItemProperty = DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(SetPower));
        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(SetPower));
        public static readonly DependencyProperty LightbarMarginProperty = DependencyProperty.Register("LightbarMargin", typeof(Thickness), typeof(SetPower));
        #region Constructor

        public SetPower()
        {
            InitializeComponent();

            // Starting with nothing copied means Ctrl+V before any Ctrl+C shows CopyError2.
            PowerModeToCopy = null;

            // Each command is wired twice: a CommandBinding supplies its Execute and CanExecute
            // handlers, and an InputBinding maps Ctrl+C, Ctrl+V or Ctrl+D to it while the window
            // has focus.
            var copyCB = new CommandBinding(CopyCommand, CopyCommandExecute, CopyCommandCanExecute);
            CommandBindings.Add(copyCB);
            var copyIG = new KeyGesture(Key.C, ModifierKeys.Control);
            var copyIB = new InputBinding(CopyCommand, copyIG);
            InputBindings.Add(copyIB);

            var pasteCB = new CommandBinding(PasteCommand, PasteCommandExecute, PasteCommandCanExecute);
            CommandBindings.Add(pasteCB);
            var pasteIG = new KeyGesture(Key.V, ModifierKeys.Control);
            var pasteIB = new InputBinding(PasteCommand, pasteIG);
            InputBindings.Add(pasteIB);

            // Unlike the copy and paste bindings, this CanExecute handler also marks the query
            // handled.
            var deselectAllCB = new CommandBinding(DeselectAllCommand, DeselectAllCommandExecute, DeselectAllCanExecute);
            CommandBindings.Add(deselectAllCB);
            var deselectAllKG = new KeyGesture(Key.D, ModifierKeys.Control);
            var deselectIB = new InputBinding(DeselectAllCommand, deselectAllKG);
            InputBindings.Add(deselectIB);
        }

        #endregion Constructor

        #region Methods
        #region Private

        /// <summary>
        /// Serves both Checked and Unchecked events: a checked toggle button makes its CoreOutput's
        /// PowerMode the active item, and an unchecked one clears the active item to null.
        /// </summary>
        private void AssignActiveConstraintItemFromLightbarControl(RoutedEventArgs e)
        {
            var button = e.OriginalSource as ToggleButton;

            if (button != null)
            {
                var output = button.DataContext as CoreOutput;

                if (output != null)
                {
                    ActiveConstrainedItem = (button.IsChecked.Value == true) ? output.PowerMode : null;
                }
            }

            // The event is marked handled even when its source was not a toggle button bound to a
            // CoreOutput.
            e.Handled = true;
        }

        #endregion Private
        #region Public

        /// <summary>
        /// Gives the same result as CopyCommandCanExecute but also marks the query handled.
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

        private void CopyCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Cleared first so that a rejected copy leaves nothing pasteable, rather than keeping
            // the previous copy.
            PowerModeToCopy = null;

            // Copy needs exactly one selected output across all lists: two or more selections show
            // CopyError1, and none shows CopyError2.
            if (SelectedItemsCount > 1)
            {
                var form = new CopyError1();
                form.ShowDialog();
            }
            else if (SelectedItemsCount < 1)
            {
                var form = new CopyError2();
                form.ShowDialog();
            }
            else
            {
                // With the total at one, exactly one list holds the selection, so the order of
                // these checks does not change the result.
                if (lbLedOutput1To16.SelectedItems.Count == 1)
                    PowerModeToCopy = (lbLedOutput1To16.SelectedItem as CoreOutput).PowerMode;
                else if (lbLedOutput17To32.SelectedItems.Count == 1)
                    PowerModeToCopy = (lbLedOutput17To32.SelectedItem as CoreOutput).PowerMode;
                else if (lbTAOutputs.SelectedItems.Count == 1)
                    PowerModeToCopy = (lbTAOutputs.SelectedItem as CoreOutput).PowerMode;
                else if (lbHighCurrentOutputs.SelectedItems.Count == 1)
                    PowerModeToCopy = (lbHighCurrentOutputs.SelectedItem as CoreOutput).PowerMode;
                else if (ImportedLightbar.SelectedItems.Count == 1)
                    PowerModeToCopy = ((CoreOutput)ImportedLightbar.SelectedItems[0]).PowerMode;
            }
        }

        private void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _pasteCanExecute;
            e.Handled = true;
        }

        private void PasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _pasteCanExecute;
        }

        private void PasteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {

            PasteError pe;
            CopyError2 ce;

            // Paste needs a prior successful copy and at least one target, with no upper limit on
            // the number of targets.
            if (PowerModeToCopy != null)
            {
                if (SelectedItemsCount < 1)
                {
                    pe = new PasteError();
                    pe.ShowDialog();
                }
                else
                {
                    // Each target gets the result of a separate Clone call rather than the shared
                    // PowerModeToCopy reference.
                    foreach (CoreOutput output in lbLedOutput1To16.SelectedItems)
                    {
                        output.PowerMode = PowerModeToCopy.Clone() as ConstrainedPrimitiveType<PowerMode>;
                    }

                    foreach (CoreOutput output in lbLedOutput17To32.SelectedItems)
                    {
                        output.PowerMode = PowerModeToCopy.Clone() as ConstrainedPrimitiveType<PowerMode>;
                    }

                    foreach (CoreOutput output in lbHighCurrentOutputs.SelectedItems)
                    {
                        output.PowerMode = PowerModeToCopy.Clone() as ConstrainedPrimitiveType<PowerMode>;
                    }

                    foreach (CoreOutput output in lbTAOutputs.SelectedItems)
                    {
                        output.PowerMode = PowerModeToCopy.Clone() as ConstrainedPrimitiveType<PowerMode>;
                    }

                    foreach (ImportLightbarOutput output in ImportedLightbar.SelectedItems)
                    {
                        output.PowerMode = PowerModeToCopy.Clone() as ConstrainedPrimitiveType<PowerMode>;
                    }
                }
            }
            else
            {
                ce = new CopyError2();
                ce.ShowDialog();
            }
        }

        /// <summary>
        /// Bound as DeselectAllCommand's CanExecute handler; setting Handled stops the query from
        /// routing further.
        /// </summary>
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
        /// ImportedLightbar clears its selection through its own ClearSelectedItems method rather
        /// than through SelectedItems.Clear().
        /// </summary>
        private void DeselectAllCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            lbHighCurrentOutputs.SelectedItems.Clear();
            lbLedOutput17To32.SelectedItems.Clear();
            lbLedOutput1To16.SelectedItems.Clear();
            lbTAOutputs.SelectedItems.Clear();
            ImportedLightbar.ClearSelectedItems();
        }


        /// <summary>
        /// Resets each selected output in every list by removing all children of its PowerMode
        /// constraint and setting Property to the PowerMode value 0.
        /// </summary>
        private void btnDoNothing_Click(object sender, RoutedEventArgs e)
        {
            foreach (CoreOutput output in lbLedOutput1To16.SelectedItems)
            {
                output.PowerMode.Constraint.Children.Clear();
                output.PowerMode.Property = 0;
            }

            foreach (CoreOutput output in lbLedOutput17To32.SelectedItems)
            {

                output.PowerMode.Constraint.Children.Clear();
                output.PowerMode.Property = 0;
            }

            foreach (CoreOutput output in lbTAOutputs.SelectedItems)
            {
                output.PowerMode.Constraint.Children.Clear();
                output.PowerMode.Property = 0;
            }

            foreach (CoreOutput output in lbHighCurrentOutputs.SelectedItems)
            {
                output.PowerMode.Constraint.Children.Clear();
                output.PowerMode.Property = 0;
            }
            foreach (CoreOutput output in ImportedLightbar.SelectedItems)
            {
                output.PowerMode.Constraint.Children.Clear();
                output.PowerMode.Property = 0;
            }
        }

        /// <summary>
        /// Changes only Property, to PowerMode.Off; unlike btnDoNothing_Click, it keeps the
        /// constraint children.
        /// </summary>
        private void btnSetOff_Click(object sender, RoutedEventArgs e)
        {
            foreach (CoreOutput output in lbLedOutput1To16.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.Off;
            }

            foreach (CoreOutput output in lbLedOutput17To32.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.Off;
            }

            foreach (CoreOutput output in lbTAOutputs.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.Off;
            }

            foreach (CoreOutput output in lbHighCurrentOutputs.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.Off;
            }
            foreach (CoreOutput output in ImportedLightbar.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.Off;
            }
        }

        /// <summary>
        /// Works like btnSetOff_Click but sets PowerMode.On on every selected output.
        /// </summary>
        private void btnSetOn_Click(object sender, RoutedEventArgs e)
        {
            foreach (CoreOutput output in lbLedOutput1To16.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.On;
            }

            foreach (CoreOutput output in lbLedOutput17To32.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.On;
            }

            foreach (CoreOutput output in lbTAOutputs.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.On;
            }

            foreach (CoreOutput output in lbHighCurrentOutputs.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.On;
            }
            foreach (CoreOutput output in ImportedLightbar.SelectedItems)
            {
                output.PowerMode.Property = PowerMode.On;
            }
        }

        private void btnSetPowerOK_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selected items, because this control does not
            // trigger an event when clicking on items already in the list.
            ImportedLightbar.ClearSelectedItems();
            // Hiding rather than closing keeps this instance, together with its copied PowerMode
            // and the other lists' selections, for the next time it is shown.
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Publishes the PowerMode of the last entry in the changed list's SelectedItems, or null
        /// once that list has no selection; only the list that raised the change is read, so
        /// selections in the other lists do not affect the result.
        /// </summary>
        private void lbOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var toggleButton = e.OriginalSource as ListBox;

            if (toggleButton != null)
            {
                ActiveConstrainedItem = toggleButton.SelectedItems.Count > 0 ? (toggleButton.SelectedItems[toggleButton.SelectedItems.Count - 1] as CoreOutput).PowerMode : null;
            }
        }

        /// <summary>
        /// Checked and Unchecked both go to the same helper, which reads IsChecked to tell them
        /// apart.
        /// </summary>
        private void Window_Checked(object sender, RoutedEventArgs e)
        {
            AssignActiveConstraintItemFromLightbarControl(e);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the window be moved by pressing the left button anywhere that does not
            // already handle the press.
            this.DragMove();
        }

        private void Window_Unchecked(object sender, RoutedEventArgs e)
        {
            AssignActiveConstraintItemFromLightbarControl(e);
        }


        #endregion Public
        #endregion Methods

    }
}
