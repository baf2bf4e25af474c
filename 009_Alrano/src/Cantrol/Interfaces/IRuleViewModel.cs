/*
 * Contract giving a rule view model a settable link to its RulesWindowViewModel.
 */
using Alrano.Cantrol.ViewModel;

namespace Alrano.Cantrol.Interfaces
{
	public interface IRuleViewModel
	{
		RulesWindowViewModel RulesWindowViewModel { get; set; }
	}
}
