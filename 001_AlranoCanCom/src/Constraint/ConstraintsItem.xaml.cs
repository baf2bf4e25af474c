/*
 * Code-behind for a user control that exposes a bindable IsChecked flag, default false, and shows
 * or hides a darker overlay rectangle when its button is clicked or unchecked. The two handlers
 * switch only the overlay and never read or write IsChecked.
 */
#region USING DIRECTIVES

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Alrano.CanCom.Constraint
{
    /// <summary>
    ///     Interaction logic for ConstraintsItem.xaml
    /// </summary>
    public partial class ConstraintsItem : UserControl
    {
        public static readonly DependencyProperty ConstraintsItemIsChecked =
            DependencyProperty.Register("IsChecked",
                typeof (bool), typeof (ConstraintsItem), new PropertyMetadata(false));

        public bool IsChecked
        {
            get { return (bool) GetValue(ConstraintsItemIsChecked); }
            set { SetValue(ConstraintsItemIsChecked, value); }
        }

        public ConstraintsItem()
        {
            InitializeComponent();
        }

        private void btnHandle_Click(object sender, RoutedEventArgs e)
        {
            if (rectCheckedDarker.Visibility != Visibility.Visible)
                rectCheckedDarker.Visibility = Visibility.Visible;
        }

        private void btnHandle_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the rectangle's layout space, unlike Collapsed, so the control does not
            // resize.
            rectCheckedDarker.Visibility = Visibility.Hidden;
        }
    }
}
