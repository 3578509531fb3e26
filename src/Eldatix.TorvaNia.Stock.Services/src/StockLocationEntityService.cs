/*
 * Base class for services whose entities are stock locations. It gives subclasses the storage
 * device and storage module repositories and a way to label a location dimension.
 */
namespace Eldatix.TorvaNia.Stock.Services
{
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Infrastructure;
    using Eldatix.TorvaNia.Infrastructure.Data;
    using Eldatix.TorvaNia.Stock.Contracts;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

    public abstract class StockLocationEntityService<TEntity> : StockEntityService<TEntity> where TEntity : class, IStockLocation, IEntity, new()
    {
        protected readonly IStorageModuleRepository StorageModuleRepository;
        protected readonly IStorageDeviceRepository StorageDeviceRepository;

        public StockLocationEntityService(IEntityRepository<TEntity> repository, IStorageDeviceRepository storageDeviceRepository,
            IStorageModuleRepository storageModuleRepository, ObjectCopier copier) : base(repository, copier)
        {
            StorageModuleRepository = storageModuleRepository;
            StorageDeviceRepository = storageDeviceRepository;
        }

        /// <summary>
        /// Each subclass supplies how a storage module is found from its id.
        /// </summary>
        protected abstract IStorageModule GetStorageModule(string storageModuleId);

        protected static string GetDimensionName(Range range, int? value)
        {
            char c;
            int dimension;

            // If From is a single non-numeric character, the value is a 1-based letter offset from
            // it: From A with value 3 gives C. Otherwise the value is padded to at least two
            // digits, so 7 becomes 07, 12 stays 12, and null gives null.
            if (!int.TryParse(range.From, out dimension) && char.TryParse(range.From, out c))
            {
                return ((char) (c + value - 1).Value).ToString();
            }

            return value == null ? null : value.Value.ToString().PadLeft(2, '0');
        }
    }
}
