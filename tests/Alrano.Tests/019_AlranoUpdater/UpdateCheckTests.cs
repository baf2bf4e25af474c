using System;
using System.Deployment.Application;
using System.IO;
using System.Threading;
using Alrano.Updater;
using Alrano.Updater.ClickOnce;
using Xunit;

namespace Alrano.Tests.AlranoUpdater
{
    /// <summary>
    /// Alone, since the deployment it sets up is process-wide.
    /// </summary>
    [CollectionDefinition(nameof(UpdateCheckTests), DisableParallelization = true)]
    public class UpdateCheckCollection { }

    [Collection(nameof(UpdateCheckTests))]
    public class UpdateCheckTests
    {
        /// <summary>
        /// Starts the manifest check directly: the Windows 7 gate in front of it always says no under Mono.
        /// </summary>
        private sealed class Updater : InPlaceHostingManagerUpdater
        {
            public Updater(Uri manifest) : base(manifest, false, true) { }
            /// <summary>
            /// Exposes the protected check so the test can start it and read its return value.
            /// </summary>
            public bool Check() => BeginAsyncUpdateAvailableCheck();
        }

        private static Uri Manifest(string version)
        {
            // A new GUID file name in the temp folder keeps the current and server manifests, and
            // separate runs, from overwriting each other.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".application");
            File.WriteAllText(path, "<asmv1:assembly xmlns:asmv1=\"urn:schemas-microsoft-com:asm.v1\" manifestVersion=\"1.0\">" +
                                    $"<asmv1:assemblyIdentity name=\"Cantrol.application\" version=\"{version}\" /></asmv1:assembly>");
            return new Uri(path);
        }

        [Theory]
        [InlineData("2.0.0.0", true)]
        [InlineData("1.0.0.0", false)]
        public void ManifestCheckReportsAnotherPublishedVersionAsAvailable(string published, bool expected)
        {
            Uri current = Manifest("1.0.0.0"), server = Manifest(published);
            ApplicationDeployment.Deploy(current);
            var done = new ManualResetEventSlim();
            UpdateAvailableCheckCompletedEventArgs result = null;
            try
            {
                using (var updater = new Updater(server))
                {
                    updater.UpdateAvailableCheckCompleted += (s, e) => { result = e; done.Set(); };

                    Assert.True(updater.Check());
                    Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
                    // By the time the event fires, UpdateAvailableCached already holds the same
                    // answer the event carries.
                    Assert.Equal(expected, updater.UpdateAvailableCached);
                }
            }
            finally
            {
                // Resetting in finally stops a failed test from leaving the process-wide
                // deployment set for later tests.
                ApplicationDeployment.Deploy(null);
                File.Delete(current.LocalPath);
                File.Delete(server.LocalPath);
            }

            Assert.Equal(expected, result.UpdateAvailable);
            Assert.False(result.Cancelled);
            Assert.True(result.ManuallyUninstall);
        }
    }
}
