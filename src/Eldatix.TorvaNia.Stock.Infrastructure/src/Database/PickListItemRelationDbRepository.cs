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
    /// The pick list item relation db repository.
    /// </summary>
    public class PickListItemRelationDbRepository: ChangeTrackingEntityDbRepository<PickListItemRelation>, IPickListItemRelationRepository
    {
        /// <summary>
        /// The pick list repository.
        /// </summary>
        private readonly IPickListRepository _pickListRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="PickListItemRelationDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        /// <param name="pickListRepository">
        /// The pick list repository.
        /// </param>
        public PickListItemRelationDbRepository(DbContext dbContext, IPickListRepository pickListRepository)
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
        protected override void UpdateInternalIds(PickListItemRelation item)
        {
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
