/*
 * Removes the previous version after an update has been installed. Enter hooks the uninstaller's
 * completion event and shows a progress window on the GUI thread, and Execute starts the
 * asynchronous uninstall. The completion handler shows a modal error window when the uninstall
 * fails, then shuts down, restarting or not as the constructor was told. Exit unhooks the event,
 * disposes the uninstaller and closes the window.
 */
using System;
using System.Threading;
using System.Windows;
using Alrano.Updater.ClickOnce.Uninstall;
using Alrano.Updater.ClickOnce.View;
using Alrano.Updater.ClickOnce.ViewModel;
using Application = System.Windows.Application;


namespace Alrano.Updater.ClickOnce.StateMachine
{
	public class StateManuallyUninstall : IState<IStateMachine>
	{

		private SynchronizationContext _guiThread;
		private RemovingPreviousVersionView _removingPreviousVersionView;
		private bool _shouldRestartApplication;
		private IStateMachine _stateMachine;
		private Uninstaller _uninstaller;


		/// <summary>
		/// The uninstaller arrives already holding its registry baseline from the update state;
		/// from here on this state owns and disposes it.
		/// </summary>
		public StateManuallyUninstall( Uninstaller uninstaller, SynchronizationContext guiThread, bool shouldRestartApplication )
		{
			if ( guiThread == null )
			{
				throw new ArgumentNullException("guiThread");
			}
			if ( uninstaller == null )
			{
				throw new ArgumentNullException("uninstaller");
			}
			_uninstaller = uninstaller;
			_guiThread = guiThread;
			_shouldRestartApplication = shouldRestartApplication;
		}


        public void Enter()
        {
            Uninstaller uninstaller = _uninstaller;
            if (uninstaller != null)
            {
                uninstaller.UninstallCompleted += new UninstallCompletedEventHandler(OnUninstallCompleted);
            }
            _guiThread?.Send((object state) =>
            {
                _removingPreviousVersionView = new RemovingPreviousVersionView();
                _removingPreviousVersionView.Show();
            }, null);
        }

        public void Execute(IStateMachine stateMachine)
		{
			_stateMachine = stateMachine;
			Uninstaller uninstaller = _uninstaller;
			if ( uninstaller != null ) 
			{ 
				// Returns at once; the outcome comes back through OnUninstallCompleted.
				uninstaller.UninstallApplicationAsync(); 
			}
		}

        public void Exit()
        {
            Uninstaller uninstaller = _uninstaller;
            if (uninstaller != null)
            {
                uninstaller.UninstallCompleted -= new UninstallCompletedEventHandler(OnUninstallCompleted);
                // The uninstaller is disposed here because this state took it over when it was
                // handed on.
                uninstaller.Dispose();
            }
            _guiThread?.Send((object state) =>
            {
                _removingPreviousVersionView?.Close();
            }, null);
            _guiThread = null;
            _removingPreviousVersionView = null;
            _stateMachine = null;
            _uninstaller = null;
        }


        private void OnUninstallCompleted( object sender, UninstallCompletedEventArgs e )
		{
			// Null args are treated as a failed uninstall.
			if ( e == null || !e.Success )
			{
				_guiThread?.Send((object state) =>
				{
					ErrorRemovingPreviousVersionView errorRemovingPreviousVersionView = new ErrorRemovingPreviousVersionView(new ErrorRemovingPreviousVersionViewModel());
					// ShowDialog inside Send blocks until the user closes the error window, so the
					// shutdown below waits for it.
					errorRemovingPreviousVersionView.ShowDialog();
				}, null);
			}
			IStateMachine stateMachine = _stateMachine;
			if ( stateMachine != null ) 
			{ 
				// Shutdown follows whether or not the uninstall succeeded.
				stateMachine.SetState(new StateShutdownApplication(_shouldRestartApplication)); 
			}
		}
	}
}
