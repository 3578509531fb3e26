/*
 * Maps client inventory items one-to-one onto inventory item assignments, copying each item's
 * identifier, version, reason, real quantity, lot number and serial numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed partial class InventoryTransformationService : IInventoryTransformationService
    {
        /// <summary>
        /// The client item's Id becomes InventoryId, and every other copied property keeps its
        /// name.
        /// </summary>
        public IEnumerable<InventoryItemAssignment> Transform(IEnumerable<ClientInventoryItem> clientInventoryItems)
        {
            // Select runs lazily, so no items are mapped until the result is enumerated, and each
            // new enumeration builds fresh assignment objects.
            return clientInventoryItems.Select(clientItem => new InventoryItemAssignment
            {
                InventoryId = clientItem.Id,
                Version = clientItem.Version,
                Reason = clientItem.Reason,
                RealQuantity = clientItem.RealQuantity,
                LotNumber = clientItem.LotNumber,
                SerialNumbers = clientItem.SerialNumbers
            });
        }
    }
}
