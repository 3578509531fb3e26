using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationPickService : IEntityService<Pick>, IReadOnlyService<Pick>, IDailyUseEntityHandlingService<Pick>
    {
        void AddFromDailyUseMassUpdate(Pick dailyUseEntity);

        /// <summary>
        /// Returns an (itemId, deviceId, quantityPicked) entry for the requested item and device
        /// pairs.
        /// </summary>
        IReadOnlyCollection<(string itemId, string deviceId, int quantityPicked)> GetDurableItemsPickedQuantities(
            IReadOnlyCollection<(string itemId, string deviceId)> items);
    }
}
