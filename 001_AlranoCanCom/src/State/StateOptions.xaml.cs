/*
 * Lets the user duplicate and reorder-free edit the states of a bound input through a one-item
 * copy buffer. Copy stores a clone of the selected state in copyState, paste writes a clone of
 * that buffer over the selected state, and copy-to-new appends a clone to the end. Ctrl+C, Ctrl+V
 * and Ctrl+D raise routed commands whose handlers read the list selection in stateOrder. Closing
 * hides the window instead of closing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace Alrano.CanCom.State
{
	/// <summary>
	/// Interaction logic for StateOptions.xaml
	/// </summary>
	public partial class StateOptions : Window
    {
        #region <Data Members>

        #region <Dependency Properties>

        /// <summary>
        /// Holds the CoreInput whose States list the handlers read and replace; it must be set
        /// before copy, paste or copy-to-new runs, since those handlers use it directly.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(Alrano.CanCom.Input.CoreInput), typeof(StateOptions));

        #endregion

        #region <Commands>

        /// <summary>
        /// Copy Command
        /// </summary>
        public static RoutedCommand CopyCommand = new RoutedCommand();

        /// <summary>
        /// DeselectAll Command
        /// </summary>
        public static RoutedCommand DeselectAllCommand = new RoutedCommand();

        /// <summary>
        /// Paste Command
        /// </summary>
        public static RoutedCommand PasteCommand = new RoutedCommand();

        /// <summary>
        /// The CanExecute handlers report these flags; while a flag is true its command is enabled.
        /// </summary>
        private bool _copyCanExecute = true;

        private bool _deselectAllCanExecute = true;

        private bool _pasteCanExecute = true;

        #endregion
                
        /// <summary>
        /// Starts as a new CoreState, so paste or copy-to-new before any copy uses a clone of this
        /// default state.
        /// </summary>
        private CoreState copyState = new CoreState();
        #endregion

        #region <Constructors>

        public StateOptions()
        {
            InitializeComponent();

            // Copy command handlers
            CommandBinding commandBinding = new CommandBinding(CopyCommand, CopyCommandExecute, CopyCommandCanExecute);
            // Each command needs both steps: the CommandBinding routes the command to its
            // handlers, and the InputBinding lets the key gesture raise it.
            CommandBindings.Add(commandBinding);

            KeyGesture gesture = new KeyGesture(Key.C, ModifierKeys.Control);
            InputBinding binding = new InputBinding(CopyCommand, gesture);
            InputBindings.Add(binding);

            // Paste command handlers
            commandBinding = new CommandBinding(PasteCommand, PasteCommandExecute, PasteCommandCanExecute);
            CommandBindings.Add(commandBinding);

            gesture = new KeyGesture(Key.V, ModifierKeys.Control);
            binding = new InputBinding(PasteCommand, gesture);
            InputBindings.Add(binding);


            // DeselectAll command handlers
            commandBinding = new CommandBinding(DeselectAllCommand, DeselectAllCommandExecute, DeselectAllCanExecute);
            CommandBindings.Add(commandBinding);

            gesture = new KeyGesture(Key.D, ModifierKeys.Control);
            binding = new InputBinding(DeselectAllCommand, gesture);
            InputBindings.Add(binding);
        }

        #endregion

        #region <Properties>

        /// <summary>
        /// Gets or sets the ActiveInput
        /// </summary>
        public Alrano.CanCom.Input.CoreInput ActiveInput
        {
            get { return (Alrano.CanCom.Input.CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        #endregion

        #region <Event Handlers>

        /// <summary>
        /// Occurs when the mouse button is clicked on the Close button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCloseStateOptions_Click(object sender, RoutedEventArgs e)
        {
            // Hiding keeps the instance and its copy buffer for the next time it is shown.
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event handler that deals with moving the window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnCopyToNew_Click(object sender, RoutedEventArgs e)
        {
            // The new state goes at the end of States, after the existing entries.
            if (copyState != null)
                ActiveInput.States.Add(copyState.Clone() as CoreState);
        }

        /// <summary>
        /// Unlike CopyCommandCanExecute, this marks the event handled, which stops it routing
        /// further up the tree.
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
            // SelectedIndex is -1 when no row is selected, and a modal CopyError2 dialog is shown
            // instead. Otherwise the index is used to index States directly, so the list's order
            // must match States; selecting the third row (index 2) copies States[2].
            if (stateOrder.ListControl.SelectedIndex == -1)
            {
                CopyError2 errorWindow = new CopyError2();
                errorWindow.ShowDialog();
            }
            else
             copyState = ActiveInput.States[stateOrder.ListControl.SelectedIndex].Clone() as CoreState;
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
            if (copyState != null)
            {
                // Paste replaces the selected entry in place, so the count of States does not
                // change.
                if (stateOrder.ListControl.SelectedIndex == -1)
                {
                    CopyError2 errorWindow = new CopyError2();
                    errorWindow.ShowDialog();
                }
                else
                    ActiveInput.States[stateOrder.ListControl.SelectedIndex] = copyState.Clone() as CoreState;
            }
        }

        private void DeselectAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _deselectAllCanExecute;
            e.Handled = true;
        }

        private void DeselectAllCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _deselectAllCanExecute;
        }

        private void DeselectAllCommandExecute(Object sender, ExecutedRoutedEventArgs e)
        {
            // After this, copy and paste show the error dialog until a row is selected again.
            stateOrder.ListControl.SelectedIndex = -1;
        }


        #endregion

       
    }
}
