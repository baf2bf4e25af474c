/*
 * Memento that holds an untyped state object and an action name.
 */
namespace Alrano.Utilities.Interfaces {
    public interface IMemento {
        object State { get; set; }
        string Action { get; set; }
    }
}
