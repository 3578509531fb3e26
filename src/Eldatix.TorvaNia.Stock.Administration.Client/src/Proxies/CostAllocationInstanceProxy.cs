/*
 * Describes a tree of instances: each node has a value and step type, related item, user and user
 * group ids, and child nodes in Instances.
 */
namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    using System.Collections.Generic;

    public class CostAllocationInstanceProxy
    {
        public string Value { get; set; }

        public string StepType { get; set; }

        public IEnumerable<CostAllocationInstanceRelationsProxy> Items { get; set; }

        public IEnumerable<CostAllocationInstanceRelationsProxy> Users { get; set; }

        public IEnumerable<CostAllocationInstanceRelationsProxy> UserGroups { get; set; }

        /// <summary>
        /// Instances is recursive, so each child may hold its own children; none of the collections
        /// is initialized, so they start null.
        /// </summary>
        public IEnumerable<CostAllocationInstanceProxy> Instances { get; set; }
    }
}
