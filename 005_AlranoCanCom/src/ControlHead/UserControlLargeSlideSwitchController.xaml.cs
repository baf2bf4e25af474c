/*
 * Code-behind for a WPF control that exposes a bindable InputHost and can clear its control head
 * inputs. UncheckAllInputs walks gridBtns and sets IsChecked to false on each checked
 * UserControlControlHeadInput.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.ControlHead
{
    /// <summary>
    /// Interaction logic for UserControlLargeSlideSwitchController.xaml
    /// </summary>
    public partial class UserControlLargeSlideSwitchController
    {
        public static readonly DependencyProperty InputHostProperty =
            DependencyProperty.Register("InputHost", typeof(InputHost),
            typeof(UserControlLargeSlideSwitchController));

        public InputHost InputHost
        {
            get { return (InputHost)GetValue(InputHostProperty); }
            set { SetValue(InputHostProperty, value); }
        }

        public UserControlLargeSlideSwitchController()
        {
            InitializeComponent();
        }

        #region Methods

        public void UncheckAllInputs()
        {
            foreach (Control control in gridBtns.Children)
            {
                // Exact type match skips other children, even subclasses, yet the foreach cast
                // requires every child of gridBtns to be a Control.
                if (control.GetType() != typeof(UserControlControlHeadInput)) continue;

                if ((control as UserControlControlHeadInput).IsChecked == true)
                {
                    (control as UserControlControlHeadInput).IsChecked = false;
                }
            }
        }

        #endregion
    }
}
