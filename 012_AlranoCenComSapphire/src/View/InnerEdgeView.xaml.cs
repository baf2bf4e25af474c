/*
 * Code-behind for a WPF user control that adds no logic of its own; its content comes entirely
 * from the XAML loaded by the constructor.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using directives

    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.CenCom.Sapphire.ViewModel;
    using Alrano.Controllers;

    #endregion Using directives

    /// <summary>
    /// Interaction logic for InnerEdgeView.xaml
    /// </summary>
    public partial class InnerEdgeView : UserControl
    {
        #region Constructors

        public InnerEdgeView()
        {
            // Builds the control's elements from the compiled markup.
            this.InitializeComponent();
        }

        #endregion Constructors
    }
}
