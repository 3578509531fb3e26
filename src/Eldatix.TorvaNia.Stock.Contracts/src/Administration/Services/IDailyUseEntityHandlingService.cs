/*
 * Generic contravariant contract for applying a daily-use entity to administration data, given an
 * array of property names.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IDailyUseEntityHandlingService<in TDailyUseEntity>
        where TDailyUseEntity : IEntity
    {
        void HandleDailyUseEntity(TDailyUseEntity dailyUseEntity, string[] properties);
    }
}
