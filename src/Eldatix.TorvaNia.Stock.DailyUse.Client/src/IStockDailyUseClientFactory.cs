namespace Eldatix.TorvaNia.Stock.DailyUse.Client
{
    public interface IStockDailyUseClientFactory
    {
        StockDailyUseClient Create(string deviceId = null, string accessToken = null);

        IStockDailyUseIntegrationClient CreateIntegrationClient();
    }
}
