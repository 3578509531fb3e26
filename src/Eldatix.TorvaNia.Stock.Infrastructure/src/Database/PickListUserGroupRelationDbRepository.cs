using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    /// <summary>
    /// The pick list user group relation db repository.
    /// </summary>
    public class PickListUserGroupRelationDbRepository: ChangeTrackingEntityDbRepository<PickListUserGroupRelation>, IPickListUserGroupRelationRepository
    {
        /// <summary>
        /// The pick list repository.
        /// </summary>
        private readonly IPickListRepository _pickListRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="PickListUserGroupRelationDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        /// <param name="pickListRepository">
        /// The pick list repository.
        /// </param>
        public PickListUserGroupRelationDbRepository(DbContext dbContext, IPickListRepository pickListRepository)
            : base(dbContext)
        {
            _pickListRepository = pickListRepository;
        }

        /// <summary>
        /// Update Internal Ids
        /// </summary>
        /// <param name="item">
        /// Item being updated
        /// </param>
        protected override void UpdateInternalIds(PickListUserGroupRelation item)
        {
            // The order matters: an existing positive key is never replaced, an attached PickList
            // avoids a database round trip, and the query by PickListId is the last resort. Single
            // throws if that id matches no row or several rows.
            item.PickListInternalId = item.PickListInternalId <= 0
                ? (item.PickList != null
                    ? item.PickList.InternalId
                    : _pickListRepository.Get().Where(x => x.Id == item.PickListId).Select(x => x.InternalId)
                        .Single())
                : item.PickListInternalId;

            base.UpdateInternalIds(item);
        }
    }
}
