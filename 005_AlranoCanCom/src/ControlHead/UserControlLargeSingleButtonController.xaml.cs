/*
 * Code-behind for a control head view with one large button, exposing the bound input host as a
 * dependency property and letting callers clear every checked input button in its grid.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.ControlHead
{
    /// <summary>
    /// Interaction logic for UserControlLargeSingleButtonController.xaml
    /// </summary>
    public partial class UserControlLargeSingleButtonController : UserControl
    {
        public static readonly DependencyProperty InputHostProperty =
            DependencyProperty.Register("InputHost", typeof(InputHost), typeof(UserControlLargeSingleButtonController));

        public InputHost InputHost
        {
            get { return (InputHost)GetValue(InputHostProperty); }
            set { SetValue(InputHostProperty, value); }
        }

        public UserControlLargeSingleButtonController()
        {
            InitializeComponent();
        }

        public void UncheckAllInputs()
        {
            foreach (Control control in gridButtons.Children)
            {
                // Matches the exact type only, so subclasses are skipped, and compares IsChecked
                // to true because it is a nullable bool; only direct children of gridButtons are
                // visited.
                if (control.GetType() == typeof(UserControlControlHeadInput) && (control as UserControlControlHeadInput).IsChecked == true)
                {
                    (control as UserControlControlHeadInput).IsChecked = false;
                }
            }
        }
    }
}
