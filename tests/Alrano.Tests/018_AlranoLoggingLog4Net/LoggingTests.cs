/*
 * Covers the log4net wrapper: the Warn extension that adds a trace, the bounds of
 * GetRedactedStackTrace, and AlranoLogManager starting from config files and shutting down. The
 * first test uses its own repository with a MemoryAppender. The third test works on the default
 * repository. Sharing the "log4net" collection keeps these tests from running in parallel with
 * each other.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Alrano.Logging.Log4Net;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Alrano.Tests.LoggingLog4Net
{
    [Collection("log4net")]
    public class LoggingTests
    {
        [Fact]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExtensionLogsMessageThenTraceFromItsCaller()
        {
            var repository = LogManager.CreateRepository(nameof(ExtensionLogsMessageThenTraceFromItsCaller));
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(repository, memory);

            // With true, the logged message is the text, then a newline, then a trace whose first
            // line names the calling method.
            LogManager.GetLogger(repository.Name, "test").Warn("message", true);

            var lines = memory.GetEvents().Single().RenderedMessage.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal("message", lines[0]);
            Assert.Contains(nameof(ExtensionLogsMessageThenTraceFromItsCaller), lines[1]);
            // Shutting the named repository down releases its appender once the check is done.
            repository.Shutdown();
        }

        [Fact]
        public void RedactedStackTraceRejectsNegativeAndEmptiesPastItsEnd()
        {
            // A negative frame count throws with the framework's standard range message. A count
            // far past any real stack depth gives an empty string rather than an exception.
            var exception = Assert.Throws<ArgumentOutOfRangeException>(() => ILogExtensions.GetRedactedStackTrace(-1));
            Assert.StartsWith("Non-negative number required.", exception.Message);
            Assert.Equal(string.Empty, ILogExtensions.GetRedactedStackTrace(10000));
        }

        [Fact]
        public void InitializeTakesTheOverrideFileAndDisposeShutsDown()
        {
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            var defaultFile = Path.Combine(directory, "default.config");
            var overrideFile = Path.Combine(directory, "override.config");
            const string config = "<log4net><appender name=\"{0}\" type=\"log4net.Appender.MemoryAppender\" /><root><appender-ref ref=\"{0}\" /></root></log4net>";
            File.WriteAllText(defaultFile, string.Format(config, "default"));
            File.WriteAllText(overrideFile, string.Format(config, "override"));
            try
            {
                // A missing default file throws FileNotFoundException even though the override
                // file exists.
                Assert.Throws<FileNotFoundException>(() => AlranoLogManager.Initialize(Path.Combine(directory, "missing.config"), overrideFile, false));

                AlranoLogManager.Initialize(defaultFile, overrideFile, false);
                // Both files define one MemoryAppender. Finding only "override" shows that the
                // override file replaces the default rather than adding to it.
                Assert.Equal("override", LogManager.GetRepository().GetAppenders().Single().Name);

                AlranoLogManager.Dispose();
                // After Dispose, the default repository holds no appenders.
                Assert.Empty(LogManager.GetRepository().GetAppenders());
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
