namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using System.Data.Entity;
    using System.Linq.Expressions;
    using Contracts.Repositories;
    using Domain.Model;
    using Eldatix.TorvaNia.Infrastructure;

    /// <summary>
    /// The serialized item document db repository.
    /// </summary>
    public class SerializedItemDocumentDbRepository: EntityDbRepository<SerializedItemDocument>, ISerializedItemDocumentRepository
    {
        /// <summary>
        /// The instance repository.
        /// </summary>
        private readonly ISerializedItemInstanceRepository _instanceRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializedItemDocumentDbRepository"/> class.
        /// </summary>
        /// <param name="dbContext">
        /// The db context.
        /// </param>
        /// <param name="instanceRepository">
        /// The instance repository.
        /// </param>
        public SerializedItemDocumentDbRepository(DbContext dbContext, ISerializedItemInstanceRepository instanceRepository) 
            : base (dbContext)
        {
            _instanceRepository = instanceRepository;
        }


        /// <summary>
        /// Update Internal Ids
        /// </summary>
        /// <param name="item">
        /// Item being updated
        /// </param>
        protected override void UpdateInternalIds(SerializedItemDocument item)
        {
            // Unlike the guarded lookups elsewhere, the key is looked up on every call and
            // overwrites any value already set. Each save therefore depends on
            // SerializedItemInstanceId naming an existing instance.
            item.SerializedItemInstanceInternalId = _instanceRepository
                .Get(item.SerializedItemInstanceId).InternalId;

            base.UpdateInternalIds(item);
        }
    }
}
