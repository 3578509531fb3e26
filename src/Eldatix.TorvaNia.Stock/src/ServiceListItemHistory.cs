/*
 * Service list history record with navigation to its owning line item.
 */
namespace Eldatix.TorvaNia.Stock
{
    public class ServiceListItemHistory : ServiceListItemHistoryBase
    {
        public virtual ServiceListItem ServiceListItem { get; set; }
    }
}
