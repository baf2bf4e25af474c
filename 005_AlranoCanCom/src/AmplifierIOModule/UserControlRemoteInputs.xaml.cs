/*
 * Code-behind for a panel of radio buttons, InputSelecterBtns, that picks a remote input type.
 * When a button is clicked, the checked button's Tag string is published through the
 * SelectionTypeRemoteInput dependency property. Checked buttons turn black and unchecked ones turn
 * silver. InputHost is a bindable property that this code never reads, and UncheckAllInputs lets
 * outside code clear the selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.AmplifierIOModule
{
    /// <summary>
    /// Interaction logic for UserControlRemoteInputs.xaml
    /// </summary>
    public partial class UserControlRemoteInputs : UserControl
    {
        #region Public Constructors

        public UserControlRemoteInputs()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Fields

        public static readonly DependencyProperty InputHostProperty =
            DependencyProperty.Register("InputHost", typeof(InputHost), typeof(UserControlRemoteInputs));
        public static readonly DependencyProperty SelectionTypeRemoteInputProperty =
            DependencyProperty.Register("SelectionTypeRemoteInput", typeof(string), typeof(UserControlRemoteInputs));

        #endregion

        #region Public Properties

        public InputHost InputHost
        {
            get { return (InputHost)GetValue(InputHostProperty); }
            set { SetValue(InputHostProperty, value); }
        }

        public string SelectionTypeRemoteInput
        {
            get { return (string)GetValue(SelectionTypeRemoteInputProperty); }
            set { SetValue(SelectionTypeRemoteInputProperty, value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Scans every child rather than using sender, so whichever button is checked sets the
        /// selection; the foreach casts each child, so the panel must hold only RadioButtons.
        /// </summary>
        private void RemoteInput_Clicked(object sender, RoutedEventArgs e)
        {
            foreach (RadioButton btn in InputSelecterBtns.Children)
            {
                if (btn.IsChecked == true)
                {
                    // Tag must be non-null here; its string form becomes the bound selection
                    // value.
                    SelectionTypeRemoteInput = btn.Tag.ToString();
                    btn.Foreground = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// Greys out every button that is not checked, leaving the recolouring of the checked one
        /// to the Clicked handler.
        /// </summary>
        private void RemoteInput_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (RadioButton btn in InputSelecterBtns.Children)
            {
                if (btn.IsChecked == false)
                    btn.Foreground = Brushes.Silver;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Unlike the handlers, this checks each child's exact type, so non-RadioButton controls
        /// are skipped; SelectionTypeRemoteInput is not reset here and keeps its last value.
        /// </summary>
        public void UncheckAllInputs()
        {
            foreach(Control obj in (InputSelecterBtns.Children))
            {
                if(obj.GetType() == typeof(RadioButton))
                {
                    if((obj as RadioButton).IsChecked == true)
                        (obj as RadioButton).IsChecked = false;
                }
            }
        }
        #endregion
    }
}
