/*
 * Validates setting values. Reads always pass, and adds and deletes always fail with a critical
 * result. Updates are checked per entity in ValidateUpdateMany. An entity without a DataType first
 * takes DataType and AllowedValues from its stored setting, which is fetched in one lookup for all
 * ids. The value is then checked against its data type, the pipe-separated allowed list, and fixed
 * rules for the time zone, language, device language and first day of week settings. The first
 * failing check decides the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Services.ImportExport;

namespace Eldatix.TorvaNia.Settings.Services
{
    public class SettingValueValidationService : EntityValidationServiceBase, ISettingValueValidationService
    {
        protected readonly ISettingValueService _service;
        protected const char Separator = '|';
        protected const string ValidValuesPlaceHolder = "%VALID_VALUES%";
        /// <summary>
        /// Matches values ending in "CustomField" plus "CF12" or "7", or a whole value of "CF3" or
        /// "42". The first branch has no start anchor, so "xCustomField7" also matches.
        /// </summary>
        public const string CustomFieldsValuePattern = "(CustomField(CF\\d+|\\d+)$|^(CF\\d+|\\d+)$)";

        public SettingValueValidationService(ISettingValueService service)
        {
            _service = service;
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            return Ok();
        }

        public EntityValidationResult ValidateBeforeAdd(SettingValue entity)
        {
            return Critical("SettingAddingNotAllowed");
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            return Critical("SettingDeletionNotAllowed");
        }

        protected virtual IDictionary<SettingValue, EntityValidationResult> ValidateUpdateMany(
            IReadOnlyCollection<SettingValue> entities)
        {
            if (entities == null || !entities.Any())
            {
                return new Dictionary<SettingValue, EntityValidationResult>();
            }
            // Entities without an Id are left out of the lookup, and duplicate ids are queried
            // once.
            var ids = new HashSet<string>(entities.Where(x => !string.IsNullOrEmpty(x.Id)).Select(x => x.Id).Distinct());
            var settingsCache = _service.Get().Filter(ids, x => ids.Contains(x.Id), x => new {x.Id, x.DataType, x.AllowedValues}, x => ids.Contains(x.Id))
                .ToDictionary(x => x.Id);

            return entities.ToDictionary(x => x,
                entity =>
                {
                    // The incoming entity is changed in place, so the caller sees the filled
                    // DataType. AllowedValues is overwritten as well, even if the entity carried
                    // its own.
                    if (string.IsNullOrEmpty(entity.DataType) && !string.IsNullOrEmpty(entity.Id)
                        && settingsCache.TryGetValue(entity.Id, out var setting))
                    {
                        entity.DataType = setting.DataType;
                        entity.AllowedValues = setting.AllowedValues;
                    }
                    
                    if (entity.DataType == "Boolean")
                    {
                        bool val;
                        // bool.TryParse accepts "true" or "False" in any case, but "1" fails.
                        if (string.IsNullOrEmpty(entity.Value) || !bool.TryParse(entity.Value, out val))
                        {
                            return Critical("InvalidSettingValue", entity.Id);
                        }
                    }
                    if (entity.DataType == "Int32")
                    {
                        int val;
                        // int.TryParse uses the current culture; "12.0" fails.
                        if (string.IsNullOrEmpty(entity.Value) || !int.TryParse(entity.Value, out val))
                        {
                            return Critical("InvalidSettingValue", entity.Id);
                        }
                    }
                    // An empty or null value passes for NullableInt32.
                    if (entity.DataType == "NullableInt32" && !string.IsNullOrEmpty(entity.Value))
                    {
                        int val;
                        if (!int.TryParse(entity.Value, out val))
                        {
                            return Critical("InvalidSettingValue", entity.Id);
                        }
                    }
                    if (entity.DataType == "Decimal")
                    {
                        decimal val;
                        // Only a decimal point is allowed, with the invariant culture. "3.5"
                        // passes, while "-1", "1,000" and " 2" fail.
                        if (string.IsNullOrEmpty(entity.Value) ||
                            !decimal.TryParse(entity.Value, NumberStyles.AllowDecimalPoint,
                                CultureInfo.InvariantCulture, out val))
                        {
                            return Critical("InvalidSettingValue", entity.Id);
                        }
                    }
                    // The value must be one of the pipe-separated entries, compared
                    // case-sensitively. With AllowedValues "A|B", "a" fails and the message lists
                    // "A, B".
                    if (entity.DataType == "String" && !string.IsNullOrEmpty(entity.AllowedValues))
                    {
                        if (string.IsNullOrEmpty(entity.Value) ||
                            !entity.AllowedValues.Split(Separator).Contains(entity.Value))
                        {
                            // The exception covers settings named in
                            // ImportExportSettingValueService.ItemIdentificationEntities: they may
                            // hold a custom field reference that matches CustomFieldsValuePattern
                            // instead of an allowed value.
                            if (!(ImportExportSettingValueService.ItemIdentificationEntities.Any(x => string.Equals(entity.Id, x, StringComparison.Ordinal)) && entity.Value != null && Regex.IsMatch(entity.Value, CustomFieldsValuePattern)))
                                return Critical("InvalidSettingValueValidValues", entity.Id,
                                    new Dictionary<string, string> { { ValidValuesPlaceHolder, string.Join(", ", entity.AllowedValues.Split(Separator)) } });
                        }
                    }
                    // This check is keyed on the Id, whatever the DataType.
                    if (entity.Id == "TimeZoneInfo" && !TimeZoneInfoHelper.IsTimeZoneIdValid(entity.Value))
                    {
                        return Critical("InvalidSettingValue", entity.Id);
                    }
                    // nameof(Language) yields "Language". Both this setting and DeviceLanguage
                    // must be one of SupportedLanguagesNoDefault.
                    if (string.Equals(entity.Id, nameof(Language), StringComparison.Ordinal)
                        && !Language.SupportedLanguagesNoDefault.Contains(entity.Value))
                    {
                        return Critical("InvalidSettingValueValidValues", entity.Id, new Dictionary<string, string>
                        {
                            { 
                                ValidValuesPlaceHolder, 
                                string.Join(", ", Language.SupportedLanguagesNoDefault)
                            }
                        });
                    }
                    if (string.Equals(entity.Id, "DeviceLanguage", StringComparison.Ordinal)
                        && !Language.SupportedLanguagesNoDefault.Contains(entity.Value))
                    {
                        return Critical("InvalidSettingValueValidValues", entity.Id, new Dictionary<string, string>
                        {
                            {
                                ValidValuesPlaceHolder,
                                string.Join(", ", Language.SupportedLanguagesNoDefault)
                            }
                        });
                    }
                    if (entity.Id == "FirstDayOfWeek")
                    {
                        // Only "Sunday" or "Monday" pass; "sunday" fails because Contains compares
                        // exactly.
                        string[] validValues = { DayOfWeek.Sunday.ToString(), DayOfWeek.Monday.ToString() };
                        if (!validValues.Contains(entity.Value))
                        {
                            return Critical("InvalidSettingValueValidValues", entity.Id, new Dictionary<string, string>
                            {
                                { 
                                    ValidValuesPlaceHolder, 
                                    string.Join(", ", validValues)
                                }
                            });
                        }
                    }
                    return Ok();
                });
        }

        public virtual EntityValidationResult ValidateBeforeUpdate(string id, SettingValue entity)
        {
            // The id argument is not used. One entity in gives exactly one entry out, so Single
            // succeeds.
            return ValidateUpdateMany(new[] { entity }).Single().Value;
        }
    }
}
