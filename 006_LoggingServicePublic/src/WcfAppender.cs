/*
 * Provides a log4net appender that sends logging events to the remote logging service over WCF
 * without blocking the logging caller. Append only queues events; a dedicated thread started by
 * ActivateOptions connects with a BasicHttpBinding channel, gets a token for the current Windows
 * user and starts a session before it drains the queue. If that setup fails, the thread sets a
 * flag and empties the queue under a shared lock, and Append drops every later event. OnClose
 * queues a sentinel event, which makes the thread stop the session and exit, and waits up to
 * ShutdownTimeout for it.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using log4net.Appender;
using log4net.Core;

namespace LoggingService.Public
{
    public class WcfAppender : AppenderSkeleton
    {
        #region Private properties

#pragma warning disable IDE1006 // Naming Styles
        private string _authToken;
        private bool _initialized;
        /// <summary>
        /// Set only by the logging thread under _initializationLock and never reset, so after a
        /// failed setup Append discards all events.
        /// </summary>
        private bool _failedInitialization;
        private ILoggingService _loggingService;
        private StringWriter _writer;
        private Thread _loggingThread;
        private BlockingCollection<LoggingEvent> _loggingEvents;
        /// <summary>
        /// Compared by reference in the logging thread as the stop signal, so its contents never
        /// matter.
        /// </summary>
        private LoggingEvent _sentinel;

        /// <summary>
        /// Makes Append's flag check and enqueue atomic with the thread's flag-set and drain, so no
        /// event lands in the queue after it has been drained.
        /// </summary>
        private readonly object _initializationLock = new object();

        #endregion
        /// <summary>
        /// -1 means no session, and the logging thread skips events while it stays -1.
        /// </summary>
        private int _sessionId = -1;

        #region Public properties
        public string WcfServiceAddress { get; set; }
        /// <summary>
        /// Milliseconds passed to Thread.Join in OnClose.
        /// </summary>
        public int ShutdownTimeout { get; set; }
        #endregion

        #region Ctor
        public WcfAppender()
        {
            _loggingEvents = new BlockingCollection<LoggingEvent>();
            _loggingThread = new Thread(AppendingThread);
            // A foreground thread keeps the process alive until it exits, giving queued events a
            // chance to be sent.
            _loggingThread.IsBackground = false;
            _writer = new StringWriter(CultureInfo.InvariantCulture);
            _sentinel = new LoggingEvent(new LoggingEventData());

            // Set ShutdownTimeout initially to 30s
            // Can be changed in the config file by using <ShutdownTimeout value="milliseconds"/>
            ShutdownTimeout = 30000;
        }

        #endregion

        #region Dtor

        ~WcfAppender()
        {
            if (_writer != null)
            {
                _writer.Dispose();
                _writer = null;
            }
        }

        /// <summary>
        /// Returns false when no address is configured, the channel or token is null, or any call
        /// throws; otherwise returns true with whatever session id the service returned.
        /// </summary>
        private bool Initialize()
        {
            if (WcfServiceAddress == null)
            {
                return false;
            }

            try
            {
                EndpointAddress endpointAddress = new EndpointAddress(WcfServiceAddress);
                BasicHttpBinding binding = new BasicHttpBinding();
                _loggingService = ChannelFactory<ILoggingService>.CreateChannel(binding, endpointAddress);

                if (_loggingService == null)
                {
                    return false;
                }

                _authToken = _loggingService.GetAuthenticationToken(WindowsIdentity.GetCurrent().Name);

                if (_authToken == null)
                {
                    return false;
                }

                string applicationName = Assembly.GetEntryAssembly()?.GetName().Name;

                // A network-deployed ClickOnce version takes precedence over the entry assembly
                // version, and either may end up null.
                string version = System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed
                                    ? System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion?.ToString()
                                    : Assembly.GetEntryAssembly()?.GetName()
                                              .Version?.ToString();

                _sessionId = _loggingService.StartSession(_authToken, applicationName, version);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Util

        public void AppendingThread()
        {
            try
            {
                var loggingEvents = _loggingEvents;
                if (loggingEvents == null)
                {
                    return;
                }

                // Events appended while this setup is running simply wait in the queue.
                if (!_initialized)
                {
                    _initialized = Initialize();
                    if (!_initialized)
                    {
                        lock (_initializationLock)
                        {
                            _failedInitialization = true;
                            // Draining under the same lock that Append takes means events queued
                            // before the failure are dropped too.
                            while (loggingEvents.Count > 0)
                                loggingEvents.Take();
                        }
                        return;
                    }
                }

                // Blocks while the queue is empty, and leaves only by returning when the sentinel
                // arrives.
                foreach (var loggingEvent in loggingEvents.GetConsumingEnumerable())
                {
                    try
                    {
                        // The sentinel is queued after pending events, so those are sent before
                        // the session is stopped.
                        if (loggingEvent == _sentinel)
                        {
                            _loggingService?.StopSession(_authToken, _sessionId);
                            return;
                        }

                        // Events without a level are skipped, as is everything when no token or
                        // session exists.
                        if (loggingEvent == null || null == loggingEvent.Level || string.IsNullOrEmpty(_authToken) || -1 == _sessionId)
                        {
                            continue;
                        }

                        string message;
                        if (Layout != null)
                        {
                            Layout.Format(_writer, loggingEvent);
                            message = _writer.ToString();
                            // The writer is reused for every event, so it is emptied here to keep
                            // one message from carrying into the next.
                            _writer.GetStringBuilder()?.Remove(0, _writer.GetStringBuilder()
                                                                          .Length);
                        }
                        else
                        {
                            message = loggingEvent.MessageObject?.ToString();
                        }

                        _loggingService?.AddLogEntry(_authToken, _sessionId,
                                                     (loggingEvent.Level as object).ToString(),
                                                     loggingEvent.TimeStamp, message, loggingEvent.LoggerName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Override

        public override void ActivateOptions()
        {
            base.ActivateOptions();
            _loggingThread.Start();
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            lock (_initializationLock)
            {
                if (_failedInitialization)
                {
                    return;
                }
                var loggingEvents = _loggingEvents;
                if (loggingEvents == null)
                {
                    return;
                }
                loggingEvents.Add(loggingEvent);
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            try
            {
                _loggingEvents?.Add(_sentinel);
                if (_loggingThread != null && !_loggingThread.Join(ShutdownTimeout))
                {
                    // Runs only if the thread is still running after ShutdownTimeout milliseconds,
                    // for example when a service call hangs.
                    _loggingThread.Abort();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
#pragma warning restore IDE1006 // Naming Styles
