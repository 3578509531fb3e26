using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;

namespace Eldatix.CD.Manager.Extensions
{
    public static class ApplicationInfoProviderExtensions
    {
        /// <summary>
        /// The action taken on the application, for the installation summary.
        /// </summary>
        public static ApplicationAction ToApplicationAction(this ApplicationInfoProvider application)
        {
            return new ApplicationAction
            {
                ApplicationId = application.Id,
                Action = application.InstallationState.ToString(),
                CurrentVersion = application.InstalledVersion?.ToString(),
                NewVersion = application.Version?.ToString()
            };
        }

        /// <summary>
        /// The state record of the application as it stands after the installation: an application
        /// that stays installed keeps its installed version.
        /// </summary>
        public static InstalledApplication ToInstalledApplication(this ApplicationInfoProvider application)
        {
            return new InstalledApplication
            {
                Name = application.Id,
                Version = application.InstallationState == ApplicationInstallationState.Installed && application.IsInstalled
                    ? application.InstalledApplication.Version
                    : application.Version?.ToString(),
                InstalledOn = DateTime.Now,
                Settings = application.GetApplicationConfiguration().ToList(),
                DiscoveryRegistrations = application.GetDiscoveryRegistrations().ToList(),
                InstalledPackages = application.GetSelectedPackages()
                    .Select(x => new InstalledPackage { Id = x.Id, Version = x.VersionString })
                    .ToList()
            };
        }

        /// <summary>
        /// The application itself as a package requested for it.
        /// </summary>
        public static IPackage ToPackage(this ApplicationInfoProvider application)
        {
            var package = PackageFactory.Default.Create(application.Id, application.Version);
            package.Applications.Add(application.Id);
            return package;
        }

        /// <summary>
        /// The packages the selector gives for each application, each marked with the application
        /// it belongs to.
        /// </summary>
        public static IEnumerable<IPackage> GetApplicationPackages(this IEnumerable<ApplicationInfoProvider> applications, Func<ApplicationInfoProvider, IEnumerable<Package>> getPackages)
        {
            foreach (var application in applications)
            {
                foreach (var applicationPackage in getPackages(application))
                {
                    var package = PackageFactory.Default.Create(applicationPackage.Id, applicationPackage.Version);
                    package.Applications.Add(application.Id);
                    yield return package;
                }
            }
        }
    }
}
