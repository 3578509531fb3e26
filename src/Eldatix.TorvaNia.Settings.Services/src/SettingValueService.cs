/*
 * Reads and writes setting values through ISettingValueRepository. Reads pass straight through.
 * Writes funnel into AddOrUpdateMany, which loads the stored rows for all given ids in one query
 * and writes only the items whose Value differs. Update also goes through that path, so it can add
 * a row when no stored row has the item's Id, and it always returns true.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Services
{
    public class SettingValueService : ISettingValueService
    {
        private readonly ISettingValueRepository _repository;

        public SettingValueService(ISettingValueRepository repository)
        {
            _repository = repository;
        }

        public virtual IQueryable<SettingValue> Get()
        {
            return _repository.Get();
        }

        public bool AddOrUpdate(SettingValue settingValue)
        {
            // The match here uses both Id and SettingGroupId, but Update then matches on Id alone.
            if (Get().Any(x => x.Id == settingValue.Id && x.SettingGroupId == settingValue.SettingGroupId))
            {
                return Update(settingValue, settingValue.Id);
            }

            Add(settingValue);
            return true;
        }

        private bool UpdateInternal(SettingValue item, string id)
        {
            return _repository.Update(item, id);
        }

        public void AddOrUpdateMany(IReadOnlyCollection<SettingValue> entities)
        {
            // Null or empty input does nothing.
            if (entities == null || !entities.Any())
            {
                return;
            }
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // ToDictionary throws if two stored rows share an Id.
            var cache = Get()
                .Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);
            foreach (var item in entities)
            {
                SettingValue cacheItem;
                // A stored row whose Value already equals the incoming one is skipped, so nothing
                // is written for it. For example, a stored "false" against an incoming "false" is
                // skipped, and against "true" it is updated.
                if (cache.TryGetValue(item.Id, out cacheItem) && cacheItem.Value == item.Value)
                {
                    continue;
                }

                if (cacheItem == null)
                {
                    Add(item);
                }
                else
                {
                    // Only Value is copied onto the stored entity; other fields of the incoming
                    // item are not written.
                    cacheItem.Value = item.Value;
                    UpdateInternal(cacheItem, item.Id);
                }
            }
        }

        /// <summary>
        /// The id argument is not used; the item's own Id decides which row is changed.
        /// </summary>
        public bool Update(SettingValue item, string id)
        {
            AddOrUpdateMany(new[] { item });
            return true;
        }

        public void Add(SettingValue item)
        {
            _repository.Add(item);
        }

        public bool Delete(string id)
        {
            return _repository.Delete(id);
        }

        public bool Delete(SettingValue item)
        {
            return _repository.Delete(item);
        }
    }
}
