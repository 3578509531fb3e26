/*
 * Hosts a given IModuleService object at the module pipe address for an endpoint id, the same
 * address ModuleServiceClient builds. The host opens in the constructor and closes on Dispose.
 */
using System;
using System.ServiceModel;

namespace Eldatix.CD.Environment.Contracts
{
    public sealed class ModuleServiceHost : IDisposable
    {
        private readonly ServiceHost _serviceHost;

        public ModuleServiceHost(IModuleService instance, string endpointId)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            _serviceHost = new ServiceHost(instance, new Uri(HostingBinding.MapAddress(EndpointConstants.ModuleServiceUri + endpointId)));
            // The empty relative address places the endpoint at the base address itself.
            // ReceiveTimeout at MaxValue stops an idle session from being dropped.
            _serviceHost.AddServiceEndpoint(
                typeof(IModuleService),
                HostingBinding.Select(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue
                }),
                string.Empty);

            _serviceHost.Open();
        }

        public void Dispose()
        {
            _serviceHost.Close();
        }
    }
}
