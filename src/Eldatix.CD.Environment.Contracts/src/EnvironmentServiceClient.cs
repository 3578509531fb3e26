/*
 * Typed WCF client for the environment service. The constructor builds an endpoint from the
 * IEnvironmentService contract, an unsecured named-pipe binding and an address derived from an
 * instance id. Each operation passes its call straight to the channel with no extra logic.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Eldatix.CD.Environment.Contracts
{
    public sealed class EnvironmentServiceClient : ClientBase<IEnvironmentService>, IEnvironmentService
    {
        /// <summary>
        /// Guid.Empty gives the bare base URI. Any other id is appended in "N" format (32 hex
        /// digits, no hyphens), so each environment instance has its own pipe address. The 200 ms
        /// CloseTimeout limits how long closing the client may wait. Both the binding and the
        /// address pass through HostingBinding before use.
        /// </summary>
        public EnvironmentServiceClient(Guid instanceId)
            : base(
                new ServiceEndpoint(
                    ContractDescription.GetContract(typeof(IEnvironmentService)),
                    HostingBinding.Select(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
                    {
                        CloseTimeout = TimeSpan.FromMilliseconds(200)
                    }),
                    new EndpointAddress(HostingBinding.MapAddress(
                        EndpointConstants.EnvironmentServiceUri + (instanceId == Guid.Empty
                            ? string.Empty
                            : instanceId.ToString("N"))))))
        {
        }

        public void RegisterModule(ModuleRegistration registration)
        {
            Channel.RegisterModule(registration);
        }

        public void RegisterModuleDynamic(ModuleRegistration registration)
        {
            Channel.RegisterModuleDynamic(registration);
        }

        public void UpdateModuleStatus(string moduleName, ModuleStatus status)
        {
            Channel.UpdateModuleStatus(moduleName, status);
        }

        public ModuleInstance[] GetModules()
        {
            return Channel.GetModules();
        }

        public IntPtr GetEnvironmentWindow()
        {
            return Channel.GetEnvironmentWindow();
        }

        public string GetEnvironmentLogFile()
        {
            return Channel.GetEnvironmentLogFile();
        }
    }
}
