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
    /// The pick list CA relation db repository.
    /// </summary>
    public class PickListCARelationDbRepository: ChangeTrackingEntityDbRepository<PickListCARelation>, IPickListCARelationRepository
    {
        /// <summary>
        /// The pick list repository.
        /// </summary>
        private readonly IPickListRepository _pickListRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="PickListCARelationDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        /// <param name="pickListRepository">
        /// The pick list repository.
        /// </param>
        public PickListCARelationDbRepository(DbContext dbContext, IPickListRepository pickListRepository)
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
        protected override void UpdateInternalIds(PickListCARelation item)
        {
            // The key is resolved in three steps. A positive key is kept; otherwise the attached
            // PickList supplies its InternalId without a query; otherwise PickListId is looked up.
            // Single throws when no pick list, or several, match.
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
