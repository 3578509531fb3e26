/*
 * Repository for custom field values on stocks: Add gives a value without an id a new GUID string,
 * and the internal-id step resolves the custom field and stock internal ids through their
 * repositories.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class StockCustomFieldValueDbRepository : ChangeTrackingEntityDbRepository<StockCustomFieldValue>, IStockCustomFieldValueRepository
    {
        private readonly ICustomFieldRepository _customFieldRepository;
        private readonly IStockRepository _stockRepository;

        public StockCustomFieldValueDbRepository(DbContext dbContext, ICustomFieldRepository customFieldRepository, IStockRepository stockRepository) : base(dbContext)
        {
            _customFieldRepository = customFieldRepository;
            _stockRepository = stockRepository;
        }        
        
        public override void Add(StockCustomFieldValue item)
        {
            // A null or empty Id is replaced; any other Id is kept as supplied.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            base.Add(item);
        }

        protected override void UpdateInternalIds(StockCustomFieldValue item)
        {
            // Looked up only when zero or below; an unmatched public id yields the type's default
            // and a duplicate makes SingleOrDefault throw. Both lookups run before the base step.
            item.CustomFieldInternalId = item.CustomFieldInternalId <= 0
                ? _customFieldRepository.Get().Where(x => x.Id == item.CustomFieldId).Select(x => x.InternalId).SingleOrDefault()
                : item.CustomFieldInternalId;
            item.StockInternalId = item.StockInternalId <= 0
                ? _stockRepository.Get().Where(x => x.Id == item.StockId).Select(x => x.InternalId).SingleOrDefault()
                : item.StockInternalId;
            base.UpdateInternalIds(item);
        }
    }
}
