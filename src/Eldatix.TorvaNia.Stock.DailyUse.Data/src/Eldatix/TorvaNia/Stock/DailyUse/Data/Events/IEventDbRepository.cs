using System.Linq;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    /// <summary>
    /// The events of one type as rows of the daily-use event table, for posting them on and
    /// marking or removing the posted ones.
    /// </summary>
    public interface IEventDbRepository<TEvent> : IEventRepository<TEvent>, ICustomerDeletable where TEvent : DeviceEvent
    {
        IQueryable<DbEvent> GetDbEvents();

        void SetAsSynchronizedForRange(DbEvent[] events);

        void SetAsDeletedForRange(DbEvent[] events);
    }
}
