/*
 * Service list line that adds navigation to its parent list and to its history records; every data
 * field comes from ServiceListItemBase.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class ServiceListItem : ServiceListItemBase, IAuthorizedEntity
    {
        public virtual ServiceList ServiceList { get; set; }

        public virtual ICollection<ServiceListItemHistory> ServiceListItemHistories { get; set; }
    }
}
