/*
 * Contract for a state machine whose states are pushed onto and popped off a stack.
 */
namespace Alrano.Updater.ClickOnce.StateMachine
{
    public interface IStackStateMachine
    {
        bool PopState();
        bool PushState(IState<IStackStateMachine> state);
    }
}
