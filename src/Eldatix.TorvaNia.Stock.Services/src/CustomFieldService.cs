/*
 * Handles custom field definitions. It builds read-only views of the fields for one entity kind,
 * keyed by field Id, and assigns a repository Id to fields added without one. Deleting a field
 * first removes its list items and every item, stock and serialized instance value that references
 * it, then deletes the field row.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Model;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class CustomFieldService : StockEntityService<CustomField>, ICustomFieldService
    {
        /// <summary>
        /// Besides list items, field values are stored for items, stock and serialized item
        /// instances; Delete clears all four kinds of rows that reference a field.
        /// </summary>
        private readonly ICustomFieldListItemService _customFieldListItemService;
        private readonly IItemCustomFieldValueRepository _itemCFValueRepository;
        private readonly IStockCustomFieldValueRepository _stockCFValueRepository;
        private readonly ISerializedItemInstanceCustomFieldValueRepository _serialCFValueRepository;

        public CustomFieldService(ICustomFieldRepository repository, 
            ICustomFieldListItemService customFieldListItemService, 
            IItemCustomFieldValueRepository itemCFValueRepository, 
            IStockCustomFieldValueRepository stockCFValueRepository, 
            ISerializedItemInstanceCustomFieldValueRepository serialCFValueRepository, 
            ObjectCopier copier)
            : base(repository, copier)
        {
            _customFieldListItemService = customFieldListItemService;
            _itemCFValueRepository = itemCFValueRepository;
            _stockCFValueRepository = stockCFValueRepository;
            _serialCFValueRepository = serialCFValueRepository;
        }

        public IReadOnlyDictionary<string, CustomFieldView> GetItemCustomFieldViews()
        {
            return GetCustomFieldViews(CustomFieldEntity.Item);
        }

        public IReadOnlyDictionary<string, CustomFieldView> GetCustomFieldViews(CustomFieldEntity entity)
        {
            // ListItems is eager loaded and tracking is off, so the result is a detached snapshot.
            // ToArray ends the database query, so the mapping into views runs in memory. No
            // matching field yields an empty dictionary.
            return Get()
                .Include(x => x.ListItems)
                .AsNoTracking()
                .Where(x => x.Entity == entity)
                .ToArray()
                .Select(x => new CustomFieldView
                {
                    Id = x.Id,
                    Type = x.Type,
                    Name = x.Name,
                    ListItems = x.ListItems
                        .Select(i => new CustomFieldListItemView
                        {
                            Id = i.Id,
                            Name = i.Name
                        })
                        .ToArray()
                })
                .ToDictionary(x => x.Id);
        }

        public override void Add(CustomField item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                // Only null or empty Ids are replaced; a caller-supplied Id is kept.
                item.Id = Repository.GetId();
            }

            base.Add(item);
        }

        public override bool Delete(string id)
        {
            // Each query is materialized with ToArray before its rows are deleted. List items are
            // removed through their service, and values directly through their repositories.
            foreach (var listItem in _customFieldListItemService.Get().Where(x => x.CustomFieldId == id).ToArray())
            {
                _customFieldListItemService.Delete(listItem);
            }

            foreach (var itemValue in _itemCFValueRepository.Get().Where(x => x.CustomFieldId == id).ToArray())
            {
                _itemCFValueRepository.Delete(itemValue);
            }

            foreach (var stockValue in _stockCFValueRepository.Get().Where(x => x.CustomFieldId == id).ToArray())
            {
                _stockCFValueRepository.Delete(stockValue);
            }

            foreach (var serialInstanceValue in _serialCFValueRepository.Get().Where(x => x.CustomFieldId == id).ToArray())
            {
                _serialCFValueRepository.Delete(serialInstanceValue);
            }

            // The field row is deleted last, after every dependent row, and the base result is
            // returned whether or not any dependents matched.
            return base.Delete(id);
        }
    }
}
