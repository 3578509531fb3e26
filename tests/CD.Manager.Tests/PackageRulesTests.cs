using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker;
using Eldatix.CD.Manager.Pkg.Downloader.Extensions;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Downloader.PackageDownloader;
using Eldatix.CD.Manager.Pkg.Repository;
using Eldatix.CD.Manager.Pkg.Verification;
using Eldatix.CD.Manager.Pkg.Verification.Exceptions;
using Xunit;

namespace CD.Manager.Tests
{
    public class PackageRulesTests
    {
        /// <summary>
        /// The walk runs in client mode (IsServerMode false).
        /// </summary>
        private class ClientConfiguration : IConfigurationProvider
        {
            public bool IsServerMode => false;
        }

        private static PackageDependencyWalkerResult Walk(TestPackages packages, string id, string version)
        {
            Directory.CreateDirectory(packages.PathOf("installed"));
            // Nothing is in the "installed" repository, so every package has to be resolved from
            // Source.
            var source = new InstallationSourceFactory("BrameNia").CreateInstallationSource(new Uri(packages.Source), new DirectoryInfo(packages.PathOf("cache")), false);
            var locator = PackageLocatorFactory.Default.Get(source, PackageRepository.FromLocalPath(packages.PathOf("installed")), false);
            return new PackageDependencyWalker(locator, new ClientConfiguration())
                .Walk(new[] { PackageFactory.Default.Create(id, new Version(version)) }, Enumerable.Empty<IPackage>(), false);
        }

        [Fact]
        public void DependencyWalker_TakesHighestVersionInRangeAndStopsAtCycles()
        {
            using (var packages = new TestPackages())
            {
                // [1.0,1.5] is inclusive at both ends, so Lib 1.0.0 and 1.5.0 qualify and 2.0.0
                // does not. The highest, 1.5.0, must win. Cyc depends back on App, and the walk
                // must still end with each package listed once.
                packages.Add("App", "1.0.0", "<dependency id=\"Lib\" version=\"[1.0,1.5]\" /><dependency id=\"Cyc\" version=\"1.0\" />", "applicationmanifest.xml");
                packages.Add("Lib", "1.0.0", manifest: "modulemanifest.xml");
                packages.Add("Lib", "1.5.0", manifest: "modulemanifest.xml");
                packages.Add("Lib", "2.0.0", manifest: "modulemanifest.xml");
                packages.Add("Cyc", "1.0.0", "<dependency id=\"App\" version=\"1.0\" />", "modulemanifest.xml");

                var result = Walk(packages, "App", "1.0.0");

                Assert.True(result.Success);
                Assert.Equal(new[] { "App.1.0.0", "Cyc.1.0.0", "Lib.1.5.0" },
                    result.Resources.Select(x => $"{x.Id}.{x.Version}").OrderBy(x => x));
            }
        }

        [Fact]
        public void DependencyWalker_ReportsMissingPackages()
        {
            using (var packages = new TestPackages())
            {
                // [3.0,) needs Lib 3.0 or higher, but only 1.0.0 exists.
                packages.Add("App", "1.0.0", "<dependency id=\"Lib\" version=\"[3.0,)\" />", "applicationmanifest.xml");
                packages.Add("Lib", "1.0.0", manifest: "modulemanifest.xml");

                var missingDependency = Walk(packages, "App", "1.0.0");
                // App 2.0.0 was never added, so the root itself is missing. Exactly one error
                // naming App is reported.
                var missingRoot = Walk(packages, "App", "2.0.0");

                Assert.False(missingDependency.Success);
                Assert.Equal("Lib", missingDependency.Errors.Single().ResourceId);
                Assert.Equal("App", missingRoot.Errors.Single().ResourceId);
            }
        }

        [Fact]
        public void DependencyWalker_DeploysTheDependenciesOfAnAdditionalPackageAsModules_OnceAModuleNeedsIt()
        {
            using (var packages = new TestPackages())
            {
                // [1.0.0] pins Mid to exactly 1.0.0. Mid is also passed as an additional package,
                // and its dependency Leaf must still appear in the result.
                packages.Add("App", "1.0.0", "<dependency id=\"Mid\" version=\"[1.0.0]\" />", "modulemanifest.xml");
                packages.Add("Mid", "1.0.0", "<dependency id=\"Leaf\" version=\"[1.0,)\" />", "modulemanifest.xml");
                packages.Add("Leaf", "1.0.0", manifest: "modulemanifest.xml");
                Directory.CreateDirectory(packages.PathOf("installed"));
                var source = new InstallationSourceFactory("BrameNia").CreateInstallationSource(new Uri(packages.Source), new DirectoryInfo(packages.PathOf("cache")), false);
                var locator = PackageLocatorFactory.Default.Get(source, PackageRepository.FromLocalPath(packages.PathOf("installed")), false);

                var result = new PackageDependencyWalker(locator, new ClientConfiguration())
                    .Walk(new[] { PackageFactory.Default.Create("App", new Version(1, 0, 0)) }, new[] { PackageFactory.Default.Create("Mid", new Version(1, 0, 0)) }, false);

                Assert.True(result.Success);
                Assert.Equal(new[] { "App", "Leaf", "Mid" }, result.Resources.Select(x => x.Id).OrderBy(x => x));
            }
        }

