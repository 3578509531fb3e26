/*
 * Manages storage modules on top of the shared stock entity service. Adding fills in an id and
 * default dimension objects before the base add. Deleting first removes every stock location whose
 * StorageModuleId matches the module, then deletes the module itself through the base class.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class StorageModuleService : StockEntityService<StorageModule>, IStorageModuleService
    {
        private readonly IStockLocationRepository _stockLocations;

        public StorageModuleService(IStorageModuleRepository repository, IStockLocationRepository stockLocations, ObjectCopier copier)
            : base(repository, copier, null)
        {
            _stockLocations = stockLocations;
        }

        /// <summary>
        /// An id is requested from the repository only when the caller left it null or empty. Null
        /// dimensions are replaced with fresh objects, so a stored module never carries a null
        /// Dimension or Range.
        /// </summary>
        public override void Add(StorageModule item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }
            item.DefaultStockLocationDimension = item.DefaultStockLocationDimension ?? new Dimension();
            item.FirstDimension = item.FirstDimension ?? new Range();
            item.SecondDimension = item.SecondDimension ?? new Range();
            base.Add(item);
        }

        public override bool Delete(string id)
        {
            var storageModule = Repository.Get().Single(d => d.Id == id);

            if (storageModule != null)
            {
                // Delete stock locations associated with the storage module.
                foreach (var stockLocationId in _stockLocations.Get().Where(l => l.StorageModuleId == storageModule.Id).Select(l => l.Id).ToArray())
                {
                    _stockLocations.Delete(stockLocationId);
                }
            }

            return base.Delete(id);
        }
    }
}
