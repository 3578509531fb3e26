/*
 * Extends the base synchronization context with paging state (a first-page flag, a page count and
 * synchronization ids) and five pick list collections: pick lists and their item, CA, user group
 * and user relations. The collections start empty and are get-only, so callers fill them in place
 * and never replace them.
 */
namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Contexts
{
    using System.Collections.Generic;
    using Stock;

    internal class FullSynchronizationContext : SynchronizationContext
    {
        internal bool FirstPage { get; set; }

        internal int SynchronizationPagesCount { get; set; }

        internal string[] SynchronizationIds { get; set; }

        public List<PickList> PickLists { get; } = new List<PickList>();

        public List<PickListItemRelation> PickListItems { get; } = new List<PickListItemRelation>();

        public List<PickListCARelation> PickListCAs { get; } = new List<PickListCARelation>();

        public List<PickListUserGroupRelation> PickListUserGroups { get; } = new List<PickListUserGroupRelation>();

        public List<PickListUserRelation> PickListUsers { get; } = new List<PickListUserRelation>();
    }
}
