/*
 * Reads setting groups with their values and writes back only the values that changed. Group rows
 * are cached in a static dictionary shared by all instances for the life of the process, while
 * values are always queried from ISettingValueService. Callers compute the difference with
 * GetUpdateValues first and then pass both arrays to Update, which updates known ids and adds the
 * rest.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Settings.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Settings.Services
{
    public class SettingGroupService : ReadOnlyService<SettingGroup>, ISettingGroupService
    {
        /// <summary>
        /// Keyed by group id, so a group row is fetched from the repository once and reused
        /// afterwards. Edits made to a group row elsewhere do not show up here.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SettingGroup> CachedSettingGroups = new ConcurrentDictionary<string, SettingGroup>();
        private readonly ISettingValueService _settingValueService;

        public SettingGroupService(Contracts.ISettingGroupRepository repository, Contracts.ISettingValueService settingValueService)
            : base(repository)
        {
            _settingValueService = settingValueService;
        }

        public T Get<T>(string id, Func<SettingGroup, IEnumerable<SettingValue>, T> factory)
            where T : SettingGroup
        {
            // When the id is new, the group is loaded and stored. When an entry exists but holds
            // null because an earlier lookup found nothing, the lookup is retried.
            var settingGroup = CachedSettingGroups.AddOrUpdate(id, 
                _ => ReadOnlyRepository.Get().SingleOrDefault(x => x.Id == id),
                (_, existing) => existing ?? ReadOnlyRepository.Get().SingleOrDefault(x => x.Id == id));

            var settingValues = _settingValueService.Get().Where(x => x.SettingGroupId == id).ToList();
            return factory(settingGroup, settingValues);
        }

        public void ExtendSettingGroupWithValidationInformation(SettingGroup group)
        {
            // Copies AllowedValues and DataType from the stored values onto incoming values with
            // the same id, so a submitted group can be validated against stored rules. Incoming
            // values with no stored match are left untouched.
            var existingSettingValues = _settingValueService.Get().Where(x => x.SettingGroupId == group.Id).ToList();
            foreach (var existingSettingValue in existingSettingValues)
            {
                var updatedSettingValue = group.SettingValues.SingleOrDefault(x => x.Id == existingSettingValue.Id);
                if(updatedSettingValue != null)
                {
                    updatedSettingValue.AllowedValues = existingSettingValue.AllowedValues;
                    updatedSettingValue.DataType = existingSettingValue.DataType;
                }
            }
        }

        public (SettingValue[] Existing, SettingValue[] Updated) GetUpdateValues(SettingGroup @group)
        {
            var existingSettingValues = this._settingValueService.Get().Where(x => x.SettingGroupId == group.Id).ToArray();
            // A value counts as changed unless a stored value has the same Id and Value. Example:
            // stored {A:"1", B:"2"} and incoming {A:"1", B:"3", C:"x"} give Updated {B:"3",
            // C:"x"}.
            var settingValuesToBeUpdated = @group.SettingValues.Where(x => !existingSettingValues.Any(y => y.Id == x.Id && y.Value == x.Value)).ToArray();
            return (Existing: existingSettingValues, Updated: settingValuesToBeUpdated);
        }

        public bool Update(SettingGroup group, SettingValue[] ExistingValues, SettingValue[] ValuesToBeUpdated)
        {
            // Returns false without writing anything when the group or its value list is null.
            if (group?.SettingValues == null)
            {
                return false;
            }

            foreach (var item in ValuesToBeUpdated)
            {
                // Each written value is tied to this group's id, whatever it carried before.
                item.SettingGroupId = group.Id;

                // In the example above, B exists and is updated, while C is new and is added.
                if (ExistingValues.Any(x => x.Id == item.Id))
                {
                    this._settingValueService.Update(item, item.Id);
                }
                else
                {
                    this._settingValueService.Add(item);
                }
            }

            return true;
        }

        public bool Update(SettingGroup @group, string id)
        {
            var (existing, updated) = GetUpdateValues(group);
            return Update(group, existing, updated);
        }
    }
}
