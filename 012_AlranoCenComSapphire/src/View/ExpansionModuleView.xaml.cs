/*
 * Code-behind for a WPF user control whose content and bindings are declared in XAML; the
 * constructor only loads that markup.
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
    /// Interaction logic for ExpansionModuleView.xaml
    /// </summary>
    public partial class ExpansionModuleView : UserControl
    {
        #region Constructors

        public ExpansionModuleView()
        {
            // Creates the elements declared in the XAML and assigns the fields for its named
            // elements.
            this.InitializeComponent();
        }

        #endregion Constructors
    }
}
