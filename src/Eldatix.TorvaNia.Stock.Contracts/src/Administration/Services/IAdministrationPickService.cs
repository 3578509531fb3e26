using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationPickService : IEntityService<Pick>, IReadOnlyService<Pick>, IDailyUseEntityHandlingService<Pick>
    {
        void AddFromDailyUseMassUpdate(Pick dailyUseEntity);

        /// <summary>
        /// Returns a (DeviceId, ItemId, Quantity) entry for the requested device and item
        /// pairs.
        /// </summary>
        IReadOnlyCollection<(string DeviceId, string ItemId, int Quantity)> GetDurableItemsPickedQuantities(
            IReadOnlyCollection<(string DeviceId, string ItemId)> items);
    }
}
