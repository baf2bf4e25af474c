/*
 * Ends the process. Execute optionally calls Windows Forms Application.Restart to start a new
 * instance, then kills the current process, so no code after Execute runs in this process.
 */
using System.Diagnostics;
using System.Windows;
using Application = System.Windows.Forms.Application;


namespace Alrano.Updater.ClickOnce.StateMachine
{
	public class StateShutdownApplication : IState<IStateMachine>
	{

		private bool _shouldRestartApplication;


		public StateShutdownApplication( bool shouldRestartApplication )
		{
			_shouldRestartApplication = shouldRestartApplication;
		}


        public void Enter()
        {
        }

        public void Execute(IStateMachine stateMachine)
		{
			if ( _shouldRestartApplication )
			{
				Application.Restart();
			}
			// Runs even after a restart request, so the old instance ends right away.
			Process.GetCurrentProcess().Kill();
		}

        public void Exit()
        {
        }
    }
}
