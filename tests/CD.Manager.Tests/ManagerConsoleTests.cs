using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Eldatix.AP.SingleInstanceApplication;
using Eldatix.CD.BrandsRepository;
using Eldatix.CD.Manager.Extensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CD.Manager.Tests
{
    /// <summary>
    /// All three classes change the process-wide current directory in Run, so their tests must not
    /// run at the same time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ManagerConsoleCollection
    {
        public const string Name = "CD.Manager.Console";
    }

    /// <summary>
    /// Runs CD.Manager.Console's Program in one application domain of its own (with its configuration
    /// file, and the brand trusting the key the tests sign with); Program.Run returns the exit code
    /// where Main would end the process.
    /// </summary>
    public sealed class ManagerConsoleFixture : IDisposable
    {
        private readonly AppDomain _domain;
        private readonly ConsoleRunner _runner;

        public ManagerConsoleFixture()
        {
            // Every test class gets its own fixture, and with it its own package folder, signing
            // key and install root.
            Packages = new TestPackages();
            Key = TestPackages.NewKey();
            Install = Packages.PathOf("install");
            // The install root as the product's setup lays it out.
            foreach (var folder in new[] { "Data", "Data/Shared", "Common", "ApplicationStore" })
                Directory.CreateDirectory(Path.Combine(Install, folder));
            // The Setup.state that points the manager at the package folder.
            File.WriteAllText(Packages.PathOf("Setup.state"), "{\"Revision\":1,\"Data\":[{\"SourceLocation\":\"source\"}]}");

            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // A domain of its own lets the console's configuration file apply and keeps its static
            // state, such as the brand key, out of the test domain.
            _domain = AppDomain.CreateDomain(ConsoleRunner.Console, null, new AppDomainSetup
            {
                ApplicationBase = baseDirectory,
                ConfigurationFile = Path.Combine(baseDirectory, ConsoleRunner.Console + ".config")
            });
            // ConsoleRunner derives from MarshalByRefObject, so this is a proxy and its methods
            // run inside the console's domain.
            _runner = (ConsoleRunner)_domain.CreateInstanceAndUnwrap(typeof(ConsoleRunner).Assembly.FullName, typeof(ConsoleRunner).FullName);
            // The brand gets the public half of Key, which AddPackage signs every package with.
            _runner.Start(TestPackages.PublicKeyPem(Key));
        }

        internal TestPackages Packages { get; }

        internal RSA Key { get; }

        internal string Install { get; }

        /// <summary>
        /// What the console wrote to its error output in the last run.
        /// </summary>
        internal string Error { get; private set; }

        /// <summary>
        /// No install root is registered for the test process, so the program's folders are taken
        /// relative to the current directory: the run happens in the install root.
        /// </summary>
        internal int Run(params string[] args)
        {
            var currentDirectory = Environment.CurrentDirectory;
            // Changed for the whole process and restored in finally, also when the run throws.
            Environment.CurrentDirectory = Install;
            try
            {
                // --noselfupdate and the package folder are put in front of every run's arguments.
                var exitCode = _runner.Run(new[] { "--noselfupdate", "--installerdir", Packages.Root }.Concat(args).ToArray(), out var error);
                Error = error;
                return exitCode;
            }
            finally
            {
                Environment.CurrentDirectory = currentDirectory;
            }
        }

        public void Dispose()
        {
            // The console's application is disposed before the key and the package folder it may
            // still use.
            _runner.Stop();
            Key.Dispose();
            Packages.Dispose();
        }

        private sealed class ConsoleRunner : MarshalByRefObject
        {
            public const string Console = "CD.Manager.Console.exe";

            private Type _program;
            private Host _host;

            public void Start(string brandPublicKey)
            {
                _program = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Console))
                    .GetType("Eldatix.CD.Manager.Console.Program", true);
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // The handler is the console's own private static method; if it is missing,
                    // GetMethod returns null and CreateDelegate throws.
                    AppDomain.CurrentDomain.AssemblyResolve += (ResolveEventHandler)Delegate.CreateDelegate(typeof(ResolveEventHandler),
                        _program.GetMethod("ResolvePresentationFramework", BindingFlags.NonPublic | BindingFlags.Static));
                }

                BrandsRepository.Default.GetBrand("BrameNia").PublicSignKey = brandPublicKey;
                _host = new Host();
            }

            public int Run(string[] args, out string error)
            {
                var writer = new StringWriter();
                // A new writer per run, so Error holds only the last run's output.
                System.Console.SetError(writer);
                // Run is private and static; exceptions it throws arrive wrapped in a
                // TargetInvocationException.
                var exitCode = (int)_program.GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { _host.Application, args });
                error = writer.ToString();
                return exitCode;
            }

            public void Stop()
            {
                // Disposing the application gives up the single-instance name.
                _host.Application.Dispose();
            }
        }

        /// <summary>
        /// The single-instance start the console's Program derives from, under a name of its own.
        /// </summary>
        private sealed class Host : SingleInstanceConsoleApplication
        {
            /// <summary>
            /// An 8-character random suffix keeps the session-wide single-instance name apart from
            /// other fixtures' names.
            /// </summary>
            public Host()
                : base("CD.Manager.Tests-" + Guid.NewGuid().ToString("N").Substring(0, 8), SingleAppInstanceMode.SessionWide)
            {
            }

            public SingletonApplication Application { get; private set; }

            protected override void OnStartupFirstInstance(SingletonApplication singletonApplication, string[] args)
            {
                // Only called for the first instance; if the name is already held elsewhere,
                // Application stays null.
                Application = singletonApplication;
            }
        }
    }

    [Collection(ManagerConsoleCollection.Name)]
    public class ManagerConsoleTests : IClassFixture<ManagerConsoleFixture>
    {
        private readonly ManagerConsoleFixture _console;

        public ManagerConsoleTests(ManagerConsoleFixture console)
        {
            _console = console;
        }

        [Fact]
        public void Application_IsInstalledUpdatedRepairedAndUninstalled()
        {
            // Installing packages needs an elevated process (root here); otherwise the manager
            // restarts itself elevated and ends this process.
            Assert.Equal(ElevationStatus.Elevated, Process.GetCurrentProcess().GetElevationStatus());

            var install = _console.Install;
            AddApplication(_console.Packages, "App", "1.0.0", _console.Key);

            var log = _console.Packages.PathOf("install.log");
            Assert.Equal(0, _console.Run("--install", "App", "--logfilename", log));
            Assert.Equal("1.0.0", InstalledVersion(install, "App"));
            // The plan installs a package after the packages it depends on.
            var installed = File.ReadAllLines(log).Where(x => x.Contains("InstallationPackageInstallStart")).ToList();
            // CD.Platform.Runtime depends on CD.Platform.Tools, so Tools must be installed first.
            Assert.True(installed.FindIndex(x => x.Contains("[id : CD.Platform.Tools]")) < installed.FindIndex(x => x.Contains("[id : CD.Platform.Runtime]")));
            // Platform package content is expected in the install root's Manager folder.
            Assert.Equal("CD.Platform.Runtime 1.0.0", File.ReadAllText(Path.Combine(install, "Manager", "CD.Platform.Runtime.txt")));

            AddApplication(_console.Packages, "App", "1.1.0", _console.Key);
            Assert.Equal(0, _console.Run("--update", "App"));
            Assert.Equal("1.1.0", InstalledVersion(install, "App"));
            Assert.Equal("CD.Platform.Runtime 1.1.0", File.ReadAllText(Path.Combine(install, "Manager", "CD.Platform.Runtime.txt")));

            // Repair is expected to restore the deleted file at the installed version, 1.1.0.
            File.Delete(Path.Combine(install, "Manager", "CD.Platform.Runtime.txt"));
            Assert.Equal(0, _console.Run("--repair"));
            Assert.Equal("CD.Platform.Runtime 1.1.0", File.ReadAllText(Path.Combine(install, "Manager", "CD.Platform.Runtime.txt")));

            Assert.Equal(0, _console.Run("--uninstall", "App"));
            Assert.Null(InstalledVersion(install, "App"));
        }

        [Fact]
        public void MissingPackage_IsNamedOnTheErrorOutput()
        {
            AddPackage(_console.Packages, "Broken", "1.0.0", _console.Key, new Dictionary<string, string>
            {
                ["content/packageroot/applicationmanifest.xml"] =
                    "<Application><Id>Broken</Id><Version>1.0.0</Version><Name>Broken</Name><Scopes><Scope><Name>Full</Name>" +
                    "<Packages><Package><Id>Missing.Package</Id><Version>1.0.0</Version></Package></Packages></Scope></Scopes></Application>"
            });

            // 1000 is the exit code expected when a package cannot be found.
            Assert.Equal(1000, _console.Run("--install", "Broken"));
            Assert.Contains("Missing.Package: ", _console.Error);
        }

        private static void AddApplication(TestPackages packages, string id, string version, RSA key)
        {
            AddPackage(packages, id, version, key, new Dictionary<string, string>
            {
                ["content/packageroot/applicationmanifest.xml"] =
                    $"<Application><Id>{id}</Id><Version>{version}</Version><Name>{id}</Name><Scopes><Scope><Name>Full</Name>" +
                    $"<Packages><Package><Id>CD.Platform.Runtime</Id><Version>{version}</Version></Package></Packages></Scope></Scopes></Application>"
            });
            foreach (var platformId in new[] { "CD.Platform.Runtime", "CD.Platform.Tools", "CD.Platform.Desktop.AdminClient" })
            {
                // The content names the version, so the tests can tell which version is on disk.
                AddPackage(packages, platformId, version, key, new Dictionary<string, string> { [$"content/{platformId}.txt"] = $"{platformId} {version}" },
                    platformId == "CD.Platform.Runtime" ? $"<dependency id=\"CD.Platform.Tools\" version=\"{version}\" />" : null);
            }
        }

        internal static void AddPackage(TestPackages packages, string id, string version, RSA key, IDictionary<string, string> files, string dependencies = null,
            IEnumerable<string> contentFiles = null)
        {
            // ZipArchiveMode.Create fails on an existing file, so adding the same id and version
            // twice in one fixture throws.
            var path = Path.Combine(packages.Source, $"{id}.{version}.nupkg");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                TestPackages.Write(zip, id + ".nuspec",
                    "<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2010/07/nuspec.xsd\"><metadata>" +
                    $"<id>{id}</id><version>{version}</version><authors>test</authors><description>test</description>" +
                    (dependencies == null ? "" : "<dependencies>" + dependencies + "</dependencies>") + "</metadata></package>");
                foreach (var file in files)
                {
                    TestPackages.Write(zip, file.Key, file.Value);
                }
                foreach (var file in contentFiles ?? Enumerable.Empty<string>())
                {
                    // Content files are flattened into content/ by file name; two files with the
                    // same name produce duplicate entries.
                    zip.CreateEntryFromFile(file, "content/" + Path.GetFileName(file));
                }
            }

            // Signed only after the archive is closed and complete.
            TestPackages.Sign(path, key);
        }

        internal static string InstalledVersion(string installRoot, string application)
        {
            var state = Path.Combine(installRoot, "Packages", "Applications.state");
            // Null when the state file is missing or the application is not listed; a state
            // without "Data" throws.
            return File.Exists(state)
                ? (string)JObject.Parse(File.ReadAllText(state))["Data"].FirstOrDefault(x => (string)x["Name"] == application)?["Version"]
                : null;
        }
    }

    /// <summary>
    /// An application with a server module, in an install root of its own.
    /// </summary>
    [Collection(ManagerConsoleCollection.Name)]
    public class ManagerConsoleModuleTests : IClassFixture<ManagerConsoleFixture>
    {
        private readonly ManagerConsoleFixture _console;

        public ManagerConsoleModuleTests(ManagerConsoleFixture console)
        {
            _console = console;
        }

        [Fact]
        public void ApplicationWithModule_IsInstalledUpdatedAndUninstalled()
        {
            // The module brings the server host and the store module with it; on Unix no URL is reserved for the host.
            var modules = Path.Combine(_console.Install, "Modules");
            AddModuleApplication("1.0.0");
            Assert.Equal(0, _console.Run("--install", "ModApp"));
            Assert.Equal("1.0.0", ManagerConsoleTests.InstalledVersion(_console.Install, "ModApp"));
            Assert.Equal("Mod 1.0.0", File.ReadAllText(Path.Combine(modules, "Mod.1.0.0", "Mod.txt")));
            Assert.True(File.Exists(Path.Combine(modules, "Mod.1.0.0", "PackageRoot", "ModuleManifest.xml")));
            Assert.True(Directory.Exists(Path.Combine(modules, "AP.Store.Module.1.0.0")));

            AddModuleApplication("1.1.0");
            Assert.Equal(0, _console.Run("--update", "ModApp"));
            Assert.Equal("1.1.0", ManagerConsoleTests.InstalledVersion(_console.Install, "ModApp"));
            // After the update only the new module versions remain; the 1.0.0 folders are gone.
            Assert.Equal(new[] { "AP.Store.Module.1.1.0", "Mod.1.1.0" }, Directory.GetDirectories(modules).Select(Path.GetFileName).OrderBy(x => x));
            Assert.Equal("Mod 1.1.0", File.ReadAllText(Path.Combine(modules, "Mod.1.1.0", "Mod.txt")));

            Assert.Equal(0, _console.Run("--uninstall", "ModApp"));
            Assert.Null(ManagerConsoleTests.InstalledVersion(_console.Install, "ModApp"));
            // Uninstall empties the Modules folder but leaves it in place.
            Assert.Empty(Directory.GetFileSystemEntries(modules));
        }

        /// <summary>
        /// An application whose scope holds one server module, with the packages a server module needs beside it.
        /// </summary>
        private void AddModuleApplication(string version)
        {
            var key = _console.Key;
            ManagerConsoleTests.AddPackage(_console.Packages, "ModApp", version, key, new Dictionary<string, string>
            {
                ["content/packageroot/applicationmanifest.xml"] =
                    $"<Application><Id>ModApp</Id><Version>{version}</Version><Name>ModApp</Name><Scopes><Scope><Name>Full</Name>" +
                    $"<Packages><Package><Id>Mod</Id><Version>{version}</Version></Package></Packages></Scope></Scopes></Application>"
            });
            foreach (var moduleId in new[] { "Mod", "AP.Store.Module" })
            {
                ManagerConsoleTests.AddPackage(_console.Packages, moduleId, version, key, new Dictionary<string, string>
                {
                    [$"content/{moduleId}.txt"] = $"{moduleId} {version}",
                    ["content/PackageRoot/ModuleManifest.xml"] = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ModuleManifest><Resources /></ModuleManifest>"
                });
            }
            // Unlike the application without a module, this one also needs the server host
            // package.
            foreach (var platformId in new[] { "CD.Platform.Runtime", "CD.Platform.Tools", "CD.Platform.Desktop.AdminClient", "CD.Platform.Desktop.ServerHost" })
            {
                ManagerConsoleTests.AddPackage(_console.Packages, platformId, version, key, new Dictionary<string, string> { [$"content/{platformId}.txt"] = $"{platformId} {version}" });
            }
        }
    }
}
