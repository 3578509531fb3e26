/*
 * Extension helpers that turn installer packages into prerequisite records or script-executor
 * module entries. They also check on disk whether a package looks deployed in the destination
 * folder of its package type.
 */
using Eldatix.CD.Deployment.Metadata;
using static Eldatix.CD.Manager.Common.ScriptExecutor.ModuleScriptsExecutor;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using Eldatix.CD.Manager.Pkg.Repository.Extensions;
using Eldatix.CD.Manager.Pkg.Repository.Helpers;
using Eldatix.CD.Manager.Repositories;
using System.IO;
using System.Linq;
using ModuleEntry = Eldatix.CD.Manager.Common.ScriptExecutor.ModuleScriptsExecutor.ModuleEntry;

namespace Eldatix.CD.Manager.Extensions
{
    static class PackageExtensions
    {
        public static PrerequisitePackage ToPrerequisitePackage(this IInstallerPackage package, InstallationState state)
        {
            return new PrerequisitePackage { Id = package.Id, Version = package.Version, State = state };
        }

        /// <summary>
        /// Looks in a per-version subfolder named IdWithVersion. It returns true only if that
        /// folder holds at least one file at any depth; empty subfolders alone give false. A null
        /// destination leaves just IdWithVersion, a path relative to the current directory.
        /// </summary>
        public static bool IsDeployedInDestination(this IPackageMetadata packageMetadata)
        {
            var destinationFolder = Path.Combine(ModuleDeployment.GetDestinationLocation(packageMetadata.PackageType) ?? string.Empty, packageMetadata.IdWithVersion);
            return Directory.Exists(destinationFolder) && Directory.GetFiles(destinationFolder, "*", SearchOption.AllDirectories).Length > 0;
        }

        /// <summary>
        /// Checks the type's destination folder itself, not a per-version subfolder. Every expected
        /// name must appear among its top-level entries.
        /// </summary>
        public static bool IsDeployedInDestination(this IPackageMetadata packageMetadata, string[] expectedTopDirectoryContent)
        {
            var destinationFolder = ModuleDeployment.GetDestinationLocation(packageMetadata.PackageType) ?? string.Empty;
            return Directory.Exists(destinationFolder) && IsContentConsideredAsValid(destinationFolder, expectedTopDirectoryContent);
        }

        private static bool IsContentConsideredAsValid(string destinationFolder, string[] expectedContent)
        {
            // Keeps only the last backslash-separated segment of each path, so entries are
            // compared by bare name.
            var actualContent = Directory.GetFiles(destinationFolder, "*", SearchOption.TopDirectoryOnly)
                .Union(Directory.GetDirectories(destinationFolder, "*", SearchOption.TopDirectoryOnly))
                .Select(x => x.Split('\\').Last())
                .ToArray();
            // Comparison is exact and case-sensitive. An empty expected list passes whenever the
            // folder exists.
            return expectedContent.All(expected => actualContent.Any(actual => actual == expected));
        }

        public static ModuleEntry ToModuleEntry(this IInstallerPackage package)
        {
            return Pkg.Repository.Extensions.PackageExtensions.ToModuleEntry(package.ModuleFolder, package.PackageType);
        }
    }
}
