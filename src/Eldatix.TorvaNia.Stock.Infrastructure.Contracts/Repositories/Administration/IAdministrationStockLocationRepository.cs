namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// The administration side of IStockLocationRepository, which the administration services take (their store,
    /// the stock administration database, is in no part).
    /// </summary>
    public interface IAdministrationStockLocationRepository : IStockLocationRepository
    {
        bool Undelete(StockLocation entity);
    }
}
