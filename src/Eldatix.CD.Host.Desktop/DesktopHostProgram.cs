using System;
using System.IO;
using System.Threading.Tasks;
using Eldatix.CD.ConsoleApplication;
using Eldatix.CD.Environment;

namespace Eldatix.CD.Host.Desktop
{
    /// <summary>
    /// Runs the installed environment until it stops or Ctrl+C stops it. The manager deploys the
    /// server host package (this host with the EnvironmentHost and ModuleHost) into its server
    /// folder and writes the environment's Environment.json there, so that folder is both the
    /// environment and the platform.
    /// </summary>
    internal sealed class DesktopHostProgram : CDConsoleApp
    {
        protected override async Task<int> MainAsync()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var stop = new TaskCompletionSource<object>();
            using (var environment = new CDEnvironment { Environment = folder, Platform = folder })
            {
                // Stopped is raised when the EnvironmentHost has exited, also when its stop event
                // was set from outside.
                environment.Stopped += (s, e) => stop.TrySetResult(null);
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    stop.TrySetResult(null);
                };

                await environment.StartAsync();
                await stop.Task;
                await environment.StopAsync();
            }
            return 0;
        }

        private static int Main(string[] args)
        {
            return Run<DesktopHostProgram>(args);
        }
    }
}
