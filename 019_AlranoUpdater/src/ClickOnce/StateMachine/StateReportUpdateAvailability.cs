/*
 * Forwards the result of an update check to the orchestrator and then moves the machine on. Four
 * constructors take either ready event args or the three flags to build them, with or without a
 * follow-up state; without one, the follow-up is null. Execute calls the orchestrator's
 * OnUpdateAvailableCheckCompleted with the orchestrator itself as sender, then sets the stored
 * next state.
 */
using System;


namespace Alrano.Updater.ClickOnce.StateMachine
{
	public class StateReportUpdateAvailability : IState<IStateMachine>
	{

		/// <summary>
		/// May be null when the caller passes args directly; the flag constructors always build
		/// one.
		/// </summary>
		private UpdateAvailableCheckCompletedEventArgs _args;
		private IState<IStateMachine> _nextState;
		private AUpdaterAsyncBase _updateOrchestrator;


		public StateReportUpdateAvailability( AUpdaterAsyncBase updateOrchestrator, UpdateAvailableCheckCompletedEventArgs args )
		{
			if ( updateOrchestrator == null )
			{
				throw new ArgumentNullException("updateOrchestrator");
			}
			_updateOrchestrator = updateOrchestrator;
			_args = args;
		}

		public StateReportUpdateAvailability( AUpdaterAsyncBase updateOrchestrator, UpdateAvailableCheckCompletedEventArgs args, IState<IStateMachine> nextState )
		{
			if ( updateOrchestrator == null )
			{
				throw new ArgumentNullException("updateOrchestrator");
			}
			_updateOrchestrator = updateOrchestrator;
			_args = args;
			_nextState = nextState;
		}

		public StateReportUpdateAvailability( AUpdaterAsyncBase updateOrchestrator, bool updateAvailable, bool cancelled, bool manuallyUninstall )
		{
			if ( updateOrchestrator == null )
			{
				throw new ArgumentNullException("updateOrchestrator");
			}
			_updateOrchestrator = updateOrchestrator;
			_args = new UpdateAvailableCheckCompletedEventArgs(updateAvailable, cancelled, manuallyUninstall);
		}

		public StateReportUpdateAvailability( AUpdaterAsyncBase updateOrchestrator, bool updateAvailable, bool cancelled, bool manuallyUninstall, IState<IStateMachine> nextState )
		{
			if ( updateOrchestrator == null )
			{
				throw new ArgumentNullException("updateOrchestrator");
			}
			_updateOrchestrator = updateOrchestrator;
			_args = new UpdateAvailableCheckCompletedEventArgs(updateAvailable, cancelled, manuallyUninstall);
			_nextState = nextState;
		}


        public void Enter()
        {
        }

        public void Execute(IStateMachine stateMachine)
		{
			// The orchestrator is passed as its own sender, so its subscribers see it as the
			// source of the result.
			_updateOrchestrator?.OnUpdateAvailableCheckCompleted(_updateOrchestrator, _args);
			if ( stateMachine != null ) 
			{ 
				// A null next state is passed to SetState unchanged.
				stateMachine.SetState(_nextState); 
			}
		}

        public void Exit()
        {
            _args = null;
            _updateOrchestrator = null;
        }
    }
}
