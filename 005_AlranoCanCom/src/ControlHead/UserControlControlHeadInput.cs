/*
 * A radio-button-based control that stands for one control-head input, exposing the input it
 * represents and a corner radius as WPF dependency properties so templates and bindings can read
 * and set them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.ControlHead
{
    /// <summary>
    /// Interaction logic for UserControlControlHeadInput.xaml
    /// </summary>
    public partial class UserControlControlHeadInput : RadioButton
    {
        public CoreInput Input
        {
            get { return (CoreInput)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// The default CoreInput is created once, at registration, so every control whose Input is
        /// never set shares that same instance.
        /// </summary>
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register("Input", typeof(CoreInput), typeof(UserControlControlHeadInput), new UIPropertyMetadata(new CoreInput()));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(UserControlControlHeadInput), new UIPropertyMetadata(new CornerRadius()));

        public UserControlControlHeadInput()
        {
            InitializeComponent();
        }
    }
}
