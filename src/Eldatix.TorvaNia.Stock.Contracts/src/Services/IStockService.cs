using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The stocks.
    /// </summary>
    public interface IStockService : IEntityService<Stock>
    {
    }
}
