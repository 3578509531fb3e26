/*
 * Defines the synchronization context for pick lists and their item, CA, user and user group
 * relations. The constructor registers a configuration for each storage passed in and skips any
 * that are null. The nested builders hold one batch of the five collections and report whether it
 * is empty and how many records it contains.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Synchronization.Infrastructure.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    public sealed class PickListsSynchronizationDataTransferContext : DataTransferContextBase
    {
        public abstract class ContextBuilder
        {
            public IReadOnlyCollection<PickList> PickLists { get; set; }

            public IReadOnlyCollection<PickListItemRelation> ItemRelations { get; set; }

            public IReadOnlyCollection<PickListCARelation> CARelations { get; set; }

            public IReadOnlyCollection<PickListUserRelation> UserRelations { get; set; }

            public IReadOnlyCollection<PickListUserGroupRelation> UserGroupRelations { get; set; }

            /// <summary>
            /// True only when all five collections are null or empty, so a single user relation on
            /// its own makes it false.
            /// </summary>
            public virtual bool IsEmpty => !(PickLists?.Any() ?? false) && !(ItemRelations?.Any() ?? false) && !(CARelations?.Any() ?? false) && !(UserRelations?.Any() ?? false) && !(UserGroupRelations?.Any() ?? false);

            /// <summary>
            /// Null counts as zero. For example, 2 pick lists, 5 item relations and three null
            /// collections give 7.
            /// </summary>
            public virtual int TotalCount => (PickLists?.Count ?? 0) + (ItemRelations?.Count ?? 0) + (CARelations?.Count ?? 0) + (UserRelations?.Count ?? 0) + (UserGroupRelations?.Count ?? 0);
        }

        public class ReadOnlyContextBuilder : ContextBuilder { }

        public class WriteContextBuilder : ContextBuilder
        {
            /// <summary>
            /// Starts all five collections as empty lists, so a fresh builder reports IsEmpty true
            /// and TotalCount 0.
            /// </summary>
            public WriteContextBuilder()
            {
                PickLists = new List<PickList>();
                ItemRelations = new List<PickListItemRelation>();
                CARelations = new List<PickListCARelation>();
                UserRelations = new List<PickListUserRelation>();
                UserGroupRelations = new List<PickListUserGroupRelation>();
            }
        }

        /// <summary>
        /// Each storage is optional, and a null one leaves that entity out of the context, so
        /// passing only pickListStorage registers just PickList.
        /// </summary>
        public PickListsSynchronizationDataTransferContext(
            IDataTransferStorage<PickList> pickListStorage,
            IDataTransferStorage<PickListItemRelation> pickListItemRelationStorage,
            IDataTransferStorage<PickListCARelation> pickListCARelationStorage,
            IDataTransferStorage<PickListUserRelation> pickListUserRelationStorage,
            IDataTransferStorage<PickListUserGroupRelation> pickListUserGroupRelationStorage) : base("Stock")
        {
            if (pickListStorage != null)
                RegisterEntity(new PickListEntityConfiguration(pickListStorage));

            if (pickListItemRelationStorage != null)
                RegisterEntity(new PickListItemRelationConfiguration(pickListItemRelationStorage));

            if (pickListCARelationStorage != null)
                RegisterEntity(new PickListCARelationConfiguration(pickListCARelationStorage));

            if (pickListUserRelationStorage != null)
                RegisterEntity(new PickListUserRelationConfiguration(pickListUserRelationStorage));

            if (pickListUserGroupRelationStorage != null)
                RegisterEntity(new PickListUserGroupRelationConfiguration(pickListUserGroupRelationStorage));
        }
    }
}
