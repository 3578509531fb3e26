/*
 * Finds the one open order behind the current item actions and exposes its items in three shapes:
 * raw, as pick rows, or as full received rows. Each public method starts from
 * SelectUncompletedOrder and returns null when no such order exists. The pick and received shapes
 * collapse every item to its latest version and drop deleted items. They then take quantity and
 * price figures from the stock-level quantity records, falling back to the item's own values.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	using System.Collections.Generic;
	using System.Linq;
	using Eldatix.TorvaNia.Domain.Services;
	using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
	using Eldatix.TorvaNia.Stock.Contracts.Views;
	using Eldatix.TorvaNia.Stock.DailyUse;

	public partial class ItemActionService : IItemActionService, IReadOnlyService<ItemActionView>
	{
		/// <summary>
		/// Returns null rather than an empty sequence when there is no open order.
		/// </summary>
		public IEnumerable<ItemActionView> Select()
		{
			return this.SelectUncompletedOrder()?.Items;
		}

		/// <summary>
		/// Yields one pick row per live item of the open order, with missing quantities defaulted
		/// to zero except TotalQuantity.
		/// </summary>
		public IEnumerable<ItemActionPickView> SelectPick()
		{
			var current = this.SelectUncompletedOrder();
			if (current == null) return null;
			// A null result from the repository becomes an empty list, so every item falls back to
			// its own quantities.
			var stockQuantities = (this.quantityReadOnlyRepository.GetByStock(current.StockId)
				?? Enumerable.Empty<ItemActionQuantity>()).ToList();
			// Each Id keeps the entry with the highest OrderVersion, and on a tie the one with the
			// greater Type value; the Id is dropped entirely if that winning entry is deleted.
			var pairs = current.Items
				?.GroupBy(itemAction => itemAction.Id)
				.Select(group => new
				{
					Current = group.OrderByDescending(itemAction => itemAction.OrderVersion)
						.ThenByDescending(itemAction => itemAction.Type)
						.FirstOrDefault(),
					Version = (group.FirstOrDefault(itemAction => itemAction.Type == ItemActionType.Received)
						?? group.FirstOrDefault()).Version
				})
				.Where(itemAction => !itemAction.Current.IsDeleted);
			// Items being null makes pairs null through the conditional access, so the caller gets
			// null, not an empty list.
			if (pairs == null) return null;
			// This is a left join, so an item with no quantity record still yields one row, while
			// an item with two records for its Id yields two rows.
			return (from pair in pairs
					join quantity in stockQuantities on pair.Current.Id equals quantity.ItemActionId into quantities
					from quantity in quantities.Where(q => q.ItemActionId == pair.Current.Id).DefaultIfEmpty()
					select new ItemActionPickView
					{
						// For example, a record with AvailableQuantity 3 gives 3; with no record
						// and a null item value, the result is 0.
						Id = pair.Current.Id,
						ItemActionListId = pair.Current.ItemActionListId,
						DeviceId = pair.Current.DeviceId,
						ItemId = pair.Current.ItemId,
						AvailableQuantity = quantity?.AvailableQuantity
							?? pair.Current.AvailableQuantity ?? 0,
						TotalQuantity = quantity?.TotalQuantity
							?? pair.Current.TotalQuantity,
						RestockedQuantity = quantity?.RestockedQuantity
							?? pair.Current.RestockedQuantity ?? 0,
						NotReceivedQuantity = quantity?.NotReceivedQuantity
							?? pair.Current.NotReceivedQuantity ?? 0,
					})
				.ToList();
		}

		/// <summary>
		/// Builds the same per-item join as SelectPick, but leaves absent values null instead of
		/// zero, and adds prices, units, version and rule.
		/// </summary>
		public IEnumerable<ItemActionView> SelectReceived()
		{
			var current = this.SelectUncompletedOrder();
			if (current == null) return null;
			var stockQuantities = (this.quantityReadOnlyRepository.GetByStock(current.StockId)
				?? Enumerable.Empty<ItemActionQuantity>()).ToList();
			var pairs = current.Items
				?.GroupBy(itemAction => itemAction.Id)
				.Select(group => new
				{
					Current = group.OrderByDescending(itemAction => itemAction.OrderVersion)
						.ThenByDescending(itemAction => itemAction.Type)
						.FirstOrDefault(),
					Version = (group.FirstOrDefault(itemAction => itemAction.Type == ItemActionType.Received)
						?? group.FirstOrDefault()).Version
				})
				.Where(itemAction => !itemAction.Current.IsDeleted);
			if (pairs == null) return null;
			return (from pair in pairs
					join quantity in stockQuantities on pair.Current.Id equals quantity.ItemActionId into quantities
					from quantity in quantities.Where(q => q.ItemActionId == pair.Current.Id).DefaultIfEmpty()
					select new ItemActionView
					{
						// Units, Version and Rule always come from the item itself, never from the
						// quantity record.
						Id = pair.Current.Id,
						ItemId = pair.Current.ItemId,
						SerialNumber = pair.Current.SerialNumber,
						ItemActionListId = pair.Current.ItemActionListId,
						DeviceId = pair.Current.DeviceId,
						AvailableQuantity = quantity?.AvailableQuantity
							?? pair.Current.AvailableQuantity,
						RestockedQuantity = quantity?.RestockedQuantity
							?? pair.Current.RestockedQuantity,
						ReceivedQuantity = quantity?.ReceivedQuantity
							?? pair.Current.ReceivedQuantity,
						NotReceivedQuantity = quantity?.NotReceivedQuantity
							?? pair.Current.NotReceivedQuantity,
						TotalQuantity = quantity?.TotalQuantity
							?? pair.Current.TotalQuantity,
						Units = pair.Current.Units,
						TotalPrice = quantity?.TotalPrice
							?? pair.Current.TotalPrice,
						PurchaseTotalPrice = quantity?.PurchaseTotalPrice
							?? pair.Current.PurchaseTotalPrice,
						PurchaseTotalGrossPrice = quantity?.PurchaseTotalGrossPrice
						?? pair.Current.PurchaseTotalGrossPrice,
						Version = pair.Current.Version,
						Rule = pair.Current.Rule
					})
				.ToList();
		}

		/// <summary>
		/// Returns the first non-deleted order linked to any live item action whose latest entry is
		/// not Completed, or null.
		/// </summary>
		private IOrder SelectUncompletedOrder()
		{
			// This reads every item action in the repository, not just those of one stock or
			// order.
			var pairs = this.itemActionReadOnlyRepository
					.Select()
					.GroupBy(itemAction => itemAction.Id)
					.Select(group => new
					{
						Current = group.OrderByDescending(it => it.OrderVersion)
									.ThenByDescending(itemAction => itemAction.Type)
									.FirstOrDefault(),
						Version = (group.FirstOrDefault(itemAction => itemAction.Type == ItemActionType.Received)
									?? group.FirstOrDefault()).Version
					})
					.Where(itemAction => !itemAction.Current.IsDeleted)
					.Select(it => it.Current)
					.GroupBy(it => it.Id)
					.Select(group => group.FirstOrDefault(ia => ia.Status != ItemActionStatus.Completed))
					.Where(it => it != null);
			// Which order is first depends on the repository's ordering when several orders
			// qualify.
			return this.orderReadOnlyRepository.Select(pairs.Select(it => it.Id))
			.FirstOrDefault(it => !it.IsDeleted);
		}
	}
}
