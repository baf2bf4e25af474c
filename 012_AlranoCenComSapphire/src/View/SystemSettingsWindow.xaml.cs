/*
 * Code-behind for a dialog window that adds no behaviour of its own beyond setup and teardown. The
 * constructor hooks Loaded, which forces normal window state, and SourceInitialized, which passes
 * the window to the WindowSizing helper. Closing runs Dispose, which disposes the title bar found
 * in the window's template and detaches both handlers, and a flag makes any repeat call do
 * nothing.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using Directives

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Alrano.Infrastructure.Controls.AlranoWindow;
    using Alrano.WPF.Controls.AlranoWindow;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for SystemSettingsWindow.xaml
    /// </summary>
    public partial class SystemSettingsWindow : Window
    {
        bool disposed = false;

        #region Constructors

        public SystemSettingsWindow()
        {
            this.InitializeComponent();
            this.Loaded += SystemSettingsWindow_Loaded;
            this.SourceInitialized += SystemSettingsWindow_SourceInitialized;
        }

        #endregion Constructors

        #region Event Handlers

        private void SystemSettingsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Overrides any maximized or minimized state so the window opens at its normal size.
            this.WindowState = System.Windows.WindowState.Normal;
        }

        private void SystemSettingsWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Fires once the native window handle exists, before the window is first shown.
            WindowSizing.DialogWindowInitialized(this);
        }

        private void SystemSettingsWindow_Closed(object sender, EventArgs e)
        {
            this.Close();
            this.Dispose();
        }

        #endregion Event Handlers

        #region IDisposable Members

        public void Dispose()
        {
            #region Dispose

            Dispose(true);
            // After an explicit dispose no finalization is needed, so the runtime is told to skip
            // it.
            GC.SuppressFinalize(this);

            #endregion Dispose
        }

        protected virtual void Dispose(bool disposing)
        {
            #region Dispose

            if (!(this.disposed))
            {
                if (disposing)
                {
                    DialogTitleBar titleBar = (DialogTitleBar)this.Template.FindName("DialogTitleBar", this);
                    if (titleBar != null)
                    {
                        titleBar.Dispose();
                    }
                    this.Loaded -= SystemSettingsWindow_Loaded;
                    this.SourceInitialized -= SystemSettingsWindow_SourceInitialized;
                    string.Format(CultureInfo.InvariantCulture, "{0} ({1}) Disposed", this.GetType().Name, this.GetHashCode());
                }

                // Set even when disposing is false, so any second call skips both branches.
                this.disposed = true;
            }

            #endregion Dispose
        }

        #endregion IDisposable Members
    }
}
