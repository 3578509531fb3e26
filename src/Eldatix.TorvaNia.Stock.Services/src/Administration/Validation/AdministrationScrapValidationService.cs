/*
 * Checks a batch of scrap requests before any scrapping happens. It reads the scrap-reason and
 * customer settings, then loads every pick the scraps name and every item those picks point to, in
 * one query each, keyed by id. Each scrap is then checked against those lookups. The first
 * critical result is returned and the remaining scraps are not checked.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Eldatix.TorvaNia.Domain.Model.EventSource;
	using Eldatix.TorvaNia.Domain.Model.Validation;
	using Eldatix.TorvaNia.Domain.Services.Extensions;
	using Eldatix.TorvaNia.Domain.Services.Validation;
	using Eldatix.TorvaNia.Settings.Contracts;
	using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
	using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation;
	using Eldatix.TorvaNia.Stock.Crosscutting;
	using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
	using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
	using Eldatix.TorvaNia.Stock.Lookups;
	using Eldatix.TorvaNia.Security;
	
	public class AdministrationScrapValidationService : EntityValidationServiceBase, IAdministrationScrapValidationService
	{
		#region Properties
	
		private readonly IStockSettingService _stockSettingsService;
		private readonly IGeneralSettingsService _generalSettingsService;
		private readonly IPickRepository _pickRepository;
		private readonly IItemRepository _itemRepository;
		private readonly StockEventSource Log;
		
		#endregion
		
		#region Constructor
		public AdministrationScrapValidationService(IGeneralSettingsService generalSettingsService, IStockSettingService stockSettingService, IPickRepository pickRepository, IItemRepository itemRepository, StockEventSource log)
		{
			_generalSettingsService = generalSettingsService;
			_stockSettingsService = stockSettingService;
			_pickRepository = pickRepository;
			_itemRepository = itemRepository;
			Log = log;
		}
		#endregion
		
		public EntityValidationResult ValidateBeforeScrap(Eldatix.TorvaNia.Stock.Administration.Scrap[] scraps, string reason)
		{
			// The setting group is fetched again for each value; both values apply to the whole
			// batch because one reason is shared by every scrap.
			var reasonMandatory = _stockSettingsService.GetStockAdministrationSettingGroup().ItemSettings.MandatoryReasonCodeForScrap;
			var reasons = _stockSettingsService.GetStockAdministrationSettingGroup().ItemSettings.ReasonCodeForScrap;
			var stockSettingGroup = _stockSettingsService.GetStockDailyUseSettingGroup().PickingSettings;
			var customerSettings = _generalSettingsService.GetGeneralSettingGroup().CustomerSettings;
			
			var pickIds = new HashSet<string>(scraps.Select(x => x.PickId));
			// Only the pick fields the checks below use are loaded; a pick id that matches nothing
			// simply has no entry, and the per-scrap check turns that into MissingPicksToScrap.
			var existingPicksCache = _pickRepository.Get()
                .Filter(pickIds, x => pickIds.Contains(x.Id),
                    x => new { x.Id, x.ItemId, x.DeviceId, x.Quantity, x.ReturnedQuantity, x.ReturnedQuantities },
                    x => pickIds.Contains(x.Id))
                .ToDictionary(x => x.Id);
			// Item ids come from the picks that were found, not from the scraps, so items are only
			// loaded for picks that exist.
			var itemIds = new HashSet<string>(existingPicksCache.Values.Select(x => x.ItemId));
			var existingItemIdsCache = _itemRepository.Get()
				.Filter(itemIds, x => itemIds.Contains(x.Id),
					x => new { x.Id, x.Type },
					x => itemIds.Contains(x.Id))
				.ToDictionary(x => x.Id);
			
			// Scraps are checked in array order and the loop stops at the first critical result,
			// so an error in a later scrap is only reported once the earlier ones pass.
			foreach (var scrap in scraps)
			{
				var validationResult = ValidateIndividualScrap(scrap);
				
				if (validationResult.IsCritical)
				{
                	return validationResult;
				}
			}
			
			return Ok();

			// The single reason applies to every scrap in the call. Each scrap is checked against
			// its own pick, together with the other scraps for the same pick in this call.
			EntityValidationResult ValidateIndividualScrap(Eldatix.TorvaNia.Stock.Administration.Scrap scrap)
			{
				if (!existingPicksCache.TryGetValue(scrap.PickId, out var pick))
				{
					Log.ScrapCannotBePerformedWithoutPicks(Thread.CurrentPrincipal.GetCustomerId(), nameof(Eldatix.TorvaNia.Stock.Administration.Scrap), scrap.PickId);
					return Critical("MissingPicksToScrap");
				}
				
				if (customerSettings.AllowDurableItems != true)
				{
					Log.ScrapIsNotAllowedByCurrentInstallationType();
					return Critical("ScrapIsNotAllowedByCurrentInstallationType");
				}
				
				// A pick with no item id, or whose item was not loaded, is rejected before the
				// item's type is read on the next check.
				if (pick.ItemId == null || !existingItemIdsCache.TryGetValue(pick.ItemId, out var itemType))
				{
					Log.CannotFindItemForScrap($"{Operation.Scrap}", pick.ItemId, reason);
					return Critical("NonExistentItemInOperationAssignation");
				}
				
				if (existingItemIdsCache[pick.ItemId].Type != ItemType.Durable)
				{
					Log.CannotScrapNoDurableItem(nameof(Eldatix.TorvaNia.Stock.Administration.Scrap), pick.ItemId, reason);
					return Critical("CannotScrapNoDurableItem");
				}
				
				if (reasonMandatory == true && string.IsNullOrEmpty(reason))
				{
					Log.CannotScrapItemFromPickingOptionsWithoutReason(pick.ItemId);
					return Critical("CannotScrapItemWithoutReason");
				}
				
				// A null reason skips this check. Any other value, including an empty string, must
				// appear in the configured list when that list has entries. An empty or null list
				// accepts any reason.
				if (reason != null && reasons?.Any() == true && !reasons.Contains(reason))
				{
					Log.ScrapReasonMustBeSelectedFromThePredefinedListOfReasons(pick.ItemId);
					return Critical("ScrapReasonMustBeSelectedFromPredefinedValues");
				}
				
				// This check runs for each scrap on its own, before the shared total below, so a
				// negative quantity cannot lower the total for its pick.
				if (scrap.Quantity <= 0)
				{
					Log.InvalidScrappedQuantity(Thread.CurrentPrincipal.GetCustomerId(), nameof(Eldatix.TorvaNia.Stock.Administration.Scrap), string.Empty, scrap.Quantity);
					return Critical("ScrapQuantityLessOrEqualToZero");
				}
				// This sums every scrap in the call for the same pick, not just this one. Example:
				// pick Quantity 10, ReturnedQuantity 2 and ReturnedQuantities summing to 3 leave
				// 10 − 2 − 3 = 5. Two scraps of 3 on that pick total 6, which is more than 5, so
				// the first of them is already rejected.
				var remainingQuantity = scraps.Where(x => x.PickId == scrap.PickId).Sum(x => x.Quantity);
				var originalQuantity = pick.Quantity - pick.ReturnedQuantity;
				var totalReturnedQuantitiesCount = pick.ReturnedQuantities.Sum(q => q.Quantity);
				var newPickedQuantity = originalQuantity - totalReturnedQuantitiesCount;
				if(remainingQuantity > newPickedQuantity)
				{
					Log.InvalidScrappedQuantity(Thread.CurrentPrincipal.GetCustomerId(), nameof(Eldatix.TorvaNia.Stock.Administration.Scrap), $"{pick.Id}/{pick.Quantity}", scrap.Quantity);
					return Critical("ScrappedQuantityHigherThanPickedQuantity");
				}
				
				return Ok();
			}
		}
	}
}
