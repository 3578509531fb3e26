/*
 * Describes a package resolved for installation, with its dependencies, target applications and
 * deploy settings.
 */
using System;
using System.Collections.Generic;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public interface IInstallerPackage
    {        
        string Id { get; }
        Version Version { get; }
        PackageType PackageType { get; }
        IEnumerable<IDependency> Dependencies { get; }
        ICollection<string> Applications { get; }
        DeployMode DeployMode { get; }
        string ModuleFolder { get; }
        /// <summary>
        /// This is the only settable member, and the repair locator clears it for packages that are
        /// already installed.
        /// </summary>
        bool ShouldDownload { get; set; }
        int? StartupPriority { get; }
        DateTimeOffset? AutoUpdateFrom { get; }
    }
}
