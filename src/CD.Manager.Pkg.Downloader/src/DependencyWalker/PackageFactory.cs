/*
 * Builds IPackage values from an id and a version; the private constructor makes the static
 * Default the only instance.
 */
using System;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    public class PackageFactory
    {
        private PackageFactory()
        {
        }
       
        public IPackage Create(string id, Version version)
        {
            return new Package(id, version);
        }

        public static PackageFactory Default { get; } = new PackageFactory();
    }
}
