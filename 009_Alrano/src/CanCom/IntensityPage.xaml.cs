/*
 * Two dependency properties hold the input being edited and the item the constraints window works
 * on. ActiveInput is set from outside. Focusing an intensity check box sets ActiveConstrainedItem
 * to the matching intensity of the input's active state, or to null when the box is unchecked.
 * Dispose clears the page's bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.Input;

namespace Alrano.CanCom
{
    /// <summary>
    /// Intensity page of the button actions: backlight, indicator and cruise light intensity of
    /// the active state.
    /// </summary>
    public partial class IntensityPage : UserControl, IDisposable
    {
        /// <summary>
        /// Both properties are registered with no default value or callback, so they start null and
        /// setting them only stores the value.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(IntensityPage));
        public static readonly DependencyProperty ActiveConstrainedItemProperty = DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(IntensityPage));

        public IntensityPage()
        {
            InitializeComponent();
        }

        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }

        /// <summary>
        /// A checked intensity becomes the item the constraints window edits, as on the activity
        /// tone page.
        /// </summary>
        private void chkbxIntensity_GotFocus(object sender, RoutedEventArgs e)
        {
            var cbx = sender as CheckBox;
            // IsChecked is a bool?, so an indeterminate box also clears the item. A checked box
            // needs ActiveInput and its ActiveState set. Any box other than backlight or indicator
            // falls through to cruise light.
            if (cbx.IsChecked != true)
                ActiveConstrainedItem = null;
            else if (cbx == chkbxBacklightIntensity)
                ActiveConstrainedItem = ActiveInput.ActiveState.EnableControlHeadBacklightIntensity;
            else if (cbx == chkbxIndicatorIntensity)
                ActiveConstrainedItem = ActiveInput.ActiveState.EnableControlHeadIndicatorIntensity;
            else
                ActiveConstrainedItem = ActiveInput.ActiveState.EnableCruiseLightIntensity;
        }

        public void Dispose()
        {
            // ClearAllBindings removes the bindings set on this page object only, not those on its
            // child controls.
            BindingOperations.ClearAllBindings(this);
            GC.SuppressFinalize(this);
        }
    }
}
