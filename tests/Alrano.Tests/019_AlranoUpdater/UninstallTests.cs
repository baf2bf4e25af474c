using System;
using System.IO;
using System.Linq;
using System.Threading;
using Alrano.Updater.ClickOnce;
using Alrano.Updater.ClickOnce.StateMachine;
using Alrano.Updater.ClickOnce.Uninstall;
using Alrano.Updater.Exceptions;
using Microsoft.Win32;
using Xunit;

namespace Alrano.Tests.AlranoUpdater
{
    /// <summary>
    /// ClickOnce uninstall entries written to HKCU (Mono keeps its registry under the home folder).
    /// </summary>
    public class UninstallTests : IDisposable
    {
        private readonly string _assembly = "Test" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// An uninstall command naming a program that does not exist.
        /// </summary>
        private string Entry(string version) => $"{Path.Combine(Path.GetTempPath(), _assembly, "uninstall.exe")} {_assembly}.application v{version}";

        private void Install(string version)
        {
            using (var key = Registry.CurrentUser.CreateSubKey($@"{ClickOnceUtilities.REGISTRY_UNINSTALL_KEY}\{_assembly}{version}"))
            {
                key.SetValue("UninstallString", Entry(version));
            }
        }

        public void Dispose()
        {
            foreach (var version in new[] { "1", "2" })
            {
                Registry.CurrentUser.DeleteSubKeyTree($@"{ClickOnceUtilities.REGISTRY_UNINSTALL_KEY}\{_assembly}{version}", false);
            }
        }

        [Theory]
        [InlineData("1", false, "1")]    // one entry, no baseline: that one
        [InlineData("1 2", true, "1")]   // the old one of two after the update
        [InlineData("1", true, null)]    // the update added no entry: the old cannot be told from the new
        [InlineData("1 2", false, null)] // two entries and no baseline
        public void UninstallEntryIsThePreviousVersionOnlyWhenItCanBeTold(string installed, bool baselineOfVersion1, string expected)
        {
            Install("1");
            var baseline = baselineOfVersion1 ? ClickOnceUtilities.GetClickOnceUninstallInfo(_assembly).ToList() : null;
            if (installed.Contains("2"))
            {
                Install("2");
            }

            Assert.Equal(expected == null ? null : Entry(expected), StateUninstallCommand.GetUninstallString(_assembly, baseline));
        }

        [Theory]
        [InlineData(false, true)] // nothing to remove
        [InlineData(true, false)] // the uninstall command cannot be started: the entry stays
        public void UninstallRunsTheCommandStackAndReportsWhetherTheEntryIsGone(bool installed, bool expectedSuccess)
        {
            if (installed)
            {
                Install("1");
            }
            var done = new ManualResetEventSlim();
            UninstallCompletedEventArgs result = null;
            var uninstaller = new Uninstaller(_assembly);
            uninstaller.UninstallCompleted += (s, e) => { result = e; done.Set(); };

            Assert.True(uninstaller.UninstallApplicationAsync());
            Assert.Throws<UninstallException>(() => uninstaller.UninstallApplicationAsync());
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            uninstaller.Dispose();

            Assert.Equal(expectedSuccess, result.Success);
        }
    }
}
