using System.Globalization;
using System.Resources;

namespace Eldatix.TorvaNia.Settings.Crosscutting
{
    /// <summary>
    /// Validation message keys of the settings services; the texts come from the
    /// ResourceSettingsValidation resources (the callers pass only the key names on).
    /// </summary>
    public class ResourceSettingsValidation
    {
        private static readonly ResourceManager ResourceManager = new ResourceManager(typeof(ResourceSettingsValidation));

        public static CultureInfo Culture { get; set; }

        public static string CurrencyWithTheSameNameAlreadyExists => ResourceManager.GetString(nameof(CurrencyWithTheSameNameAlreadyExists), Culture);
        public static string DaylightAdjustNotAllowed => ResourceManager.GetString(nameof(DaylightAdjustNotAllowed), Culture);
        public static string ExistingNameGridNameCombination => ResourceManager.GetString(nameof(ExistingNameGridNameCombination), Culture);
        public static string InvalidNewsFeedAddress => ResourceManager.GetString(nameof(InvalidNewsFeedAddress), Culture);
        public static string MissingGridName => ResourceManager.GetString(nameof(MissingGridName), Culture);
        public static string MissingName => ResourceManager.GetString(nameof(MissingName), Culture);
        public static string NewsFeedDataFormatIsInvalid => ResourceManager.GetString(nameof(NewsFeedDataFormatIsInvalid), Culture);
        public static string NewsFeedNotAvailable => ResourceManager.GetString(nameof(NewsFeedNotAvailable), Culture);
        public static string TimeZoneIsInvalid => ResourceManager.GetString(nameof(TimeZoneIsInvalid), Culture);
    }
}
