/*
 * Code-behind for a WPF control with bindable InputHost and SixSlideIsEnlarged properties;
 * UncheckAllInputs clears every checked UserControlControlHeadInput in gridBtns, as the large
 * slide switch controller does.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.ControlHead
{
    /// <summary>
    /// Interaction logic for UserControlSixButtonSlideSwitchController.xaml
    /// </summary>
    public partial class UserControlSixButtonSlideSwitchController
    {
        public static readonly DependencyProperty InputHostProperty =
            DependencyProperty.Register("InputHost", typeof(InputHost),
            typeof(UserControlSixButtonSlideSwitchController));

        /// <summary>
        /// Bindings and styles set the value through the dependency property, not this wrapper, so
        /// logic added to these accessors would be bypassed.
        /// </summary>
        public InputHost InputHost
        {
            get { return (InputHost)GetValue(InputHostProperty); }
            set { SetValue(InputHostProperty, value); }
        }

        /// <summary>
        /// Backed by SixSlideIsEnlargedProperty; registered without metadata, it reads false until
        /// set or bound.
        /// </summary>
        public bool SixSlideIsEnlarged
        {
            get { return (bool)GetValue(SixSlideIsEnlargedProperty); }
            set { SetValue(SixSlideIsEnlargedProperty, value); }
        }

        public static readonly DependencyProperty SixSlideIsEnlargedProperty =
            DependencyProperty.Register("SixSlideIsEnlarged", typeof(bool),
            typeof(UserControlSixButtonSlideSwitchController));

        public UserControlSixButtonSlideSwitchController()
        {
            InitializeComponent();
        }
        #region Methods

        public void UncheckAllInputs()
        {
            foreach (Control control in gridBtns.Children)
            {
                // Only exact UserControlControlHeadInput children are touched; every child must
                // still be a Control or the foreach cast throws.
                if(control.GetType() != typeof(UserControlControlHeadInput))continue;

                if ((control as UserControlControlHeadInput).IsChecked == true)
                {
                    (control as UserControlControlHeadInput).IsChecked = false;
                }
            }
        }

        #endregion

    }
}
