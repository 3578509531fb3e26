namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    using System;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;
    using Contracts.Repositories;
    using Domain.Model;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.Tracking;

    /// <summary>
    /// SerializedItemInstanceCustomFieldValue Db Repository
    /// </summary>
    public class SerializedItemInstanceCustomFieldValueDbRepository : ChangeTrackingEntityDbRepository<SerializedItemInstanceCustomFieldValue>, ISerializedItemInstanceCustomFieldValueRepository
    {
        /// <summary>
        /// The custom field repository.
        /// </summary>
        private readonly ICustomFieldRepository _customFieldRepository;

        /// <summary>
        /// The item instance repository.
        /// </summary>
        private readonly ISerializedItemInstanceRepository _itemInstanceRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializedItemInstanceCustomFieldValueDbRepository" /> class.
        /// </summary>
        /// <param name="dbContext">The database context</param>
        /// <param name="customFieldRepository">The custom field repository</param>
        /// <param name="itemInstanceRepository">The item instance repository</param>
        public SerializedItemInstanceCustomFieldValueDbRepository(
            DbContext dbContext, 
            ICustomFieldRepository customFieldRepository, 
            ISerializedItemInstanceRepository itemInstanceRepository) : base(dbContext)
        {
            _customFieldRepository = customFieldRepository;
            _itemInstanceRepository = itemInstanceRepository;
        }

        /// <summary>
        /// Sets an new GUID on the id if the id didn't already exist and the item.
        /// </summary>
        /// <param name="item">Entity being added</param>
        /// <exception cref="DbEntityValidationException">Validation of entity failed</exception>
        /// <exception cref="DbUpdateException">
        /// An error occurred sending updates to the database.
        /// </exception>
        public override void Add(SerializedItemInstanceCustomFieldValue item)
        {
            // Only a null or empty Id gets a new GUID; an Id supplied by the caller is kept as is.
            // The Id is set before base.Add so the record is stored with it.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            base.Add(item);
        }

        /// <summary>
        /// Update Internal Ids
        /// </summary>
        /// <param name="item">
        /// Item being updated
        /// </param>
        protected override void UpdateInternalIds(SerializedItemInstanceCustomFieldValue item)
        {
            // SingleOrDefault means an unknown CustomFieldId does not throw; the key gets the
            // default value, and a non-positive key is looked up again on the next call. Several
            // matches still throw.
            item.CustomFieldInternalId = item.CustomFieldInternalId <= 0
                ? _customFieldRepository
                    .Get()
                    .Where(x => x.Id == item.CustomFieldId)
                    .Select(x => x.InternalId)
                    .SingleOrDefault()
                : item.CustomFieldInternalId;

            // Same rule as the custom field key: a positive key is kept, and an unknown
            // SerializedItemInstanceId yields the default value instead of an exception. Several
            // matches throw.
            item.SerializedItemInstanceInternalId = item.SerializedItemInstanceInternalId <= 0
                ? _itemInstanceRepository
                    .Get()
                    .Where(x => x.Id == item.SerializedItemInstanceId)
                    .Select(x => x.InternalId)
                    .SingleOrDefault()
                : item.SerializedItemInstanceInternalId;

            base.UpdateInternalIds(item);
        }
    }
}
