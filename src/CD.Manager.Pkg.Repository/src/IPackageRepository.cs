using System;
using System.Collections.Generic;
using System.IO;

using Eldatix.CD.Manager.Pkg.Repository.Contracts;


namespace Eldatix.CD.Manager.Pkg.Repository
{
    ///<summary>
    /// Represents local or remote repositories and provides functionality to browse, search and fetch packages.
    ///</summary>
    public interface IPackageRepository
    {
        ///<summary>
        /// Gets all available packages from the remote repository.
        ///</summary>
        IEnumerable<IPackageMetadata> GetPackages();


        ///<summary>
        /// Get all the latest versions of application packages.
        ///</summary>
        IEnumerable<IPackageMetadata> GetLatestApplications();

        ///<summary>
        /// Gets a directed package from the repository.
        ///</summary>
        IPackageMetadata GetPackage(string id, Version version);


        ///<summary>
        /// Finds and returns a specified package from the repository.
        ///</summary>
        IPackageMetadata FindPackage(string id, Version minVersion = null, Version maxVersion = null);


        ///<summary>
        /// Attempts to find and return the xml manifest from the specified package.
        /// <para>Returns default(T) if the manifest cannot be found or deserialized into an instance of T.</para>
        ///</summary>
        T FindManifest<T>(string id, Version version);

        ///<summary>
        /// Attempts to find and return the xml manifest stream from the specified package.
        /// <para>Returns null if the manifest cannot be found.</para>
        ///</summary>
        Stream FindManifestStream(string id, Version version);

        ///<summary>
        /// Returns true if a package exists
        ///</summary>
        bool Exists(string id, Version version);


        ///<summary>
        /// Source of this repository
        ///</summary>
        string Source { get; }


        ///<summary>
        /// Returns a stream for a package
        ///</summary>
        Stream GetPackageStream(string id, Version version);


        ///<summary>
        /// Returns the file name for a package
        ///</summary>
        string GetPackageFileName(string packageId, Version version);

    }
}
