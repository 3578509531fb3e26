using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// Single-location (Micro) inventories grouped by a transaction id; Finish sends their
    /// results.
    /// </summary>
    public interface ILocationInventoryService
    {
        ItemLocationInventory Create(string itemLocationAssignmentId, string deviceId, string userName, string transactionId);

        ClientInventoryItem Add(InventoryItemAssignment assignment, string deviceId, string userName, string transactionId);

        void Finish(string transactionId, string deviceId, string userName);
    }
}
