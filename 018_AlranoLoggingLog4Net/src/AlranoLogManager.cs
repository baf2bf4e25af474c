namespace Alrano.Logging.Log4Net
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Repository;

    /// <summary>
    /// Holds process-wide logging state; Initialize is expected to run before Dispose so that the
    /// console flag means something.
    /// </summary>
    public static class AlranoLogManager
    {
        #region Public Methods and Operators

        public static void Dispose()
        {
            // Only a console that this class allocated is freed, so a console the process already
            // had is left untouched.
            if (_allocatedConsole)
            {
                NativeMethods.FreeConsole();
            }

            // Shutdown runs after the console is released.
            LogManager.Shutdown();
        }

        /// <summary>
        ///     Flushes the buffers of the configured buffered appenders.
        ///     <note>
        ///         When the logger repository has been shutdown via <see cref="M:log4net.LogManager.Shutdown" />,
        ///         you can use this method to flush the buffers of the any buffered appenders.
        ///     </note>
        ///     <see href="http://logging.apache.org/log4net/release/manual/faqs.html" />
        /// </summary>
        /// <exception cref="T:log4net.Appender.AppenderException"> If the flush operation fails.</exception>
        public static void FlushBuffers()
        {
            ILoggerRepository[] repositories = LogManager.GetAllRepositories();

            if (repositories == null)
            {
                return;
            }

            foreach (ILoggerRepository repository in repositories)
            {
                // A null repository or a null appender list is skipped so that one bad entry does
                // not stop the rest from being flushed.
                IAppender[] appenders = repository?.GetAppenders();
                if (appenders == null)
                {
                    continue;
                }

                // Only buffering appenders have anything to flush; all other appender types are
                // ignored.
                foreach (IAppender appender in appenders)
                {
                    (appender as BufferingAppenderSkeleton)?.Flush();
                }
            }
        }

        /// <summary>
        ///     Configures all instances of <see cref="T:ILog" /> using the XML file
        ///     <paramref name="defaultFilePath" /> or <paramref name="overrideFilePath" />.
        ///     <note type="caution">
        ///         If any file exists at <paramref name="overrideFilePath" />, the file specified
        ///         by <paramref name="defaultFilePath" /> will not be used to configure log4net.
        ///     </note>
        /// </summary>
        /// <param name="defaultFilePath">
        ///     An optional log4net configuration XML file.
        ///     <exception cref="FileNotFoundException">
        ///         If the file supplied is null/empty or not found.
        ///     </exception>
        /// </param>
        /// <param name="overrideFilePath">
        ///     An optional log4net configuration XML file that is a development override for
        ///     <paramref name="defaultFilePath" />.
        /// </param>
        /// <param name="autoAllocConsole">Requires the runtime to create a console for this process when called.</param>
        public static void Initialize(
            string defaultFilePath,
            string overrideFilePath = null,
            bool autoAllocConsole = true)
        {
            string configFile = defaultFilePath;
            // The default file must exist even when an override is supplied, so a missing default
            // is always an error.
            if (string.IsNullOrWhiteSpace(defaultFilePath) || !File.Exists(defaultFilePath))
            {
                throw new FileNotFoundException($"Supplied {nameof(defaultFilePath)} was not found.", defaultFilePath);
            }

            // An override path that is blank or missing falls back to the default without raising
            // an error.
            if (!string.IsNullOrWhiteSpace(overrideFilePath) && File.Exists(overrideFilePath))
            {
                configFile = overrideFilePath;
            }

            // The console is allocated before log4net is configured, so console appenders find a
            // console already present when they start.
            if (autoAllocConsole)
            {
                DetectAndAllocateConsole(configFile);
            }

            XmlConfigurator.Configure(new FileInfo(configFile));
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Allocates a console when the configuration references a console appender
        ///     and the process has no console window yet.
        /// </summary>
        /// <param name="configFile">The log4net configuration XML file.</param>
        private static void DetectAndAllocateConsole(string configFile)
        {
            if (string.IsNullOrWhiteSpace(configFile))
            {
                return;
            }

            // If a console window already exists, nothing is allocated and _allocatedConsole stays
            // unchanged.
            if (IntPtr.Zero != NativeMethods.GetConsoleWindow())
            {
                return;
            }

            XmlDocument document = new XmlDocument();
            // With no resolver, loading the configuration does not fetch external DTDs or
            // entities.
            document.XmlResolver = null;

            try
            {
                document.Load(configFile);
            }
            catch (Exception)
            {
                // An unreadable file only means no console is allocated here; XmlConfigurator
                // reports configuration problems separately.
                return;
            }

            XmlElement root = document.DocumentElement;
            XmlNodeList appenderNodes = root?.SelectNodes(".//appender");

            if (appenderNodes == null)
            {
                return;
            }

            List<string> consoleAppenders = new List<string>();

            foreach (XmlNode appender in appenderNodes)
            {
                XmlAttribute typeAttribute = appender?.Attributes?["type"];
                XmlAttribute nameAttribute = appender?.Attributes?["name"];

                // An appender missing either its type or its name cannot be referenced, so it
                // cannot lead to console output.
                if (typeAttribute == null || !typeAttribute.Specified || nameAttribute == null
                    || !nameAttribute.Specified)
                {
                    continue;
                }

                foreach (string consoleAppenderType in ConsoleAppenders)
                {
                    // The match is a substring test, so fully qualified type names with assembly
                    // suffixes also match.
                    if (typeAttribute.Value == null || !typeAttribute.Value.Contains(consoleAppenderType))
                    {
                        continue;
                    }

                    if (nameAttribute.Value != null)
                    {
                        consoleAppenders.Add(nameAttribute.Value);
                    }

                    break;
                }
            }

            if (0 == consoleAppenders.Count)
            {
                return;
            }

            bool hasConsoleAppender = false;

            // A console appender counts only when some appender-ref points to it, because a
            // defined but unused appender writes nothing.
            XmlNodeList references = root.SelectNodes(".//appender-ref");

            if (references == null)
            {
                return;
            }

            foreach (object node in references)
            {
                XmlAttribute referenceAttribute = ((XmlNode)node)?.Attributes?["ref"];
                if (referenceAttribute == null || !referenceAttribute.Specified)
                {
                    continue;
                }

                foreach (string consoleAppender in consoleAppenders)
                {
                    // Names are compared by ordinal match with case taken into account.
                    if (!consoleAppender.Equals(referenceAttribute.Value))
                    {
                        continue;
                    }

                    hasConsoleAppender = true;
                    break;
                }

                if (hasConsoleAppender)
                {
                    break;
                }
            }

            if (hasConsoleAppender)
            {
                _allocatedConsole = NativeMethods.AllocConsole();
            }
        }

        #endregion

        /// <summary>
        /// These are type name fragments matched against each appender's type attribute.
        /// </summary>
        private static readonly string[] ConsoleAppenders =
        {
            nameof(ColoredConsoleAppender),
            nameof(ConsoleAppender),
            "AnsiColorTerminalAppender"
        };

        private static bool _allocatedConsole;
    }
}
