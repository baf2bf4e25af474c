using System.Windows.Input;

namespace Alrano.CanCom
{
    /// <summary>
    /// Commands of the CanCom window that WPF does not provide; Window1 binds their handlers.
    /// </summary>
    public static class GlobalCommands
    {
        public static readonly RoutedUICommand NavigateNextOrBackCommand = new RoutedUICommand("Navigate Next Or Back", "NavigateNextOrBack", typeof(GlobalCommands));

        public static readonly RoutedUICommand PageChangedCommand = new RoutedUICommand("Page Changed", "PageChanged", typeof(GlobalCommands));

        public static readonly RoutedUICommand ThemeCommand = new RoutedUICommand("Theme", "Theme", typeof(GlobalCommands));
    }
}
