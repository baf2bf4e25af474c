/*
 * A user control that exposes three bindable command properties for copy, paste and deselect-all,
 * so a host view can hand it ICommand values. The properties carry no behavior of their own. Each
 * defaults to null until a binding or a setter supplies a command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alrano.Infrastructure
{
    /// <summary>
    /// Interaction logic for CopyPasteDeselect.xaml
    /// </summary>
    public partial class CopyPasteDeselect : UserControl
    {
        #region Dependancy Properties
        /// <summary>
        /// Registered on this type with a null default. The CLR wrapper below only forwards to
        /// GetValue and SetValue, so bindings that go straight to the dependency property skip it.
        /// </summary>
        public static readonly DependencyProperty CopyCommandProperty =
            DependencyProperty.Register("CopyCommand", typeof(ICommand), typeof(CopyPasteDeselect), new UIPropertyMetadata(null));

        /// <summary>
        /// Command to trigger when copying 
        /// </summary>
        public ICommand CopyCommand
        {
            get { return (ICommand)GetValue(CopyCommandProperty); }
            set { SetValue(CopyCommandProperty, value); }
        }

        /// <summary>
        /// Same pattern as the copy command. A binding must use the exact registered name
        /// PasteCommand.
        /// </summary>
        public static readonly DependencyProperty PasteCommandProperty =
            DependencyProperty.Register("PasteCommand", typeof(ICommand), typeof(CopyPasteDeselect), new UIPropertyMetadata(null));

        /// <summary>
        /// Command to trigger when pasting
        /// </summary>
        public ICommand PasteCommand
        {
            get { return (ICommand)GetValue(PasteCommandProperty); }
            set { SetValue(PasteCommandProperty, value); }
        }

        /// <summary>
        /// Also defaults to null, so anything that invokes it must allow for no command being set.
        /// </summary>
        public static readonly DependencyProperty DeselectAllCommandProperty =
            DependencyProperty.Register("DeselectAllCommand", typeof(ICommand), typeof(CopyPasteDeselect), new UIPropertyMetadata(null));

        /// <summary>
        /// Command to trigger when deselecting
        /// </summary>
        public ICommand DeselectAllCommand
        {
            get { return (ICommand)GetValue(DeselectAllCommandProperty); }
            set { SetValue(DeselectAllCommandProperty, value); }
        }
        #endregion

        #region CTOR
        public CopyPasteDeselect()
        {
            // Loads this partial class's markup, and it must run before any named element from
            // that markup is used.
            InitializeComponent();
        }
        #endregion
    }
}
