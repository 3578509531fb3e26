namespace Eldatix.TorvaNia.Stock.DailyUse.Client
{
    /// <summary>
    /// Each call gives a new client for the device; the DeviceId header and the token are fixed per client.
    /// </summary>
    public class StockDailyUseClientFactory : IStockDailyUseClientFactory
    {
        public StockDailyUseClient Create(string deviceId = null, string accessToken = null) => new StockDailyUseClient(deviceId, accessToken);

        public IStockDailyUseIntegrationClient CreateIntegrationClient() => new StockDailyUseIntegrationClient();
    }
}
