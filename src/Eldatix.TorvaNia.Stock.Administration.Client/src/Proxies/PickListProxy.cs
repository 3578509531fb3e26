/*
 * Models a pick list with its settings, target date and device plus four relation lists; the small
 * classes below are the element types of those lists.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class PickListProxy
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Status is a raw int, so any value is accepted here.
        /// </summary>
        public int Status { get; set; }
        public bool AllowChangeQuantity { get; set; }
        public bool FixedQuantities { get; set; }
        public string CostAllocationSetId { get; set; }
        /// <summary>
        /// TargetDate is a nullable DateTimeOffset and stays null when no date is set.
        /// </summary>
        public DateTimeOffset? TargetDate { get; set; }
        public string DeviceId { get; set; }
        /// <summary>
        /// None of the four collections is initialized, so each starts null and must be assigned
        /// before items can be added.
        /// </summary>
        public ICollection<PickListItemRelationProxy> ItemRelations { get; set; }
        public ICollection<PickListCARelationProxy> CARelations { get; set; }
        public ICollection<PickListUserRelationProxy> UserRelations { get; set; }
        public ICollection<PickListUserGroupRelationProxy> UserGroupRelations { get; set; }
    }

    public class PickListItemRelationProxy
    {
        public string ItemId { get; set; }

        public int QuantityForPick { get; set; }

        /// <summary>
        /// PickedQuantity is nullable, while QuantityForPick is a plain int that defaults to 0.
        /// </summary>
        public int? PickedQuantity { get; set; }
    }

    public class PickListCARelationProxy
    {
        public string CALevelId { get; set; }

        public string CADefinitionId { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Order is a plain int; nothing here stops two relations from having the same value.
        /// </summary>
        public int Order { get; set; }
    }

    public class PickListUserRelationProxy
    {
        public string UserId { get; set; }
    }

    public class PickListUserGroupRelationProxy
    {
        public string UserGroupId { get; set; }
    }
}
