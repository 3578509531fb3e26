/*
 * Supplies the custom-field definitions used for daily-use items. It prefers fields configured
 * through the custom field service and falls back to legacy field names kept in settings.
 * GetNewOrLegacy and GetSfiItemCustomFields each query the configured fields first and build
 * legacy fields only when that query yields none. Legacy fields are positional: the first three
 * names become optional text fields with ids "1", "2" and "3", and any further names are dropped.
 * Legacy names are read from settings only when no device record matches the running application
 * version.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Adds the lookup of field definitions to the base item custom field value service, which
    /// receives the value repository.
    /// </summary>
    public sealed class DailyUseItemCustomFieldValueService:ItemCustomFieldValueService, IDailyUseItemCustomFieldValueService
    {
        #region private readonly
        private readonly ICustomFieldService _customFieldService;
        private readonly IDeviceInformationRepository _deviceInformationRepository;
        private readonly ISettingsViewRepository _settingsRepository;
        #endregion

        public DailyUseItemCustomFieldValueService(ICustomFieldService customFieldService, IItemCustomFieldValueRepository repository, IDeviceInformationRepository deviceInformationRepository, ISettingsViewRepository settingsRepository)
            : base(repository)
        {
            _customFieldService = customFieldService;
            _deviceInformationRepository = deviceInformationRepository;
            _settingsRepository = settingsRepository;
        }

        public ICollection<CustomField> GetNewOrLegacy()
        {
            // Loads the fields with their list items, then orders them by InternalId in memory.
            // Each field and list item is copied into a new object, so callers get detached
            // instances, and a null ListItems stays null.
            var customFields = _customFieldService.Get().Include(x => x.ListItems).ToArray().OrderBy(x => x.InternalId)
                .Select(x => new CustomField
                {
                    Id = x.Id,
                    Name = x.Name,
                    Entity = x.Entity,
                    IsMandatory = x.IsMandatory,
                    Type = x.Type,
                    Version = x.Version,
                    ListItems = x.ListItems == null
                        ? null
                        : x.ListItems.Select(i => new CustomFieldListItem
                        {
                            Id = i.Id,
                            Name = i.Name,
                            CustomFieldId = i.CustomFieldId,
                            Version = i.Version
                        }).ToArray()

                });

            // An empty result, rather than null, is what sends control to the legacy fallback.
            if (customFields != null && customFields.Any())
            {
                return customFields.ToArray();
            }

            return GetLegacyCustomFieldsInternal();
        }

        public string[] GetLegacyCustomFields()
        {
            // The version is compared as a string against each device record's ApplicationVersion.
            var appVersion = ApplicationConfiguration.GetApplicationVersion().ToString();
            var deviceId = _deviceInformationRepository.Get().Where(x=> x.ApplicationVersion == appVersion)
                .Select(x=>x.DeviceId).FirstOrDefault();

            // A matching device with a non-empty DeviceId returns null without reading settings;
            // otherwise Single requires exactly one settings row and throws when there are none or
            // several.
            return !string.IsNullOrEmpty(deviceId) ? null : _settingsRepository.Get().Single().CustomizableFields;
        }

        private ICollection<CustomField> GetLegacyCustomFieldsInternal()
        {
            var legacyCustomFields = GetLegacyCustomFields();
            var result=new List<CustomField>();

            // Each name position maps to a fixed id, so names ["Lot", "Colour", "Size", "Grade"]
            // give ids "1" to "3" and "Grade" is ignored; a null or empty array yields an empty
            // list.
            if (legacyCustomFields != null && legacyCustomFields.Length >0)
            {
                result.Add(new CustomField { Id = "1", Entity = CustomFieldEntity.Item, IsMandatory = false, Name = legacyCustomFields[0], Type = CustomFieldType.Text });
            }
            if (legacyCustomFields != null && legacyCustomFields.Length > 1)
            {
                result.Add(new CustomField { Id = "2", Entity = CustomFieldEntity.Item, IsMandatory = false, Name = legacyCustomFields[1], Type = CustomFieldType.Text });
            }
            if (legacyCustomFields != null && legacyCustomFields.Length > 2)
            {
                result.Add(new CustomField { Id = "3", Entity = CustomFieldEntity.Item, IsMandatory = false, Name = legacyCustomFields[2], Type = CustomFieldType.Text });
            }
            return result;
        }

        /// <summary>
        /// The caller supplies the legacy names; they are used only when no item custom field views
        /// are configured.
        /// </summary>
        public IReadOnlyDictionary<string, CustomFieldView> GetSfiItemCustomFields(string[] legacyCustomFields)
        {
            var customFields = _customFieldService.GetItemCustomFieldViews();
            return CompleteWithLegacyCustomFields(customFields, legacyCustomFields);
        }

        private IReadOnlyDictionary<string, CustomFieldView> CompleteWithLegacyCustomFields(
            IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyCustomFields)
        {
            // Configured views win outright, and the legacy names are not merged into them.
            if (customFields != null && customFields.Any())
            {
                return customFields;
            }

            var customFieldsList=new List<CustomFieldView>();

            if (legacyCustomFields != null && legacyCustomFields.Length > 0)
            {
                customFieldsList.Add(new CustomFieldView { Id = "1", Name = legacyCustomFields[0], Type = CustomFieldType.Text, IsMandatory = false });
            }
            if (legacyCustomFields != null && legacyCustomFields.Length > 1)
            {
                customFieldsList.Add(new CustomFieldView { Id = "2", Name = legacyCustomFields[1], Type = CustomFieldType.Text, IsMandatory = false });
            }
            if (legacyCustomFields != null && legacyCustomFields.Length > 2)
            {
                customFieldsList.Add(new CustomFieldView { Id = "3", Name = legacyCustomFields[2], Type = CustomFieldType.Text, IsMandatory = false });
            }

            // Keys are the ids "1" to "3", so ["Colour", "Size"] maps "1" to Colour and "2" to
            // Size; with no names the dictionary is empty.
            return customFieldsList.ToDictionary(x=> x.Id);
        }
    }
}
