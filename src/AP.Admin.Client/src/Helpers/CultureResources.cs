/*
 * Switches the UI language at run time and looks up localized strings. UpdateCulture records the
 * code, sets both cultures of the calling thread and then refreshes the WPF data provider
 * registered as the "StringsResx" resource, so bindings re-read their strings in the new culture;
 * that resource must exist for the refresh to work.
 */
using Eldatix.CD.Admin.Client.Localization;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Eldatix.CD.Admin.Client.Helpers
{
    public class CultureResources
    {
        private static ObjectDataProvider localizedStringsProvider;

        public LocalizedStrings GetLocalizedResourceInstance()
        {
            return new LocalizedStrings();
        }

        public static ObjectDataProvider LocalizedStringsProvider
        {
            get
            {
                // A null lookup is not kept as a result, so the resource is searched again on the
                // next access.
                if(localizedStringsProvider == null)
                {
                    localizedStringsProvider = Application.Current.TryFindResource("StringsResx") as ObjectDataProvider;
                }
                return localizedStringsProvider;
            }
        }

        public static string SelectedLanguageCode
        {
            get;
            set;
        }

        public static void UpdateCulture(CultureInfo ci)
        {
            SelectedLanguageCode = ci.Name;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            LocalizedStringsProvider.Refresh();
        }

        public static string GetTranslatedString(string key)
        {
            // A new ResourceManager is built on each call; GetString uses the calling thread's
            // CurrentUICulture and returns null for an unknown key.
            var resource = new ResourceManager("Eldatix.CD.Admin.Client.Localization.LocalizedStrings", typeof(CultureResources).Assembly);
            return resource.GetString(key);
        }
    }
}
