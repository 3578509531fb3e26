/*
 * Storage module view with a device link, address, order, two dimension ranges, a default location
 * dimension, a control flag and a connected module. It implements IStorageModule and
 * IIdentifyableType.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class StorageModuleView : IAuthorizedViewEntity, IStorageModule, IIdentifyableType
    {
	    public string Id { get; set; }
	    public string StorageDeviceId { get; set; }
        public virtual StorageDevice StorageDevice { get; set; }
        public string Name { get; set; }
		public string Description { get; set; }
		public string Address { get; set; }
		public int? Order { get; set; }
		public Domain.Model.Range FirstDimension { get; set; }
	    public Domain.Model.Range SecondDimension { get; set; }
		public Dimension DefaultStockLocationDimension { get; set; }
	    public bool IsControlled { get; set; }
	    public string ConnectedModuleId { get; set; }

        public int? Version { get; set; }

        /// <summary>
        /// Prints only Name, so two modules with the same name look identical in output.
        /// </summary>
        public override string ToString()
        {
            return $"StorageModule(Name={Name})";
        }

        /// <summary>
        /// Yields one entry keyed by StorageDeviceId, so the entry refers to the owning device
        /// rather than to the module itself.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            yield return new AuthorizedViewInfo(StorageDeviceId, typeof(StorageDevice));
        }
    }
}
