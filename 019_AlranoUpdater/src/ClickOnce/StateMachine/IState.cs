/*
 * A state's lifecycle hooks; Execute receives the owning machine so the state can change it.
 */
namespace Alrano.Updater.ClickOnce.StateMachine
{
    public interface IState<in T>
    {
        void Enter();
        void Execute(T stateMachine);
        void Exit();
    }
}
