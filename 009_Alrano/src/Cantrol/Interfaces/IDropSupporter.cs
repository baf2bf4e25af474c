/*
 * Contract with a single callback, DropCompleted, which takes no arguments and returns nothing.
 */
namespace Alrano.Cantrol.Interfaces
{
	public interface IDropSupporter
	{
		void DropCompleted();
	}
}
