/*
 * Maps a nullable item action type to the name of an AcquisitionType, used as a business type.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions
{
	internal static class ItemActionTypeExtensions
	{
		/// <summary>
		/// Null and any type not listed return string.Empty. Dispense and PickToOrder both give
		/// Usage, OrderReceipt gives Purchase, and ServiceReceipt gives Service.
		/// </summary>
		public static string GetBusinessType(this Eldatix.TorvaNia.Stock.DailyUse.ItemActionType? itemActionType)
		{
			if (itemActionType.HasValue)
			{
				switch (itemActionType.Value)
				{
					case Eldatix.TorvaNia.Stock.DailyUse.ItemActionType.OrderReceipt:
						return AcquisitionType.Purchase.ToString();

					case Eldatix.TorvaNia.Stock.DailyUse.ItemActionType.Dispense:
					case Eldatix.TorvaNia.Stock.DailyUse.ItemActionType.PickToOrder:
						return AcquisitionType.Usage.ToString();

					case Eldatix.TorvaNia.Stock.DailyUse.ItemActionType.ServiceReceipt:
						return AcquisitionType.Service.ToString();
				}
			}

			return string.Empty;
		}
	}
}
