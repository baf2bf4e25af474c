/*
 * Code-behind for a WPF user control whose content is declared in its XAML; the constructor only
 * loads that markup.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using declarations

    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;

    #endregion Using declarations

    /// <summary>
    /// Interaction logic for LightBarView.xaml
    /// </summary>
    public partial class LightbarView : UserControl
    {
        #region Constructors

        public LightbarView()
        {
            // Loads the compiled XAML for this control.
            this.InitializeComponent();
        }

        #endregion Constructors
    }
}
