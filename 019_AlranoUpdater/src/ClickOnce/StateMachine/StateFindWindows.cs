/*
 * Drives the dialogs shown while an uninstall process runs. Each Execute call looks for top-level
 * windows by their title text and clicks buttons found among their children by text. The process
 * and timeout come from whoever constructs the state. The state pops itself once the process has
 * exited or been cleared, or once the timeout has run out since the first Execute call. On any one
 * call a maintenance window is handled in preference to an error window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using Alrano.Utilities;

namespace Alrano.Updater.ClickOnce.StateMachine
{
    public class StateFindWindows : IState<IStackStateMachine>
    {
        public StateFindWindows(Process uninstallProcess, TimeSpan timeout)
        {
            if (uninstallProcess == null)
            {
                throw new ArgumentNullException(nameof(uninstallProcess));
            }
            UninstallProcess = uninstallProcess;
            Timeout = timeout;

            // MinValue marks that no Execute has run yet, so the timeout clock starts on the first
            // Execute rather than at construction.
            _startTime = DateTime.MinValue;
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        
        private DateTime _startTime;

        public TimeSpan Timeout { get; set; }
        public Process UninstallProcess { get; private set; }

        public void Enter()
        {
        }

        public void Execute(IStackStateMachine stateMachine)
        {
            if (DateTime.MinValue == _startTime)
            {
                _startTime = DateTime.UtcNow;
            }

            if (UninstallProcess == null)
            {
                Log?.Debug("Uninstall process was null during execute, popping state.");
                stateMachine?.PopState();
                return;
            }

            // Once the process is gone there is nothing left to answer, so the state removes
            // itself from the stack.
            if (UninstallProcess.HasExited)
            {
                Log?.Debug("Uninstall process was has exited, popping state.");
                stateMachine?.PopState();
                return;
            }

            if (DateTime.UtcNow - _startTime > Timeout)
            {
                Log?.Warn("Uninstall attempt timeout has expired, popping state.");
                stateMachine?.PopState();
                return;
            }

            // Returning here skips the error-window search for this call, so an error dialog is
            // looked at only on a call where no maintenance window with both buttons was found.
            if (OrchestrateMaintenenceWindow())
            {
                Log?.Debug("Tried to orchestrate the maintenance window.");
                return;
            }
            if (OrchestrateErrorWindow())
            {
                Log?.Debug("Tried to orchestrate an error window.");
            }
        }

        public void Exit()
        {
            // Clearing the process makes any later Execute on this instance pop at once through
            // the null check.
            UninstallProcess = null;
        }

        private bool OrchestrateErrorWindow()
        {
            // Matches any top-level window whose text contains this phrase, with case ignored;
            // true comes back only if at least one such window had an OK child that was clicked.
            var foundErrorWindowHandles = SearchForWindow("Cannot Start Application");
            if (foundErrorWindowHandles == null)
            {
                return false;
            }

            var success = false;

            foreach (var foundErrorWindowHandle in foundErrorWindowHandles)
            {

                if (IntPtr.Zero == foundErrorWindowHandle)
                {
                    continue;
                }

                var okButtons = SearchForChildWindow(foundErrorWindowHandle, "OK")?.ToList();
                if (okButtons != null && okButtons.Any())
                {
                    foreach (var okButton in okButtons)
                    {
                        NativeMethods.PerformButtonClick(okButton);
                    }
                    success = true;
                }
            }

            return success;
        }

        private bool OrchestrateMaintenenceWindow()
        {
            // The leading space is part of the search text, so the word must follow a space in the
            // window title; case is ignored.
            var foundMaintenanceWindowHandles = SearchForWindow(" maintenance");
            if (foundMaintenanceWindowHandles == null)
            {
                return false;
            }

            var success = false;

            foreach (var foundMaintenanceWindowHandle in foundMaintenanceWindowHandles)
            {
                if (IntPtr.Zero == foundMaintenanceWindowHandle)
                {
                    continue;
                }

                var removeButtons = SearchForChildWindow(foundMaintenanceWindowHandle, "Remove the application from this computer")?.ToList();
                var okButtons = SearchForChildWindow(foundMaintenanceWindowHandle, "OK")?.ToList();
                // Both controls must be present before anything is clicked, and the removal option
                // is clicked before OK.
                if (removeButtons != null && removeButtons.Any() && okButtons != null && okButtons.Any())
                {
                    foreach (var removeButton in removeButtons)
                    {
                        NativeMethods.PerformButtonClick(removeButton);
                    }
                    foreach (var okButton in okButtons)
                    {
                        NativeMethods.PerformButtonClick(okButton);
                    }
                    success = true;
                }
            }

            return success;
        }

        private IEnumerable<IntPtr> SearchForChildWindow(IntPtr parentHandle, string text)
        {
            if (text == null)
            {
                return Enumerable.Empty<IntPtr>();
            }

            return NativeMethods.SearchForChildWindow(parentHandle, handle =>
            {
                // The buffer's capacity is passed as the length to read, so a longer caption takes
                // part in the match only up to that length.
                var sb = new StringBuilder(1024);
                NativeMethods.GetWindowText(handle, sb, sb.Capacity);
                return sb.ToString().ToLowerInvariant().Contains(text.ToLowerInvariant());
            });
        }

        private IEnumerable<IntPtr> SearchForWindow(string titleText)
        {
            if (titleText == null)
            {
                return Enumerable.Empty<IntPtr>();
            }

            // Both sides are lower-cased with the invariant culture, so this is a case-insensitive
            // substring test that does not depend on the user's locale.
            return NativeMethods.SearchForWindow(handle =>
            {
                var sb = new StringBuilder(1024);
                NativeMethods.GetWindowText(handle, sb, sb.Capacity);
                return sb.ToString().ToLowerInvariant().Contains(titleText.ToLowerInvariant());
            });
        }
    }
}
