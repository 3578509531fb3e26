namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;
    using Contracts.Repositories;
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.Tracking;

    /// <summary>
    /// The serialized item instance comment db repository.
    /// </summary>
    public sealed class SerializedItemInstanceCommentDbRepository : ChangeTrackingEntityDbRepository<SerializedItemInstanceComment>, ISerializedItemInstanceCommentRepository
    {
        /// <summary>
        /// The serialized item instance repository.
        /// </summary>
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializedItemInstanceCommentDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        /// <param name="serializedItemInstanceRepository">
        /// The serialized item instance repository.
        /// </param>
        public SerializedItemInstanceCommentDbRepository(DbContext dbContext, ISerializedItemInstanceRepository serializedItemInstanceRepository)
            : base(dbContext)
        {
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
        }

        /// <summary>
        /// Update Internal Ids
        /// </summary>
        /// <param name="item">
        /// Item being updated
        /// </param>
        protected override void UpdateInternalIds(SerializedItemInstanceComment item)
        {
            // EntityId and EntityInternalId are resolved against serialized item instances, so
            // EntityId must hold an instance Id. A positive key is kept. Single throws when the Id
            // matches no instance or several.
            if (item.EntityInternalId <= 0)
            {
                item.EntityInternalId =
                    _serializedItemInstanceRepository
                        .Get()
                        .Where(x => x.Id == item.EntityId)
                        .Select(x => x.InternalId)
                        .Single();
            }

            base.UpdateInternalIds(item);
        }
    }
}
