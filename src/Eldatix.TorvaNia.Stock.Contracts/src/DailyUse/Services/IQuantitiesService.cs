/*
 * Contract for quantity adjustments on a device. It lists quantities for an item, builds an
 * adjustment list from AdjustItem entries, and adds entries under a transaction id.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IQuantitiesService
    {
        IEnumerable<QuantitiesListView> GetList(string itemId, string deviceId);

        IEnumerable<ItemLocationForAdjustmentView> CreateAdjustmentList(AdjustItem[] locationAssignments, string deviceId);

        void Add(AdjustItem[] entities, string deviceId, string transactionId);
    }
}
