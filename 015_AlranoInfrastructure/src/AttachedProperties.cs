/*
 * Declares WPF attached dependency properties with static Get/Set accessor pairs, so XAML can put
 * extra values on any DependencyObject: file names, button images, toolbar and menu switches, a
 * dialog button result and scroll offsets. Each property is registered once in a static field
 * initializer with its own default. Each accessor reads or writes that slot through GetValue or
 * SetValue. The public accessors throw ArgumentNullException, built from resource strings, when
 * given a null object. Only the two offset properties have change callbacks, which push the new
 * value into a ScrollViewer so a bound number becomes a real scroll.
 */
namespace Alrano.Infrastructure {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Controls;
    using Resources = Properties.Resources;

    /// <summary>
    /// The fields run their RegisterAttached calls when the type is first used. XAML resolves an
    /// attached name such as AttachedProperties.ShowQuickNew by finding GetShowQuickNew and
    /// SetShowQuickNew here, so renaming either half of a pair, or the registered string, breaks
    /// markup that uses it.
    /// </summary>
    public static class AttachedProperties {
        #region Fields

        /// <summary>
        /// A value to be applied to the Text property of a TextBlock.
        /// </summary>
        public static readonly DependencyProperty ActiveFileNameProperty =
            DependencyProperty.RegisterAttached("ActiveFileName",
                typeof(string),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// A value to be applied to the Text property of a TextBlock.
        /// </summary>
        public static readonly DependencyProperty ActiveFilePathProperty =
            DependencyProperty.RegisterAttached("ActiveFilePath",
                typeof(string),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// A value to be applied to a Button's IsEnabled property.
        /// </summary>
        public static readonly DependencyProperty AttachedBooleanProperty =
            DependencyProperty.RegisterAttached("AttachedBoolean",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// A value to be applied to the Text property of a TextBlock.
        /// </summary>
        public static readonly DependencyProperty AttachedTextProperty =
            DependencyProperty.RegisterAttached("AttachedText",
                typeof(string),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Stores a nullable dialog result on an element. The null default means no result was
        /// assigned, so code reading it must tell null apart from every AlranoDialogWindowResult
        /// value. It is internal, so these accessors are reachable from this assembly's own code.
        /// </summary>
        internal static readonly DependencyProperty ButtonResultProperty =
            DependencyProperty.RegisterAttached("ButtonResult",
                typeof(AlranoDialogWindowResult?),
                typeof(AttachedProperties),
                new UIPropertyMetadata(null));

        /// <summary>
        /// A value to be applied to the Image of a AlranoImageButton.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.RegisterAttached("Image",
                typeof(ImageSource),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// A value to be applied to the Image of a AlranoImageButton.
        /// </summary>
        public static readonly DependencyProperty ImageMouseOverProperty =
            DependencyProperty.RegisterAttached("ImageMouseOver",
                typeof(ImageSource),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// A value to be applied to the Image of a AlranoImageButton.
        /// </summary>
        public static readonly DependencyProperty ImagePressedProperty =
            DependencyProperty.RegisterAttached("ImagePressed",
                typeof(ImageSource),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// A value to be applied to the ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached("HorizontalOffset",
                typeof(double),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(0.0, OnHorizontalOffsetChanged));

        /// <summary>
        /// The name of the ShowQuickExtract dependent property that can be attached to a window or any of its
        /// child controls.
        /// </summary>
        public static readonly DependencyProperty ShowQuickExtractProperty =
            DependencyProperty.RegisterAttached("ShowQuickExtract",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The name of the ShowQuickNew dependent property that can be attached to a window or any of its
        /// child controls.
        /// </summary>
        public static readonly DependencyProperty ShowQuickNewProperty =
            DependencyProperty.RegisterAttached("ShowQuickNew",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// The name of the ShowQuickOpen dependent property that can be attached to a window or any of its
        /// child controls.
        /// </summary>
        public static readonly DependencyProperty ShowQuickOpenProperty =
            DependencyProperty.RegisterAttached("ShowQuickOpen",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// The name of the ShowQuickSave dependent property that can be attached to a window or any of its
        /// child controls.
        /// </summary>
        public static readonly DependencyProperty ShowQuickSaveProperty =
            DependencyProperty.RegisterAttached("ShowQuickSave",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// The name of the ShowQuickPrint dependent property that can be attached to a window or any of its
        /// child controls.
        /// </summary>
        public static readonly DependencyProperty ShowQuickPrintProperty =
            DependencyProperty.RegisterAttached("ShowQuickPrint",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The name of the ShowQuickTransfer dependent property that can be attached to a window or any of its
        /// child controls.
        /// </summary>
        public static readonly DependencyProperty ShowQuickTransferProperty =
            DependencyProperty.RegisterAttached("ShowQuickTransfer",
                typeof(bool),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The name of the Extract MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty ExtractMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("ExtractMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The name of the Help MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty HelpMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("HelpMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The name of the Help Submenu MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty HelpSubmenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("HelpSubmenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The name of the Help About MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty HelpAboutMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("HelpAboutMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The name of the New MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty NewMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("NewMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The name of the Open MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty OpenMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("OpenMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The name of the Save MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty SaveMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("SaveMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The name of the Print MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty PrintMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("PrintMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The name of the Transfer MenuItem Visibility dependent property that can be attached to a window or 
        /// any of its child controls.
        /// </summary>
        public static readonly DependencyProperty TransferMenuItemVisibilityProperty =
            DependencyProperty.RegisterAttached("TransferMenuItemVisibility",
                typeof(Visibility),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// A value to be applied to the ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached("VerticalOffset",
                typeof(double),
                typeof(AttachedProperties),
                new FrameworkPropertyMetadata(0.0, OnVerticalOffsetChanged));

        #endregion // Fields

        #region AttachedProperty Helpers

        /// <summary>
        /// Returns the file name stored on obj, or string.Empty when nothing was ever set, because
        /// that is the registered default rather than null.
        /// </summary>
        public static string GetActiveFileName(DependencyObject obj) {
            if (obj == null) {
                // Rejects null up front so the caller gets an ArgumentNullException instead of a
                // NullReferenceException from GetValue; both the parameter name and the message
                // come from the resource table.
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            // The cast can still yield null if a caller explicitly stored null, since the default
            // only applies while no value is set.
            return (string)obj.GetValue(ActiveFileNameProperty);
        }

        /// <summary>
        /// Stores a local value on obj; null is accepted and then reads back as null, not as the
        /// empty default.
        /// </summary>
        public static void SetActiveFileName(DependencyObject obj, string value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ActiveFileNameProperty, value);
        }

        /// <summary>
        /// Uses the same storage pattern as the file name, so an unset path reads back as
        /// string.Empty; a check for "no path" should test for empty as well as null.
        /// </summary>
        public static string GetActiveFilePath(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (string)obj.GetValue(ActiveFilePathProperty);
        }

        /// <summary>
        /// Writing the path does not touch ActiveFileName; the two strings are independent slots,
        /// and code that shows both must set each one.
        /// </summary>
        public static void SetActiveFilePath(DependencyObject obj, string value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ActiveFilePathProperty, value);
        }

        /// <summary>
        /// Returns false for any object on which the flag was never set, matching the registered
        /// default.
        /// </summary>
        public static bool GetAttachedBoolean(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            // The unboxing cast to bool holds because the property is registered with type bool,
            // so WPF refuses any non-bool value for this slot.
            return (bool)obj.GetValue(AttachedBooleanProperty);
        }

        /// <summary>
        /// An explicit false and a never-set flag read back the same, so the getter cannot tell
        /// them apart; ClearValue is what removes a local value.
        /// </summary>
        public static void SetAttachedBoolean(DependencyObject obj, bool value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(AttachedBooleanProperty, value);
        }

        /// <summary>
        /// Unset text reads as string.Empty. Like the other string slots it has no callback, so
        /// whatever consumes it must bind to it or read it.
        /// </summary>
        public static string GetAttachedText(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (string)obj.GetValue(AttachedTextProperty);
        }

        public static void SetAttachedText(DependencyObject obj, string value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(AttachedTextProperty, value);
        }

        /// <summary>
        /// Returns null until SetButtonResult stores a value, because the registered default is
        /// null.
        /// </summary>
        internal static AlranoDialogWindowResult? GetButtonResult(DependencyObject obj) {
            return (AlranoDialogWindowResult?)obj.GetValue(ButtonResultProperty);
        }

        /// <summary>
        /// Passing null leaves a local value of null on obj, which the getter reports the same way
        /// as the unset default.
        /// </summary>
        internal static void SetButtonResult(DependencyObject obj, AlranoDialogWindowResult? value) {
            obj.SetValue(ButtonResultProperty, value);
        }

        /// <summary>
        /// Returns the normal-state image, or null when none is set. The three image slots are
        /// separate, and nothing in these accessors falls back from one to another.
        /// </summary>
        public static ImageSource GetImage(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (ImageSource)obj.GetValue(ImageProperty);
        }

        /// <summary>
        /// Stores any ImageSource, including null. No callback runs, so the image only appears
        /// where a template or binding reads this property.
        /// </summary>
        public static void SetImage(DependencyObject obj, ImageSource value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Returns the image meant for the mouse-over state; null by default, independent of the
        /// normal image.
        /// </summary>
        public static ImageSource GetImageMouseOver(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (ImageSource)obj.GetValue(ImageMouseOverProperty);
        }

        public static void SetImageMouseOver(DependencyObject obj, ImageSource value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ImageMouseOverProperty, value);
        }

        /// <summary>
        /// Returns the image meant for the pressed state; null by default and read the same way as
        /// the other two image slots.
        /// </summary>
        public static ImageSource GetImagePressed(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (ImageSource)obj.GetValue(ImagePressedProperty);
        }

        public static void SetImagePressed(DependencyObject obj, ImageSource value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ImagePressedProperty, value);
        }

        /// <summary>
        /// Reports the last value written through this attached property, not the ScrollViewer's
        /// live position. User scrolling never writes back here, so after a manual scroll the two
        /// can differ.
        /// </summary>
        public static double GetHorizontalOffset(DependencyObject target) {
            if (target == null) {
                // Uses a different resource message from the obj-based accessors, but throws the
                // same ArgumentNullException type.
                throw new ArgumentNullException(Resources.target, Resources.argNullExceptionMessage);
            }

            return (double)target.GetValue(HorizontalOffsetProperty);
        }

        /// <summary>
        /// Writing a value that differs from the current one raises OnHorizontalOffsetChanged and
        /// scrolls the viewer. Writing the same value again raises nothing, because WPF only calls
        /// change callbacks when the effective value changes. Example: set 120.0, the user scrolls
        /// to 40, set 120.0 again, and the viewer stays at 40.
        /// </summary>
        public static void SetHorizontalOffset(DependencyObject target, double value) {
            if (target == null) {
                throw new ArgumentNullException(Resources.target, Resources.argNullExceptionMessage);
            }

            target.SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// Runs only on real changes and never for the 0.0 default, so a fresh ScrollViewer is not
        /// scrolled until a different value arrives.
        /// </summary>
        private static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // The hard cast means this property must only be set on a ScrollViewer; on any other
            // element the cast throws InvalidCastException during SetValue.
            var scrollViewer = (ScrollViewer)d;
            // The new value is used as an absolute offset, not as a delta added to the current
            // position.
            scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
        }

        /// <summary>
        /// Reads false unless set. The metadata has no Inherits option, so a value set on a window
        /// does not reach its children through property inheritance.
        /// </summary>
        public static bool GetShowQuickExtract(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickExtractProperty);
        }

        public static void SetShowQuickExtract(DependencyObject obj, bool value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickExtractProperty, value);
        }

        /// <summary>
        /// Defaults to true, unlike the Extract, Print and Transfer switches, so New, Open and Save
        /// read as on for any object that never set them.
        /// </summary>
        public static bool GetShowQuickNew(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickNewProperty);
        }

        /// <summary>
        /// Because the default is true, an explicit false is what turns this switch off.
        /// </summary>
        public static void SetShowQuickNew(DependencyObject obj, bool value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickNewProperty, value);
        }

        /// <summary>
        /// Defaults to true, the same as ShowQuickNew.
        /// </summary>
        public static bool GetShowQuickOpen(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickOpenProperty);
        }

        public static void SetShowQuickOpen(DependencyObject obj, bool value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickOpenProperty, value);
        }

        /// <summary>
        /// Defaults to true; the getter returns that for any object with no local, styled or bound
        /// value.
        /// </summary>
        public static bool GetShowQuickSave(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickSaveProperty);
        }

        public static void SetShowQuickSave(DependencyObject obj, bool value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickSaveProperty, value);
        }

        /// <summary>
        /// Defaults to false, so Print reads off unless a caller sets it.
        /// </summary>
        public static bool GetShowQuickPrint(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickPrintProperty);
        }

        public static void SetShowQuickPrint(DependencyObject obj, bool value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickPrintProperty, value);
        }

        /// <summary>
        /// Defaults to false, like the Extract and Print switches.
        /// </summary>
        public static bool GetShowQuickTransfer(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (bool)obj.GetValue(ShowQuickTransferProperty);
        }

        public static void SetShowQuickTransfer(DependencyObject obj, bool value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ShowQuickTransferProperty, value);
        }

        /// <summary>
        /// Returns Visibility.Visible unless changed; every menu visibility slot in this class
        /// shares that default.
        /// </summary>
        public static Visibility GetExtractMenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(ExtractMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Collapsed removes the item from layout, while Hidden keeps its space but draws nothing;
        /// either reads back exactly as set.
        /// </summary>
        public static void SetExtractMenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(ExtractMenuItemVisibilityProperty, value);
        }

        /// <summary>
        /// This slot is separate from the submenu and About slots below; hiding Help here does not
        /// change their stored values, and each one is read on its own.
        /// </summary>
        public static Visibility GetHelpMenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(HelpMenuItemVisibilityProperty);
        }

        public static void SetHelpMenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(HelpMenuItemVisibilityProperty, value);
        }

