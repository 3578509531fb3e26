/*
 * Reads typed values by key out of objects that are string-keyed dictionaries, such as nested
 * key/value data. Every reader first casts the object to IDictionary<string, object>. It returns
 * null when the cast fails or the key is absent, so calls can be chained (AsObject, then AsString)
 * down a nested structure without null checks in between. Scalar readers turn the stored value
 * into text and parse it, giving null for text that doesn't parse. Collection readers map nested
 * lists into TranslationProxy, CustomFieldListItemView or ItemCustomFieldValueProxy arrays, and
 * AsCategoryPath walks Parent links into one text path.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Returns null when the object isn't a string-keyed dictionary, when the key is missing,
        /// or when the stored value is null. Otherwise it returns the value's own ToString, which
        /// follows the current culture unless the flag below applies.
        /// </summary>
        public static string AsString(this object @object, string key, bool isoFormatWhenFormattable = false)
        {
            var dictionary = @object as IDictionary<string, object>;

            if (dictionary == null || dictionary.ContainsKey(key) == false)
            {
                return null;
            }

            var value = dictionary[key];
            // With the flag set, any IFormattable value is written in invariant culture, and date
            // values with the "o" format, so they come out as round-trip ISO 8601 text whatever the
            // current culture.
            if (isoFormatWhenFormattable)
            {
                if (value is IFormattable formattableValue)
                {
                    var format = value is DateTime || value is DateTimeOffset ? "o" : null;
                    return formattableValue.ToString(format, CultureInfo.InvariantCulture);
                }
            }

            // A null value is never IFormattable, so with or without the flag it ends up here.
            if (value == null)
            {
                return null;
            }

            return value.ToString();
        }

        /// <summary>
        /// Each list element must hold a nested "TranslationEntry" dictionary that carries
        /// CultureCode and Translation. An element without that entry still yields a
        /// TranslationProxy, with both properties null, because AsObject and AsString pass null
        /// through. A missing key or a value that isn't IEnumerable&lt;object&gt; gives null rather
        /// than an empty collection.
        /// </summary>
        public static IReadOnlyCollection<TranslationProxy> AsTranslationsFromTranslationEntries(this object @object, string key)
        {
            var items = @object.AsObject(key) as IEnumerable<object>;
            if (items == null)
            {
                return null;
            }

            var translations = items.Select(item => new TranslationProxy
            {
                CultureCode = item.AsObject("TranslationEntry").AsString("CultureCode"),
                Translation = item.AsObject("TranslationEntry").AsString("Translation")
            }).ToArray();

            return translations;
        }

        /// <summary>
        /// Same shape as AsTranslationsFromTranslationEntries, except the CultureCode and
        /// Translation keys sit directly on each list element instead of under a nested entry.
        /// </summary>
        public static IReadOnlyCollection<TranslationProxy> AsTranslationsFromTranslationUnits(this object @object, string key)
        {
            var items = @object.AsObject(key) as IEnumerable<object>;
            if (items == null)
            {
                return null;
            }

            var translations = items.Select(item => new TranslationProxy
            {
                CultureCode = item.AsString("CultureCode"),
                Translation = item.AsString("Translation")
            }).ToArray();

            return translations;
        }

        /// <summary>
        /// Collects Name from the category under the key, then from each Parent in turn, starting
        /// at that category and ending at the top. For example, {Name:"Screws",
        /// Parent:{Name:"Hardware"}} gives "Screws - Hardware". A missing key gives null, not an
        /// empty string, and a level without Name adds an empty segment.
        /// </summary>
        public static string AsCategoryPath(this object @object, string key)
        {
            var categoryPath = new List<string>();
            var category = @object.AsObject(key);

            while (category != null)
            {
                categoryPath.Add(category.AsString("Name"));
                category = category.AsObject("Parent");
            }

            if (!categoryPath.Any())
            {
                return null;
            }

            return String.Join(" - ", categoryPath);
        }

        /// <summary>
        /// This is the base lookup the other helpers chain through. It returns the stored value as
        /// it is, which may itself be null.
        /// </summary>
        public static object AsObject(this object @object, string key)
        {
            var dictionary = @object as IDictionary<string, object>;

            if (dictionary == null || dictionary.ContainsKey(key) == false)
            {
                return null;
            }

            return dictionary[key];
        }

        /// <summary>
        /// Also returns null when the value exists but isn't IEnumerable&lt;object&gt;. For
        /// example, an int[] doesn't convert, because covariance doesn't apply to value types, and
        /// neither does a string.
        /// </summary>
        public static IEnumerable<object> AsEnumerable(this object @object, string key)
        {
            var dictionary = @object as IDictionary<string, object>;

            if (dictionary == null || dictionary.ContainsKey(key) == false)
            {
                return null;
            }

            return dictionary[key] as IEnumerable<object>;
        }

        /// <summary>
        /// Both the value's ToString and decimal.TryParse use the current culture. A null value or
        /// text that doesn't parse gives null, not zero.
        /// </summary>
        public static decimal? AsDecimal(this object @object, string key)
        {
            var dictionary = @object as IDictionary<string, object>;

            if (dictionary == null || dictionary.ContainsKey(key) == false)
            {
                return null;
            }

            decimal value;
            if (decimal.TryParse(dictionary[key]?.ToString(), out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Because int.TryParse is used, text such as "3.5" and numbers outside the int range give
        /// null rather than a truncated or clamped value.
        /// </summary>
        public static int? AsInt(this object @object, string key)
        {
            var dictionary = @object as IDictionary<string, object>;

            if (dictionary == null || dictionary.ContainsKey(key) == false)
            {
                return null;
            }

            int value;
            if (int.TryParse(dictionary[key]?.ToString(), out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// bool.TryParse accepts "true" and "false" in any letter case. Numeric values such as 1 or
        /// 0 give null.
        /// </summary>
        public static bool? AsBool(this object @object, string key)
        {
            var dictionary = @object as IDictionary<string, object>;

            if (dictionary == null || dictionary.ContainsKey(key) == false)
            {
                return null;
            }

            bool value;
            if (bool.TryParse(dictionary[key]?.ToString(), out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Accepts a stored DateTimeOffset, a DateTime or a parseable string; anything else gives
        /// null. A DateTime is converted by its Kind: Utc gets offset zero, and Local or
        /// Unspecified gets the machine's local offset. The result is moved to UTC, so a value at
        /// +02:00 comes back at +00:00 with the clock two hours earlier.
        /// </summary>
        public static DateTimeOffset? AsDateTimeOffset(this object @object, string key)
        {
            var dictionary = @object as IDictionary<string, object>;

            if (dictionary == null || dictionary.ContainsKey(key) == false)
            {
                return null;
            }

            var value = dictionary[key] is DateTimeOffset ? (DateTimeOffset?)dictionary[key] :
                dictionary[key] is DateTime ? (DateTimeOffset?)(DateTime)dictionary[key] :
                dictionary[key] is string ? (DateTimeOffset.TryParse(dictionary[key].ToString(), out DateTimeOffset result) ? result : (DateTimeOffset?)null) :
                null;

            return value?.ToUniversalTime();
        }

        /// <summary>
        /// Unlike the other readers, this one takes the list itself rather than a key. Elements
        /// that aren't string-keyed dictionaries are skipped. Each dictionary element must contain
        /// non-null "Id" and "Name" entries, because the indexer and ToString are called on them
        /// directly.
        /// </summary>
        public static CustomFieldListItemView[] AsCustomFieldListItems(this IEnumerable<object> listItems)
        {
            if (listItems == null)
            {
                return null;
            }

            var items = new List<CustomFieldListItemView>();
            foreach (var listItem in listItems)
            {
                var item = listItem as IDictionary<string, object>;
                if (item != null)
                {
                    items.Add(new CustomFieldListItemView
                    {
                        Id = item["Id"].ToString(),
                        Name = item["Name"].ToString()
                    });
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Value is read with the ISO flag, so dates and numbers come out as culture-independent
        /// text while the other fields use plain ToString.
        /// </summary>
        public static IReadOnlyCollection<ItemCustomFieldValueProxy> AsCustomFieldValues(this object @object, string key)
        {
            var items = @object.AsObject(key) as IEnumerable<object>;
            if (items == null)
            {
                return null;
            }

            return items.Select(item => new ItemCustomFieldValueProxy
            {
                Id = item.AsString("Id"),
                Name = item.AsString("Name"),
                CustomFieldId = item.AsString("CustomFieldId"),
                ItemId = item.AsString("ItemId"),
                Value = item.AsString("Value", isoFormatWhenFormattable: true)
            }).ToArray();
        }

        /// <summary>
        /// Enum.TryParse matches member names case-sensitively and also accepts numeric text. A
        /// number that isn't defined in T still parses, so "7" yields (T)7. A null value or an
        /// unmatched name gives null.
        /// </summary>
        public static T? AsEnum<T>(this object @object, string key)
            where T: struct
        {
            var dictionary = @object as IDictionary<string, object>;

            if (dictionary == null || dictionary.ContainsKey(key) == false)
            {
                return null;
            }

            if(Enum.TryParse(dictionary[key]?.ToString(), out T result))
            {
                return result;
            }

            return null;
        }
    }
}
