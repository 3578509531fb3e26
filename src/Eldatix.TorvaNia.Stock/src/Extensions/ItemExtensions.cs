/*
 * Reads an item's description for a culture code, falling back to the "Default" entry, and
 * classifies an item source by its numeric value.
 */
using Eldatix.TorvaNia.Domain.Model;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Extensions
{
	public static class ItemExtensions
	{
		public static string GetDefaultDescription(this Item item)
		{
			return item.GetDescription("Default");
		}

		public static string GetCurrentCultureDescriptionOrDefault(this Item item)
		{
			return item.GetDescription(Thread.CurrentPrincipal.GetLocale()) ?? item.GetDefaultDescription();
		}

		public static string GetLanguageDescriptionOrDefault(this Item item, string language)
		{
			return item.GetDescription(language) ?? item.GetDefaultDescription();
		}

		public static bool IsExternalSource(this ItemSource? itemSource)
		{
			// A null source becomes a null int, and a lifted comparison with null is false, so
			// null is not external.
			var source = (int?) itemSource;
			const int min = 3;
			return source >= min;
		}

		private static string GetDescription(this Item item, string cultureCode)
		{
			// Takes the first exact culture match; null when the item, its translations or a match
			// is missing.
			return item?.Translations?
				.FirstOrDefault(t => t.TranslationEntry.CultureCode == cultureCode)?.TranslationEntry.Translation;
		}
	}
}
