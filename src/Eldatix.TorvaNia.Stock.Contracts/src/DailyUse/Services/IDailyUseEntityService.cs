/*
 * Generic daily-use service over an entity type derived from DailyUseEntity and its view type. It
 * converts in both directions with two Transform overloads, adds or updates entities, and queries
 * views per device in a plain form and an Included form.
 */
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseEntityService<TDailyUseEntity, TEntityView> : IEntityService<TDailyUseEntity>, IReadOnlyService<TDailyUseEntity>
        where TDailyUseEntity : DailyUseEntity
    {
        TDailyUseEntity Transform(TEntityView view);
        TEntityView Transform(TDailyUseEntity assignment);

        TDailyUseEntity AddOrUpdate(TDailyUseEntity entity);

        IQueryable<TEntityView> GetEntitiesViews(string deviceId);
        IQueryable<TEntityView> GetEntitiesIncludedViews(string deviceId);
    }
}
