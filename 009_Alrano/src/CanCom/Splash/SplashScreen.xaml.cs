using System.Windows;

namespace Alrano.CanCom.Splash
{
    /// <summary>
    /// Splash screen class that displays when application is loading
    /// </summary>
    public partial class SplashScreen : Window
    {
        /// <summary>
        /// Splash screen constructor
        /// </summary>
        public SplashScreen()
        {
            // Loads the window layout from the XAML. The class adds no behaviour of its own.
            InitializeComponent();
        }
    }
}
