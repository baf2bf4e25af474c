using System.Windows;

namespace Alrano.Infrastructure
{
	/// <summary>
	/// Interaction logic for DefaultTheme.xaml
	/// </summary>
	public partial class DefaultThemeDictionary : ResourceDictionary
	{
		#region Constructor

		///<summary>
		///This is the constructor for DefaultThemeDictionary
		///</summary>	
		public DefaultThemeDictionary()
		{
			// InitializeComponent loads the resources declared in DefaultTheme.xaml into this
			// dictionary.
			InitializeComponent();
		}

		#endregion
	}
}
