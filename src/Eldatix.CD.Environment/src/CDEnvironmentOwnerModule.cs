/*
 * Lets the owning CDEnvironment take part in its host as a module of its own.
 * CDEnvironmentOwnerModule opens a module service endpoint under a fresh random id and registers
 * it with the host through the environment's client. It then answers host calls: Start and Stop
 * only report status transitions, and ModuleStatusChanged forwards to
 * CDEnvironment.OnModuleStatusChanged, which refreshes the module list and raises ModulesChanged
 * with a CDModuleInstanceEventArgs.
 */
using System;
using System.Diagnostics;
using Eldatix.CD.Environment.Contracts;

namespace Eldatix.CD.Environment
{
    /// <summary>
    /// Carries the module whose status changed; the constructor rejects null.
    /// </summary>
    public sealed class CDModuleInstanceEventArgs : EventArgs
    {
        public CDModuleInstanceEventArgs(ModuleInstance moduleInstance)
        {
            if (moduleInstance == null)
            {
                throw new ArgumentNullException("moduleInstance");
            }
            ModuleInstance = moduleInstance;
        }

        public Contracts.ModuleInstance ModuleInstance { get; }
    }

    /// <summary>
    /// One shared instance with reentrant concurrency, so the module can call the host back, as
    /// Start does with UpdateModuleStatus, while handling a host call; UseSynchronizationContext
    /// false keeps calls off any UI context.
    /// </summary>
    [System.ServiceModel.ServiceBehavior(
        IncludeExceptionDetailInFaults = true,
        InstanceContextMode = System.ServiceModel.InstanceContextMode.Single,
        ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Reentrant,
        UseSynchronizationContext = false)]
    internal sealed class CDEnvironmentOwnerModule : IDisposable, IModuleService
    {
        private readonly string _endpointId;
        private readonly ModuleServiceHost _serviceHost;

        public CDEnvironmentOwnerModule(CDEnvironment environment)
        {
            if (environment == null)
            {
                throw new ArgumentNullException("environment");
            }

            // A new "N" format id per instance; it is sent in the registration so the host can
            // reach this endpoint.
            _endpointId = Guid.NewGuid().ToString("N");
            _serviceHost = new ModuleServiceHost(this, _endpointId);
            Environment = environment;
        }

        public void Dispose()
        {
            _serviceHost.Dispose();
        }

        public void Register()
        {
            // Register first, then report Initialized, which lets the host call Start.
            Environment.Client.RegisterModuleDynamic(new ModuleRegistration()
            {
                Name = Name,
                EndpointId = _endpointId,
                DebuggerAttached = Debugger.IsAttached
            });
            Environment.Client.UpdateModuleStatus(Name, ModuleStatus.Initialized);
        }

        /// <summary>
        /// The class name, CDEnvironmentOwnerModule, identifies this module in registration and in
        /// every status update.
        /// </summary>
        private string Name
        {
            get { return GetType().Name; }
        }

        private CDEnvironment Environment { get; }

        void IModuleService.Start()
        {
            Environment.Client.UpdateModuleStatus(Name, ModuleStatus.Starting);
            Environment.Client.UpdateModuleStatus(Name, ModuleStatus.Started);
        }

        /// <summary>
        /// Client may already be null after exit handling cleared it, and communication failures
        /// are ignored so Stop never throws to the host.
        /// </summary>
        void IModuleService.Stop()
        {
            try
            {
                Environment.Client?.UpdateModuleStatus(Name, ModuleStatus.Stopping);
                Environment.Client?.UpdateModuleStatus(Name, ModuleStatus.Stopped);
            }
            catch (System.ServiceModel.CommunicationException)
            {
            }
        }

        void IModuleService.Ping()
        {
        }
        
        void IModuleService.ModuleStatusChanged(string moduleName, bool isReady)
        {
            Environment.OnModuleStatusChanged(moduleName, isReady);
        }

        /// <summary>
        /// This module has no window to report.
        /// </summary>
        IntPtr IModuleService.GetModuleWindow()
        {
            return IntPtr.Zero;
        }
    }
}
