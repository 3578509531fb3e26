/*
 * Creates integration clients; the parameterless overload passes a null token, which makes the
 * client fetch its own token on first use.
 */
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;

namespace Eldatix.TorvaNia.Integration.Apex.Client {
    public sealed class ApexIntegrationClientFactory : IApexIntegrationClientFactory {
        public IApexIntegrationClient CreateApexIntegrationClient() => CreateApexIntegrationClient(null);
        public IApexIntegrationClient CreateApexIntegrationClient(string token) => new ApexIntegrationClient(token);
    }
}
