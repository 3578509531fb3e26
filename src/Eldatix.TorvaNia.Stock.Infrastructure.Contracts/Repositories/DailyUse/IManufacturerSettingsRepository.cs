using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by ManufacturerSettingsDbRepository.
    /// </summary>
    public interface IManufacturerSettingsRepository : IEntityRepository<ManufacturerSettings>, IFindSupportRepository<ManufacturerSettings>, ICustomerDeletable
    {
    }
}
