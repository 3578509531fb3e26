/*
 * Per-device stocking parameters for one item: min, max, order point, safety stock and consignment
 * flags. Item and Device are each linked by string Id, navigation and internal key.
 */
using Eldatix.TorvaNia.Domain.Model;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Stock
{
	public class ItemDeviceAssignment : Entity, IAuthorizedViewEntity
	{
		public int? MinQuantity { get; set; }
		public int MaxQuantity { get; set; }
		public int OrderPoint { get; set; }
		public bool IsConsignment { get; set; }
		public bool OrderDirectlyToSatellite { get; set; }
		public string ServiceAddonInformation { get; set; }

		public string ItemId { get; set; }
		public virtual Item Item { get; set; }

		[IgnoreDataMember]
		public int ItemInternalId { get; set; }

		public string DeviceId { get; set; }
		public virtual Device Device { get; set; }

		[IgnoreDataMember]
		public int DeviceInternalId { get; set; }
		public int? SafetyStock { get; set; }

		public override string ToString()
		{
			return "ItemDeviceAssignment(DeviceId=" + DeviceId + ",ItemId=" + ItemId + ")";
		}

		/// <summary>
		/// Returns two entries, the item Id and the device Id, each with its type, so view
		/// authorization can consider both linked entities.
		/// </summary>
		public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
		{
			var avi = new[]
			{
				new AuthorizedViewInfo(this.ItemId, typeof(Item)), 
				new AuthorizedViewInfo(this.DeviceId, typeof(Device))
			};
			return avi;
		}
	}
}
