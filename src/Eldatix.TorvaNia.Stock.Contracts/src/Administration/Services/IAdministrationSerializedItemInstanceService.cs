/*
 * Extends the serialized item instance contract with daily-use handling of
 * DailyUseSerializedItemInstance, queryable views of valid instances and list rows, batch status
 * updates, and lot change event creation.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationSerializedItemInstanceService : ISerializedItemInstanceService, IDailyUseEntityHandlingService<DailyUseSerializedItemInstance>
    {
        IQueryable<SerializedItemInstance> GetValidSerializedItemInstances();

        IQueryable<SerializedItemInstanceListView> GetListView();

        IEnumerable<SerializedItemInstance> UpdateStatusMany(IEnumerable<SerializedItemInstanceUpdateStatus> updates);

        /// <summary>
        /// The previous lot number is passed separately, next to the entity and its Item.
        /// </summary>
        void CreateLotChangeEvents(SerializedItemInstance entity, Item item, string lotNumberPrevious);
    }
}
