/*
 * Creates a new client of each Apex API kind, either from explicit credentials or from the Apex
 * client id and secret that extension methods read from Thread.CurrentPrincipal. Every call
 * returns a fresh instance, but instances with the same credential pair reuse one pooled
 * HttpClient and its bearer header. The parameterless overloads therefore depend on the calling
 * thread's principal carrying those values when the method runs.
 */
using System.Threading;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Extensions;

namespace Eldatix.TorvaNia.Integration.Apex.Client {
    public sealed class ApexApiClientFactory : IApexApiClientFactory {
        public IDevicesApiClient CreateDevicesClient(string clientId, string clientSecret) => new DevicesApiClient(clientId, clientSecret);
        /// <summary>
        /// The credentials come from the principal on the thread that calls this method, not from
        /// whichever thread later uses the client.
        /// </summary>
        public IDevicesApiClient CreateDevicesClient() => CreateDevicesClient(Thread.CurrentPrincipal.GetApexClientId(), Thread.CurrentPrincipal.GetApexClientSecret());

        public IDeviceAccessApiClient CreateDeviceAccessClient(string clientId, string clientSecret) => new DeviceAccessApiClient(clientId, clientSecret);
        public IDeviceAccessApiClient CreateDeviceAccessClient() => CreateDeviceAccessClient(Thread.CurrentPrincipal.GetApexClientId(), Thread.CurrentPrincipal.GetApexClientSecret());

        public IProductsApiClient CreateProductsClient(string clientId, string clientSecret) => new ProductsApiClient(clientId, clientSecret);
        public IProductsApiClient CreateProductsClient() => CreateProductsClient(Thread.CurrentPrincipal.GetApexClientId(), Thread.CurrentPrincipal.GetApexClientSecret());

        public IRulesApiClient CreateRulesClient(string clientId, string clientSecret) => new RulesApiClient(clientId, clientSecret);
        public IRulesApiClient CreateRulesClient() => CreateRulesClient(Thread.CurrentPrincipal.GetApexClientId(), Thread.CurrentPrincipal.GetApexClientSecret());

        public IUsersApiClient CreateUsersClient(string clientId, string clientSecret) => new UsersApiClient(clientId, clientSecret);
        public IUsersApiClient CreateUsersClient() => CreateUsersClient(Thread.CurrentPrincipal.GetApexClientId(), Thread.CurrentPrincipal.GetApexClientSecret());

        public ITransactionApiClient CreateTransactionClient(string clientId, string clientSecret) => new TransactionApiClient(clientId, clientSecret);
        public ITransactionApiClient CreateTransactionClient() => CreateTransactionClient(Thread.CurrentPrincipal.GetApexClientId(), Thread.CurrentPrincipal.GetApexClientSecret());

        public IClickAndCollectApiClient CreateClickAndCollectClient(string clientId, string clientSecret) => new ClickAndCollectApiClient(clientId, clientSecret);
        public IClickAndCollectApiClient CreateClickAndCollectClient() => CreateClickAndCollectClient(Thread.CurrentPrincipal.GetApexClientId(), Thread.CurrentPrincipal.GetApexClientSecret());
    }
}
