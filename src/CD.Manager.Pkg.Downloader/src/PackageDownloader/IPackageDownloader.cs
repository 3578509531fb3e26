/*
 * Downloads a batch of deployment packages; the optional cancellation token defaults to none.
 */
using System.Collections.Generic;
using System.Threading;
using Eldatix.CD.Deployment.Contract;

namespace Eldatix.CD.Manager.Pkg.Downloader.PackageDownloader
{
    public interface IPackageDownloader
    {
        void Download(IEnumerable<Package> packages, CancellationToken cancellationToken = default(CancellationToken));
    }
}
