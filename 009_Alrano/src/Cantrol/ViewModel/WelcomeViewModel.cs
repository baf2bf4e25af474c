/*
 * Declares a view model with no members of its own beyond what ViewModelBase supplies.
 */
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;

namespace Alrano.Cantrol.ViewModel
{
	public class WelcomeViewModel : ViewModelBase
	{
		#region TOOLBOX

		#endregion TOOLBOX

		#region PROPERTIES
		#endregion PROPERTIES

		#region METHODS

		#endregion METHODS
	}
}
