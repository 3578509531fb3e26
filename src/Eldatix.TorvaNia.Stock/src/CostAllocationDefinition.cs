/*
 * Describes one value within a cost allocation level, with its active flag, its cost carrier and
 * whether custom values are allowed. It also collects the instances built from it, and points to
 * its level through an internal integer key, a public string id and a reference.
 */
namespace Eldatix.TorvaNia.Stock
{
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Model.AccessControl;

    using AclType = Eldatix.TorvaNia.Domain.Model.Lookups.AclType;


    /// <summary>
    /// Represent the definition of the unit within its level.
    /// </summary>
    public class CostAllocationDefinition : Entity, IAuthorizedEntity
    {
        public string Value { get; set; }

        public bool IsActive { get; set; }

        public string CostCarrier { get; set; }

        /// <summary>
        /// Left out of data-contract serialization; LevelId is the id that gets serialized.
        /// </summary>
        [IgnoreDataMember]
        public int InternalLevelId { get; set; }

        public string LevelId { get; set; }

        public virtual CostAllocationLevel Level { get; set; }

        public virtual ICollection<CostAllocationInstance> Units { get; set; }

        public bool AllowCustomValue { get; set; }


        public override string ToString()
        {
            return "CostAllocationDefinition(id=" + Id + ",value=" + Value + ")";
        }
    }
}
