/*
 * Models a node in a tree of cost allocation units. Each instance may point to a parent and lists
 * its children, and it is based on one definition. It is linked to users, user groups and items
 * through separate relation objects.
 */
namespace Eldatix.TorvaNia.Stock
{
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    using Eldatix.TorvaNia.Domain.Model;

    public class CostAllocationInstance : Entity, IAuthorizedEntity
    {
        /// <summary>
        /// Nullable because a root instance has no parent. Like the definition key, it is left out
        /// of data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        public int? InternalParentId { get; set; }

        public string ParentId { get; set; }

        public virtual CostAllocationInstance Parent { get; set; }

        [IgnoreDataMember]
        public int InternalDefintionId { get; set; }

        public string DefinitionId { get; set; }

        public virtual CostAllocationDefinition Definition { get; set; }

        public virtual ICollection<CostAllocationInstanceUserRelation> UserRelations { get; set; }

        public virtual ICollection<CostAllocationInstanceUserGroupRelation> UserGroupRelations { get; set; }

        public virtual ICollection<CostAllocationInstanceItemRelation> ItemRelations { get; set; }

        public virtual ICollection<CostAllocationInstance> Children { get; set; }

        public override string ToString()
        {
            return "CostAllocationUnit(parentId=" + ParentId + ",definitionId=" + DefinitionId + ")";
        }
    }
}
