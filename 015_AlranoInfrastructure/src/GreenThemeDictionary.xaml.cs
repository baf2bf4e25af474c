using System.Windows;

namespace Alrano.Infrastructure
{
    /// <summary>
    /// Interaction logic for GreenTheme.xaml
    /// </summary>
    public partial class GreenThemeDictionary : ResourceDictionary
    {
		#region Constructor

		///<summary>
		///This is the constructor for GreenThemeDictionary
		///</summary>	
        public GreenThemeDictionary()
        {
            // InitializeComponent loads the resources declared in GreenTheme.xaml into this
            // dictionary.
            InitializeComponent();
        }

		#endregion
	}
}
