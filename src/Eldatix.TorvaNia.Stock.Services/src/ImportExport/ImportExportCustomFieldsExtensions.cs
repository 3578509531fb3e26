/*
 * Converts imported custom field cells into value objects and detects custom field columns in an
 * import. ToValues keeps only keys found in the supplied field definitions. Dates become a UTC
 * string in the given time zone, and list entries are changed from item name to item id. False
 * booleans and empty values are left out, so they produce no value object.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
	public static class ImportExportCustomFieldsExtensions
	{
		public const string CustomFieldsPropertyPrefix = "CustomFields[\"";

		public static ICollection<T> ToValues<T>(this Dictionary<string, object> dictionary, IReadOnlyDictionary<string, CustomFieldView> customFields, TimeZoneInfoView timeZone) where T : CustomFieldValue, new()
		{
			var values = new List<T>();

			foreach (var item in dictionary)
			{
				if (!customFields.TryGetValue(item.Key, out var customField))
				{
					//Ignore custom fields not available for current user or customer
					continue;
				}

				// Only a value that is already a DateTime is converted through the time zone. Any
				// other value of a Date field is kept as its plain string form.
				var value = (customField.Type == CustomFieldType.Date && item.Value is System.DateTime asDateTime) ? GetDateTimeValue(asDateTime, timeZone) : System.Convert.ToString(item.Value);
				if (customField.Type == CustomFieldType.Boolean && value == bool.FalseString)
				{
					continue;
				}

				if (!string.IsNullOrEmpty(value))
				{
					if (customField.Type == CustomFieldType.List)
					{
						// The name match is ordinal and case-sensitive. If no item matches, the
						// raw name is stored unchanged.
						var listItemId = customField.ListItems.FirstOrDefault(x => string.Equals(x.Name, value))?.Id;
						if (listItemId != null)
						{
							value = listItemId;
						}
					}

					values.Add(new T { CustomFieldId = item.Key, Value = value });
				}
			}

			return values;
		}

		private static string GetDateTimeValue(System.DateTime dateTime, TimeZoneInfoView timeZone)
		{
			// Seconds are dropped and the offset is zero. The "u" pattern "yyyy-MM-dd HH:mm:ssZ"
			// becomes "yyyy-MM-ddTHH:mm:ssZ" once the space is replaced.
			return new System.DateTimeOffset(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0, System.TimeSpan.Zero)
				.GetUtcDateTime(timeZone.Id, timeZone.SupportDaylightSaving).ToString("u").Replace(" ", "T");
		}

		public static bool ContainsCustomFieldsProperty(this string[] importedProperties)
		{
			return importedProperties.Any(x => x.StartsWith(CustomFieldsPropertyPrefix));
		}
	}
}
