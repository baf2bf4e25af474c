/*
 * Shows the states of ActiveInput in a list box, with up and down buttons that move the selected
 * state one place within ActiveInput.States. The list box's selected index is passed straight to
 * States.Move, so the two match only while the list shows States in their stored order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.State
{
    /// <summary>
    /// Interaction logic for StateOrder.xaml
    /// </summary>
    public partial class StateOrder : UserControl
    {

        #region ActiveInput
        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(StateOrder));
        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }
        #endregion


        public StateOrder()
        {
            InitializeComponent();
        }

        public Selector ListControl
        {
            get { return this.listBoxStates; }
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = listBoxStates.SelectedIndex;
            // -1 means nothing is selected, and the last item cannot move down. With 3 items,
            // index 2 is left alone.
            if (selectedIndex != -1 && selectedIndex < listBoxStates.Items.Count - 1)
            {
                this.ActiveInput.States.Move(selectedIndex, selectedIndex + 1);
            }
            // This runs even when nothing moved, keeping the selection visible after the list
            // reorders.
            this.listBoxStates.ScrollIntoView(listBoxStates.SelectedItem);
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = listBoxStates.SelectedIndex;
            // Index 0 is already at the top, so only indexes from 1 up move.
            if (selectedIndex != -1 && selectedIndex > 0)
            {
                this.ActiveInput.States.Move(selectedIndex, selectedIndex - 1);
            }
            this.listBoxStates.ScrollIntoView(listBoxStates.SelectedItem);
        }
    }
}
