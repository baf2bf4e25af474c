/*
 * Contract for a machine whose state is set directly instead of pushed and popped.
 */
namespace Alrano.Updater.ClickOnce.StateMachine
{
    public interface IStateMachine
    {
        void SetState(IState<IStateMachine> state);
    }
}
