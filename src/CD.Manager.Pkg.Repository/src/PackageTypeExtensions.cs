/*
 * Extension methods that classify a PackageType by comparing it with fixed enum members, and that
 * convert or trim System.Version values for NuGet semantic versions. Both version helpers return
 * null when given null.
 */
using System;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.Pkg.Repository
{
    public static class PackageTypeExtensions
    {
        public static bool IsServerModulePackage(this PackageType packageType)
        {
            return packageType == PackageType.ServerModule;
        }

        public static bool IsClientModulePackage(this PackageType packageType)
        {
            return packageType == PackageType.DesktopClientHost;
        }

        public static bool IsModulePackage(this PackageType packageType)
        {
            // Both server and Prism modules count as modules here.
            return packageType == PackageType.PrismModule || packageType == PackageType.ServerModule;
        }

        public static bool IsApplicationPackage(this PackageType packageType)
        {
            return packageType == PackageType.Application;
        }

        public static bool IsPrerequisitePackage(this PackageType packageType)
        {
            return packageType == PackageType.Prerequisite;
        }
    }

    public static class VersionExtensions
    {
        /// <summary>
        /// Null in, null out, so optional range bounds can be passed straight through.
        /// </summary>
        public static NuGet.SemanticVersion ToSemanticVersion(this Version version)
        {
            if (version == null)
            {
                return null;
            }
            
            return new NuGet.SemanticVersion(version);
        }

        public static Version Normalize(this Version version)
        {
            if (version == null)
            {
                return null;
            }

            if (version.Revision == -1 || version.Revision == 0)
            {
                return new Version(version.Major, version.Minor, Math.Max(version.Build, 0));
            }

            return version;
        }
    }
}
