/*
 * Inventory service for a device and user. It creates inventories from keys, deletes them, and
 * sends a client inventory summary. The type defaults to Standard and the transaction id defaults
 * to null.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IInventoryService : IEntityService<Inventory>
	{
		IEnumerable<Inventory> Create(IEnumerable<string> keys, string deviceId, string userName, InventoryType type = InventoryType.Standard, string transactionId = null);

		bool Delete(string deviceId, string userName, InventoryType type = InventoryType.Standard, string transactionId = null);

		void SendSummary(string deviceId, ClientInventory inventory);
	}
}
