/*
 * Looks up the ClickOnce uninstall command for an assembly in registry data, starts it as a
 * process, and pushes a StateFindWindows to answer that process's dialogs. Every Execute first
 * kills and disposes any process from the previous attempt, so this state holds at most one
 * uninstall process at a time. The state pops itself when attempts run out, when no single command
 * can be chosen, or when the process cannot be started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using log4net;
using Alrano.Logging.Log4Net;

namespace Alrano.Updater.ClickOnce.StateMachine
{
    public class StateUninstallCommand : IState<IStackStateMachine>
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// Counts processes started, including a start that throws; it is compared against
        /// AttemptsMaximum at the top of Execute.
        /// </summary>
        private uint _attempts;
        /// <summary>
        /// Entries for the assembly as seen before an install; GetUninstallString uses them to pick
        /// the entry that already existed.
        /// </summary>
        private IEnumerable<ClickOnceRegistryInfo> _preInstallRegistryBaseline;

        public StateUninstallCommand(string assemblyName, IEnumerable<ClickOnceRegistryInfo> preinstallRegistryBaseline, uint attemptsMax, TimeSpan attemptTimeout)
        {
            if (assemblyName == null)
            {
                throw new ArgumentNullException(nameof(assemblyName));
            }

            AssemblyName = assemblyName;
            AttemptsMaximum = attemptsMax;
            AttemptTimeout = attemptTimeout;

            _preInstallRegistryBaseline = preinstallRegistryBaseline;
            _attempts = 0;
        }

        public string AssemblyName { get; private set; }
        public uint AttemptsMaximum { get; set; }
        public TimeSpan AttemptTimeout { get; }
        public Process UninstallProcess { get; private set; }

        public static string GetUninstallString(string assemblyName, IEnumerable<ClickOnceRegistryInfo> preInstallRegistryBaseline = null)
        {
            // An uninstall string is returned only when a single entry can be chosen. With no
            // baseline and exactly one entry, that entry is used. With exactly two entries, one of
            // which matches a baseline string exactly, the matching entry is used. For example,
            // baseline {A} and current {A, B} give A; any other count gives null.
            var uninstallInfo = ClickOnceUtilities.GetClickOnceUninstallInfo(assemblyName)?.ToList();
            if (uninstallInfo == null)
            {
                return null;
            }

            var registryBaseline = preInstallRegistryBaseline?.ToList();
            // An empty baseline is treated as no baseline, so the single-entry rule can still
            // apply.
            if (registryBaseline != null && registryBaseline.Count == 0)
            {
                registryBaseline = null;
            }

            var preInstall = new List<ClickOnceRegistryInfo>();

            if (registryBaseline != null)
            {
                foreach (var currInfo in uninstallInfo)
                {
                    if (currInfo?.UninstallString != null)
                    {
                        var find = registryBaseline?.FirstOrDefault(info => !string.IsNullOrWhiteSpace(info?.UninstallString) && info.UninstallString.Equals(currInfo.UninstallString));
                        if (find != null)
                        {
                            preInstall.Add(currInfo);
                        }
                    }
                }
            }

            if (registryBaseline == null && uninstallInfo.Count == 1)
            {
                return uninstallInfo.FirstOrDefault()?.UninstallString;
            }
            // This test does not check whether a baseline was given, but preInstall can only be
            // filled when one was.
            if (uninstallInfo.Count == 2 && preInstall.Count == 1)
            {
                return preInstall.FirstOrDefault()?.UninstallString;
            }

            return null;
        }

        public void Enter()
        {
        }

        public void Execute(IStackStateMachine stateMachine)
        {
            // ALWAYS KILL THE PROCESS FIRST!!!
            DisposeUninstallProcess();

            // With AttemptsMaximum 2, processes are started while _attempts is 0, 1 and 2, so up
            // to three starts happen before this pops.
            if (_attempts > AttemptsMaximum)
            {
                // we can't do anything else...so pop state
                stateMachine?.PopState();
                return;
            }

            var file = GetUninstallString(AssemblyName, _preInstallRegistryBaseline);
            if (string.IsNullOrWhiteSpace(file))
            {
                stateMachine?.PopState();
                return;
            }

            Log?.Debug($"Found uninstall command: {file}");

            // The command is split at every space: the first token is run as the program, and the
            // rest are joined back with single spaces as its arguments.
            var tokens = file.Split(' ');
            if (tokens.Length == 0)
            {
                stateMachine?.PopState();
                return;
            }
            var command = tokens[0];
            var arguments = tokens.Length > 1 ? string.Join(" ", tokens, 1, tokens.Length - 1) : null;

            if (command == null)
            {
                stateMachine?.PopState();
                return;
            }

            // The count is raised before starting, so a start that throws still uses up an
            // attempt.
            ++_attempts;

            try
            {
                UninstallProcess = arguments != null ? Process.Start(command, arguments) : Process.Start(command);
            }
            catch (Exception)
            {
                stateMachine?.PopState();
                return;
            }

            // The pushed state gets the process object this state still owns, and this state later
            // kills and disposes that process.
            stateMachine?.PushState(new StateFindWindows(UninstallProcess, AttemptTimeout));
        }

        public void Exit()
        {
            DisposeUninstallProcess();
            AssemblyName = null;
        }

        private void DisposeUninstallProcess()
        {
            // Killing is tried only on a live process; each failure type is logged and swallowed
            // so that the disposal and clearing below still run.
            try
            {
                if (UninstallProcess != null && !UninstallProcess.HasExited)
                {
                    UninstallProcess.Kill();
                }
            }
            catch (Win32Exception e)
            {
                Log?.Error("Received Win32Exception when attempting to kill uninstall process.", e, true);
            }
            catch (NotSupportedException e)
            {
                Log?.Error(".NET believes we attempted to kill the uninstall process on a remote machine.", e, true);
            }
            catch (InvalidOperationException e)
            {
                Log?.Error("Attempted to kill an already exited uninstall process or attempted to kill an uninstall process that was never started. This most likely occurred as part of an unavoidable race condition.", e, true);
            }
            catch (Exception e)
            {
                Log?.Error("Unknown error when attempting to kill uninstall process.", e, true);
            }

            if (UninstallProcess != null)
            {
                try
                {
                    UninstallProcess.Dispose();
                }
                catch (Exception e)
                {
                    Log?.Error("Unknown error when attempting to dispose of uninstall process.", e, true);
                }
            }
            UninstallProcess = null;
        }
    }
}
