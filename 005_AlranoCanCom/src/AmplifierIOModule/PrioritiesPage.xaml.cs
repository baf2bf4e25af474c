/*
 * Lets the user move the selected input up or down in priority order. It swaps Priority values
 * between that input and its neighbour, then refreshes the list's ListCollectionView. The click
 * handlers treat the list's selected index as a Priority value, so row n must show the input whose
 * Priority is n. The page also refreshes when the controller raises RefreshPrioritiesEvent; it
 * subscribes in the constructor, and Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Alrano.CanCom.Input;
using Alrano.CanCom.ControlHead;
using Alrano.CanCom.Output;
using Alrano.CanCom.State;

namespace Alrano.CanCom.AmplifierIOModule {
    /// <summary>
    /// Interaction logic for PrioritiesPage.xaml
    /// </summary>
    public partial class PrioritiesPage : IDisposable {
        public CoreController CurrentController {
            get { return (CoreController)GetValue(CurrentControllerProperty); }
            set { SetValue(CurrentControllerProperty, value); }
        }

        /// <summary>
        /// Registered as a dependency property so the controller can come through data binding; the
        /// click handlers read Inputs from it, so it must be set before a button is used.
        /// </summary>
        public static readonly DependencyProperty CurrentControllerProperty = DependencyProperty.Register("CurrentController", typeof(CoreController), typeof(PrioritiesPage));

        public PrioritiesPage() {
            InitializeComponent();
            // This subscription keeps the page reachable from the event's publisher until Dispose
            // removes it.
            CoreController.RefreshPrioritiesEvent += CoreController_RefreshPrioritiesEvent;
        }

        private void btnDown_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Needs a selection that is not the last row; with 5 items, index 4 does nothing.
            if (lbPrioritiesItems.SelectedIndex != -1 && lbPrioritiesItems.SelectedIndex < lbPrioritiesItems.Items.Count - 1) {
                IEnumerable<CoreInput> selectedPriorityInput = CurrentController.Inputs.Where(input => input.Priority == lbPrioritiesItems.SelectedIndex);
                IEnumerable<CoreInput> nextPriorityInput = CurrentController.Inputs.Where(input => input.Priority == lbPrioritiesItems.SelectedIndex + 1);
                // ElementAt(0) throws if no input has that Priority, so priorities must run
                // without gaps from 0; if several inputs share one, only the first is moved.
                Int32 selectedIndex = CurrentController.Inputs.IndexOf(selectedPriorityInput.ElementAt(0));
                Int32 nextIndex = CurrentController.Inputs.IndexOf(nextPriorityInput.ElementAt(0));
                if (selectedIndex != -1 && nextIndex != -1) {
                    // Example: selecting row 2 raises the input at Priority 2 to 3 and lowers the
                    // input at Priority 3 to 2, so they trade places while other inputs keep their
                    // values.
                    CurrentController.Inputs[selectedIndex].Priority += 1; ;
                    CurrentController.Inputs[nextIndex].Priority -= 1; ;
                    (lbPrioritiesItems.ItemsSource as ListCollectionView).Refresh();
                    // Keeps the selected row visible after the refresh.
                    lbPrioritiesItems.ScrollIntoView(lbPrioritiesItems.SelectedItem);
                }
            }
        }

        private void btnUp_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Row 0 has no previous item, so it is excluded.
            if (lbPrioritiesItems.SelectedIndex != -1 && lbPrioritiesItems.SelectedIndex > 0) {
                IEnumerable<CoreInput> selectedPriorityInput = CurrentController.Inputs.Where(input => input.Priority == lbPrioritiesItems.SelectedIndex);
                IEnumerable<CoreInput> previousPriorityInput = CurrentController.Inputs.Where(input => input.Priority == lbPrioritiesItems.SelectedIndex - 1);
                Int32 selectedIndex = CurrentController.Inputs.IndexOf(selectedPriorityInput.ElementAt(0));
                Int32 previousIndex = CurrentController.Inputs.IndexOf(previousPriorityInput.ElementAt(0));
                if (selectedIndex != -1 && previousIndex != -1) {
                    // Mirror of the down case: Priority 2 becomes 1 and Priority 1 becomes 2.
                    CurrentController.Inputs[selectedIndex].Priority -= 1; ;
                    CurrentController.Inputs[previousIndex].Priority += 1; ;
                    (lbPrioritiesItems.ItemsSource as ListCollectionView).Refresh();
                    lbPrioritiesItems.ScrollIntoView(lbPrioritiesItems.SelectedItem);
                }
            }
        }

        private void CoreController_RefreshPrioritiesEvent(object sender, EventArgs e) {
            // ItemsSource is null until the list is bound, and refreshing before then would fail.
            if (lbPrioritiesItems.ItemsSource != null) {
                (lbPrioritiesItems.ItemsSource as ListCollectionView).Refresh();
            }
        }

        #region Dispose Members
        /// <summary>
        /// Implements the Dispose() method to cleanup unmanaged resources.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases object references.
        /// </summary>
        /// <param name="disposing">Indicates if the dispose method is disposing.</param>
        protected virtual void Dispose(Boolean disposing) {
            if (disposing) {
                CoreController.RefreshPrioritiesEvent -= CoreController_RefreshPrioritiesEvent;
            }
        }
        #endregion Dispose Members
    }
}
