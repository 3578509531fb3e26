/*
 * Brings each server inventory's expected quantity in line with the client inventory item that has
 * the same Id. Serialized items are counted from the serial-number lookup by item and stock
 * location, other items take the client's value, and only changed records are written back through
 * the repository.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
	public sealed partial class InventoryTransformationService : IInventoryTransformationService
	{
		private void UpdateExpectedQuantities(ClientInventory[] clientInventories, Inventory[] inventories, ILookup<string, (string serialNumber, string stockLocationId)> serializedItems)
		{
			// ToDictionary throws if two client inventory items share an Id.
			var clientQuantities = clientInventories
				.SelectMany(x => x.InventoryItems)
				.ToDictionary(x => x.Id,
								  y => new {
									  clientQuantity = y.ExpectedQuantity,
									  itemId = y.ItemId,
									  stockLocationId = y.StockLocationId,
									  isSerialized = y.IsSerialized
								  });


			foreach (var inventory in inventories)
			{
				// Inventories with no matching client item are left unchanged.
				if (clientQuantities.ContainsKey(inventory.Id))
				{
					var clientItem = clientQuantities[inventory.Id];
					if (clientItem.isSerialized)
					{
						// An item id missing from the ILookup yields an empty sequence, so the
						// count is 0; two serials at the client's location give 2.
						var serverQuantity = serializedItems[clientItem.itemId].Where(x => x.stockLocationId == clientItem.stockLocationId).Count();
						if (inventory.ExpectedQuantity != serverQuantity)
						{
							inventory.ExpectedQuantity = serverQuantity;
							_inventoryRepository.Update(inventory, inventory.Id);
						}
					}
					else if (inventory.ExpectedQuantity != clientItem.clientQuantity)
					{
						inventory.ExpectedQuantity = clientItem.clientQuantity;
						_inventoryRepository.Update(inventory, inventory.Id);
					}
				}
			}
		}
	}
}
