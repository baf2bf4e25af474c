/*
 * Runs the update-check step of the updater state machine. Enter subscribes to the updater's
 * check-completed event and shows a launching window on the GUI thread. Execute records the
 * machine and calls UpdateAvailable on the updater; a null updater or a false return reports "no
 * update, cancelled" at once, while a true return leaves the state waiting for the event handler.
 * Both paths end in ReportUpdateAvailability, which moves to a reporting state and, when
 * installing is enabled, chains to a prompt or a completion report. Closing the window cancels and
 * shuts down without restart, and Exit removes the window and the subscription.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using Alrano.Updater.ClickOnce.View;
using Application = System.Windows.Application;


namespace Alrano.Updater.ClickOnce.StateMachine
{
	public class StateCheckForUpdate : IState<IStateMachine>
	{

		private ImageSource _applicationIcon;
		private string _applicationName;
		private string _assemblyName;
		private SynchronizationContext _guiThread;
		private LaunchingApplicationView _launchingApplicationView;
		private bool _shouldInstallUpdate;
		private IStateMachine _stateMachine;
		private AUpdaterAsyncBase _updateOrchestrator;
		private AUpdaterAsyncBase _updater;
		private string _updateSource;
		/// <summary>
		/// Taken around both creating the launching view in Enter and tearing it down in Exit, so
		/// the two view updates cannot interleave.
		/// </summary>
		private readonly object _launchingApplicationGuiLock = new object();


		/// <summary>
		/// Orchestrator, updater, GUI context and assembly name are required; application name,
		/// update source and icon may be null and are only passed on to later states.
		/// </summary>
		public StateCheckForUpdate( AUpdaterAsyncBase updateOrchestrator, AUpdaterAsyncBase updater, SynchronizationContext guiThread, bool shouldInstallUpdate, string assemblyName, string applicationName, string updateSource, ImageSource applicationIcon )
		{
			if ( updateOrchestrator == null )
			{
				throw new ArgumentNullException("updateOrchestrator");
			}
			if ( updater == null )
			{
				throw new ArgumentNullException("updater");
			}
			if ( guiThread == null )
			{
				throw new ArgumentNullException("guiThread");
			}
			if ( assemblyName == null )
			{
				throw new ArgumentNullException("assemblyName");
			}
			_applicationIcon = applicationIcon;
			_applicationName = applicationName;
			_assemblyName = assemblyName;
			_updateSource = updateSource;
			_shouldInstallUpdate = shouldInstallUpdate;
			_guiThread = guiThread;
			_updater = updater;
			_updateOrchestrator = updateOrchestrator;
		}


        public void Enter()
        {
            AUpdaterAsyncBase updaterAsyncBase = _updater;
            if (updaterAsyncBase != null)
            {
                // Subscribed before Execute calls UpdateAvailable, so a completion raised during
                // or right after that call still reaches this state.
                updaterAsyncBase.UpdateAvailableCheckCompleted += new UpdateAvailableCheckCompletedEventHandler(OnUpdaterUpdateAvailableCheckCompleted);
            }
            // Send runs the lambda on the GUI context and blocks until it returns, so the window
            // exists before Enter finishes.
            _guiThread?.Send((object state) =>
            {
                lock (_launchingApplicationGuiLock)
                {
                    _launchingApplicationView = new LaunchingApplicationView();
                    _launchingApplicationView.Closed += OnLaunchingApplicationViewClosed;
                    _launchingApplicationView.Show();
                }
            }, null);
        }

        public void Execute(IStateMachine stateMachine)
		{
			_stateMachine = stateMachine;
            AUpdaterAsyncBase updaterAsyncBase = _updater;
            // Here a missing updater and a false return are treated the same: no update, flagged
            // as cancelled, no manual uninstall.
            if (updaterAsyncBase == null || !updaterAsyncBase.UpdateAvailable())
			{
				ReportUpdateAvailability(false, true, false);
			}
		}
        public void Exit()
        {
            _guiThread?.Send((object state) =>
            {
                lock (_launchingApplicationGuiLock)
                {
                    if (_launchingApplicationView != null)
                    {
                        // The Closed handler is removed before Close so that closing the window
                        // here does not run OnLaunchingApplicationViewClosed, which would cancel
                        // the update and shut the application down.
                        _launchingApplicationView.Closed -= OnLaunchingApplicationViewClosed;
                        _launchingApplicationView.Close();
                        _launchingApplicationView = null;
                    }
                }
            }, null);
            AUpdaterAsyncBase updaterAsyncBase = _updater;
            if (updaterAsyncBase != null)
            {
                // Removing a newly built delegate works because delegates compare equal when they
                // have the same target and method.
                updaterAsyncBase.UpdateAvailableCheckCompleted -= new UpdateAvailableCheckCompletedEventHandler(OnUpdaterUpdateAvailableCheckCompleted);
            }
            // With these cleared, handlers that still fire after Exit find a null machine or
            // updater and skip their work.
            _applicationIcon = null;
            _applicationName = null;
            _guiThread = null;
            _stateMachine = null;
            _updater = null;
            _updateSource = null;
            _updateOrchestrator = null;
        }


        /// <summary>
        /// Runs when the launching window is closed while this state is active; the check is
        /// cancelled and the process ends without restart.
        /// </summary>
        private void OnLaunchingApplicationViewClosed(object sender, EventArgs e)
		{
			AUpdaterAsyncBase updater = _updater;
			if ( updater != null ) 
			{ 
				updater.CancelUpdate(); 
			}
			IStateMachine stateMachine = _stateMachine;
			if ( stateMachine != null ) 
			{ 
				stateMachine.SetState(new StateShutdownApplication(false)); 
			}
		}

		private void OnUpdaterUpdateAvailableCheckCompleted( object sender, UpdateAvailableCheckCompletedEventArgs e )
		{
			// Null event args count as no update and cancelled, and the report state gets no next
			// state, even when installing is enabled.
			if ( e == null )
			{
				IStateMachine stateMachine2 = _stateMachine;
				if ( stateMachine2 != null )
				{
					AUpdaterAsyncBase updateOrchestrator = _updateOrchestrator;
					stateMachine2.SetState(new StateReportUpdateAvailability(updateOrchestrator, false, true, false));
				}
				return;
			}
			ReportUpdateAvailability(e.UpdateAvailable, e.Cancelled, e.ManuallyUninstall);
		}

        /// <summary>
        /// Picks the follow-up state from two flags. For example, updateAvailable true with
        /// _shouldInstallUpdate true reports, then prompts; with _shouldInstallUpdate false it
        /// reports and has a null next state. updateAvailable false with installing enabled
        /// reports, then reports a cancelled completion.
        /// </summary>
        private void ReportUpdateAvailability(bool updateAvailable, bool cancelled, bool manuallyUninstall)
		{
			if ( updateAvailable )
			{
				IState<IStateMachine> nextState = null;
				if ( _shouldInstallUpdate )
				{
					nextState = new StatePromptForUpdate(_updateOrchestrator, _updater, _guiThread, _assemblyName, _applicationName, _updateSource, _applicationIcon, manuallyUninstall);
				}
				IStateMachine stateMachine = _stateMachine;
				if ( stateMachine != null )
				{
					stateMachine.SetState(new StateReportUpdateAvailability(_updateOrchestrator, updateAvailable, cancelled, manuallyUninstall, nextState));
				}
				return;
			}
			IState<IStateMachine> stateReportUpdateCompleted = null;
			if ( _shouldInstallUpdate )
			{
				stateReportUpdateCompleted = new StateReportUpdateCompleted(_updateOrchestrator, null, true, null, false);
			}
			IStateMachine stateMachine2 = _stateMachine;
			if ( stateMachine2 != null )
			{
				stateMachine2.SetState(new StateReportUpdateAvailability(_updateOrchestrator, updateAvailable, cancelled, manuallyUninstall, stateReportUpdateCompleted));
			}
		}
	}
}
