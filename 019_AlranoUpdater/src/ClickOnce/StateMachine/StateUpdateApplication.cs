/*
 * Downloads and installs the update while showing progress. Enter hooks the updater's progress and
 * completion events and builds the progress window and view model on the GUI thread. Execute takes
 * a registry baseline through an Uninstaller when a manual uninstall is needed, then starts the
 * update. A failed start or a failed completion shows an error box and reports completion. Success
 * moves to StateManuallyUninstall, which takes over the uninstaller, or straight to shutdown,
 * restarting unless the updater already launched the new version.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Alrano.Updater.ClickOnce.Uninstall;
using Alrano.Updater.ClickOnce.View;
using Alrano.Updater.ClickOnce.ViewModel;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;


namespace Alrano.Updater.ClickOnce.StateMachine
{
	public class StateUpdateApplication : IState<IStateMachine>
	{

		private ImageSource _applicationIcon;
		private string _applicationName;
		private string _assemblyName;
		private SynchronizationContext _guiThread;
		private bool _shouldManuallyUninstall;
		private IStateMachine _stateMachine;
		/// <summary>
		/// Created in Execute only when a manual uninstall is needed; this state owns it until
		/// OnUpdateCompleted hands it on.
		/// </summary>
		private Uninstaller _uninstaller;
		private AUpdaterAsyncBase _updateOrchestrator;
		private AUpdaterAsyncBase _updater;
		private UpdaterView _updaterView;
		private UpdaterViewModel _updaterViewModel;
		private string _updateSource;


		public StateUpdateApplication( AUpdaterAsyncBase updateOrchestrator, AUpdaterAsyncBase updater, SynchronizationContext guiThread, string assemblyName, string applicationName, string updateSource, ImageSource applicationIcon, bool shouldManuallyUninstall )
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
			_updater = updater;
			_applicationIcon = applicationIcon;
			_assemblyName = assemblyName;
			_applicationName = applicationName;
			_updateSource = updateSource;
			_shouldManuallyUninstall = shouldManuallyUninstall;
			_updateOrchestrator = updateOrchestrator;
		}


        public void Enter()
        {
            AUpdaterAsyncBase updater = _updater;
            if (updater != null)
            {
                updater.UpdateProgressChanged += new UpdateProgressChangedEventHandler(OnUpdateProgressChanged);
                updater.UpdateCompleted += new UpdateCompletedEventHandler(OnUpdateCompleted);
            }
            _guiThread?.Send((object state) =>
            {
                UpdaterViewModel updaterViewModel = new UpdaterViewModel(_applicationName, _updateSource, _applicationIcon);
                updaterViewModel.CancelClicked += new EventHandler<EventArgs>(OnCancelClicked);
                UpdaterView updaterView = new UpdaterView(updaterViewModel);
                updaterView.Closed += OnUpdaterViewClosed;
                updaterView.Show();
                _updaterView = updaterView;
                _updaterViewModel = updaterViewModel;
            }, null);
        }

        public void Execute(IStateMachine stateMachine)
		{
			_stateMachine = stateMachine;
			if ( _shouldManuallyUninstall )
			{
				Uninstaller uninstaller = new Uninstaller(_assemblyName);
				// The baseline is taken before PerformUpdate is called.
				uninstaller.CreateRegistryBaseline();
				_uninstaller = uninstaller;
			}
			AUpdaterAsyncBase updater = _updater;
			// A false return from PerformUpdate is handled like a failed completion, but it is
			// reported as a cancellation with no error.
			if ( updater == null || !updater.PerformUpdate() )
			{
				ShowInstallFailedDialog();
				if ( stateMachine != null ) 
				{ 
					stateMachine.SetState(new StateReportUpdateCompleted(_updateOrchestrator, null, true, null, false)); 
				}
			}
		}

        public void Exit()
        {
            AUpdaterAsyncBase updater = _updater;
            if (updater != null)
            {
                updater.UpdateProgressChanged -= new UpdateProgressChangedEventHandler(OnUpdateProgressChanged);
                updater.UpdateCompleted -= new UpdateCompletedEventHandler(OnUpdateCompleted);
            }
            // Disposes the uninstaller only if it was not handed on, because the handoff nulls
            // this field.
            _uninstaller?.Dispose();
            DisposeUpdaterView();
            _uninstaller = null;
            _applicationIcon = null;
            _applicationName = null;
            _guiThread = null;
            _stateMachine = null;
            _updater = null;
            _updaterView = null;
            _updaterViewModel = null;
            _updateSource = null;
        }

        public void ShowInstallFailedDialog()
		{
			// Send blocks until the user dismisses the message box.
			_guiThread?.Send((object state) => MessageBox.Show("Application download did not succeed. Check your network connection, or contact your system administrator or network service provider.", "Cannot Start Application", MessageBoxButton.OK), null);
		}


        private void DisposeUpdaterView()
        {
            _guiThread?.Send((object state) =>
            {
                UpdaterView updaterView = _updaterView;
                if (updaterView != null)
                {
                    // Detached before Close so that closing the window here does not cancel the
                    // update and shut down.
                    updaterView.Closed -= new EventHandler(OnUpdaterViewClosed);
                    updaterView.Close();
                }
                _updaterView = null;
                UpdaterViewModel updaterViewModel = _updaterViewModel;
                if (updaterViewModel != null)
                {
                    updaterViewModel.Dispose();
                }
                _updaterViewModel = null;
            }, null);
        }

        /// <summary>
        /// Cancel reports a cancelled completion instead of shutting down; the window stays open
        /// until Exit closes it.
        /// </summary>
        private void OnCancelClicked(object sender, EventArgs e)
		{
			AUpdaterAsyncBase updater = _updater;
			if ( updater != null ) 
			{ 
				updater.CancelUpdate(); 
			}
			IStateMachine stateMachine = _stateMachine;
			if ( stateMachine != null ) 
			{ 
				stateMachine.SetState(new StateReportUpdateCompleted(_updateOrchestrator, null, true, null, false)); 
			}
		}

        private void OnUpdateCompleted( object sender, UpdateCompletedEventArgs e )
		{
			// Success needs non-null args, no error and no cancellation; anything else takes the
			// failure path.
			bool success = e != null && e.Error == null && !e.Cancelled;
			IStateMachine stateMachine = _stateMachine;
			if ( !success )
			{
				// The progress window is closed before the error box appears.
				DisposeUpdaterView();
				ShowInstallFailedDialog();
				if ( stateMachine != null ) 
				{ 
					// The updater's own args are passed on unchanged, null included.
					stateMachine.SetState(new StateReportUpdateCompleted(_updateOrchestrator, e)); 
				}
				return;
			}
			// Example: HasLaunchedNewVersion true gives false here, so shutdown does not restart.
			bool shouldRestartApplication = !e.HasLaunchedNewVersion;
			if ( _shouldManuallyUninstall )
			{
				Uninstaller uninstaller = _uninstaller;
				// Nulling the field transfers ownership: Exit will not dispose the uninstaller,
				// and StateManuallyUninstall disposes it instead.
				_uninstaller = null;
				if ( stateMachine != null )
				{
					stateMachine.SetState(new StateManuallyUninstall(uninstaller, _guiThread, shouldRestartApplication));
					return;
				}
			}
			else if ( stateMachine != null ) 
			{ 
				stateMachine.SetState(new StateShutdownApplication(shouldRestartApplication)); 
			}
		}

        private void OnUpdateProgressChanged( object sender, UpdateProgressChangedEventArgs e )
		{
			_guiThread?.Send((object state) =>
			{
				UpdaterViewModel updaterViewModel = _updaterViewModel;
				if ( updaterViewModel == null || e == null )
				{
					return;
				}
				// TotalSizeBytes is assigned only when the total differs; the downloaded count is
				// set on every report.
				if ( updaterViewModel.TotalSizeBytes != e.BytesTotal )
				{
					updaterViewModel.TotalSizeBytes = e.BytesTotal;
				}
				updaterViewModel.DownloadedBytes = e.BytesCompleted;
			}, null);
		}

		/// <summary>
		/// Closing the progress window counts as abandoning the update: it is cancelled and the
		/// process ends without restart.
		/// </summary>
		private void OnUpdaterViewClosed( object sender, EventArgs e )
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
	}
}
