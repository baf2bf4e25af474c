/*
 * Window code that builds its XAML layout, centers itself through CenterOnCorrectScreen and closes
 * when OK is clicked.
 */
using System.Windows;
using Alrano.Infrastructure;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for MaxToneCount.xaml
    /// </summary>
    public partial class MaxToneCount : Window
    {
        public MaxToneCount()
        {
            InitializeComponent();
            CenterOnCorrectScreen.CenterOnWindow(this);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
