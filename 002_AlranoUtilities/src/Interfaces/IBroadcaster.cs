/*
 * Broadcaster contract that keeps a register of listeners to add, remove and broadcast to.
 */
namespace Alrano.Utilities.Interfaces {
    public interface IBroadcaster {
        void AddListener(IListener listener);
        void RemoveListener(IListener listener);
        void Broadcast();
    }
}
