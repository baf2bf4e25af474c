/*
 * A templated title bar for dialog windows. Pressing the left mouse button on it drags the Window
 * it belongs to, and the template's CloseButton closes that Window. The constructor hooks the
 * mouse and Loaded events, and the close button is wired only in the Loaded handler, once the
 * template has been applied. Each action first checks that the TemplatedParent is a Window and
 * otherwise does nothing.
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
    public class DialogTitleBar : Control, IDisposable
    {
        #region Fields

        private Button closeButton;

        #region Dispose Pattern

        private bool disposed;
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Points the default style key at this type, so WPF looks up this control's own theme
        /// style, which must supply the template containing CloseButton.
        /// </summary>
        static DialogTitleBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogTitleBar),
                                                     new FrameworkPropertyMetadata(typeof(DialogTitleBar)));
        }

        public DialogTitleBar()
        {
            MouseLeftButtonDown += OnDialogTitleBarLeftButtonDown;
            Loaded += DialogTitleBar_Loaded;
        }

        #endregion

        #region Event Handlers

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // A null cast result means the control is not hosted in a Window template, and the
            // click is then ignored.
            Window window = TemplatedParent as Window;
            if (window != null)
                window.Close();
        }

        private void OnDialogTitleBarLeftButtonDown(object sender, MouseEventArgs e)
        {
            // DragMove is called from the left-button-down handler, where WPF expects it while the
            // button is pressed.
            Window window = TemplatedParent as Window;

            if (window != null)
                window.DragMove();
        }

        private void DialogTitleBar_Loaded(object sender, RoutedEventArgs e)
        {
            // The template must contain a Button named CloseButton: a missing part yields null and
            // throws on the next line, and an element of another type fails the cast.
            closeButton = (Button)Template.FindName("CloseButton", this);
            closeButton.Click += CloseButton_Click;
        }

        #endregion

        #region IDisposable and the Dispose Pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops, and handlers are detached only on
        /// the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    MouseLeftButtonDown -= OnDialogTitleBarLeftButtonDown;
                    Loaded -= DialogTitleBar_Loaded;
                    string.Format(CultureInfo.InvariantCulture, "{0} ({1}) ({2}) Disposed", GetType().Name, ToString(), GetHashCode());
                }

                disposed = true;
            }
        }
        #endregion
    }
}
