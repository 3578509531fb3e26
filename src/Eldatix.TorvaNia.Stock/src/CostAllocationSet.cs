/*
 * Groups cost allocation levels under a name and an external id, and lists the stocks and devices
 * that use it. Access rights come through its Acl entries.
 */
namespace Eldatix.TorvaNia.Stock
{
    using System.Collections.Generic;

    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Model.AccessControl;
    using Eldatix.TorvaNia.Domain.Model.Lookups;

    public class CostAllocationSet : Entity, IAuthorizedEntity<CostAllocationSetAcl>
    {
        public string ExternalId { get; set; }

        public string Name { get; set; }

        public virtual ICollection<CostAllocationLevel> Levels { get; set; }

        public virtual ICollection<Stock> Stocks { get; set; }

        public virtual ICollection<Device> Devices { get; set; }

        public override string ToString()
        {
            return "CostAllocationSet(ExternalId=" + ExternalId + ",Name=" + Name + ")";
        }

        /// <summary>
        /// Satisfies IAuthorizedEntity with CostAllocationSetAcl entries.
        /// </summary>
        public virtual ICollection<CostAllocationSetAcl> Acl { get; set; }
    }
}
