using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Eldatix.CD.Environment.Contracts;
using Xunit;

namespace CD.Manager.Tests
{
    /// <summary>
    /// The server host package carries the built desktop host with the EnvironmentHost and ModuleHost beside
    /// it; the manager console installs it with a module and starts it at the end of the installation.
    /// </summary>
    [Collection(ManagerConsoleCollection.Name)]
    public class DesktopHostTests : IClassFixture<ManagerConsoleFixture>
    {
        /// <summary>
        /// Four levels up from the output folder, e.g. from tests/CD.Manager.Tests/bin/Debug to the
        /// repository root; another output depth breaks every path built from it.
        /// </summary>
        private static readonly string RepositoryRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        /// <summary>
        /// Used by WaitFor for both the module start and the host processes ending.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(150);

        private readonly ManagerConsoleFixture _console;

        public DesktopHostTests(ManagerConsoleFixture console)
        {
            _console = console;
        }

        [Fact]
        public void InstalledModule_IsStartedByTheHost_AndStopsWithIt()
        {
            var server = Path.Combine(_console.Install, "Server");
            AddPackages();
            try
            {
                Assert.Equal(0, _console.Run("--install", "HostApp"));
                // Matched by command line, since under Mono every process is named after the
                // runtime.
                Assert.Contains(HostProcesses(server), x => x.Value.Contains("Eldatix.CD.Host.Desktop.exe"));
                // StatusOf returns null while the environment service is not listening yet, so the
                // wait keeps polling rather than failing.
                Assert.True(WaitFor(() => StatusOf("Mod.1.0.0") == ModuleStatus.Started), "The module did not start.");

                // The environment's stop event ends the EnvironmentHost, its module hosts and the desktop host.
                NamedEventMarker.Set("CDEnvironmentStop-" + Guid.Empty.ToString("N"));
                // On failure the message lists the command lines of the processes still running.
                Assert.True(WaitFor(() => !HostProcesses(server).Any()), string.Join("\n", HostProcesses(server).Values));
            }
            finally
            {
                // Kills what is left, so a failed test leaves no hosts running for the following
                // tests of the collection; ArgumentException means the process ended after it was
                // listed.
                foreach (var process in HostProcesses(server))
                {
                    try
                    {
                        System.Diagnostics.Process.GetProcessById(process.Key).Kill();
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
        }

        private void AddPackages()
        {
            var packages = _console.Packages;
            var key = _console.Key;
            ManagerConsoleTests.AddPackage(packages, "HostApp", "1.0.0", key, new Dictionary<string, string>
            {
                ["content/packageroot/applicationmanifest.xml"] =
                    "<Application><Id>HostApp</Id><Version>1.0.0</Version><Name>HostApp</Name><Scopes><Scope><Name>Full</Name>" +
                    "<Packages><Package><Id>Mod</Id><Version>1.0.0</Version></Package></Packages></Scope></Scopes></Application>"
            });
            // The module DLL comes from the TestModule's Debug output, which must be built before
            // this test runs.
            var module = Path.Combine(RepositoryRoot, "tests", "CD.Hosting.Tests", "TestModule", "bin", "Debug", "Eldatix.CD.Hosting.TestModule.dll");
            // Both module packages carry the same test module DLL.
            foreach (var moduleId in new[] { "Mod", "AP.Store.Module" })
            {
                ManagerConsoleTests.AddPackage(packages, moduleId, "1.0.0", key,
                    new Dictionary<string, string> { ["content/PackageRoot/ModuleManifest.xml"] = "<ModuleManifest><Resources /></ModuleManifest>" }, contentFiles: new[] { module });
            }
            foreach (var platformId in new[] { "CD.Platform.Runtime", "CD.Platform.Tools", "CD.Platform.Desktop.AdminClient" })
            {
                ManagerConsoleTests.AddPackage(packages, platformId, "1.0.0", key, new Dictionary<string, string> { [$"content/{platformId}.txt"] = platformId });
            }
            // The environment is the server folder, where the manager writes Environment.json; the modules are beside it.
            ManagerConsoleTests.AddPackage(packages, "CD.Platform.Desktop.ServerHost", "1.0.0", key,
                new Dictionary<string, string> { ["content/IncludedModules.json"] = "{ \"includes\": [ \"..\\\\Modules\\\\*\" ] }" },
                contentFiles: Directory.GetFiles(Path.Combine(RepositoryRoot, "src", "Eldatix.CD.Host.Desktop", "bin", "Debug")));
        }

        private static ModuleStatus? StatusOf(string module)
        {
            try
            {
                // Guid.Empty is the same instance id the stop event's name is built from.
                var client = new EnvironmentServiceClient(Guid.Empty);
                var status = client.GetModules().SingleOrDefault(x => x.Name == module)?.Status;
                // Close is only reached when the call succeeded.
                client.Close();
                return status;
            }
            catch (Exception e) when (e is CommunicationException || e is TimeoutException || e is SocketException)
            {
                // Not listening yet.
                return null;
            }
        }

        /// <summary>
        /// The processes whose command line names the folder, by process id (under Mono each is named after the runtime).
        /// </summary>
        private static Dictionary<int, string> HostProcesses(string folder)
        {
            var processes = new Dictionary<int, string>();
            // Numeric folders under /proc are processes, so this only works on Linux.
            foreach (var directory in Directory.GetDirectories("/proc").Where(x => Path.GetFileName(x).All(char.IsDigit)))
            {
                try
                {
                    // cmdline separates arguments with NUL characters; they become spaces so
                    // Contains can match the folder. A process ending during the read raises an
                    // IOException and is skipped.
                    var commandLine = File.ReadAllText(Path.Combine(directory, "cmdline")).Replace('\0', ' ');
                    if (commandLine.Contains(folder))
                    {
                        processes.Add(int.Parse(Path.GetFileName(directory)), commandLine);
                    }
                }
                catch (IOException)
                {
                }
            }
            return processes;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + Timeout;
            // The condition is checked once more after each 500 ms sleep, so a true result just
            // past the deadline still counts.
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    return false;
                }
                Thread.Sleep(500);
            }
            return true;
        }
    }
}
