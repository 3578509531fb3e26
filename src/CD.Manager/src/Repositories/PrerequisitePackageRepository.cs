/*
 * Stores prerequisite package entries as JSON in a fixed file inside a given directory. Each entry
 * holds an id, a version, an installation state and a processed flag.
 */
using Eldatix.CD.Deployment.Metadata.Repositories;
using System;
using System.IO;

namespace Eldatix.CD.Manager.Repositories
{
    public class PrerequisitePackage
    {
        public string Id { get; set; }

        public Version Version { get; set; }

        public InstallationState State { get; set; }

        public bool Processed { get; set; }
    }

    public class PrerequisitePackageRepository : JsonRepository<PrerequisitePackage>
    {
        public PrerequisitePackageRepository(string directory)
            : base(Path.Combine(directory, FileName))
        {
        }
        const string FileName = "prerequsites.state";
    }
}
