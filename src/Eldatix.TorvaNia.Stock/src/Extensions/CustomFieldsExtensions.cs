/*
 * Converts stored custom field values of items, stock records and serialized instances into
 * CustomFieldValueView collections, and merges or reads those values. The ToViews overloads are
 * the common first step: ToDictionary and FillLegacyCustomFields convert to views and then call
 * same-named extensions over views. The ToSFIViews pair falls back to an item's CustomField1-3
 * properties when no structured values exist.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Events.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Extensions
{
	public static class CustomFieldsExtensions
	{
		public static IDictionary<string, object> ToDictionary(
			this IEnumerable<ItemCustomFieldValue> values,
			IReadOnlyDictionary<string, CustomFieldView> customFields,
			bool includeLegacyCustomFields = false)
		{
			// A null values sequence reaches the view-based ToDictionary as an empty array, not as
			// null.
			return values.ToViews()
				.ToDictionary(customFields, includeLegacyCustomFields);
		}

		public static T FillLegacyCustomFields<T>(
			this T instance,
			IEnumerable<ItemCustomFieldValue> values,
			IReadOnlyDictionary<string, CustomFieldView> customFields) where T : ILegacyCustomFieldValuesType
		{
			return instance.FillLegacyCustomFields(values.ToViews(), customFields);
		}

		public static ICollection<CustomFieldValueView> ToViews(this IEnumerable<ItemCustomFieldValue> customFieldValues)
		{
			// A null source yields an empty array rather than null, so callers can enumerate the
			// result directly.
			return customFieldValues?
				.Select(x => new CustomFieldValueView
				{
					CustomFieldId = x.CustomFieldId,
					Value = x.Value
				}).ToArray() ?? System.Array.Empty<CustomFieldValueView>();
		}

		public static ICollection<CustomFieldValueView> ToViews(this IEnumerable<StockCustomFieldValue> customFieldValues)
		{
			return customFieldValues?
				.Select(x => new CustomFieldValueView
				{
					CustomFieldId = x.CustomFieldId,
					Value = x.Value
				}).ToArray() ?? System.Array.Empty<CustomFieldValueView>();
		}

		public static ICollection<CustomFieldValueView> ToViews(this IEnumerable<SerializedItemInstanceCustomFieldValue> customFieldValues)
		{
			return customFieldValues?
				.Select(x => new CustomFieldValueView
				{
					CustomFieldId = x.CustomFieldId,
					Value = x.Value
				}).ToArray() ?? System.Array.Empty<CustomFieldValueView>();
		}

		public static ICollection<CustomFieldValueView> ToSFIViews(
			this IEnumerable<ItemCustomFieldValue> customFieldValues,
			string[] legacyCustomFields,
			string itemCustomField1,
			string itemCustomField2,
			string itemCustomField3)
		{
			// A null source stays null here because the null-conditional skips Select, and the
			// view overload then takes its fallback branch.
			return (customFieldValues?.Select(x => new CustomFieldValueView
			{
				CustomFieldId = x.CustomFieldId,
				Value = x.Value
			})).ToSFIViews(legacyCustomFields, itemCustomField1, itemCustomField2, itemCustomField3);
		}

		public static ICollection<CustomFieldValueView> ToSFIViews(
			this IEnumerable<CustomFieldValueView> customFieldValues,
			string[] legacyCustomFields,
			string itemCustomField1,
			string itemCustomField2,
			string itemCustomField3)
		{
			// Any structured value wins: the legacy properties are ignored whenever at least one
			// view exists.
			if (customFieldValues != null && customFieldValues.Any())
			{
				return customFieldValues.ToArray();
			}
			else
			{
				// Slot N is emitted with id "N" only when legacyCustomFields has more than N-1
				// entries and the matching property is non-empty. Only the array's length is read.
				// Example: length 2 with values "A", "", "C" yields only id "1" = "A".
				var views = new List<CustomFieldValueView>();

				if (legacyCustomFields != null && legacyCustomFields.Length > 0 && !string.IsNullOrEmpty(itemCustomField1))
				{
					views.Add(new CustomFieldValueView
					{
						CustomFieldId = "1",
						Value = itemCustomField1
					});
				}

				if (legacyCustomFields != null && legacyCustomFields.Length > 1 && !string.IsNullOrEmpty(itemCustomField2))
				{
					views.Add(new CustomFieldValueView
					{
						CustomFieldId = "2",
						Value = itemCustomField2
					});
				}

				if (legacyCustomFields != null && legacyCustomFields.Length > 2 && !string.IsNullOrEmpty(itemCustomField3))
				{
					views.Add(new CustomFieldValueView
					{
						CustomFieldId = "3",
						Value = itemCustomField3
					});
				}
				return views;
			}
		}

		public static ICollection<CustomFieldValueView> GetSFIItemCustomFieldValues(this Item item, string[] legacyCustomFields)
		{
			return item.CustomFieldValues.ToSFIViews(
				legacyCustomFields,
				item.CustomField1,
				item.CustomField2,
				item.CustomField3);
		}

		public static ICollection<T> UpdateCustomFieldValues<T>(this ICollection<T> updated, ICollection<T> existing)
			where T : CustomFieldValue
		{
			if (updated == null || !updated.Any())
			{
				// With nothing incoming, a new list holding the stored values is returned, so the
				// caller can change it without altering existing.
				var data = existing ?? new List<T>();
				var list = new List<T>(data.Count);
				list.AddRange(data);
				return list;
			}

			foreach (var o in updated)
			{
				o.InternalId = 0; // do not allow the client to cheat
			}
			// The InternalId reset above changed the caller's own objects, and this list holds
			// those same objects.
			var result = (updated ?? new List<T>()).ToList();

			if (updated != null && updated.Any() && existing != null && existing.Any())
			{
				// Stored values missing from the incoming set are kept, and an empty incoming
				// value deletes its id. Example: existing A="x", B="y" and updated B="", C="z"
				// give C="z", A="x". An empty incoming value whose id is not stored stays in the
				// result.
				foreach (var value in existing)
				{
					var newValue = updated.FirstOrDefault(x => x.CustomFieldId == value.CustomFieldId);
					if (newValue == null)
					{
						result.Add(value);
					}
					else if (string.IsNullOrEmpty(newValue.Value))
					{
						result.Remove(newValue);
					}
				}
			}

			return result;
		}

		public static string GetIdentificationValue(this Item item, string itemIdentification)
		{
			var isCustomIdField = !string.IsNullOrEmpty(itemIdentification) && itemIdentification.StartsWith("CustomField");
			if (!isCustomIdField || item?.CustomFieldValues?.Any() != true)
			{
				return string.Empty;
			}

			// "CustomField2" looks up CustomFieldId "2"; no match or a null value gives an empty
			// string.
			var cfId = itemIdentification.Replace("CustomField", string.Empty).Trim();
			return item.CustomFieldValues.Where(x => x.CustomFieldId == cfId)
				.FirstOrDefault()?.Value ?? string.Empty;
		}
	}
}
