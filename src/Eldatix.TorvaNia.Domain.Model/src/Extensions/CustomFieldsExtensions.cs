/*
 * Turns stored custom field values, kept as strings keyed by field id, into typed dictionaries,
 * and turns typed values back into strings. The dictionary builders first union the supplied
 * values with a blank entry for every defined field, so every defined field appears and supplied
 * values win. They then convert each string according to the field's type. FillLegacyCustomFields
 * reads such a dictionary to set three fixed legacy properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Events.Contracts;

namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class CustomFieldsExtensions
    {
        /// <summary>
        /// These are the keys ToDictionary uses: id 7 yields CustomField7Name for the field's name
        /// and CustomField7 for its converted value.
        /// </summary>
        public static string CustomFieldName(string id)
        {
            return "CustomField" + id + "Name";
        }

        public static string CustomField(string id)
        {
            return "CustomField" + id;
        }


        /// <summary>
        /// Copies the legacy fields with ids 1 to 3 into the instance, and their names when the
        /// instance is also an ILegacyCustomFieldsType, then returns the same instance. Null values
        /// leave it unchanged, and a property is set only when its key exists.
        /// </summary>
        public static T FillLegacyCustomFields<T>(this T instance, IEnumerable<CustomFieldValueView> values,
            IReadOnlyDictionary<string, CustomFieldView> customFields) where T : ILegacyCustomFieldValuesType
        {
            if (values != null)
            {
                // Legacy ids must be included here, because ItemCustomField1Name equals the key
                // that CustomField("1") produces.
                var data = values.ToDictionary(customFields, true);
                if (data.TryGetValue(LegacyCustomFields.ItemCustomField1Name, out var customField1))
                {
                    // The cast yields null when the field's type turned the value into a bool or a
                    // DateTimeOffset.
                    instance.CustomField1 = customField1 as string;
                }

                if (data.TryGetValue(LegacyCustomFields.ItemCustomField2Name, out var customField2))
                {
                    instance.CustomField2 = customField2 as string;
                }

                if (data.TryGetValue(LegacyCustomFields.ItemCustomField3Name, out var customField3))
                {
                    instance.CustomField3 = customField3 as string;
                }

                if (instance is ILegacyCustomFieldsType instanceWithNames)
                {
                    if (data.TryGetValue("CustomField1Name", out var customField1Name))
                    {
                        instanceWithNames.CustomField1Name = customField1Name as string;
                    }

                    if (data.TryGetValue("CustomField2Name", out var customField2Name))
                    {
                        instanceWithNames.CustomField2Name = customField2Name as string;
                    }

                    if (data.TryGetValue("CustomField3Name", out var customField3Name))
                    {
                        instanceWithNames.CustomField3Name = customField3Name as string;
                    }
                }
            }

            return instance;
        }

        /// <summary>
        /// Two values count as equal when their CustomFieldId strings match ordinally, whatever
        /// their Value; the Union calls below depend on this.
        /// </summary>
        public static IEqualityComparer<CustomFieldValueView> EqualityComparer = GetEqualityComparer<CustomFieldValueView>();

        private static IEqualityComparer<T> GetEqualityComparer<T>() where T : CustomFieldValueView
        {
            return GenericComparer.Create<T>((x, y) => string.Equals(x.CustomFieldId, y.CustomFieldId),
                x => System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(x.CustomFieldId));
        }

        /// <summary>
        /// Keys are the raw field ids. Every supplied value's id must exist in customFields, or the
        /// indexer throws KeyNotFoundException; null values return null.
        /// </summary>
        public static IDictionary<string, object> ToIdValueDictionary(this IEnumerable<CustomFieldValueView> values, IReadOnlyDictionary<string, CustomFieldView> customFields)
        {
            return values?.Union(customFields.Values.Select(x => new CustomFieldValueView {CustomFieldId = x.Id}),
                EqualityComparer).ToDictionary(x => x.CustomFieldId, x => ConvertValueInternal(customFields[x.CustomFieldId], x.Value));
        }

        /// <summary>
        /// Emits two entries per field, its name and its converted value, and drops legacy ids 1 to
        /// 3 unless includeLegacyCustomFields is set. Example: List field 7 named Color, with an
        /// item a named Red and a value of a, gives CustomField7Name=Color and CustomField7=Red.
        /// </summary>
        public static IDictionary<string, object> ToDictionary(this IEnumerable<CustomFieldValueView> values, IReadOnlyDictionary<string, CustomFieldView> customFields, bool includeLegacyCustomFields = false)
        {
            return values?.Union(customFields.Values.Select(x => new CustomFieldValueView
                {
                    CustomFieldId = x.Id,
                    Value = null
                }),
                    EqualityComparer)
                .Where(x => includeLegacyCustomFields ||
                            x.CustomFieldId != LegacyCustomFields.ItemCustomField1 &&
                            x.CustomFieldId != LegacyCustomFields.ItemCustomField2 &&
                            x.CustomFieldId != LegacyCustomFields.ItemCustomField3)
                .SelectMany(x =>
                    new[]
                    {
                        (CustomFieldName(x.CustomFieldId),
                            customFields[x.CustomFieldId].Name as object),
                        (CustomField(x.CustomFieldId),
                            ConvertValueInternal(customFields[x.CustomFieldId], x.Value))
                    }).ToDictionary(x => x.Item1, x => x.Item2);
        }

        /// <summary>
        /// Maps a stored string to a typed value: a List item's name, a bool, a DateTimeOffset or
        /// the string itself, with empty strings becoming null.
        /// </summary>
        private static object ConvertValueInternal(CustomFieldView customField, string itemValue)
        {
            if (customField.Type == CustomFieldType.List)
            {
                var listItem = customField.ListItems?.FirstOrDefault(x => x.Id == itemValue);
                // An id that matches no list item falls back to the raw string.
                return listItem?.Name ?? CheckEmtyValue(itemValue);
            }

            if (customField.Type == CustomFieldType.Boolean)
            {
                // Never null: True gives true, while null, yes or any other unparsable text gives
                // false.
                return Boolean.TryParse(itemValue, out var boolValue) && boolValue;
            }

            if (customField.Type == CustomFieldType.DateTime)
            {
                return DateTimeOffset.TryParse(itemValue, out var dateTimeValue) ? dateTimeValue : (object)null;
            }

            return CheckEmtyValue(itemValue);
        }

        private static string CheckEmtyValue(string itemValue)
        {
            return !string.IsNullOrEmpty(itemValue) ? itemValue : null;
        }

        /// <summary>
        /// Works in the reverse direction, formatting a typed value as a string. Dates become UTC
        /// text first, List ids become item names, and parsable booleans are normalized to True or
        /// False. Unlike ConvertValueInternal, this never turns an empty string into null.
        /// </summary>
        public static string ConvertValue(CustomFieldView customField, object itemValue)
        {
            var stringValue = ConvertDateValue(itemValue);

            if (customField.Type == CustomFieldType.List)
            {
                var listItem = customField.ListItems?.FirstOrDefault(x => x.Id == stringValue);
                return listItem?.Name ?? stringValue;
            }

            if (customField.Type == CustomFieldType.Boolean)
            {
                return Boolean.TryParse(stringValue, out var boolValue) ? boolValue.ToString() : stringValue;
            }

            return stringValue;
        }

        private static string ConvertDateValue(object fieldValue)
        {
            if (fieldValue is DateTime dateTimeOffset)
            {
                // The DateTime is wrapped according to its Kind, so Unspecified and Local values
                // take the local offset before the conversion to UTC.
                return new DateTimeOffset(dateTimeOffset).GetDateValueText();
            }

            if (fieldValue is DateTimeOffset)
            {
                return ((DateTimeOffset) fieldValue).GetDateValueText();
            }

            return fieldValue?.ToString();
        }

        /// <summary>
        /// Always UTC, with millisecond precision and a literal Z suffix.
        /// </summary>
        public static string GetDateValueText(this DateTimeOffset dateValue)
        {
            return dateValue.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        }
    }
}