        [Fact]
        public void Verificator_AcceptsOnlyUnalteredPackagesSignedWithItsKey()
        {
            using (var packages = new TestPackages())
            using (var key = TestPackages.NewKey())
            using (var otherKey = TestPackages.NewKey())
            {
                var signed = packages.Add("Signed", "1.0.0", signWith: key);
                var unsigned = packages.Add("Unsigned", "1.0.0");
                var foreign = packages.Add("Foreign", "1.0.0", signWith: otherKey);
                var altered = packages.Add("Altered", "1.0.0", signWith: key);
                // The content entry is replaced after signing, so its MD5 no longer matches
                // checksum.xml. It is deleted first so the archive holds only one entry of that
                // name.
                using (var zip = ZipFile.Open(altered, ZipArchiveMode.Update))
                {
                    zip.GetEntry("content/Altered.txt").Delete();
                    TestPackages.Write(zip, "content/Altered.txt", "changed");
                }

                var verificator = new PackageVerificator(TestPackages.PublicKeyPem(key));

                Assert.True(verificator.IsValid(signed));
                Assert.False(verificator.IsValid(unsigned));
                Assert.False(verificator.IsValid(foreign));
                Assert.False(verificator.IsValid(altered));
                // The brand's own public key does not accept a key made here.
                Assert.False(PackageVerificator.FromBrand("BrameNia").IsValid(signed));
            }
        }

        [Fact]
        public void Downloader_ResolvesDependenciesAndDownloadsSignedPackages()
        {
            using (var packages = new TestPackages())
            using (var key = TestPackages.NewKey())
            {
                packages.Add("Foo", "1.0.0", "<dependency id=\"Bar\" version=\"[1.0,)\" />", "modulemanifest.xml", key);
                packages.Add("Bar", "1.0.0", manifest: "modulemanifest.xml", signWith: key);
                var source = packages.FolderSource(new PackageVerificator(TestPackages.PublicKeyPem(key)));

                // Joined as the downloader console joins them: walk from the cache, then download what the walk resolved.
                var walk = new PackageDependencyWalker(PackageLocatorFactory.Default.Get(source, PackageRepository.FromLocalPath(source.LocalRepositoryCache), false), new ClientConfiguration())
                    .Walk(new[] { PackageFactory.Default.Create("Foo", new Version(1, 0, 0)) }, Enumerable.Empty<IPackage>(), false);
                Assert.True(walk.Success);
                // Created here because the packages are written into this cache folder.
                Directory.CreateDirectory(source.LocalRepositoryCache);
                new PackageDownloader(source).Download(walk.Resources.Select(x => x.ToPackage()), CancellationToken.None);

                Assert.True(File.Exists(packages.PathOf("cache/Foo.1.0.0.nupkg")));
                Assert.True(File.Exists(packages.PathOf("cache/Bar.1.0.0.nupkg")));
            }
        }

        [Fact]
        public void Downloader_RefusesUnsignedPackage()
        {
            using (var packages = new TestPackages())
            {
                packages.Add("Unsigned", "1.0.0", manifest: "modulemanifest.xml");
                // With no retries, the signature failure comes back from the first attempt.
                var settings = new InstallerSettings { PackageDownloadRetryCount = 0 };
                Directory.CreateDirectory(packages.PathOf("cache"));
                var source = new InstallationSourceFactory("BrameNia", settings).CreateInstallationSource(new Uri(packages.Source), new DirectoryInfo(packages.PathOf("cache")), false);

                var exception = Assert.Throws<Eldatix.CD.Manager.Pkg.Downloader.Exceptions.PackageDownloaderException>(() => new PackageDownloader(source, settings, false)
                    .Download(new[] { new Package("Unsigned", new Version(1, 0, 0)) }, CancellationToken.None));

                Assert.Equal("Failed to download latest package of: Unsigned.", exception.Message);
                // The inner exception is an AggregateException that may nest further ones. Flatten
                // exposes the InvalidSignatureException at any depth.
                var errors = ((AggregateException)exception.InnerException).Flatten().InnerExceptions;
                Assert.Contains(errors, x => x is InvalidSignatureException);
            }
        }
    }
}
