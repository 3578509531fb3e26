using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The stock locations of the storage devices.
    /// </summary>
    public interface IStockLocationService : IEntityService<StockLocation>
    {
    }
}
