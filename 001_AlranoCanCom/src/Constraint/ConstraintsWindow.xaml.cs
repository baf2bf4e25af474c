/*
 * Hosts a constraints page and keeps that page's ActiveConstrainedItem in step with the window's
 * own property through a binding set up once in the constructor. The window can be dragged by its
 * background, and Done hides it instead of closing it.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrano.CanCom.Input;

namespace Alrano.CanCom.Constraint
{
    /// <summary>
    /// Interaction logic for ConstraintsWindow.xaml
    /// </summary>
    public partial class ConstraintsWindow : Window
    {
        private ConstraintsPage _constraintsPage;
        private ConstraintsItem _constraintsItem;

        #region ActiveConstrainedItem
        public static readonly DependencyProperty ActiveConstrainedItemProperty = DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(ConstraintsWindow));
        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }
        #endregion

        public ConstraintsWindow()
        {
            InitializeComponent();

            this._constraintsPage = new ConstraintsPage();
            this._constraintsItem = new ConstraintsItem();

            // Using the dependency property itself as the path, with the window as source, means
            // any value later assigned to the window's ActiveConstrainedItem reaches the page
            // without further code.
            Binding b = new Binding()
            {
                Source = this,
                Path = new PropertyPath(ActiveConstrainedItemProperty)
            };

            this._constraintsPage.SetBinding(ConstraintsPage.ActiveConstrainedItemProperty, b);

        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be down, which holds here because it runs from the
            // MouseLeftButtonDown handler; otherwise it throws InvalidOperationException.
            this.DragMove();
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // Hiding rather than closing keeps the window reusable, since a closed WPF window
            // cannot be shown again.
            this.Visibility = Visibility.Hidden;
        }

    }
}
