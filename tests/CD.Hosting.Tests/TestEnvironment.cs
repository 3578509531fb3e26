using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.CD.Environment;
using Eldatix.CD.Environment.Contracts;

namespace CD.Hosting.Tests
{
    /// <summary>
    /// An environment folder in the temp folder, holding copies of the test module, started
    /// through CDEnvironment as the EnvironmentHost child process.
    /// </summary>
    internal sealed class TestEnvironment : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        public TestEnvironment(string environmentJson)
        {
            // Each instance gets a folder named by a fresh GUID, so tests never share an
            // Environment.json, modules or logs.
            Location = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "cd-hosting-" + Guid.NewGuid().ToString("N")));
            Location.Create();
            File.WriteAllText(Path.Combine(Location.FullName, "Environment.json"), environmentJson);
            Environment = new CDEnvironment
            {
                Environment = Location,
                Platform = new DirectoryInfo(BinDirectory),
                InstanceId = Guid.NewGuid(),
                LaunchDebugger = false,
                EnvironmentConsoleMode = CDConsoleMode.Disabled
            };
        }

        /// <summary>
        /// The test output folder serves both as the platform folder and as the source of the test
        /// module's DLL.
        /// </summary>
        public static string BinDirectory => AppDomain.CurrentDomain.BaseDirectory;

        public DirectoryInfo Location { get; }

        public CDEnvironment Environment { get; }

        /// <summary>
        /// Module folder as the shipped environment lays it out, with the test module's DLL.
        /// </summary>
        public string AddModule(string parent, string name, string settingsJson)
        {
            var folder = Path.Combine(parent, name);
            Directory.CreateDirectory(Path.Combine(folder, "PackageRoot", "Config"));
            File.WriteAllText(Path.Combine(folder, "PackageRoot", "Config", "Settings.json"), settingsJson);
            File.WriteAllText(Path.Combine(folder, "PackageRoot", "ModuleManifest.xml"), "<ModuleManifest><Resources /></ModuleManifest>");
            // File.Copy does not overwrite, so adding a module with the same name under the same
            // parent twice throws an IOException.
            File.Copy(Path.Combine(BinDirectory, "Eldatix.CD.Hosting.TestModule.dll"), Path.Combine(folder, "Eldatix.CD.Hosting.TestModule.dll"));
            return folder;
        }

        public string AddModule(string name, string settingsJson = "{}")
        {
            return AddModule(Path.Combine(Location.FullName, "Modules"), name, settingsJson);
        }

        public void Start()
        {
            var modulesStarted = new ManualResetEventSlim();
            // Subscribed before StartAsync, so an event raised while the start is still running is
            // not missed.
            Environment.ModulesStarted += (s, e) => modulesStarted.Set();
            Wait(Environment.StartAsync(), "start");
            // The event gets a full Timeout of its own after StartAsync completes, so Start can
            // take up to twice Timeout.
            if (!modulesStarted.Wait(Timeout))
            {
                throw new TimeoutException("The environment did not report its modules started.");
            }
        }

        public void Stop()
        {
            // Completes when the host process has exited, and fails unless it exited with 0.
            Wait(Environment.StopAsync(), "stop");
        }

        public ModuleInstance GetModule(string name)
        {
            // Single throws when no module or more than one module has the name.
            return Environment.Client.GetModules().Single(m => m.Name == name);
        }

        public string ReadLogs(string relativeFolder = "")
        {
            // An empty relativeFolder reads Logs itself; a folder that does not exist yet makes
            // GetFiles throw.
            var folder = Path.Combine(Location.FullName, "Logs", relativeFolder);
            return String.Join(
                "\n",
                Directory.GetFiles(folder, "*", SearchOption.TopDirectoryOnly)
                    .OrderBy(f => f)
                    .Select(f =>
                    {
                        // Sharing ReadWrite and Delete lets the logs be read while the host
                        // process still holds them open.
                        using (var stream = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        using (var reader = new StreamReader(stream))
                        {
                            return reader.ReadToEnd();
                        }
                    }));
        }

        public bool WaitForLog(string text, string relativeFolder = "")
        {
            var deadline = DateTime.UtcNow + Timeout;
            // Polls every 200 ms until Timeout; the text may span any of the files, since their
            // contents are joined.
            while (DateTime.UtcNow < deadline)
            {
                if (ReadLogs(relativeFolder).Contains(text))
                {
                    return true;
                }
                Thread.Sleep(200);
            }
            return false;
        }

        private static void Wait(Task task, string what)
        {
            if (!task.Wait(Timeout))
            {
                throw new TimeoutException("The environment did not " + what + " in time.");
            }
        }

        public void Dispose()
        {
            // The environment is disposed first, so its host process can release the folder's
            // files before the delete; a delete that still fails is ignored.
            Environment.Dispose();
            try
            {
                Location.Delete(true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
