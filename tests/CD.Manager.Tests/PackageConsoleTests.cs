using System;
using System.IO;
using Xunit;

namespace CD.Manager.Tests
{
    public class PackageConsoleTests
    {
        private const string InstallerConsole = "CD.Manager.Pkg.Installer.Console";
        private const string DownloaderConsole = "CD.Manager.Pkg.Downloader.Console";

        [Fact]
        public void InstallerConsole_InstallsPlatformAndModulesFromFolderSource()
        {
            using (var packages = new TestPackages())
            {
                // Platform packages have no manifest. --platform installs them even though
                // packages.json lists only Foo.
                packages.Add("CD.Platform.Runtime", "1.0.0");
                packages.Add("CD.Platform.Tools", "1.0.0");
                packages.Add("Foo", "1.0.0", manifest: "modulemanifest.xml");
                File.WriteAllText(packages.PathOf("packages.json"), "[{\"Id\":\"Foo\",\"VersionString\":\"1.0.0\"}]");

                var exitCode = TestPackages.RunConsole(InstallerConsole,
                    "-s", packages.Source, "-l", packages.PathOf("local"), "-d", packages.PathOf("dest"),
                    "-p", packages.PathOf("packages.json"), "--platform", "--destinationsubfolder");

                // Platform content lands directly in dest as <id>.txt. Because of
                // --destinationsubfolder, the module goes under dest/Foo.1.0.0. The local folder
                // keeps the downloaded .nupkg files.
                Assert.Equal(0, exitCode);
                Assert.True(File.Exists(packages.PathOf("dest/CD.Platform.Runtime.txt")));
                Assert.True(File.Exists(packages.PathOf("dest/CD.Platform.Tools.txt")));
                Assert.True(File.Exists(packages.PathOf("dest/Foo.1.0.0/packageroot/modulemanifest.xml")));
                Assert.True(File.Exists(packages.PathOf("local/Foo.1.0.0.nupkg")));
                Assert.True(File.Exists(packages.PathOf("local/CD.Platform.Tools.1.0.0.nupkg")));
            }
        }

        [Fact]
        public void InstallerConsole_ExitCodes_BadArgumentsAndFailures()
        {
            using (var packages = new TestPackages())
            {
                packages.Add("Foo", "1.0.0", manifest: "modulemanifest.xml");
                // "x" is not a version string.
                File.WriteAllText(packages.PathOf("bad.json"), "[{\"Id\":\"Foo\",\"VersionString\":\"x\"}]");

                // No destination: the arguments do not parse.
                Assert.Equal(-1, TestPackages.RunConsole(InstallerConsole, "-s", packages.Source, "-l", packages.PathOf("local")));
                // A version that does not parse fails the run.
                Assert.Equal(-2, TestPackages.RunConsole(InstallerConsole, "-s", packages.Source, "-l", packages.PathOf("local"),
                    "-d", packages.PathOf("dest"), "-p", packages.PathOf("bad.json")));
                // A platform subset whose packages are not in the source fails the run.
                Assert.Equal(-2, TestPackages.RunConsole(InstallerConsole, "-s", packages.Source, "-l", packages.PathOf("local"),
                    "-d", packages.PathOf("dest"), "--desktop-client"));
            }
        }

        [Fact]
        public void DownloaderConsole_RefusesPackageNotSignedWithBrandKey()
        {
            using (var packages = new TestPackages())
            using (var key = TestPackages.NewKey())
            {
                // Signed with a key made for this run, which the console's brand key does not
                // accept.
                packages.Add("Foo", "1.0.0", manifest: "modulemanifest.xml", signWith: key);
                File.WriteAllText(packages.PathOf("packages.json"), "[{\"Id\":\"Foo\"}]");

                var error = new StringWriter();
                // Console.Error is captured to read the exception name. It is restored in finally
                // so a throwing Main cannot leave stderr redirected for later tests.
                var standardError = Console.Error;
                Console.SetError(error);
                int exitCode;
                try
                {
                    exitCode = TestPackages.RunConsole(DownloaderConsole,
                        "--foldersource", packages.Source, "--localcache", packages.PathOf("cache"),
                        "--packages", packages.PathOf("packages.json"), "--downloadedpackages", packages.PathOf("out.json"));
                }
                finally
                {
                    Console.SetError(standardError);
                }

                Assert.Equal(-2, exitCode);
                Assert.Contains("InvalidSignatureException", error.ToString());
                // A failed verification must not leave a downloaded-packages list behind.
                Assert.False(File.Exists(packages.PathOf("out.json")));
            }
        }
    }
}
