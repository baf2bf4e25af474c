using System.Windows;
using System.Windows.Controls;

namespace Alrano.WPF.Controls
{
    /// <summary>
    /// Shows an <see cref="AlranoDialogWindowViewModel"/>. A click runs the model's ButtonCommand
    /// with the clicked button, which sets WindowResult from the button's result, and closes.
    /// Closing any other way leaves WindowResult null.
    /// </summary>
    public partial class AlranoDialogWindowView : Window
    {
        private readonly AlranoDialogWindowViewModel _viewModel;

        public AlranoDialogWindowView(AlranoDialogWindowViewModel viewModel)
            : this(viewModel, null)
        {
        }

        public AlranoDialogWindowView(AlranoDialogWindowViewModel viewModel, Window owner)
        {
            InitializeComponent();
            _viewModel = viewModel;

            if (owner != null && owner != this && owner.IsLoaded)
            {
                Owner = owner;
            }
        }

        /// <summary>
        /// Callers fill the model after creating the view, so the buttons take their results and
        /// the bindings their values only now.
        /// </summary>
        private void AlranoDialogWindowView_Loaded(object sender, RoutedEventArgs e)
        {
            AttachedProperties.SetButtonResult(ButtonOne, _viewModel.ButtonOneResult);
            AttachedProperties.SetButtonResult(ButtonTwo, _viewModel.ButtonTwoResult);
            AttachedProperties.SetButtonResult(ButtonThree, _viewModel.ButtonThreeResult);
            DataContext = _viewModel;

            Button[] buttons = { ButtonOne, ButtonTwo, ButtonThree };
            if (_viewModel.DefaultButton >= 1 && _viewModel.DefaultButton <= buttons.Length)
            {
                buttons[_viewModel.DefaultButton - 1].IsDefault = true;
                buttons[_viewModel.DefaultButton - 1].Focus();
            }
        }

        private void DialogButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ButtonCommand.Execute(sender);
            Close();
        }
    }
}
