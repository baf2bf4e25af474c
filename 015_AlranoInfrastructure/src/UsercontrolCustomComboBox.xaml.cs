using System.Windows.Controls;

namespace Alrano.Infrastructure
{
	/// <summary>
	/// Interaction logic for UsercontrolCustomComboBox.xaml
	/// </summary>
	public partial class UserControlCustomComboBox : ComboBox
	{
		#region Constructor

		///<summary>
		///This is the constructor for UsercontrolCustomCombobox
		///</summary>	
		public UserControlCustomComboBox()
		{
			// InitializeComponent loads the XAML that declares this ComboBox as its own root.
			InitializeComponent();
		}

        #endregion
    }
}
