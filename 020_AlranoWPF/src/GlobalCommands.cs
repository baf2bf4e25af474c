using System.Windows.Input;

namespace Alrano.WPF
{
    /// <summary>
    /// Commands of the configurators' menus; each shell window binds its own handlers.
    /// </summary>
    public static class GlobalCommands
    {
        /// <summary>
        /// A RoutedUICommand only routes. Without a CommandBinding in the focused element's tree,
        /// CanExecute is false and a bound menu item stays disabled.
        /// </summary>
        public static readonly RoutedUICommand AboutCommand = new RoutedUICommand("About", "About", typeof(GlobalCommands));

        public static readonly RoutedUICommand ChangeThemeCommand = new RoutedUICommand("Change Theme", "ChangeTheme", typeof(GlobalCommands));

        public static readonly RoutedUICommand ChangeThemeCheckBoxCommand = new RoutedUICommand("Change Theme Check Box", "ChangeThemeCheckBox", typeof(GlobalCommands));

        public static readonly RoutedUICommand ExtractConfigurationCommand = new RoutedUICommand("Extract Configuration", "ExtractConfiguration", typeof(GlobalCommands));

        public static readonly RoutedUICommand TransferConfigurationCommand = new RoutedUICommand("Transfer Configuration", "TransferConfiguration", typeof(GlobalCommands));
    }
}
