/*
 * Configures a WcfAppender from XML with a 20-second ShutdownTimeout and no service address. The
 * test logs one event and checks that the repository shuts down well before that timeout. The test
 * uses its own repository, named after the test, and the log4net collection keeps it from running
 * in parallel with other tests in that collection.
 */
using System.Diagnostics;
using System.Linq;
using System.Xml;
using log4net;
using log4net.Config;
using LoggingService.Public;
using Xunit;

namespace Alrano.Tests.LoggingServicePublic
{
    [Collection("log4net")]
    public class WcfAppenderTests
    {
        [Fact]
        public void AppenderWithoutAddressDropsEventsAndClosesPromptly()
        {
            var document = new XmlDocument();
            document.LoadXml(
                "<log4net><appender name=\"wcf\" type=\"LoggingService.Public.WcfAppender, LoggingService.Public\">" +
                "<ShutdownTimeout value=\"20000\" /></appender><root><level value=\"ALL\" /><appender-ref ref=\"wcf\" /></root></log4net>");
            var repository = LogManager.CreateRepository(nameof(AppenderWithoutAddressDropsEventsAndClosesPromptly));
            XmlConfigurator.Configure(repository, document.DocumentElement);
            // The configuration declares a single appender, so Single holds it, with the timeout
            // read from the XML.
            var appender = (WcfAppender)repository.GetAppenders().Single();
            Assert.Equal(20000, appender.ShutdownTimeout);

            LogManager.GetLogger(repository.Name, "test").Info("no service");
            var watch = Stopwatch.StartNew();
            repository.Shutdown();
            // The 10-second bound is half the timeout, so a shutdown that waited out the full
            // timeout fails.
            Assert.True(watch.ElapsedMilliseconds < 10000);
        }
    }
}
