/*
 * Rotator storage location with index, height, assigned item count, accessible assigned items and
 * a version number. The count is stored apart from the items, and nothing here keeps the two
 * equal.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class RotatorStorageLocationView
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string StorageModuleId { get; set; }
		public int Index { get; set; }
		public int Height { get; set; }
		public int AssignedItemCount { get; set; }
		public IEnumerable<ItemIdentificationView> AccessibleAssignedItems { get; set; }
		public int Version { get; set; }
		public bool IsThrough { get; set; }
	}
}
