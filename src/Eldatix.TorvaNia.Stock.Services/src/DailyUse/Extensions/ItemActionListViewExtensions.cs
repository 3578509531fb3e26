/*
 * Classifies an ItemActionListView by its action type, as either order-related or as a
 * business-type name.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
	internal static class ItemActionListViewExtensions
	{
		/// <summary>
		/// Only OrderReceipt and Dispense count as orders; PickToOrder and ServiceReceipt return
		/// false.
		/// </summary>
		public static bool IsOrder(this ItemActionListView itemActionList)
		{
			return itemActionList.Type == Eldatix.TorvaNia.Stock.DailyUse.ItemActionType.OrderReceipt ||
				   itemActionList.Type == Eldatix.TorvaNia.Stock.DailyUse.ItemActionType.Dispense;
		}

		public static string GetBusinessType(this ItemActionListView itemActionList)
		{
			// A null view yields a null type, which maps to an empty string.
			return (itemActionList?.Type).GetBusinessType();
		}
	}
}
