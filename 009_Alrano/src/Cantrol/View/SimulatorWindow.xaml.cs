using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.ViewModel;

namespace Alrano.Cantrol.View
{
    /// <summary>
    /// Simulates the active input's outputs (data context: SimulatorViewModel).
    /// </summary>
    public partial class SimulatorWindow : Window
    {
        public SimulatorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places the output or output group picked in a side list on the canvas, next to the ones already there
        /// (a place is a Left/Top other than 0,0).
        /// </summary>
        private void SideList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            var simulatorViewModel = DataContext as SimulatorViewModel;
            if (listBox?.SelectedItem == null || simulatorViewModel == null)
            {
                return;
            }

            var item = listBox.SelectedItem;
            var left = 10 + (simulatorViewModel.CanvasOutputItems.Count % 10) * 60;
            var top = 10 + (simulatorViewModel.CanvasOutputItems.Count / 10) * 80;
            if (item is IOutputViewModel output)
            {
                output.Left = left;
                output.Top = top;
            }
            else if (item is OutputCollectionContainerViewModel container)
            {
                container.Left = left;
                container.Top = top;
            }

            ((IList)listBox.ItemsSource).Remove(item);
            simulatorViewModel.CanvasOutputItems.Add(item);
        }
    }
}
