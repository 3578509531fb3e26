/*
 * Stock location view with position, dimension, scale, offset, status, device and module links,
 * display name and creation type. It implements IStockLocation and IIdentifyableType, and
 * authorization is keyed on the owning storage device.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class StockLocationView : IAuthorizedViewEntity, IStockLocation, IIdentifyableType
	{
		public string Id { get; set; }
		public int? Version { get; set; }

		public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
		{
			yield return new AuthorizedViewInfo(StorageDeviceId, typeof(StorageDevice));
		}
		public string Name { get; set; }
		public bool HandlingRecycle { get; set; }
		public StockLocationStatus Status { get; set; }
		public int? X { get; set; }
		public int? Y { get; set; }
		public int? Z { get; set; }
		public Dimension Dimension { get; set; }
		public StockLocationScale Scale { get; set; }
		public StockLocationOffset Offset { get; set; }

        public string StorageDeviceId { get; set; }
        public virtual StorageDevice StorageDevice { get; set; }

        public virtual StorageModuleView StorageModule { get; set; }
        public string StorageModuleId { get; set; }

		/// <summary>
		/// The null-conditional access means a null Dimension does not throw; those fields print
		/// empty instead. For example, Name "L1" with X 2 and nothing else set gives
		/// StockLocationView(Name=L1,X=2,Y=,Z=,DimX=,DimY=).
		/// </summary>
		public override string ToString()
		{
			return $"StockLocationView(Name={Name},X={X},Y={Y},Z={Z},DimX={Dimension?.X},DimY={Dimension?.Y})";
		}

		public string DisplayName { get; set; }
        public bool IsThrough { get; set; }
        public LocationCreationType? CreationType { get; set; }
    }
}
