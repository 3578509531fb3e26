/*
 * Runs a module inside this process by starting a ModuleHost on a long-running task. Any exception
 * from RunAsync faults the module, and a fault aborts the ModuleHost.
 */
using System;
using System.Threading;
using Eldatix.CD.Configuration;
using Eldatix.CD.Module.HostApp;

namespace Eldatix.CD.Environment.HostApp
{
    internal sealed class InProcessModule : Module
    {
        public InProcessModule(EnvironmentHost host, CDModuleInfo moduleInfo)
            : base(host, moduleInfo.Name)
        {
            CanRestart = true;

            ModuleHost = new ModuleHost
            {
                InstanceId = host.InstanceId,
                EnvironmentInfo = EnvironmentInfo,
                ModuleInfo = moduleInfo,
            };
        }

        public ModuleHost ModuleHost { get; }

        protected override void StartHost()
        {
            StartNewLongRunningTask(async () =>
                {
                    try
                    {
                        await ModuleHost.RunAsync(CancellationToken.None);
                    }
                    catch (Exception ex)
                    {
                        Fault(ex);
                    }
                });

            // Runs without awaiting the task, which keeps executing RunAsync in the background.
            ExpectInitialized();
        }

        protected override void OnFaulted()
        {
            ModuleHost.Abort();
        }
    }
}
