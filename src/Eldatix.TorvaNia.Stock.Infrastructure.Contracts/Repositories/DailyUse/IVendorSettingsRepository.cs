using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by VendorSettingsDbRepository.
    /// </summary>
    public interface IVendorSettingsRepository : IEntityRepository<VendorSettings>, IFindSupportRepository<VendorSettings>, ICustomerDeletable
    {
    }
}
