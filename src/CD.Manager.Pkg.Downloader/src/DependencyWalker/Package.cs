using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    /// <summary>
    /// Package Class to provide Packages with Id, Version and a HashSet of Applications.
    /// </summary>
    [DebuggerDisplay("{this.GetType().Name}: {Id} {Version}")]
    internal class Package : IPackage
    {
        /// <summary>
        /// Equals and GetHashCode go through the same comparer, so packages that are equal always
        /// hash alike in sets and dictionaries.
        /// </summary>
        private static readonly IEqualityComparer<IPackage> Comparer = new PackageComparer();
        /// <summary>
        /// Checks weather or not two packages are the same package. 
        /// </summary>
        /// <param name="obj"> object we check against this package. (it should be a package). </param>
        /// <returns> Boolean if both objects are non null and have the same ID and Version. </returns>
        public override bool Equals(object obj)
        {
            // An object that is not an IPackage becomes null before the comparison.
            return Comparer.Equals(this, obj as IPackage);
        }

        /// <summary>
        /// Int that is equal to the Hashcode from the id and Version. 
        /// </summary>
        /// <returns> Packages id's and versions generated. </returns>
        public override int GetHashCode()
        {
            return Comparer.GetHashCode(this);
        }

        internal Package(string id, Version version)
        {
            Id = id;
            Version = version;
            // Applications start empty and are filled by whoever builds the package.
            Applications = new HashSet<string>();
        }

        public string Id { get; }

        public Version Version { get; }

        public ICollection<string> Applications { get; }
    }
}
