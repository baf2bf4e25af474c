/*
 * A WPF user control that exposes a bindable InputHost and can clear the checked state of the
 * input controls placed in its button grid.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.ControlHead
{
    /// <summary>
    /// Interaction logic for UserControlTripleButtonController.xaml
    /// </summary>
    public partial class UserControlTripleButtonController : UserControl
    {
        /// <summary>
        /// Registering InputHost as a dependency property lets XAML bind it and lets the property
        /// system store its value.
        /// </summary>
        public static readonly DependencyProperty InputHostProperty = DependencyProperty.Register(name: "InputHost", propertyType: typeof(InputHost), ownerType: typeof(UserControlTripleButtonController));

        public InputHost InputHost
        {
            get
            {
                return (InputHost)GetValue(InputHostProperty);
            }
            set
            {
                SetValue(InputHostProperty, value);
            }
        }

        public UserControlTripleButtonController()
        {
            this.InitializeComponent();
        }

        public void UncheckAllInputs()
        {
            // Only direct children of gridButtons are visited; nested controls are not.
            foreach (Control item in this.gridButtons.Children)
            {
                // The exact type comparison skips subclasses of UserControlControlHeadInput.
                if (item.GetType() == typeof(UserControlControlHeadInput))
                {
                    if ((item as UserControlControlHeadInput).IsChecked == true)
                    {
                        (item as UserControlControlHeadInput).IsChecked = false;
                    }
                }
            }
        }
    }
}
