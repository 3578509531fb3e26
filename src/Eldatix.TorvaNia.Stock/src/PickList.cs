/*
 * A pick list entity made of scalar flags, dates and string links, plus navigation collections for
 * its item, user, user-group and CA relations, its recorded picks and its ACL rows. It implements
 * IAuthorizedEntity over PickListAcl, whose EntityId returns the list's string PickListId. Every
 * relation type here derives from PickListRelation, which points back to the list by its internal
 * integer key, its string id and a navigation property.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock
{
    public class PickList : Entity, IAuthorizedEntity<PickListAcl>
    {
        public string ExternalId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Holds a PickListStatus value, the same type that PickListFilter.statuses matches
        /// against.
        /// </summary>
        public PickListStatus Status { get; set; }
        public bool AllowChangeQuantity { get; set; }
        public bool AllowPickMoreThanRequested { get; set; }
        public bool FixedQuantities { get; set; }
        public DateTimeOffset? TargetDate { get; set; }
        public DateTimeOffset? ActiveTillDate { get; set; }
        public string DeviceId { get; set; }
        public string CostAllocationSetId { get; set; }

        /// <summary>
        /// Each row carries an ItemId with a requested quantity and a nullable picked quantity.
        /// </summary>
        public virtual ICollection<PickListItemRelation> ItemRelations { get; set; }
        public virtual ICollection<PickListUserRelation> UserRelations { get; set; }
        public virtual ICollection<PickListUserGroupRelation> UserGroupRelations { get; set; }
        public virtual ICollection<PickListCARelation> CARelations { get; set; }
        public virtual ICollection<DailyUse.Pick> Picks { get;set; }
        public virtual ICollection<PickListAcl> Acl { get; set; }

        /// <summary>
        /// Formats only Name and Status, so it reads no navigation collection.
        /// </summary>
        public override string ToString()
        {
            return string.Format("PickList(name={0},status={1})",Name, Status);
        }
    }
}
