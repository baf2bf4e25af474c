using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alrano.WPF.Controls;
using Alrano.WPF.Properties;

namespace Alrano.WPF
{
    /// <summary>
    /// Represents a collection of attached <see cref="DependencyProperty"/>
    /// objects for use throughout the Alrano.UI apllication.
    /// </summary>
    public static class AttachedProperties
    {
        #region Dependency Properties

        #region ActiveFileName

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ActiveFileNameProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ActiveFileNameProperty =
            DependencyProperty.RegisterAttached(
                "ActiveFileName",
                typeof(string),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Returns the value of the <see cref="ActiveFileNameProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="ActiveFileNameProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static string GetActiveFileName(DependencyObject obj)
        {
            if (obj == null)
            {
                // The parameter name and message come from the string resources so they can be
                // localized; each accessor in this class raises the same pair when obj is null.
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (string)obj.GetValue(ActiveFileNameProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ActiveFileNameProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the 
        /// <see cref="ActiveFileNameProperty"/> attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetActiveFileName(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ActiveFileNameProperty, value);
        }

        #endregion

        #region ActiveFilePath

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ActiveFilePathProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ActiveFilePathProperty =
            DependencyProperty.RegisterAttached(
                "ActiveFilePath",
                typeof(string),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Returns the value of the <see cref="ActiveFilePathProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="ActiveFilePathProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static string GetActiveFilePath(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (string)obj.GetValue(ActiveFilePathProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ActiveFilePathProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the 
        /// <see cref="ActiveFilePathProperty"/> attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetActiveFilePath(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ActiveFilePathProperty, value);
        }

        #endregion

        #region AttachedBoolean

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="AttachedBooleanProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty AttachedBooleanProperty =
            DependencyProperty.RegisterAttached(
                "AttachedBoolean",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Returns the value of the <see cref="AttachedBooleanProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="AttachedBooleanProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static bool GetAttachedBoolean(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(AttachedBooleanProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="AttachedBooleanProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the 
        /// <see cref="AttachedBooleanProperty"/> attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetAttachedBoolean(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(AttachedBooleanProperty, value);
        }

        #endregion // AttachedBoolean

        #region AttachedText

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="AttachedTextProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty AttachedTextProperty =
            DependencyProperty.RegisterAttached(
                "AttachedText",
                typeof(string),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Returns the value of the <see cref="AttachedTextProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="AttachedTextProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static string GetAttachedText(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (string)obj.GetValue(AttachedTextProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="AttachedTextProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the 
        /// <see cref="AttachedTextProperty"/> attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetAttachedText(DependencyObject obj, string value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(AttachedTextProperty, value);
        }

        #endregion // AttachedText

        /// <summary>
        /// Internal so that only this library can tag a button with the dialog result it stands
        /// for. The nullable type with a null default lets a button carry no result at all, which
        /// differs from any member of AlranoDialogWindowResult.
        /// </summary>
        internal static readonly DependencyProperty ButtonResultProperty =
            DependencyProperty.RegisterAttached(
                "ButtonResult",
                typeof(AlranoDialogWindowResult?),
                typeof(AttachedProperties),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Unlike the public accessors, this performs no null check on obj, so a null argument
        /// fails inside GetValue instead of raising the ArgumentNullException the other getters
        /// throw. Returns null for a button that was never given a result.
        /// </summary>
        internal static AlranoDialogWindowResult? GetButtonResult(DependencyObject obj)
        {
            return (AlranoDialogWindowResult?)obj.GetValue(ButtonResultProperty);
        }

        /// <summary>
        /// Passing null clears the result back to its unset state; there is no null check on obj
        /// here either.
        /// </summary>
        internal static void SetButtonResult(DependencyObject obj, AlranoDialogWindowResult? value)
        {
            obj.SetValue(ButtonResultProperty, value);
        }

        #region Image

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ImageProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.RegisterAttached(
                "Image",
                typeof(ImageSource),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Returns the value of the <see cref="ImageProperty"/> attached 
        /// property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="ImageProperty"/> attached 
        /// property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static ImageSource GetImage(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (ImageSource)obj.GetValue(ImageProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ImageProperty"/> attached 
        /// property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the <see cref="ImageProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetImage(DependencyObject obj, ImageSource value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ImageProperty, value);
        }

        #endregion

        #region ImageMouseOver

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ImageMouseOverProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ImageMouseOverProperty =
            DependencyProperty.RegisterAttached(
                "ImageMouseOver",
                typeof(ImageSource),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Returns the value of the <see cref="ImageMouseOverProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="ImageMouseOverProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static ImageSource GetImageMouseOver(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (ImageSource)obj.GetValue(ImageMouseOverProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ImageMouseOverProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the 
        /// <see cref="ImageMouseOverProperty"/> attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetImageMouseOver(DependencyObject obj, ImageSource value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ImageMouseOverProperty, value);
        }

        #endregion

        #region ImagePressed

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ImagePressedProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ImagePressedProperty =
            DependencyProperty.RegisterAttached(
                "ImagePressed",
                typeof(ImageSource),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Returns the value of the <see cref="ImagePressedProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="ImagePressedProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static ImageSource GetImagePressed(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (ImageSource)obj.GetValue(ImagePressedProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ImagePressedProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the 
        /// <see cref="ImagePressedProperty"/> attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetImagePressed(DependencyObject obj, ImageSource value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ImagePressedProperty, value);
        }

        #endregion // ImagePressed

        #region HorizontalOffset

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="HorizontalOffsetProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalOffset",
                typeof(double),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(
                (double)0,
                new PropertyChangedCallback(OnHorizontalOffsetChanged)));

        /// <summary>
        /// Gets the value of the <see cref="HorizontalOffsetProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="target"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="HorizontalOffsetProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static double GetHorizontalOffset(DependencyObject target)
        {
            // Offset accessors report the missing argument under the target resource name and
            // message, unlike the other accessors in this class which use the obj name.
            if (target == null)
            {
                // The parameter name and message come from the string resources rather than
                // literals, so renaming the parameter also needs the resource entry updated.
                throw new ArgumentNullException(Resources.target, Resources.argNullExceptionMessage);
            }

            return (double)target.GetValue(HorizontalOffsetProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="HorizontalOffsetProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="target"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the 
        /// <see cref="HorizontalOffsetProperty"/> attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetHorizontalOffset(DependencyObject target, double value)
        {
            if (target == null)
            {
                throw new ArgumentNullException(Resources.target, Resources.argNullExceptionMessage);
            }

            target.SetValue(HorizontalOffsetProperty, value);
        }

        private static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast means this property may only be set on a ScrollViewer; on any other element
            // the change callback throws InvalidCastException when the value changes. A value
            // equal to the current one raises no callback, so no scroll happens for it.
            ScrollViewer scrollViewer = (ScrollViewer)d;
            // The new offset is handed straight to the ScrollViewer without clamping here;
            // scrolling past the extent or below zero is left to the ScrollViewer. Setting 120.0
            // in a binding scrolls the content 120 device-independent units from the left edge.
            scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
        }

        #endregion // HorizontalOffset

        #region ShowQuickExtract

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ShowQuickExtractProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ShowQuickExtractProperty =
            DependencyProperty.RegisterAttached(
                "ShowQuickExtract",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets the value of the <see cref="ShowQuickExtractProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <returns>Value of the <see cref="ShowQuickExtractProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static bool GetShowQuickExtract(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickExtractProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ShowQuickExtractProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the 
        /// property is attached to.</param>
        /// <param name="value">New value of the 
        /// <see cref="ShowQuickExtractProperty"/> attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetShowQuickExtract(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickExtractProperty, value);
        }

        #endregion // ShowQuickExtract

        #region ShowQuickNew

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ShowQuickNewProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ShowQuickNewProperty =
            DependencyProperty.RegisterAttached(
                "ShowQuickNew",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets the value of the <see cref="ShowQuickNewProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="ShowQuickNewProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static bool GetShowQuickNew(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickNewProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ShowQuickNewProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="ShowQuickNewProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetShowQuickNew(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickNewProperty, value);
        }

        #endregion // ShowQuickNew

        #region ShowQuickOpen

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ShowQuickOpenProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ShowQuickOpenProperty =
            DependencyProperty.RegisterAttached(
                "ShowQuickOpen",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets the value of the <see cref="ShowQuickOpenProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="ShowQuickOpenProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static bool GetShowQuickOpen(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickOpenProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ShowQuickOpenProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="ShowQuickOpenProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetShowQuickOpen(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickOpenProperty, value);
        }

        #endregion // ShowQuickOpen

        #region ShowQuickSave

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ShowQuickSaveProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ShowQuickSaveProperty =
            DependencyProperty.RegisterAttached(
                "ShowQuickSave",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Gets the value of the <see cref="ShowQuickSaveProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="ShowQuickSaveProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static bool GetShowQuickSave(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickSaveProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ShowQuickSaveProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="ShowQuickSaveProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetShowQuickSave(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickSaveProperty, value);
        }

        #endregion // ShowQuickSave

        #region ShowQuickPrint

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ShowQuickPrintProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ShowQuickPrintProperty =
            DependencyProperty.RegisterAttached(
                "ShowQuickPrint",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets the value of the <see cref="ShowQuickPrintProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="ShowQuickPrintProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static bool GetShowQuickPrint(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickPrintProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ShowQuickPrintProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="ShowQuickPrintProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetShowQuickPrint(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickPrintProperty, value);
        }

        #endregion // ShowQuickPrint

        #region ShowQuickTransfer

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ShowQuickTransferProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ShowQuickTransferProperty =
            DependencyProperty.RegisterAttached(
                "ShowQuickTransfer",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets the value of the <see cref="ShowQuickTransferProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="ShowQuickTransferProperty"/> attached 
        /// property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static bool GetShowQuickTransfer(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickTransferProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ShowQuickTransferProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="ShowQuickTransferProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetShowQuickTransfer(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickTransferProperty, value);
        }

        #endregion // ShowQuickTransfer

        #region ExtractMenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="ExtractMenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty ExtractMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "ExtractMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="ExtractMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="ExtractMenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Visibility GetExtractMenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(ExtractMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="ExtractMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="ExtractMenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetExtractMenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ExtractMenuItemVisibilityProperty, value);
        }

        #endregion // ExtractMenuItemVisibility

        #region HelpMenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="HelpMenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty HelpMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "HelpMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="HelpMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="HelpMenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Visibility GetHelpMenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(HelpMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="HelpMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="HelpMenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetHelpMenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(HelpMenuItemVisibilityProperty, value);
        }

        #endregion // HelpMenuItemVisibility

        #region HelpSubmenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="HelpSubmenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty HelpSubmenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "HelpSubmenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="HelpSubmenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="HelpSubmenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Visibility GetHelpSubmenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(HelpSubmenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="HelpSubmenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="HelpSubmenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetHelpSubmenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(HelpSubmenuItemVisibilityProperty, value);
        }

        #endregion // HelpSubmenuItemVisibility

        #region HelpAboutMenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="HelpAboutMenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty HelpAboutMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "HelpAboutMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="HelpAboutMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="HelpAboutMenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Visibility GetHelpAboutMenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(HelpAboutMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="HelpAboutMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="HelpAboutMenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetHelpAboutMenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(HelpAboutMenuItemVisibilityProperty, value);
        }

        #endregion // HelpAboutMenuItemVisibility

        #region NewMenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="NewMenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty NewMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "NewMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="NewMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="NewMenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Visibility GetNewMenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(NewMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="NewMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="NewMenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetNewMenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(NewMenuItemVisibilityProperty, value);
        }

        #endregion // NewMenuItemVisibility

        #region OpenMenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="OpenMenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty OpenMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "OpenMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="OpenMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="OpenMenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Visibility GetOpenMenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(OpenMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="OpenMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="OpenMenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetOpenMenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(OpenMenuItemVisibilityProperty, value);
        }

        #endregion // OpenMenuItemVisibility

        #region SaveMenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="SaveMenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty SaveMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "SaveMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="SaveMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="SaveMenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Enum GetSaveMenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(SaveMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="SaveMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="SaveMenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetSaveMenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(SaveMenuItemVisibilityProperty, value);
        }

        #endregion // SaveMenuItemVisibility

        #region PrintMenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="PrintMenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty PrintMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "PrintMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="PrintMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="PrintMenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Visibility GetPrintMenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(PrintMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="PrintMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="PrintMenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetPrintMenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(PrintMenuItemVisibilityProperty, value);
        }

        #endregion // PrintMenuItemVisibility

        #region TransferMenuItemVisibility

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="TransferMenuItemVisibilityProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty TransferMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "TransferMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets the value of the <see cref="TransferMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="TransferMenuItemVisibilityProperty"/> 
        /// attached property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static Visibility GetTransferMenuItemVisibility(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(TransferMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="TransferMenuItemVisibilityProperty"/> 
        /// attached property.
        /// </summary>
        /// <param name="obj"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="TransferMenuItemVisibilityProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetTransferMenuItemVisibility(DependencyObject obj, Visibility value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(TransferMenuItemVisibilityProperty, value);
        }

        #endregion // TransferMenuItemVisibility

        #region VerticalOffsetProperty

        /// <summary>
        /// <see cref="DependencyProperty"/> identifier for the attached
        /// <see cref="VerticalOffsetProperty"/> dependency.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "VerticalOffset",
                typeof(double),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(
                    (double)0,
                    new PropertyChangedCallback(OnVerticalOffsetChanged)));

        /// <summary>
        /// Gets the value of the <see cref="VerticalOffsetProperty"/> attached 
        /// property.
        /// </summary>
        /// <param name="target"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <returns>Value of the <see cref="VerticalOffsetProperty"/> attached 
        /// property.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static double GetVerticalOffset(DependencyObject target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(Resources.target, Resources.argNullExceptionMessage);
            }

            return (double)target.GetValue(VerticalOffsetProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="VerticalOffsetProperty"/> attached 
        /// property.
        /// </summary>
        /// <param name="target"><see cref="DependencyObject"/> that the property 
        /// is attached to.</param>
        /// <param name="value">New value of the <see cref="VerticalOffsetProperty"/> 
        /// attached property.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The <see cref="DependencyObject"/> is <c>null</c>.
        /// </exception>
        public static void SetVerticalOffset(DependencyObject target, double value)
        {
            if (target == null)
            {
                throw new ArgumentNullException(Resources.target, Resources.argNullExceptionMessage);
            }

            target.SetValue(VerticalOffsetProperty, value);
        }

        /// <summary>
        /// As with the horizontal offset, this property must only be attached to a ScrollViewer, or
        /// the cast throws InvalidCastException once the value changes. The default of 0 raises no
        /// callback, so an untouched viewer is never scrolled by this property.
        /// </summary>
        private static void OnVerticalOffsetChanged(DependencyObject scrollViewer, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollViewer)scrollViewer).ScrollToVerticalOffset((double)e.NewValue);
        }

        #endregion // VerticalOffsetProperty

        #endregion // Dependency Properties
    }
}
