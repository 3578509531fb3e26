using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    /// <summary>
    /// The daily-use context as the synchronization workflows and tasks take it (sets, entries,
    /// configuration and saving of DbContextBase).
    /// </summary>
    public interface IDailyUseSynchronizationDbContext : IDbContext
    {
    }
}
