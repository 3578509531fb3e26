/*
 * Contract through which callers load the application list, read it, filter it by installation
 * state and gather requested packages, with an event that reports download failures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;

namespace Eldatix.CD.Manager.Applications
{
    public interface IApplicationSource
    {
        event EventHandler<Exception> DownloadFailed;

        IEnumerable<IPackage> GetRequestedPackages();
        IEnumerable<IPackage> GetAdditionalRequestedPackages();

        IEnumerable<ApplicationInfoProvider> GetRequestedApplications();

        IEnumerable<ApplicationInfoProvider> Applications { get; }

        IEnumerable<ApplicationInfoProvider> GetAffectedApplications();

        Task InitializeApplicationInfoProviders();
    }
}
