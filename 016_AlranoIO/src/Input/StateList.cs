/*
 * Groups a named list with its collection of state items.
 */
using System.Collections.ObjectModel;

namespace Alrano.IO.Input
{
    public class StateList
    {
        public string Name { get; set; }

        public Collection<StateItem> StateItems { get; set; }
    }
}
