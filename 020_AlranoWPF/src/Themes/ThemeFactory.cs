using System;
using System.Windows;
using Alrano.CanCom.Themes;
using Alrano.Infrastructure;

namespace Alrano.WPF.Themes
{
    /// <summary>
    /// Gives the theme dictionary of a theme name (Alrano.Infrastructure's theme dictionaries).
    /// </summary>
    public static class ThemeFactory
    {
        /// <summary>
        /// BlueTheme, GreenTheme and LightTheme (any case) give their dictionaries; any other name
        /// gives the default theme.
        /// </summary>
        public static ResourceDictionary GetResourceDictionary(string themeName)
        {
            switch ((themeName ?? string.Empty).ToUpperInvariant())
            {
                case "BLUETHEME":
                    return new BlueThemeDictionary();
                case "GREENTHEME":
                    return new GreenThemeDictionary();
                case "LIGHTTHEME":
                    return new LightThemeDictionary();
                default:
                    return new DefaultThemeDictionary();
            }
        }
    }
}
