/*
 * Downloads every package the plan needs, unless the run is resuming after a Windows restart. It
 * takes the plan's new installs and the requested versions of upgrades, keeps those marked for
 * download and hands them to the package downloader in a single call.
 */
using System.Linq;
using System.Threading;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class DownloadPackagesStep : InstallerStep
    {
        public DownloadPackagesStep(IInstallerContext context) : base(context)
        {

        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        public override void Plan()
        {
            IsEnabled = !Context.Options.InstallationContinuesAfterWindowsRestart;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.DownloadingPackages);

            var installationPlan = Context.InstallationPlanner.PackagePlannerResult;

            // Union drops duplicates that appear in both lists by their equality. The query is
            // lazy and only runs when the downloader enumerates it.
            var packagesToDownload = installationPlan.ToInstall
                .Union(installationPlan.ToUpgrade.Select(x => x.Requested))
                .Where(x => x.ShouldDownload)
                .Select(x => x.ToPackage());

            // CancellationToken.None means the download cannot be cancelled from this step.
            Context.PackageDownloader.Download(packagesToDownload, CancellationToken.None);
        }
    }
}
