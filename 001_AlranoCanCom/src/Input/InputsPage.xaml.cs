using System.Windows;
using System.Windows.Controls;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Input.Enums;
using Alrano.Inputs.Enums;
using Alrano.Infrastructure;
using Alrano.Utilities.Enums;
using ListBox = System.Windows.Controls.ListBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Alrano.CanCom.Input
{
    /// <summary>
    /// Handles all input configuration.
    /// </summary>
    public partial class InputsPage : UserControl
    {
        /// <summary>
        /// Gets or sets the active constrained item.
        /// </summary>
        /// <value>
        /// The active constrained item.
        /// </value>
        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }

        public static readonly DependencyProperty ActiveConstrainedItemProperty =
            DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(InputsPage));

        public InputsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the InputControlChecked event of the inputControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void InputControl_InputControlChecked(object sender, RoutedEventArgs e)
        {
            var inputInteraction = listBoxInputInteractions.SelectedItem as InputInteraction;

            if (inputInteraction != null)
            {
                // Clearing the active item first means the reassignment below always changes the
                // dependency property, so bindings re-evaluate even when the same interaction
                // stays selected.
                ActiveConstrainedItem = null;

                // A disabled input keeps no constraints, so its constraint children are dropped
                // before it becomes active again.
                if (inputInteraction.InputAction == InputAction.Disabled)
                {
                    inputInteraction.Constraint.Children.Clear();
                }

                ActiveConstrainedItem = inputInteraction;
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ListBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void listBoxInputInteractions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sendingListBox = sender as ListBox;

            if (sendingListBox != null)
            {
                // Selections that do not implement IConstrained, or a cleared selection, leave the
                // current active item unchanged.
                var constrainedItem = sendingListBox.SelectedItem as IConstrained;

                if (constrainedItem != null)
                {
                    ActiveConstrainedItem = constrainedItem;
                }
            }
        }

        /// <summary>
        /// Handles the QuantityChanged event of the quantityControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void quantityControl_QuantityChanged(object sender, RoutedEventArgs e)
        {
            var sendingQuantityControl = sender as QuantityControl;

            // set the last quantityControl changed input interaction to the set state index.
            if (sendingQuantityControl != null)
            {
                // Selecting the quantity control's own interaction first makes sure the state
                // index below lands on the row that was edited, not on whatever row was selected
                // before.
                var inputInteraction = sendingQuantityControl.DataContext as InputInteraction;

                if (inputInteraction != null)
                {
                    listBoxInputInteractions.SelectedItem = inputInteraction;
                }

                // If the control had no interaction as its data context, the previously selected
                // interaction receives the quantity instead.
                var interaction = listBoxInputInteractions.SelectedItem as InputInteraction;
                if (interaction != null)
                    interaction.SetStateIndex = (int) sendingQuantityControl.Quantity;
            }
        }

        /// <summary>
        /// Handles the Checked event of the rbBtnPress control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void rbBtnPress_Checked(object sender, RoutedEventArgs e)
        {
            // The sender is assumed to be a ToggleButton; any other sender throws an
            // InvalidCastException here.
            var dataContext = ((System.Windows.Controls.Primitives.ToggleButton)sender).DataContext;

            if (dataContext != null)
            {
                listBoxInputInteractions.SelectedItem = dataContext;
            }
        }
    }
}
