using System.Windows;

namespace Alrano.CanCom.Themes
{
	/// <summary>
	/// Interaction logic for LightTheme.xaml
	/// </summary>
	public partial class LightThemeDictionary : ResourceDictionary
	{
		#region Constructor

		///<summary>
		///This is the constructor for LightThemeDictionary
		///</summary>	
		public LightThemeDictionary()
		{
			// This class sits in its own namespace, and the x:Class in LightTheme.xaml must match
			// it.
			InitializeComponent();
		}

		#endregion
	}
}
