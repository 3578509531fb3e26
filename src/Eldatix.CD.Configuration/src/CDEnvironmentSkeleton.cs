/*
 * Maps an environment directory to the files and module folders the loader reads. All paths are
 * fixed at construction: Environment.json, the IncludedModules*.json files directly inside
 * location, and a Modules folder unless customModulesLocation overrides it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.CD.IO;

namespace Eldatix.CD.Configuration
{
    public sealed class CDEnvironmentSkeleton
    {
        public CDEnvironmentSkeleton(DirectoryInfo location, DirectoryInfo customModulesLocation = null)
        {
            if (location == null) throw new ArgumentNullException(nameof(location));
            Location = location;
            EnvironmentFile = location.GetFile("Environment.json");
            ModulesFolder = customModulesLocation ?? location.GetDirectory("Modules");
            // DirectoryInfo.GetFiles searches only the top directory, and it throws if location
            // does not exist.
            IncludedModulesFiles = new ReadOnlyCollection<FileInfo>(location.GetFiles("IncludedModules*.json"));
            // Module folders are listed once here, so folders added later are not seen.
            Modules = new ReadOnlyCollection<CDModuleSkeleton>(
                GetModuleDirectories()
                    .Select(d => new CDModuleSkeleton(d))
                    .ToArray()
            );
        }

        public DirectoryInfo Location { get; }

        public FileInfo EnvironmentFile { get; }

        public DirectoryInfo ModulesFolder { get; }

        public ReadOnlyCollection<FileInfo> IncludedModulesFiles { get; }

        public ReadOnlyCollection<CDModuleSkeleton> Modules { get; }

        private IEnumerable<DirectoryInfo> GetModuleDirectories()
        {
            // A missing Modules folder gives no modules and records no message. Otherwise each
            // immediate subdirectory counts as a module.
            return ModulesFolder.Exists
                ? ModulesFolder.GetDirectories()
                : Enumerable.Empty<DirectoryInfo>();
        }
    }
}
