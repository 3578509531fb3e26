/*
 * Installs packages from the command line. Arguments are parsed into Options, then Run installs
 * each selected platform package group from the source repository. The module packages listed in
 * an optional JSON specification file are installed last. Every install goes through one
 * PackageInstaller built from the source and local folders. The exit code is -1 when argument
 * parsing fails, -2 when any exception occurs during installation and 0 on success.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Installer.Console
{
    class Program
    {
        private readonly Options _options;

        public static int Main(string[] args)
        {
            var parserResult = CommandLine.Parser.Default.ParseArguments<Options>(args);

            // CommandLineParser also reports help and version requests as errors, so those runs
            // end with -1 as well.
            if(parserResult.Errors.Any())
                return -1;

            var program = new Program(parserResult.Value);
            return program.Run();
        }

        public Program(Options options)
        {
            _options = options;
        }

        private int Run()
        {

            try
            {
                IPackageInstaller packageInstaller = new PackageInstaller(_options.Source, _options.Local);

                // The repository only turns platform package ids into metadata. Module packages
                // reach the installer directly by id and version.
                IPackageRepository packageRepository = PackageRepository.FromLocalPath(_options.Source);

                // Groups install in this fixed order, each one completely before the next.
                if(_options.DesktopAll)
                    InstallPlatformSubset(packageRepository, packageInstaller, PlatformPackages.DesktopAll);

                if(_options.DesktopClient)
                    InstallPlatformSubset(packageRepository, packageInstaller, PlatformPackages.DesktopClient);

                if(_options.DesktopServer)
                    InstallPlatformSubset(packageRepository, packageInstaller, PlatformPackages.DesktopServer);

                if(_options.DesktopManagement)
                    InstallPlatformSubset(packageRepository, packageInstaller, PlatformPackages.DesktopManagement);

                if(_options.Platform)
                    InstallPlatformSubset(packageRepository, packageInstaller, PlatformPackages.Platform);

                if (!string.IsNullOrEmpty(_options.Packages))
                {
                    var packages = JsonConvert.DeserializeObject<System.Collections.Generic.List<Package>>(File.ReadAllText(_options.Packages));

                    InstallModules(packageInstaller, packages);
                }
            }
            catch (Exception e)
            {
                // Any failure stops every remaining install, for example a platform package
                // missing from the source or an unparsable version.
                System.Console.Error.WriteLine(e.ToString());

                return -2;
            }

            return 0;
        }

        private void InstallPlatformSubset(IPackageRepository packageRepository, IPackageInstaller packageInstaller, string[] packageIds)
        {
            for (int i = 0; i < packageIds.Length; i++)
            {
                string id = packageIds[i];

                // The counter is one-based, so the first of three ids prints 1/3.
                System.Console.Out.WriteLine(string.Format("Installing platform package {0}/{1}: {2}...", i+1, packageIds.Length, id));

                // Both further arguments are null. A null result means the id is absent, and the
                // exception ends the run through Run's catch.
                var packageMetaData = packageRepository.FindPackage(id, null, null);

                if(packageMetaData == null)
                    throw new PackageRepositoryException(string.Format("Package {0} is not present in {1}!", id, _options.Source));

                // Installs the version the repository reports, passing false where InstallModules
                // passes the subfolder switch.
                packageInstaller.Install(packageMetaData.Id, packageMetaData.Version, _options.Destination, false);
            }
        }

        private void InstallModules(IPackageInstaller packageInstaller, System.Collections.Generic.List<Package> packages )
        {
            for (int i = 0; i < packages.Count; i++)
            {
                Package package = packages[i];

                System.Console.Out.WriteLine(string.Format("Installing module package {0}/{1}: {2}...", i+1, packages.Count,  package.IdWithVersion));

                // An empty or missing VersionString passes a null version. Otherwise the text is
                // parsed as a System.Version, so 1.2.3 works, while malformed text throws and the
                // run returns -2.
                packageInstaller.Install(package.Id, string.IsNullOrEmpty(package.VersionString) ? null : new Version(package.VersionString), _options.Destination, _options.InstallPackageToSubfolder);
            }
        }
    }
}
