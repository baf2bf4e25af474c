/*
 * A user control with no logic of its own: its one constructor only calls InitializeComponent to
 * build the content declared in markup.
 */
namespace Alrano.CenCom.Sapphire.View
{
    #region Using Statements

    using System.Windows.Controls;

    #endregion Using Statements

    /// <summary>
    /// Corresponds to the WelcomeView.xaml view.
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        #region Public Constructors

        public WelcomeView()
        {
            this.InitializeComponent();
        }

        #endregion Public Constructors
    }
}
