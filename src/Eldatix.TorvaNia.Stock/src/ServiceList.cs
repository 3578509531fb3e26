/*
 * Service list with its line items and access control entries; the vendor, stock and device fields
 * come from ServiceListBase.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    public class ServiceList : ServiceListBase, IAuthorizedEntity<ServiceListAcl>
    {
        public virtual ICollection<ServiceListItem> Items { get; set; }

        public virtual ICollection<ServiceListAcl> Acl { get; set; }
    }
}
