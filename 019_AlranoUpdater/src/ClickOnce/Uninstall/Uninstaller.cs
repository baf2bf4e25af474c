using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;
using log4net;
using Alrano.Updater.ClickOnce.StateMachine;
using Alrano.Updater.Exceptions;

namespace Alrano.Updater.ClickOnce.Uninstall
{
    /// <summary>
    /// Class handles initiating the uninstall of the .NET assembly application.
    /// </summary>
    public class Uninstaller : IStackStateMachine
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes an instance of the <see cref="Uninstaller"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Throws if <paramref name="assemblyName"/> is null.</exception>
        public Uninstaller(string assemblyName)
        {
            if (assemblyName == null)
            {
                throw new ArgumentNullException("assemblyName");
            }

            _assemblyName = assemblyName;
            _uninstallStateStack = new Stack<IState<IStackStateMachine>>();

            // Allow the UI to update before starting the uninstall
            _uninstallProgressTimer = new Timer(200) { AutoReset = false };
            // AutoReset is false, so each Elapsed fires once. The handler restarts the timer only
            // when a state ran, so one tick finishes before the next is scheduled, and the loop
            // ends when the stack is empty.
            _uninstallProgressTimer.Elapsed += OnUninstallProgressTimerElapsed;
        }

        /// <summary>
        /// De-constructs an instance of the <see cref="Uninstaller"/> class.
        /// </summary>
        ~Uninstaller()
        {
            // The finalizer passes false, so Dispose returns at once and the timer and stack are
            // left alone.
            Dispose(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when an uninstall has been completed.
        /// </summary>
        public event UninstallCompletedEventHandler UninstallCompleted;

        #endregion

        #region Methods

        /// <summary>
        /// Logs the current registry state of ClickOnce.
        /// This method allows us to compare the Uninstall Strings prior to uninstalling the application, and
        /// determining the exit code of the Uninstall.exe (Why .msi doesn't spawn a process and wait for it's
        /// exit code is beyond me).
        /// </summary>
        public void CreateRegistryBaseline()
        {
            // This must run before UninstallApplicationAsync, because the command takes the
            // baseline when it is built. ToList keeps a snapshot, and a null result from the
            // lookup leaves the baseline null.
            _preInstallBaseline = ClickOnceUtilities.GetClickOnceUninstallInfo(_assemblyName)?.ToList();
        }

        /// <summary>
        /// Dispose of this class's resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Pops the current state from the stack and calls its Exit method.
        /// </summary>
        /// <returns>True if a state was popped from the stack, false if otherwise.</returns>
        public bool PopState()
        {
            IState<IStackStateMachine> state;
            lock (_uninstallStackLock)
            {
                if (_uninstallStateStack == null || _uninstallStateStack.Count <= 0)
                {
                    return false;
                }

                state = _uninstallStateStack.Pop();
            }

            // Exit runs outside the lock, so other threads are not held up while it runs.
            state?.Exit();
            Log?.Debug($"The following state was popped: {state}");

            return true;
        }

        /// <summary>
        /// Pushes a specified state onto the stack, calling it's Enter
        /// method before pushing onto the stack.
        /// </summary>
        /// <param name="state">The state to push onto the stack.</param>
        /// <returns>True if state was pushed onto the stack, false if otherwise.</returns>
        public bool PushState(IState<IStackStateMachine> state)
        {
            if (state == null)
            {
                return false;
            }

            // Enter runs before the disposed check, so after Dispose a state can be entered and
            // then not pushed, and false is returned.
            state.Enter();
            lock (_uninstallStackLock)
            {
                if (_uninstallStateStack == null)
                {
                    return false;
                }

                _uninstallStateStack.Push(state);
            }
            Log?.Debug($"The following state was pushed: {state}");

            return true;
        }

        /// <summary>
        /// Call the .NET uninstaller asynchronously.
        /// </summary>
        /// <returns>True if uninstall was initiatlized, false if otherwise.</returns>
        /// <exception cref="UninstallException">Can throw.</exception>
        public bool UninstallApplicationAsync()
        {
            bool retVal;
            lock (_uninstallStackLock)
            {
                if (_uninstallStateStack == null)
                {
                    return false;
                }

                // A non-empty stack means a run is already under way, so a second call throws
                // instead of stacking another command.
                if (_uninstallStateStack.Count > 0)
                {
                    throw new UninstallException("Uninstall already in progress.");
                }

                // PushState takes the same lock again. This works because lock is reentrant on the
                // same thread. TimeSpan(0, 0, 5, 0) is 5 minutes.
                retVal = PushState(new StateUninstallCommand(_assemblyName, _preInstallBaseline, 5u, new TimeSpan(0, 0, 5, 0)));
            }

            // The timer starts only if the command was pushed, and its first tick comes 200 ms
            // later.
            if (retVal)
            {
                _uninstallProgressTimer?.Start();
            }

            return retVal;
        }

        #endregion

        #region Underlying Methods

        /// <summary>
        /// Dispose of this class's resources.
        /// </summary>
        /// <param name="disposing">
        /// indicates we are being called to Dispose of this class.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Nulling the timer makes the handler's restart call do nothing if a tick is already
            // running.
            _uninstallProgressTimer?.Stop();
            _uninstallProgressTimer = null;

            lock (_uninstallStackLock)
            {
                _uninstallStateStack?.Clear();
                // A null stack marks the object as disposed. Push, Pop, Execute and
                // UninstallApplicationAsync all return false once it is null.
                _uninstallStateStack = null;
            }
        }

        /// <summary>
        /// Executes the action associated with the current state.
        /// </summary>
        /// <returns>True if state could be executed, false if otherwise.</returns>
        private bool Execute()
        {
            IState<IStackStateMachine> state;
            lock (_uninstallStackLock)
            {
                if (_uninstallStateStack == null || _uninstallStateStack.Count <= 0)
                {
                    return false;
                }

                // Peek leaves the state on the stack, so the same state runs again on every tick
                // until something calls PopState.
                state = _uninstallStateStack.Peek();
            }

            if (state == null)
            {
                return false;
            }

            Log?.Debug($"The following state was executed: {state}");
            // The state runs outside the lock, so PushState and PopState calls from other threads
            // are not blocked during a long step.
            state.Execute(this);

            return true;

        }

        /// <summary>
        /// Called when the Uninstall progress timer has elapsed. This is used to kick off
        /// the stack state machine.
        /// </summary>
        /// <param name="sender">The sender of this event. Should be the <see cref="_uninstallProgressTimer"/> instance.</param>
        /// <param name="e">The elapsed event arguments.</param>
        private void OnUninstallProgressTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (Execute())
            {
                _uninstallProgressTimer?.Start();
                return;
            }

            // Uninstall completed
            string uninstallString = StateUninstallCommand.GetUninstallString(_assemblyName, _preInstallBaseline);
            // A null or empty uninstall string is reported as successful removal.
            var result = uninstallString?.ToList();
            UninstallCompleted?.Invoke(this, new UninstallCompletedEventArgs(result == null || result.Count == 0));
        }

        /// <summary>
        /// The log for this class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        #endregion

        #region Data Members

        /// <summary>
        /// Name of the assembly to uninstall.
        /// </summary>
        private readonly string _assemblyName;

        /// <summary>
        /// The Uninstall state stack.
        /// </summary>
        private Stack<IState<IStackStateMachine>> _uninstallStateStack;

        /// <summary>
        /// Used to synchronize access to the <see cref="_uninstallStateStack"/>.
        /// </summary>
        private readonly object _uninstallStackLock = new object();

        /// <summary>
        /// Collection of registry values prior to uninstall.
        /// </summary>
        private IEnumerable<ClickOnceRegistryInfo> _preInstallBaseline;

        /// <summary>
        /// Used to kick off the Uninstall sequence.
        /// </summary>
        private Timer _uninstallProgressTimer;

        #endregion
    }
}
