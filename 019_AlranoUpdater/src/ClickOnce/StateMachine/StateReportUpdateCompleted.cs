/*
 * Reports the end of an update to the orchestrator through OnUpdateCompleted and then sets the
 * machine state to null. The args are either passed in directly, possibly null, or built from an
 * error, a cancelled flag, a user state and a new-version flag.
 */
using System;


namespace Alrano.Updater.ClickOnce.StateMachine
{
	public class StateReportUpdateCompleted : IState<IStateMachine>
	{

		private UpdateCompletedEventArgs _args;
		private AUpdaterAsyncBase _updateOrchestrator;


		public StateReportUpdateCompleted( AUpdaterAsyncBase updateOrchestrator, UpdateCompletedEventArgs args )
		{
			if ( updateOrchestrator == null )
			{
				throw new ArgumentNullException("updateOrchestrator");
			}
			_updateOrchestrator = updateOrchestrator;
			_args = args;
		}

		public StateReportUpdateCompleted( AUpdaterAsyncBase updateOrchestrator, Exception error, bool cancelled, object userState, bool hasLaunchedNewVersion )
		{
			if ( updateOrchestrator == null )
			{
				throw new ArgumentNullException("updateOrchestrator");
			}
			_updateOrchestrator = updateOrchestrator;
			// The callers in these states pass a null error, cancelled true, no user state and
			// false here.
			_args = new UpdateCompletedEventArgs(error, cancelled, userState, hasLaunchedNewVersion);
		}


        public void Enter()
        {
        }

        public void Execute(IStateMachine stateMachine)
		{
			_updateOrchestrator?.OnUpdateCompleted(_updateOrchestrator, _args);
			if ( stateMachine != null ) 
			{ 
				stateMachine.SetState(null); 
			}
		}

        public void Exit()
        {
            _args = null;
            _updateOrchestrator = null;
        }
    }
}
