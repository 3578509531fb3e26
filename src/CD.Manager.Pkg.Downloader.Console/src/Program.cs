/*
 * Downloads a set of packages and their dependencies into a local cache from the command line.
 * Main parses the switches, and Run reads the package list from JSON, fills in missing versions
 * from the installation source, walks the dependency graph in client mode, then downloads every
 * resolved package in parallel. The resolved list can also be written back as JSON. Exit codes are
 * 0 on success or an empty list, -1 on argument errors and -2 on any exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommandLine;
using Newtonsoft.Json;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Downloader.PackageDownloader;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Downloader.Console
{
    class Program
    {
        private readonly Options _options;

        public static int Main(string[] args)
        {
            var result = Parser.Default.ParseArguments<Options>(args);
            // Parse errors end the process with -1 before any file is read.
            if (result.Errors.Any()) return -1;

            var program = new Program(result.Value);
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
                var packages = JsonConvert.DeserializeObject<List<Package>>(File.ReadAllText(_options.Packages));
                // An empty package list ends the run with 0 before any installation source is
                // built.
                if (!packages.Any()) return 0;

                // The network source wins when both are given; if neither is, the Uri constructor
                // throws and the outer catch returns -2.
                var installationSource = InstallationSourceFactory.Default.CreateInstallationSource(
                    new Uri(_options.NetworkSource ?? _options.FolderSource), new DirectoryInfo(_options.LocalCache), true);

                // Select is deferred, so the version lookups in GetPackageToDownload run only when
                // the walker enumerates this sequence.
                var packagesToDownload = packages.Select(x => GetPackageToDownload(installationSource, x)).Select(x => PackageFactory.Default.Create(x.Id, x.Version));

                // The locator works against the source and a repository at the source's local
                // cache; the nested ConfigurationProvider reports client mode to the walker.
                var packageDependencyWalker = new PackageDependencyWalker(PackageLocatorFactory.Default.Get(installationSource, PackageRepository.FromLocalPath(installationSource.LocalRepositoryCache), false), new ConfigurationProvider());

                // No packages count as already installed, and the switch decides whether implicit
                // dependencies join the result.
                var downloadAndResolveResult = packageDependencyWalker.Walk(packagesToDownload, Enumerable.Empty<IPackage>(), _options.WithImplicitDependencies);
                if (!downloadAndResolveResult.Success)
                    throw new Exception(
                        $@"Unsatisfied dependencies for {
                                string.Join(",", downloadAndResolveResult.Errors.Select(i => i.ResourceId))
                            }!");

                // The cache directory is created before any parallel download writes into it.
                if (!Directory.Exists(installationSource.LocalRepositoryCache))
                    Directory.CreateDirectory(installationSource.LocalRepositoryCache);

                var packageDownloader = new PackageDownloader.PackageDownloader(installationSource);

                var total = downloadAndResolveResult.Resources.Length;
                var progressLock = new object();
                // Downloads finish on several threads, so processed is only incremented under
                // progressLock; with 5 resources the lines read 1/5 through 5/5 in completion
                // order, not list order.
                int processed = 0;
                Parallel.ForEach(downloadAndResolveResult.Resources,
                    packageMetadata =>
                    {
                        // If Download throws, success stays false, so the finally block still
                        // counts the package and reports it with an error; the exception then
                        // leaves Parallel.ForEach inside an AggregateException and reaches the
                        // outer catch.
                        var success = false;
                        try
                        {
                            System.Console.Out.WriteLine($"Downloading package {packageMetadata.ToPackage().IdWithVersion}...");
                            // Each resolved package is downloaded on its own, in a one-element
                            // set.
                            packageDownloader.Download(new HashSet<Package> { packageMetadata.ToPackage() });
                            success = true;
                        }
                        finally
                        {
                            lock (progressLock)
                            {
                                System.Console.Out.WriteLine($"{++processed}/{total} {packageMetadata.ToPackage().IdWithVersion} downloaded {(success ? "successfully" : "with error")}...");
                            }
                        }
                    });
                
                if (!string.IsNullOrEmpty(_options.DownloadedPackages))
                {
                    // A failure writing this file also returns -2, even though every download has
                    // already finished.
                    try
                    {
                        var packagesResult = downloadAndResolveResult.Resources.Select(x => x.ToPackage()).ToList();
                        var packagesJson = JsonConvert.SerializeObject(packagesResult);
                        File.WriteAllText(_options.DownloadedPackages, packagesJson);
                    }
                    catch (Exception ex)
                    {
                        System.Console.Error.WriteLine(ex.ToString());
                        return -2;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                System.Console.Error.WriteLine(ex.ToString());
                return -2;
            }
        }

        /// <summary>
        /// A versionless entry is replaced by the source's match for its id with null filters; a
        /// versioned entry passes through unchanged.
        /// </summary>
        private static Package GetPackageToDownload(InstallationSource.InstallationSource installationSource, Package package)
        {
            if (package.Version == null) return installationSource.FindPackage(package.Id, null, null).ToPackage();
            return package;
        }
    
        /// <summary>
        /// The console downloads for a client installation, so the server-only packages stay out.
        /// </summary>
        private class ConfigurationProvider : IConfigurationProvider
        {
            public bool IsServerMode => false;
        }
    }
}
