/*
 * Checks the three item-identification settings on PickingSettings and StockSettings. When a
 * setting names a custom field, it must be a key in itemCustomFields and its type must not be
 * Boolean. Each public overload returns Ok() at once when none of its three values match the
 * custom-field pattern. Otherwise it passes fields 1, 2 and 3 in that order to ValidateValue and
 * returns the first Critical result, so later fields are not checked or logged. Values that do not
 * match the pattern are accepted unchecked.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    internal class CustomFieldsSettingsValidations : EntityValidationServiceBase
    {
        /// <summary>
        /// Matches a value that ends in "CustomField" followed by "CF"+digits or by digits only, or
        /// a whole value that is "CF"+digits or digits only; e.g. "CustomField12" and "CF7" match,
        /// "ItemNumber" does not. Only the first alternative's end is anchored, so any prefix
        /// before "CustomField" is allowed.
        /// </summary>
        private const string CustomFieldPattern = @"(CustomField(CF\d+|\d+)$|^(CF\d+|\d+)$)";

        public static EntityValidationResult ValidateCustomFields(PickingSettings entity,
            IDictionary<string, (string Name, CustomFieldType CustomFieldType)> itemCustomFields, StockEventSource log)
        {
            // Regex.IsMatch throws ArgumentNullException on a null input, so all three fields need
            // a non-null value to get past this guard.
            if (!Regex.IsMatch(entity.DailyUseItemIdentificationField1, CustomFieldPattern) &&
                !Regex.IsMatch(entity.DailyUseItemIdentificationField2, CustomFieldPattern) &&
                !Regex.IsMatch(entity.DailyUseItemIdentificationField3, CustomFieldPattern))
            {
                return Ok();
            }

            // The property name is passed for log messages, and the update name becomes
            // "PickingSettingsUpdate".
            var result = ValidateValue(itemCustomFields, nameof(PickingSettings.DailyUseItemIdentificationField1),
                entity.DailyUseItemIdentificationField1, nameof(PickingSettings) + "Update", log);

            if (result.IsCritical)
            {
                return result;
            }

            result = ValidateValue(itemCustomFields, nameof(PickingSettings.DailyUseItemIdentificationField2),
                entity.DailyUseItemIdentificationField2, nameof(PickingSettings) + "Update", log);

            if (result.IsCritical)
            {
                return result;
            }

            result = ValidateValue(itemCustomFields, nameof(PickingSettings.DailyUseItemIdentificationField3),
                entity.DailyUseItemIdentificationField3, nameof(PickingSettings) + "Update", log);

            if (result.IsCritical)
            {
                return result;
            }

            return Ok();
        }

        public static EntityValidationResult ValidateCustomFields(StockSettings entity,
            IDictionary<string, (string Name, CustomFieldType CustomFieldType)> itemCustomFields, StockEventSource log)
        {
            if (!Regex.IsMatch(entity.AdministrationItemIdentificationField1, CustomFieldPattern) &&
                !Regex.IsMatch(entity.AdministrationItemIdentificationField2, CustomFieldPattern) &&
                !Regex.IsMatch(entity.AdministrationItemIdentificationField3, CustomFieldPattern))
            {
                return Ok();
            }

            // Same sequence as the PickingSettings overload, with the update name
            // "StockSettingsUpdate".
            var result = ValidateValue(itemCustomFields, nameof(StockSettings.AdministrationItemIdentificationField1),
                entity.AdministrationItemIdentificationField1, nameof(StockSettings) + "Update", log);

            if (result.IsCritical)
            {
                return result;
            }

            result = ValidateValue(itemCustomFields, nameof(StockSettings.AdministrationItemIdentificationField2),
                entity.AdministrationItemIdentificationField2, nameof(StockSettings) + "Update", log);

            if (result.IsCritical)
            {
                return result;
            }


            result = ValidateValue(itemCustomFields, nameof(StockSettings.AdministrationItemIdentificationField3),
                entity.AdministrationItemIdentificationField3, nameof(StockSettings) + "Update", log);

            if (result.IsCritical)
            {
                return result;
            }

            return Ok();
        }

        /// <summary>
        /// settingId is used only in log text. A value that does not match the pattern returns
        /// Ok(), which is why the callers can pass all three fields even when only one refers to a
        /// custom field.
        /// </summary>
        private static EntityValidationResult ValidateValue(IDictionary<string, (string Name, CustomFieldType CustomFieldType)> itemCustomFields, 
            string settingId, string settingValue, string updateName, StockEventSource log)
        {
            // The dictionary key is the value with every "CustomField" removed: "CustomFieldCF7"
            // looks up "CF7", and "12" looks up "12". A missing key or a Boolean field ends
            // validation with Critical after logging the customer id from the current principal.
            EntityValidationResult Validate(string dayil, string customFieldPath)
            {
                if (!itemCustomFields.TryGetValue(customFieldPath.Replace("CustomField", string.Empty), out var currentCustomField))
                {
                    log.CustomFieldIdDoesNotExist(Thread.CurrentPrincipal.GetCustomerId(), updateName + " - " + dayil,
                        customFieldPath.Replace("CustomField", string.Empty));
                    return Critical("CustomFieldNotFound");
                }

                // Boolean custom fields are refused as item identifiers even when the key exists.
                if (currentCustomField.CustomFieldType == CustomFieldType.Boolean)
                {
                    log.CustomFieldBooleanNotAllowedForItemIdentification(Thread.CurrentPrincipal.GetCustomerId(), updateName + " - " + dayil,
                        customFieldPath.Replace("CustomField", string.Empty));
                    return Critical("CustomFieldBoolNotAllowedForItemIdentification");
                }

                return Ok();
            }

            // Each value is checked again against the pattern, because the caller's guard only
            // proves that at least one of the three fields matched.
            if (Regex.IsMatch(settingValue, CustomFieldPattern))
            {
                var result = Validate(settingId, settingValue);

                if (result.IsCritical)
                {
                    return result;
                }
            }

            return Ok();
        }
    }
}
