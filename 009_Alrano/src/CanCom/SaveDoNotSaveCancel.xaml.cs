using System.Windows;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom
{
    /// <summary>
    /// Asks whether to save the configuration: Result is Yes, No or Cancel (also when the window
    /// is closed without a choice).
    /// </summary>
    public partial class SaveDoNotSaveCancel : Window
    {
        public SaveDoNotSaveCancel()
        {
            InitializeComponent();
            Result = WindowResult.Cancel;
        }

        public WindowResult Result { get; private set; }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Result = WindowResult.Yes;
            Close();
        }

        private void btnDoNotSave_Click(object sender, RoutedEventArgs e)
        {
            Result = WindowResult.No;
            Close();
        }
    }
}
