/*
 * Hosts the license agreement dialog, optionally showing a logo loaded from a URI. It restores the
 * normal window state on load and applies the shared dialog sizing once the window source is
 * initialized. Dispose disposes the template's title bar and detaches both handlers, guarded by a
 * flag so the cleanup runs at most once. EulaWindow_Closed calls Close and then Dispose.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;

using Alrano.Infrastructure.Controls.AlranoWindow;
using Alrano.WPF.Controls.AlranoWindow;

namespace Alrano.WPF.Views
{
    /// <summary>
    /// Interaction logic for EulaWindow.xaml
    /// </summary>
    public partial class EulaWindow : Window
    {
        #region Fields

        /// <summary>
        /// Set after the first Dispose(bool) run, so later calls do nothing.
        /// </summary>
        private bool disposed;

        #endregion // Fields

        #region Constructor

        public EulaWindow()
        {
            InitializeComponent();

            // Attached here because the logo constructor chains to this one, so both ways of
            // creating the window get the handlers.
            Loaded += EulaWindow_Loaded;
            SourceInitialized += new EventHandler(EulaWindow_SourceInitialized);
        }

        /// <summary>
        /// Shows the given logo above the agreement.
        /// </summary>
        public EulaWindow(Uri logo)
            : this()
        {
            // Runs after InitializeComponent through this(), so LogoImage exists; a null logo
            // makes the BitmapImage constructor throw ArgumentNullException.
            LogoImage.Source = new BitmapImage(logo);
        }

        #endregion // Constructor

        #region Event Handlers

        private void EulaWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces the normal state each time the window loads.
            WindowState = WindowState.Normal;
        }

        void EulaWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Applied at SourceInitialized, when the native window handle exists.
            WindowSizing.DialogWindowInitialized(this);         
        }

        private void EulaWindow_Closed(object sender, EventArgs e)
        {
            Close();
            Dispose();
        }

        #endregion // Event Handlers

        #region Disposal

        /// <summary>
        /// Releases the window's resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Standard dispose pattern: managed cleanup happens in Dispose(true), and the GC is
            // told no finalization is needed.
            GC.SuppressFinalize(this);
        }

        #endregion // Disposal

        #region Protected

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // remove bindings, destroy resources, etc
                    var titleBar = Template.FindName("DialogTitleBar", this) as DialogTitleBar;
                    // The as-cast gives null when no template part has that name or it is not a
                    // DialogTitleBar, and the disposal is then skipped.
                    if (titleBar != null) {titleBar.Dispose();}
                    Loaded -= EulaWindow_Loaded;
                    // Removal works because the new delegate compares equal to the one added in
                    // the constructor.
                    SourceInitialized -= new EventHandler(EulaWindow_SourceInitialized);
                    string message = string.Format(CultureInfo.InvariantCulture, "{0} ({1}) Disposed",
                                                   GetType().Name, GetHashCode());
                }
                // Set whether or not disposing was true.
                disposed = true;
            }
        }

        #endregion // Protected
    }
}
