/*
 * Decides whether an item may be pruned. The item must exist and must not be on an active Purchase
 * action list that applies to the device. The code gathers the action list ids from the item's
 * actions, then tests those lists for one that is active, of type Purchase, and either bound to no
 * device or bound to deviceId.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
	public class DailyUsePruneValidationService : EntityValidationServiceBase, IDailyUsePruneValidationService
	{
		private readonly DailyUseEventSource _eventSource;
		private readonly IItemRepository _itemRepository;
		private readonly IItemActionListService _itemActionListService;
		private readonly IItemActionService _itemActionService;
  
		public DailyUsePruneValidationService(IItemActionListService itemActionListService, IItemActionService itemActionService,
			IItemRepository itemRepository, DailyUseEventSource log)
		{
			_itemActionListService = itemActionListService;
			_itemActionService = itemActionService;
			_itemRepository = itemRepository;
			_eventSource = log;
		}

		public EntityValidationResult ValidateBeforePrune(string deviceId, string itemId)
		{
			var itemExist = _itemRepository.Get().Any(x => x.Id == itemId);

			if (itemExist == false)
			{
				_eventSource.Log.ItemDoesNotExist(itemId);
				return Critical("ItemDoesNotExist");
			}

			// A null deviceId takes the item's actions on all devices.
			var itemActionListIds = _itemActionService.GetViews(null, itemId)
				.Where(x => deviceId == null || x.DeviceId == deviceId)
				.Select(x => x.ItemActionListId).ToArray();

			// A list with no DeviceId applies to every device; with a null deviceId, only such
			// unbound lists can match.
			var itemInPurchaseOrderInProgress = _itemActionListService.GetViews()
				.Any(x => (x.DeviceId == null || x.DeviceId == deviceId) && x.Type == Eldatix.TorvaNia.Stock.DailyUse.ItemActionType.Purchase && x.IsActive && 
				itemActionListIds.Contains(x.Id));

			if (itemInPurchaseOrderInProgress)
			{
				_eventSource.Log.ItemInActivePurchaseOrder(itemId);
				return Critical("ItemInActivePurchaseOrder");
			}

			return Ok();
		}
	}
}