        /// <summary>
        /// Defaults to Visible and is independent of HelpMenuItemVisibility.
        /// </summary>
        public static Visibility GetHelpSubmenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(HelpSubmenuItemVisibilityProperty);
        }

        public static void SetHelpSubmenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(HelpSubmenuItemVisibilityProperty, value);
        }

        /// <summary>
        /// Defaults to Visible; it is one of three Help-related slots, and nothing in this class
        /// links them.
        /// </summary>
        public static Visibility GetHelpAboutMenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(HelpAboutMenuItemVisibilityProperty);
        }

        public static void SetHelpAboutMenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(HelpAboutMenuItemVisibilityProperty, value);
        }

        /// <summary>
        /// Defaults to Visible. Unlike ShowQuickNew, which is a bool, this slot holds the
        /// three-state Visibility enum.
        /// </summary>
        public static Visibility GetNewMenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(NewMenuItemVisibilityProperty);
        }

        public static void SetNewMenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(NewMenuItemVisibilityProperty, value);
        }

        public static Visibility GetOpenMenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(OpenMenuItemVisibilityProperty);
        }

        public static void SetOpenMenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(OpenMenuItemVisibilityProperty, value);
        }

        /// <summary>
        /// Returns the Visibility boxed as System.Enum rather than as Visibility, so a caller must
        /// cast the result back to Visibility before comparing or assigning it.
        /// </summary>
        public static Enum GetSaveMenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            // The cast to Visibility is boxed again right away to fit the Enum return type.
            return (Visibility)obj.GetValue(SaveMenuItemVisibilityProperty);
        }

        /// <summary>
        /// The setter takes a plain Visibility, while the getter above returns it as Enum, so a
        /// round trip needs a cast on the read side.
        /// </summary>
        public static void SetSaveMenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(SaveMenuItemVisibilityProperty, value);
        }

        /// <summary>
        /// Defaults to Visible, whereas ShowQuickPrint defaults to false; the two Print slots have
        /// different defaults, and nothing here links them.
        /// </summary>
        public static Visibility GetPrintMenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(PrintMenuItemVisibilityProperty);
        }

        public static void SetPrintMenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(PrintMenuItemVisibilityProperty, value);
        }

       public static Visibility GetTransferMenuItemVisibility(DependencyObject obj) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            return (Visibility)obj.GetValue(TransferMenuItemVisibilityProperty);
        }

        /// <summary>
        /// Defaults to Visible. There is no callback, so a change takes effect only where the value
        /// is bound or read.
        /// </summary>
        public static void SetTransferMenuItemVisibility(DependencyObject obj, Visibility value) {
            if (obj == null) {
                throw new ArgumentNullException(Resources.obj, Resources.nullParameter);
            }

            obj.SetValue(TransferMenuItemVisibilityProperty, value);
        }

        /// <summary>
        /// Like the horizontal getter, returns the last value written here, not the live vertical
        /// position.
        /// </summary>
        public static double GetVerticalOffset(DependencyObject target) {
            if (target == null) {
                throw new ArgumentNullException(Resources.target, Resources.argNullExceptionMessage);
            }

            return (double)target.GetValue(VerticalOffsetProperty);
        }

        /// <summary>
        /// Triggers OnVerticalOffsetChanged only when the value differs from the current one, so
        /// repeating the same number after a user scroll does not scroll back.
        /// </summary>
        public static void SetVerticalOffset(DependencyObject target, double value) {
            if (target == null) {
                throw new ArgumentNullException(Resources.target, Resources.argNullExceptionMessage);
            }

            target.SetValue(VerticalOffsetProperty, value);
        }

        /// <summary>
        /// Mirrors OnHorizontalOffsetChanged for the vertical axis. The parameter is typed as
        /// DependencyObject, so the cast below is what enforces the ScrollViewer requirement.
        /// </summary>
        private static void OnVerticalOffsetChanged(DependencyObject scrollViewer, DependencyPropertyChangedEventArgs e) {
            var offset = (ScrollViewer)scrollViewer;
            // Scrolls to the absolute offset in e.NewValue; the old value is not used.
            offset.ScrollToVerticalOffset((double)e.NewValue);
        }

        #endregion
    }
}
