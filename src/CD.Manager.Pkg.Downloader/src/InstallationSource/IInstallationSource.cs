/*
 * Describes a package source that lists latest applications, finds manifests and packages by id
 * and version or version range, downloads packages asynchronously and exposes a local cache path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Downloader.InstallationSource
{
    public interface IInstallationSource
    {

        IEnumerable<PackageMetadata> GetLatestApplications();

        T FindManifest<T>(string id, Version version);

        AdvancedPackageMetadata FindPackage(string id, Version minVersion = null, Version maxVersion = null);

        Task DownloadPackageAsync(string id, Version version);

        string LocalRepositoryCache { get; }
    }
}
