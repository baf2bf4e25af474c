/*
 * Asks the user whether to install an available update. Enter builds the view model and window on
 * the GUI thread, wiring the OK and Skip events and the window's Closed event. Execute only
 * records the machine, so clicks that arrive before it have no effect. OK moves to
 * StateUpdateApplication with the full context passed on, Skip reports a cancelled completion, and
 * closing the window shuts down without restart. Exit closes the window, with its Closed handler
 * removed first, and disposes the view model.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Alrano.Updater.ClickOnce.View;
using Alrano.Updater.ClickOnce.ViewModel;
using Application = System.Windows.Application;


namespace Alrano.Updater.ClickOnce.StateMachine
{
	public class StatePromptForUpdate : IState<IStateMachine>
	{

		private ImageSource _applicationIcon;
		private string _applicationName;
		private string _assemblyName;
		private SynchronizationContext _guiThread;
		private bool _shouldManuallyUninstall;
		private IStateMachine _stateMachine;
		private UpdateAvailableView _updateAvailableView;
		private UpdateAvailableViewModel _updateAvailableViewModel;
		private AUpdaterAsyncBase _updateOrchestrator;
		private AUpdaterAsyncBase _updater;
		private string _updateSource;


		public StatePromptForUpdate( AUpdaterAsyncBase updateOrchestrator, AUpdaterAsyncBase updater, SynchronizationContext guiThread, string assemblyName, string applicationName, string updateSource, ImageSource applicationIcon, bool shouldManuallyUninstall )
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
			_guiThread = guiThread;
			_assemblyName = assemblyName;
			_applicationName = applicationName;
			_updateSource = updateSource;
			_updater = updater;
			_updateOrchestrator = updateOrchestrator;
			_applicationIcon = applicationIcon;
			_shouldManuallyUninstall = shouldManuallyUninstall;
		}


        public void Enter()
        {
            _guiThread?.Send((object state) =>
            {
                // A null application name is shown as "Application".
                UpdateAvailableViewModel updateAvailableViewModel = new UpdateAvailableViewModel(_applicationName ?? "Application", _updateSource);
                updateAvailableViewModel.OkButtonClicked += new EventHandler<EventArgs>(OnOkButtonClicked);
                updateAvailableViewModel.SkipButtonClicked += new EventHandler<EventArgs>(OnSkipButtonClicked);
                UpdateAvailableView updateAvailableView = new UpdateAvailableView(updateAvailableViewModel);
                updateAvailableView.Closed += OnUpdateAvailableViewClosed;
                updateAvailableView.Show();
                // Both fields are set only after Show returns, and both stay null if building the
                // view throws.
                _updateAvailableView = updateAvailableView;
                _updateAvailableViewModel = updateAvailableViewModel;
            }, null);
        }

        public void Execute(IStateMachine stateMachine)
		{
			_stateMachine = stateMachine;
		}

        public void Exit()
        {
            // Runs synchronously on the GUI context before the fields below are cleared, because
            // CloseUpdateAvailableView reads them.
            _guiThread?.Send(new SendOrPostCallback(CloseUpdateAvailableView), null);
            _applicationIcon = null;
            _applicationName = null;
            _guiThread = null;
            _stateMachine = null;
            _updateAvailableView = null;
            _updateAvailableViewModel = null;
            _updater = null;
            _updateSource = null;
            _updateOrchestrator = null;
        }


        private void OnOkButtonClicked( object sender, EventArgs e )
		{
			IStateMachine stateMachine = _stateMachine;
			if ( stateMachine != null )
			{
				AUpdaterAsyncBase updateOrchestrator = _updateOrchestrator;
				// The manual-uninstall flag from the availability check is carried into the update
				// state.
				stateMachine.SetState(new StateUpdateApplication(updateOrchestrator, _updater, _guiThread, _assemblyName, _applicationName, _updateSource, _applicationIcon, _shouldManuallyUninstall));
			}
		}

		private void OnSkipButtonClicked( object sender, EventArgs e )
		{
			IStateMachine stateMachine = _stateMachine;
			if ( stateMachine != null ) 
			{ 
				// Skipping is reported as a cancelled update with no error, no user state and no
				// new version launched.
				stateMachine.SetState(new StateReportUpdateCompleted(_updateOrchestrator, null, true, null, false)); 
			}
		}

		/// <summary>
		/// Reached only when the window closes by other means than Exit, because Exit removes this
		/// handler first.
		/// </summary>
		private void OnUpdateAvailableViewClosed( object sender, EventArgs e )
		{
			IStateMachine stateMachine = _stateMachine;
			if ( stateMachine != null ) 
			{ 
				stateMachine.SetState(new StateShutdownApplication(false)); 
			}
		}

        private void CloseUpdateAvailableView(object state)
        {
            UpdateAvailableView updateAvailableView = _updateAvailableView;
            if (updateAvailableView != null)
            {
                // Detached before Close so that closing the window from Exit does not trigger the
                // shutdown handler.
                updateAvailableView.Closed -= OnUpdateAvailableViewClosed;
                updateAvailableView.Close();
            }
            _updateAvailableViewModel?.Dispose();
        }
    }
}
