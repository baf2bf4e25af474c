/*
 * User control whose code-behind only adds a bindable ActiveInput dependency property holding a
 * CoreInput. It is registered without metadata, so it defaults to null and has no change callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrano.CanCom.Lightbar
{
    /// <summary>
    /// Interaction logic for RearTALightbarControl.xaml
    /// </summary>
    public partial class RearTALightbarControl : UserControl
    {
        /// <summary>
        /// The registered name must match the CLR property name for XAML bindings to resolve.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty =
            DependencyProperty.Register("ActiveInput", typeof(Alrano.CanCom.Input.CoreInput), typeof(RearTALightbarControl));

        public RearTALightbarControl()
        {
            InitializeComponent();
        }

        public Alrano.CanCom.Input.CoreInput ActiveInput
        {
            get { return (Alrano.CanCom.Input.CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }
    }
}
