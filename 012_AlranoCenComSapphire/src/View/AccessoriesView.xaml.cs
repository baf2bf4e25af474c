/*
 * Code-behind for a WPF user control whose layout and bindings live in its XAML; the constructor
 * does nothing but build that markup.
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
    /// Interaction logic for AccessoriesView.xaml
    /// </summary>
    public partial class AccessoriesView : UserControl
    {
        #region Constructors

        public AccessoriesView()
        {
            // Loads the compiled XAML into this control and connects its named elements.
            this.InitializeComponent();
        }

        #endregion Constructors
    }
}
