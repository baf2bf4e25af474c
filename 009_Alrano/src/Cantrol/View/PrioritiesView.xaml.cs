/*
 * Handles the priorities page's up and down buttons by moving the selected item inside the view
 * model's PriorityItems collection and then redrawing the list from it.
 */
using System.Windows;
using System.Windows.Controls;
using Alrano.Cantrol.ViewModel;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// The priorities page: the selected input moves one place up or down, then the list is renumbered (DropCompleted).
    /// </summary>
    public partial class PrioritiesView : UserControl
    {
        public PrioritiesView()
        {
            InitializeComponent();
        }

        private void MoveUp_Click(object sender, RoutedEventArgs e)
        {
            Move(-1);
        }

        private void MoveDown_Click(object sender, RoutedEventArgs e)
        {
            Move(1);
        }

        /// <summary>
        /// Step is -1 for up and 1 for down; nothing happens without a PrioritiesViewModel or
        /// ItemToMove, or when the target falls outside the list, e.g. index 0 with step -1.
        /// </summary>
        private void Move(int step)
        {
            var viewModel = DataContext as PrioritiesViewModel;
            if (viewModel?.ItemToMove == null)
            {
                return;
            }

            var index = viewModel.PriorityItems.IndexOf(viewModel.ItemToMove);
            if (index + step < 0 || index + step >= viewModel.PriorityItems.Count)
            {
                return;
            }

            viewModel.PriorityItems.Move(index, index + step);
            viewModel.DropCompleted();
            PriorityList.Items.Refresh();
        }
    }
}
