using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;


namespace Eldatix.CD.Manager.Pkg.Repository.Helpers
{
    ///<summary>
    /// A collection of methods to help with deployment of modules within the CD runtime.
    ///</summary>
    public static class ModuleDeployment
    {
        ///<summary>
        /// Tries to get the destination location of a module from a package type.
        ///</summary>
        public static string GetDestinationLocation(PackageType packageType)
        {
            // Several types share the ManagerBin folder. Manager and Application return null,
            // meaning they have no deployment folder, and ToModuleEntry then yields null.
            switch (packageType)
            {
                case PackageType.ServerModule:
                    return PlatformFoldersHelper.GetDataFolder(PlatformFolders.ServerModules);

                case PackageType.PrismModule:
                    return PlatformFoldersHelper.GetDataFolder(PlatformFolders.PrismModules);

                case PackageType.PlatformTools:
                case PackageType.PlatformRuntime:
                case PackageType.DesktopAdminClient:
                    return PlatformFoldersHelper.GetDataFolder(PlatformFolders.ManagerBin);

                case PackageType.DesktopClientHost:
                    return PlatformFoldersHelper.GetDataFolder(PlatformFolders.DesktopClientHost);

                case PackageType.DesktopServerHost:
                    return PlatformFoldersHelper.GetDataFolder(PlatformFolders.DesktopServerHost);

                case PackageType.Prerequisite:
                    return PlatformFoldersHelper.GetDataFolder(PlatformFolders.Prerequisites);

                case PackageType.Manager:
                    return null;

                case PackageType.Application:
                    return null;

                // Unsupported and any undefined value throw, so each new PackageType must be added
                // here explicitly.
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(packageType), packageType, null);
            }
        }


        
        ///<summary>
        /// Indicates if a package should be unpacked a standalone subfolder or directly into the deployment folder.
        /// </summary>
        public static bool UseStandaloneSubfolderForPackage(PackageType packageType) => packageType switch
        {
            PackageType.Prerequisite => true, PackageType.ServerModule => true, PackageType.PrismModule => true, _ => false
        };
    }
}
