namespace Eldatix.TorvaNia.Integration.Apex.Client.Contracts
{
    /// <summary>
    /// Creates the Apex API clients, either for the given id and secret or for the ones carried by
    /// the current principal.
    /// </summary>
    public interface IApexApiClientFactory
    {
        IDevicesApiClient CreateDevicesClient(string clientId, string clientSecret);
        IDevicesApiClient CreateDevicesClient();

        IDeviceAccessApiClient CreateDeviceAccessClient(string clientId, string clientSecret);
        IDeviceAccessApiClient CreateDeviceAccessClient();

        IProductsApiClient CreateProductsClient(string clientId, string clientSecret);
        IProductsApiClient CreateProductsClient();

        IRulesApiClient CreateRulesClient(string clientId, string clientSecret);
        IRulesApiClient CreateRulesClient();

        IUsersApiClient CreateUsersClient(string clientId, string clientSecret);
        IUsersApiClient CreateUsersClient();

        ITransactionApiClient CreateTransactionClient(string clientId, string clientSecret);
        ITransactionApiClient CreateTransactionClient();

        IClickAndCollectApiClient CreateClickAndCollectClient(string clientId, string clientSecret);
        IClickAndCollectApiClient CreateClickAndCollectClient();
    }
}
