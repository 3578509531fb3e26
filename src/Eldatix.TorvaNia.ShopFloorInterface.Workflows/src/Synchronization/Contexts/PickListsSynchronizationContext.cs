/*
 * Collects the data of one pick list download: its blob id and data length, plus five get-only
 * lists for pick lists and their item, CA, user group and user relations. The lists start empty
 * and are filled in place.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    using System.Collections.Generic;
    using Stock;

    internal class PickListsSynchronizationContext
    {
        public long DataLength { get; set; }

        public string BlobId { get; set; }

        public List<PickList> PickLists { get; } = new List<PickList>();

        public List<PickListItemRelation> PickListItems { get; } = new List<PickListItemRelation>();

        public List<PickListCARelation> PickListCAs { get; } = new List<PickListCARelation>();

        public List<PickListUserGroupRelation> PickListUserGroups { get; } = new List<PickListUserGroupRelation>();

        public List<PickListUserRelation> PickListUsers { get; } = new List<PickListUserRelation>();
    }
}
