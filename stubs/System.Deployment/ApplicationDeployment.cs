// Test-only stand-in for ClickOnce (System.Deployment.Application), which Mono lacks: the members the update check of
// Alrano.Updater's InPlaceHostingManagerUpdater calls. A deployment manifest is read from a file URI; Deploy marks
// this process as installed from one, as a ClickOnce launch would.
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace System.Deployment.Application
{
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment(Version currentVersion)
        {
            CurrentVersion = currentVersion;
        }

        public static ApplicationDeployment CurrentDeployment { get; private set; }

        public static bool IsNetworkDeployed => CurrentDeployment != null;

        public Version CurrentVersion { get; }

        /// <summary>
        /// Stand-in only: this process now runs the version of the given deployment manifest.
        /// </summary>
        public static void Deploy(Uri deploymentManifest)
        {
            CurrentDeployment = deploymentManifest == null ? null : new ApplicationDeployment(ReadVersion(deploymentManifest));
        }

        /// <summary>
        /// The version of the manifest's own assemblyIdentity.
        /// </summary>
        internal static Version ReadVersion(Uri deploymentManifest)
        {
            XElement root = XDocument.Load(deploymentManifest.LocalPath).Root;
            return new Version(root.Elements().First(e => e.Name.LocalName == "assemblyIdentity").Attribute("version").Value);
        }
    }

    public class InPlaceHostingManager : IDisposable
    {
        private readonly Uri _deploymentManifest;

        public InPlaceHostingManager(Uri deploymentManifest, bool launchInHostProcess)
        {
            _deploymentManifest = deploymentManifest ?? throw new ArgumentNullException(nameof(deploymentManifest));
        }

        public event EventHandler<GetManifestCompletedEventArgs> GetManifestCompleted;

        /// <summary>
        /// Reads the manifest on a pool thread and raises GetManifestCompleted with its version or the error.
        /// </summary>
        public void GetManifestAsync()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Version version = null;
                Exception error = null;
                try
                {
                    version = ApplicationDeployment.ReadVersion(_deploymentManifest);
                }
                catch (Exception e)
                {
                    error = e;
                }
                GetManifestCompleted?.Invoke(this, new GetManifestCompletedEventArgs(error, version));
            });
        }

        public void Dispose()
        {
            GetManifestCompleted = null;
        }
    }

    public class GetManifestCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly Version _version;

        internal GetManifestCompletedEventArgs(Exception error, Version version)
            : base(error, false, null)
        {
            _version = version;
        }

        /// <summary>
        /// Throws the read error, as ClickOnce does, when the manifest could not be read.
        /// </summary>
        public Version Version
        {
            get
            {
                RaiseExceptionIfNecessary();
                return _version;
            }
        }
    }
}
