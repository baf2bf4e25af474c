/*
 * User control that reports interaction through one bubbling routed event, InputControlChecked.
 * The event is raised both when the state selection changes and when the radio button is checked,
 * so a parent can handle every such control in one place. IsChecked (default false) and
 * InputAction are dependency properties so they can be bound from XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Alrano.CanCom.Output;

namespace Alrano.CanCom.Input
{
    /// <summary>
    /// Interaction logic for InputControl.xaml
    /// </summary>
    public partial class InputControl : UserControl
    {
        /// <summary>
        /// Bubble routing lets any ancestor in the visual tree handle the event without subscribing
        /// to each control.
        /// </summary>
        public static readonly RoutedEvent InputControlCheckedEvent =
      EventManager.RegisterRoutedEvent("InputControlChecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InputControl));


        // Provide CLR accessors for the event
        public event RoutedEventHandler InputControlChecked
        {
            add { AddHandler(InputControlCheckedEvent, value); }
            remove { RemoveHandler(InputControlCheckedEvent, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(InputControlIsChecked); }
            set { SetValue(InputControlIsChecked, value); }
        }
        /// <summary>
        /// It is registered under the name IsChecked, so bindings use that name while code refers
        /// to the field InputControlIsChecked.
        /// </summary>
        public static readonly DependencyProperty InputControlIsChecked =
        DependencyProperty.Register("IsChecked", typeof(bool), typeof(InputControl), new PropertyMetadata(false));

        public InputInteraction InputAction
        {
            get { return (InputInteraction)GetValue(InputActionProperty); }
            set { SetValue(InputActionProperty, value); }
        }

        public static readonly DependencyProperty InputActionProperty =
          DependencyProperty.Register("InputAction", typeof(InputInteraction), typeof(InputControl));


        public InputControl()
        {
            InitializeComponent();
        }

        private void cbState_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(InputControlCheckedEvent));
        }

        private void rbChecked(object sender, RoutedEventArgs e)
        {
            // radioButtonHost is checked before the event is raised, so handlers already see it
            // checked.
            radioButtonHost.IsChecked = true;
            this.RaiseEvent(new RoutedEventArgs(InputControlCheckedEvent));
        }
    }
}
