/*
 * Works out what kind of package a repository package is, and reads its manifest. The type comes
 * from a fixed table of ids first. Otherwise it comes from the name of the manifest entry inside
 * the package's zip archive. GetLatestApplications, FindPackage and ToAdvancedPackageMetadata all
 * go through that step. FindManifest opens the archive on its own and deserializes the manifest
 * into a type the caller chooses. Each archive is opened from a fresh repository stream and is
 * disposed before the method returns.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Eldatix.CD.Manager.Pkg.Repository
{
    public static class DeploymentContractsExtensions
    {
        /// <summary>
        /// These names are lowercase because GetPackageType lowercases the entry name before
        /// comparing, so an entry named "ModuleManifest.xml" still matches ModuleManifest.
        /// </summary>
        private const string ModuleManifest = "modulemanifest.xml";
        private const string PrismModuleManifest = "prismmodulemanifest.xml";
        private const string ApplicationsManifest = "applicationmanifest.xml";

        public static IQueryable<PackageMetadata> GetLatestApplications(this IPackageRepository packageRepository)
        {
            // Groups packages by id and keeps the highest version of each group. GroupBy never
            // yields an empty group, so First cannot fail. The type filter then runs for each kept
            // package and may open its archive, so the cost grows with the number of distinct ids.
            return packageRepository.GetPackages()
                                    .GroupBy(x => x.Id)
                                    .Select(x => x.OrderByDescending(y => y.Version).First())
                                    .Where(x => GetPackageType(packageRepository, x).IsApplicationPackage());
        }

        /// <summary>
        /// This method has no this modifier, so it is called as a plain static helper. A null from
        /// the repository lookup stays null through ToAdvancedPackageMetadata.
        /// </summary>
        public static AdvancedPackageMetadata FindPackage(IPackageRepository packageRepository, string id,
            Version minVersion = null, Version maxVersion = null)
        {
            return packageRepository.FindPackage(id, minVersion, maxVersion).ToAdvancedPackageMetadata(packageRepository);
        }

        public static AdvancedPackageMetadata ToAdvancedPackageMetadata(this PackageMetadata packageMetadata,
            IPackageRepository packageRepository)
        {
            // The null check must come before GetPackageType, because that method reads
            // packageMetadata.Id.
            return packageMetadata != null
                       ? packageMetadata.ToAdvancedPackageMetadata(packageRepository.GetPackageType(packageMetadata))
                       : null;
        }

        public static AdvancedPackageMetadata ToAdvancedPackageMetadata(this PackageMetadata packageMetadata,
            PackageType packageType)
        {
            if (packageMetadata == null)
                return null;

            return new AdvancedPackageMetadata(packageMetadata, packageType);
        }

        private static PackageType GetPackageType(this IPackageRepository packageRepository,
            PackageMetadata packageMetadata)
        {
            // Known platform ids map directly, without opening the package. The match is
            // case-sensitive, so an id with different casing falls through to the archive
            // inspection.
            switch(packageMetadata.Id)
            {
                case "CD.Platform.Desktop.ServerHost":
                    return PackageType.DesktopServerHost;
                case "CD.Platform.Desktop.ClientHost":
                    return PackageType.DesktopClientHost;
                case "CD.Platform.Desktop.AdminClient":
                    return PackageType.DesktopAdminClient;
                case "CD.Manager":
                    return PackageType.Manager;
                case "CD.Platform.Runtime":
                    return PackageType.PlatformRuntime;
                case "CD.Platform.Tools":
                    return PackageType.PlatformTools;
                default:
                    // A ZipArchive built without leaveOpen also disposes the repository stream
                    // when the archive is disposed.
                    using (var packageStream =
                        new ZipArchive(packageRepository.GetPackageStream(packageMetadata.Id, packageMetadata.Version)))
                    {
                        var manifestFileName = packageStream.GetManifestFileName();
                        // If no manifest entry is found, the package cannot be classified.
                        if (manifestFileName is null)
                        {
                            return PackageType.Unsupported;
                        }
                        switch (manifestFileName.ToLowerInvariant())
                        {
                            case ModuleManifest:
                                return PackageType.ServerModule;
                            case PrismModuleManifest:
                                return PackageType.PrismModule;
                            case ApplicationsManifest:
                                return PackageType.Application;
                            default:
                                return PackageType.Unsupported;
                        }
                    }
            }
        }

        public static T FindManifest<T>(this IPackageRepository packageRepository, string id, Version version)
        {
            using (var package = new ZipArchive(packageRepository.GetPackageStream(id, version)))
            {
                // A null stream means the package has no manifest, and the method falls through to
                // default(T).
                var manifestStream = package.GetManifestStream();
                if (manifestStream != null)
                {
                    // The manifest stream is disposed before the archive that owns it.
                    using (manifestStream)
                    using (var manifestReader = XmlReader.Create(manifestStream))
                    {
                        var manifestSerializer = new XmlSerializer(typeof(T));
                        // CanDeserialize checks that the reader's root element fits T. If it does
                        // not fit, nothing is deserialized and default(T) is returned.
                        if (manifestSerializer.CanDeserialize(manifestReader))
                            return (T)manifestSerializer.Deserialize(manifestReader);
                    }
                }
            }

            return default;
        }
    }
}
