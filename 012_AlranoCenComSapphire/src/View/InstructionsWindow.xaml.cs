/*
 * Code-behind for a dialog window whose content sits in a tree view. The constructor hooks Loaded,
 * which forces normal window state, and SourceInitialized, which hands the window to the
 * WindowSizing helper. A toggle button expands or collapses all top-level tree nodes at once.
 * Closing disposes the window, which disposes the title bar from its template and detaches both
 * handlers, while a flag stops disposal from running twice.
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
    /// Interaction logic for InstructionsWindow.xaml
    /// </summary>
    public partial class InstructionsWindow : Window
    {
        /// <summary>
        /// Set once disposal has run, after which later Dispose calls do nothing.
        /// </summary>
        bool disposed = false;

        #region Constructors

        public InstructionsWindow()
        {
            this.InitializeComponent();
            this.Loaded += InstructionsWindow_Loaded;
            this.SourceInitialized += InstructionsWindow_SourceInitialized;
        }

        #endregion Constructors

        #region Event Handlers

        private void InstructionsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets the window to normal size when it loads, overriding any maximized or
            // minimized state applied beforehand.
            this.WindowState = System.Windows.WindowState.Normal;
        }

        private void InstructionsWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Runs after the native window handle is created and before the window is first shown.
            WindowSizing.DialogWindowInitialized(this);
        }

        private void InstructionsWindow_Closed(object sender, EventArgs e)
        {
            this.Close();
            this.Dispose();
        }

        private void toggleButton_Click(object sender, RoutedEventArgs e)
        {
            bool isExpanded = (bool)toggleButton.IsChecked;
            foreach (var item in treeView.Items)
            {
                TreeViewItem treeItem = treeView.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                // Only the top-level containers are set, so nested items keep their own expansion
                // state.
                treeItem.IsExpanded = isExpanded;
            }
        }

        #endregion Event Handlers

        #region IDisposable Members

        public void Dispose()
        {
            #region Dispose

            Dispose(true);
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
                    // The title bar is a named part of the window's template, so it is looked up
                    // there rather than through a field.
                    DialogTitleBar titleBar = (DialogTitleBar)this.Template.FindName("DialogTitleBar", this);
                    if (titleBar != null)
                    {
                        titleBar.Dispose();
                    }
                    this.Loaded -= InstructionsWindow_Loaded;
                    this.SourceInitialized -= InstructionsWindow_SourceInitialized;
                    string.Format(CultureInfo.InvariantCulture, "{0} ({1}) Disposed", this.GetType().Name, this.GetHashCode());
                }

                this.disposed = true;
            }

            #endregion Dispose
        }

        #endregion IDisposable Members
    }
}
