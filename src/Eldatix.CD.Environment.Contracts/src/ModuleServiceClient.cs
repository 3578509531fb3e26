/*
 * Typed WCF client for one module's service. Its address is the module base URI with the endpoint
 * id appended. Each operation passes its call to the channel unchanged; only the binding varies,
 * through CreateBinding.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Eldatix.CD.Environment.Contracts
{
    public sealed class ModuleServiceClient : ClientBase<IModuleService>, IModuleService
    {
        public ModuleServiceClient(string endpointId, bool debuggerAttached)
            : base(
                new ServiceEndpoint(
                    ContractDescription.GetContract(typeof (IModuleService)),
                    HostingBinding.Select(CreateBinding(debuggerAttached)),
                    new EndpointAddress(HostingBinding.MapAddress(EndpointConstants.ModuleServiceUri + endpointId))))
        {
        }

        public void ModuleStatusChanged(string moduleName, bool isReady)
        {
            Channel.ModuleStatusChanged(moduleName, isReady);
        }

        public IntPtr GetModuleWindow()
        {
            return Channel.GetModuleWindow();
        }

        public void Ping()
        {
            Channel.Ping();
        }

        public void Start()
        {
            Channel.Start();
        }

        public void Stop()
        {
            Channel.Stop();
        }

        /// <summary>
        /// With a debugger attached, all four timeouts become TimeSpan.MaxValue, so a module paused
        /// at a breakpoint does not cause calls or the connection to time out. Otherwise the
        /// binding keeps its default timeouts.
        /// </summary>
        private static NetNamedPipeBinding CreateBinding(bool debuggerAttached)
        {
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            if (debuggerAttached)
            {
                binding.OpenTimeout = TimeSpan.MaxValue;
                binding.CloseTimeout = TimeSpan.MaxValue;
                binding.SendTimeout = TimeSpan.MaxValue;
                binding.ReceiveTimeout = TimeSpan.MaxValue;
            }

            return binding;
        }
    }
}
