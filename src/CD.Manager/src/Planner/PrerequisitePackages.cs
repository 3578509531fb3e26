using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;
using System;

namespace Eldatix.CD.Manager.Planner
{
    public class PrerequisitePackages
    {
        private const string SqlServer2014 = "AP.Prerequisite.MsSqlServer2014Express";

        /// <summary>
        /// Matches only prerequisite packages whose Id equals the SQL Server 2014 Express Id, ignoring case.
        /// </summary>
        public static bool IsSqlServer(IInstallerPackage package)
        {
            return package.PackageType == PackageType.Prerequisite && 
                   string.Equals(package.Id, SqlServer2014, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
