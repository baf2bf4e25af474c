/*
 * A WPF user control that edits the constraint tree of the item bound to ActiveConstrainedItem.
 * Add appends a new CoreConstraint to that item's root constraint. Up, Down and Remove act on the
 * constraint selected in treeviewConstraints.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrano.CanCom.Constraint
{
	/// <summary>
	/// Interaction logic for ConstraintsPage.xaml
	/// </summary>
	public partial class ConstraintsPage : UserControl
	{
		public static readonly DependencyProperty ActiveConstrainedItemProperty =
			DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(ConstraintsPage));

		public IConstrained ActiveConstrainedItem {
			get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
			set { SetValue(ActiveConstrainedItemProperty, value); }
		}

		public ConstraintsPage()
		{
			InitializeComponent();
		}

		private void AddNewBtn_Click(object sender, RoutedEventArgs e)
		{
			// The new constraint's Parent is the same root it is added to. With no bound item the
			// click does nothing.
			if (ActiveConstrainedItem != null) {
				ActiveConstrainedItem.Constraint.Add(new CoreConstraint() { Parent = ActiveConstrainedItem.Constraint });
			}
		}

		private void btnDown_Click(object sender, RoutedEventArgs e)
		{
			// No selection, or a selected item that isn't an IConstraint, is ignored. The same
			// check guards the Up and Remove handlers.
			IConstraint cons = treeviewConstraints.SelectedItem as IConstraint;

			if (cons != null) {
				cons.MoveDown();
			}
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			IConstraint cons = treeviewConstraints.SelectedItem as IConstraint;

			if (cons != null) {
				cons.Remove();
			}
		}

		private void btnUp_Click(object sender, RoutedEventArgs e)
		{
			IConstraint cons = treeviewConstraints.SelectedItem as IConstraint;

			if (cons != null) {
				cons.MoveUp();
			}
		}
	}
}
