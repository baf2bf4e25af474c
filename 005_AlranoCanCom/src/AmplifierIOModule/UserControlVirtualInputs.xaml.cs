/*
 * Code-behind for a WPF control whose radio buttons in VirtualInputSelecterBtns pick a virtual
 * input type. Checking a button stores its Tag text in SelectionTypeVirtualInput and turns it
 * black, unchecking turns the unchecked buttons silver, and UncheckAllInputs clears the selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.AmplifierIOModule
{
    /// <summary>
    /// Interaction logic for UserControlVirtualInputs.xaml
    /// </summary>
    public partial class UserControlVirtualInputs
    {
        public static readonly DependencyProperty InputHostProperty =
            DependencyProperty.Register("InputHost", typeof(InputHost),
            typeof(UserControlVirtualInputs));

        public InputHost InputHost
        {
            get { return (InputHost)GetValue(InputHostProperty); }
            set { SetValue(InputHostProperty, value); }
        }

        public static readonly DependencyProperty SelectionTypeVirtualInputProperty =
            DependencyProperty.Register("SelectionTypeVirtualInput", typeof(string),
            typeof(UserControlRemoteInputs));

        /// <summary>
        /// Keeps the Tag text of the last checked button; neither unchecking nor UncheckAllInputs
        /// resets it.
        /// </summary>
        public string SelectionTypeVirtualInput
        {
            get { return (string)GetValue(SelectionTypeVirtualInputProperty); }
            set { SetValue(SelectionTypeVirtualInputProperty, value); }
        }
        

        public UserControlVirtualInputs()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scans all buttons instead of using sender; every child is cast to RadioButton, so the
        /// panel must hold only radio buttons, and each checked one needs a non-null Tag.
        /// </summary>
        private void VirtualInput_Checked(object sender, RoutedEventArgs e)
        {
            foreach (RadioButton rb in VirtualInputSelecterBtns.Children)
                {
                if (rb.IsChecked == true)
                    {
                    SelectionTypeVirtualInput = rb.Tag.ToString();
                    rb.Foreground = Brushes.Black;
                    }

                }
                }

        /// <summary>
        /// Recolours every unchecked button, not just the sender, so all non-selected buttons stay
        /// silver.
        /// </summary>
        private void VirtualInput_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (RadioButton rb in VirtualInputSelecterBtns.Children)
        {
                if (rb.IsChecked == false)
                {
                    rb.Foreground = Brushes.Silver;
        }

    }
        }

        public void UncheckAllInputs()
        {
            foreach (Control control in VirtualInputSelecterBtns.Children)
        {
                // The exact type check skips any child that is not a RadioButton, including types
                // derived from it, but every child must still be a Control for the foreach cast.
                if (control.GetType() != typeof(RadioButton)) continue;

                if ((control as RadioButton).IsChecked == true)
                {
                    (control as RadioButton).IsChecked = false;
                }
            }
        }
    }
}
