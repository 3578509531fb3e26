/*
 * Counts serialized item instances per item and stock location, using only the latest version of
 * each instance. Each count also carries its serial numbers and the locked subset.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
	public partial class DailyUseSerializedItemInstanceService
		: StockEntityService<Eldatix.TorvaNia.Stock.DailyUse.DailyUseSerializedItemInstance>,
		  IDailyUseSerializedItemInstanceService
	{
		public async Task<IEnumerable<SerializedItemCount>> GetSerializedItemCountAsync(CancellationToken cancellationToken)
		{
			// Only the columns the counting needs are loaded. The whole set is read into memory
			// here, so the grouping and version selection below run as LINQ to Objects, not in the
			// database.
			var instances = await Items
				.Select(
					instance => new {
						Id              = instance.Id,
						ItemId          = instance.ItemId,
						SerialNumber    = instance.SerialNumber,
						StockLocationId = instance.StockLocationId,
						InstanceStatus  = instance.InstanceStatus,
						IsDeleted       = instance.IsDeleted,
						OrderVersion    = instance.OrderVersion,
						Type            = instance.Type
					}
				)
				.ToArrayAsync(cancellationToken);
			// Rows that share an Id are versions of one instance. The highest OrderVersion wins,
			// and a tie goes to the higher Type. The filters check only that winning row. For
			// example, if Id 7 has an active row at version 1 and a deleted row at version 2, Id 7
			// is dropped. Locked instances count in both Count and LockedCount.
			return instances
				.GroupBy(instance => instance.Id)
				.Select(
					group => group
						.OrderByDescending(item => item.OrderVersion)
						.ThenByDescending(item => item.Type)
						.FirstOrDefault()
				)
				.Where(instance => !instance.IsDeleted)
				.Where(
					instance =>
						instance.InstanceStatus != SerializedInstanceStatus.Removed &&
						instance.InstanceStatus != SerializedInstanceStatus.Scrapped
				)
				.Where(instance => instance.StockLocationId != null)
				.GroupBy(instance => new { ItemId = instance.ItemId, StockLocationId = instance.StockLocationId })
				.Select(
					group => new SerializedItemCount {
						ItemId              = group.Key.ItemId,
						LocationId          = group.Key.StockLocationId,
						Count               = group.Count(),
						LockedCount         = group.Count(x => x.InstanceStatus == SerializedInstanceStatus.Locked),
						SerialNumbers       = group.Select(x => x.SerialNumber).ToArray(),
						LockedSerialNumbers = group
							.Where(x => x.InstanceStatus == SerializedInstanceStatus.Locked)
							.Select(x => x.SerialNumber)
							.ToArray()
					}
				);
		}
	}
}
