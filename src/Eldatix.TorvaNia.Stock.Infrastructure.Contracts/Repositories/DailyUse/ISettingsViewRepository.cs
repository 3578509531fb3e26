using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// The daily-use copy of the customer's stock settings (at most one row).
    /// </summary>
    public interface ISettingsViewRepository : IReadOnlyRepository<SettingsView>, ICustomerDeletable
    {
    }
}
