using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Eldatix.CD.Backup.Logging;
using Eldatix.CD.Manager.Common.Helpers;

namespace Eldatix.CD.Admin.Client.Services
{
    /// <summary>
    /// The server is the platform host Windows service; the client is the desktop program run from the
    /// client data folder.
    /// </summary>
    [Export(typeof(IAdveonServiceController))]
    public class AdveonServiceController : IAdveonServiceController
    {
        private const string ServerServiceName = "CD Platform Host";
        private const string ClientProcessName = "AP.Presentation.Application";
        private static readonly TimeSpan ServiceTimeout = TimeSpan.FromSeconds(30);

        public void StopServer()
        {
            using (var service = GetServerService())
            {
                if (service != null && service.Status != ServiceControllerStatus.Stopped)
                {
                    BackupEventSource.Log.Info("Stopping service {0}", ServerServiceName);
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, ServiceTimeout);
                }
            }
        }

        public void StartServer()
        {
            using (var service = GetServerService())
            {
                if (service != null && service.Status == ServiceControllerStatus.Stopped)
                {
                    BackupEventSource.Log.Info("Starting service {0}", ServerServiceName);
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, ServiceTimeout);
                }
            }
        }

        /// <summary>
        /// Ends every running client; true when one was running.
        /// </summary>
        public bool StopClient()
        {
            var processes = Process.GetProcessesByName(ClientProcessName);
            foreach (var process in processes)
            {
                using (process)
                {
                    BackupEventSource.Log.Info("Stopping client process {0}", process.Id);
                    process.Kill();
                    process.WaitForExit();
                }
            }

            return processes.Any();
        }

        public void StartClient()
        {
            var clientExe = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Client), ClientProcessName + ".exe");
            if (File.Exists(clientExe))
            {
                Process.Start(new ProcessStartInfo(clientExe) { WorkingDirectory = Path.GetDirectoryName(clientExe), UseShellExecute = true });
            }
        }

        private static ServiceController GetServerService()
        {
            // Windows services do not exist on Unix (Mono lists none).
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return null;
            }

            return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == ServerServiceName);
        }
    }
}
