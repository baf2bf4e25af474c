/*
 * Pairs one CoreInput with a list of CoreState items; the constructor starts the list empty, while
 * Input stays null until set.
 */
using System.Collections.ObjectModel;

namespace Alrano.CanCom.AmplifierIOModule
{
    public class CoreFindReference
    {
        public CoreFindReference()
        {
            States = new ObservableCollection<State.CoreState>();
        }

        public Input.CoreInput Input { get; set; }

        public ObservableCollection<State.CoreState> States { get; set; }
    }
}
