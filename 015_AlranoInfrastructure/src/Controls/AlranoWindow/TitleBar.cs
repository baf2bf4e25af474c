/*
 * A templated window title bar. Pressing the left button on it drags the Window it belongs to, and
 * the minimize button minimizes that Window. The maximize toggle, or a double-click on the bar or
 * on the file-name text, switches the Window between maximized and normal. The constructor hooks
 * the mouse and Loaded events. Loaded then resolves three named template parts and wires their
 * handlers, so the buttons respond only after the template is applied. Every action goes through
 * the TemplatedParent cast to Window and does nothing when that cast fails.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Alrano.Infrastructure.Controls.AlranoWindow
{
    public class TitleBar : Control, IDisposable
    {
        #region Fields

        private TextBlock activeFileNameTextBlock;

        #region Dispose Pattern

        private bool disposed;
        /// <summary>
        /// Set from the template on Loaded; its IsChecked state is kept equal to the window being
        /// in Normal state.
        /// </summary>
        private ToggleButton maximizeButton;
        private Button minimizeButton;
        #endregion

        #endregion

        #region Constructors

        static TitleBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TitleBar),
                                                     new FrameworkPropertyMetadata(typeof(TitleBar)));
        }

        public TitleBar()
        {
            MouseLeftButtonDown += OnTitleBarLeftButtonDown;
            MouseDoubleClick += TitleBar_MouseDoubleClick;
            Loaded += TitleBar_Loaded;
        }

        #endregion

        #region Event Handlers

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = TemplatedParent as Window;
            if (window != null)
            {
                // Maximized becomes Normal, and any other state becomes Maximized; for example,
                // Minimized also goes to Maximized because it is not Maximized.
                window.WindowState = window.WindowState == WindowState.Maximized ? window.WindowState = WindowState.Normal : window.WindowState = WindowState.Maximized;
                // After maximizing, IsChecked becomes false, and after restoring it becomes true,
                // so the toggle stays in step even when the change came from a double-click.
                maximizeButton.IsChecked = window.WindowState == WindowState.Normal;
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            Window window = TemplatedParent as Window;
            if (window != null)
                window.WindowState = WindowState.Minimized;
        }

        private void OnTitleBarLeftButtonDown(object sender, MouseEventArgs e)
        {
            Window window = TemplatedParent as Window;

            if (window != null)
                window.DragMove();
        }

        private void TitleBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Each part must exist under this exact name and type: a missing part is null and
            // throws when its handler is attached, and a wrong type fails the cast.
            activeFileNameTextBlock = (TextBlock)Template.FindName("ActiveFileNameTextBlock", this);
            maximizeButton = (ToggleButton)Template.FindName("MaximizeButton", this);
            minimizeButton = (Button)Template.FindName("MinimizeButton", this);
            activeFileNameTextBlock.MouseDown += ActiveFileNameTextBlock_MouseDown;
            minimizeButton.Click += MinimizeButton_Click;
            maximizeButton.Click += MaximizeButton_Click;
        }

        private void ActiveFileNameTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the second press of a double-click on the file-name text toggles maximize;
            // single presses are ignored here.
            if (e.ClickCount == 2)
                MaximizeButton_Click(sender, e);
        }

        private void TitleBar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element;
            // OriginalSource is the innermost element that was hit, so the toggle runs only when
            // the double-click lands on the element named titleBar and not on controls inside it.
            element = e.OriginalSource as FrameworkElement;

            if (element != null)
                if (element.Name == "titleBar")
                    MaximizeButton_Click(sender, e);
        }

        #endregion

        #region IDisposable and the Dispose Pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The template parts are checked for null because disposal can happen before Loaded has
        /// ever assigned them.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    MouseLeftButtonDown -= OnTitleBarLeftButtonDown;
                    MouseDoubleClick -= TitleBar_MouseDoubleClick;
                    Loaded -= TitleBar_Loaded;

                    if (activeFileNameTextBlock != null)
                        activeFileNameTextBlock.MouseDown -= ActiveFileNameTextBlock_MouseDown;

                    if (minimizeButton != null)
                        minimizeButton.Click -= MinimizeButton_Click;

                    if (maximizeButton != null)
                        maximizeButton.Click -= MaximizeButton_Click;
                    string.Format(CultureInfo.InvariantCulture, "{0} ({1}) ({2}) Disposed", GetType().Name, ToString(), GetHashCode());
                }

                disposed = true;
            }
        }
        #endregion
    }
}
