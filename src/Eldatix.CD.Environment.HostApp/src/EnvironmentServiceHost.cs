/*
 * Publishes an IEnvironmentService instance as a WCF named-pipe service. The constructor builds
 * the address from the instance id, adds one unsecured endpoint at the base address and opens the
 * host; Dispose closes it.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Eldatix.CD.Environment.Contracts;

namespace Eldatix.CD.Environment.HostApp
{
    internal sealed class EnvironmentServiceHost : IDisposable
    {
        private readonly ServiceHost _serviceHost;

        public EnvironmentServiceHost(IEnvironmentService instance, Guid instanceId)
        {
            if (instance == null)
                throw new ArgumentNullException("instance");

            // A non-empty instance id is appended as 32 hex digits, so hosts with different ids
            // get distinct addresses; the result still passes through HostingBinding.MapAddress.
            var baseUri = new Uri(HostingBinding.MapAddress(
                "net.pipe://localhost/Eldatix.CD.Hosting/" +
                (instanceId == Guid.Empty ? String.Empty : instanceId.ToString("n"))));

            _serviceHost = new ServiceHost(instance, baseUri);
            _serviceHost.AddServiceEndpoint(
                typeof(IEnvironmentService),
                HostingBinding.Select(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
                {
                    ReceiveTimeout = TimeSpan.MaxValue
                }),
                String.Empty);

            _serviceHost.Open();
        }

        public Uri Uri
        {
            get { return _serviceHost.Description.Endpoints.FirstOrDefault()?.ListenUri; }
        }

        public void Dispose()
        {
            _serviceHost.Close();
        }
    }
}
