using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    /// <summary>
    /// Shows id, version, type, deploy mode and the comma-joined applications in the debugger.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{GetType().Name}: {Id} {Version}, Type={PackageType}, DeployMode={DeployMode}, Applications={string.Join(\", \", Applications)}")]
    internal class InstallerPackage : IInstallerPackage
    {
        private readonly IPackageMetadata _package;

        /// <summary>
        /// Constructor to create an installer package based on the package metadata.
        /// </summary>
        /// <param name="package"> Metadata of the package. </param>
        /// <param name="deployMode"> Module or NugetOnly </param>
        public InstallerPackage(IPackageMetadata package, DeployMode deployMode)
        {
            // Metadata is required because every identity property below reads through it.
            if (package == null)
            {
                throw new ArgumentNullException(nameof(package));
            }

            _package = package;
            DeployMode = deployMode;
            // Applications start empty and are filled in by the walkers after the package is
            // found.
            Applications = new HashSet<string>();
            // Defaults to download; the locator clears it for packages that are already installed.
            ShouldDownload = true;
        }

        /// <summary>
        /// Module or NugetOnly
        /// </summary>
        public DeployMode DeployMode { get; set; }
        /// <summary>
        /// Package's ID
        /// </summary>
        public string Id => _package.Id;
        /// <summary>
        /// Package's Version
        /// </summary>
        public Version Version => _package.Version;
        /// <summary>
        /// Package's type.
        /// </summary>
        public PackageType PackageType => _package.PackageType;
        /// <summary>
        /// Packages Dependencies.
        /// </summary>
        public IEnumerable<IDependency> Dependencies => _package.Dependencies;
        /// <summary>
        /// ModuleFolder is the Package's IdWithVersion.
        /// </summary>
        public string ModuleFolder => _package.IdWithVersion;
        /// <summary>
        /// Collection of applications.
        /// </summary>
        public ICollection<string> Applications { get; }
        /// <summary>
        /// Will it download or not.
        /// </summary>
        public bool ShouldDownload { get; set; }

        public int? StartupPriority => _package.StartupPriority;

        public DateTimeOffset? AutoUpdateFrom => _package.AutoUpdateFrom;
    }
}
