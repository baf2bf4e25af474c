/*
 * Hosts the head-input buttons in a grid, exposes the InputHost they work against as a dependency
 * property, and offers a way to clear the checked state of every such button at once.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.ControlHead
{
    /// <summary>
    /// Interaction logic for UserControlHhsController.xaml
    /// </summary>
    public partial class UserControlHhsController : System.Windows.Controls.UserControl
    {
        public static readonly DependencyProperty InputHostProperty = DependencyProperty.Register("InputHost", typeof(InputHost), typeof(UserControlHhsController));

        public InputHost InputHost
        {
            get { return (InputHost)GetValue(InputHostProperty); }
            set { SetValue(InputHostProperty, value); }
        }

        public UserControlHhsController()
        {
            InitializeComponent();
        }

        public void UncheckAllInputs()
        {
            // Only direct children of gridBtns are visited, and the explicit cast to Control means
            // every child must be a Control or the loop throws.
            foreach (Control control in gridBtns.Children)
            {
                // An exact type match, so subclasses of UserControlControlHeadInput are skipped.
                if (control.GetType() == typeof(UserControlControlHeadInput))
                {
                    // Only buttons that are checked are set to false; any other state is left
                    // untouched.
                    if ((control as UserControlControlHeadInput).IsChecked == true)
                    {
                        (control as UserControlControlHeadInput).IsChecked = false;
                    }
                }
            }
        }
    }
}
