/*
 * Sorts item location assignments into the order used when handling quantities.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
	internal static class ItemLocationAssignmentViewExtensions
	{
		/// <summary>
		/// OrderBy on a bool puts false before true, so ordinary devices come first, then
		/// Container, then PickToOrder, then PickToOrderByTime. Ties sort by device id, then module
		/// order (a null module sorts first), then location name. Location and StorageDevice must
		/// be non-null.
		/// </summary>
		public static IEnumerable<ItemLocationAssignmentView>
			OrderForQuantities(
				this IEnumerable<ItemLocationAssignmentView> assignmentsView) =>
			assignmentsView
			  .OrderBy(x => x.Location.StorageDevice.DeviceType == DeviceType.PickToOrderByTime)
			  .ThenBy(x => x.Location.StorageDevice.DeviceType == DeviceType.PickToOrder)
			  .ThenBy(x => x.Location.StorageDevice.DeviceType == DeviceType.Container)
			  .ThenBy(x => x.Location.StorageDeviceId)
			  .ThenBy(x => x.Location.StorageModule?.Order)
			  .ThenBy(x => x.Location.Name).AsQueryable();
	}
}
