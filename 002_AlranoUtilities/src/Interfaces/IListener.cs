/*
 * Listener contract made of a Listening query and a Listen action.
 */
namespace Alrano.Utilities.Interfaces {
    public interface IListener {
        bool Listening();
        void Listen();
    }
}
