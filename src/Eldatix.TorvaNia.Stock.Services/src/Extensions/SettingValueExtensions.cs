/*
 * Reads typed values from the flat setting list: each helper fetches every setting through Get()
 * and filters by setting Id or setting group. The single-value lookups return null, or false, when
 * the setting is absent. The custom-field helpers report which identification settings or catalog
 * import groups reference a given custom field.
 */
using System.Linq;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.Extensions
{
    public static class SettingValueExtensions
    {
        public static string GetSystemCurrency(this ISettingValueService service)
        {
            // SingleOrDefault throws if two settings share this Id, so Ids must be unique in what
            // Get() returns.
            var currency = service.Get().SingleOrDefault(x => x.Id == "Currency");

            return currency?.Value;
        }

        public static bool IsStandardCostCalculatedFromPurchaseCost(this ISettingValueService service)
        {
            var standardCost = service.Get().SingleOrDefault(x => x.Id == "StandardCostRecalculationType");

            // Case-sensitive exact match; an absent setting or any other value means false.
            return standardCost?.Value == "PurchaseCost";
        }

        public static string GetLanguage(this ISettingValueService service)
        {
            var currency = service.Get().SingleOrDefault(x => x.Id == "Language");

            return currency?.Value;
        }

        public static string[] GetItemIdentificationFieldsWithCustomField(this ISettingValueService service, string customFieldId)
        {
            var identificationFieldIds = new[]
                                               {
                                                   "DailyUseItemIdentificationField1", "DailyUseItemIdentificationField2",
                                                   "DailyUseItemIdentificationField3", "AdministrationItemIdentificationField1",
                                                   "AdministrationItemIdentificationField2", "AdministrationItemIdentificationField3"
                                               };

            var settingValue = "CustomField" + customFieldId;

            // Matches on the setting value: with customFieldId 7, a setting whose value begins
            // with CustomField7 is reported by its own Id.
            return service.Get()
                .Where(x => identificationFieldIds.Contains(x.Id) && x.Value != null && x.Value.StartsWith(settingValue))
                .Select(x => x.Id)
                .ToArray();
        }

        public static string[] GetCatalogImportSettingGroupsWithCustomField(this ISettingValueService service, string customFieldId)
        {
            var groupIds = new[]
                                     {
                                         "ZalviviaImportSettings", "MitedorImportSettings", "ToolsUnitedImportSettings", "ValviliaImportSettings"
                                     };

            var settingId = "CustomField" + customFieldId;

            // Matches on the setting Id rather than the value and ignores empty values; Distinct
            // reports each group once however many of its settings match.
            return service.Get()
                .Where(x => groupIds.Contains(x.SettingGroupId) && x.Id.Contains(settingId) && !string.IsNullOrEmpty(x.Value))
                .Select(x => x.SettingGroupId)
                .Distinct()
                .ToArray();
        }
    }
}
