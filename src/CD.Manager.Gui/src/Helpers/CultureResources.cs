/*
 * Switches the application's language at runtime: UpdateCulture sets the calling thread's culture,
 * refreshes the localized-strings data provider that XAML bindings use, and then raises the static
 * OnCultureChange event. The provider is looked up lazily in the application resources and cached
 * once it has been found. Callers must pass a non-null culture, because its name is read first.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Eldatix.CD.Manager.Gui.Helpers
{
    public class CultureResources
    {
        public delegate void UpdateCultureChangeHandler(object sender);

        public Localization.LocalizedStrings GetLocalizedResourceInstance()
        {
            return new Localization.LocalizedStrings();
        }

        public static event UpdateCultureChangeHandler OnCultureChange;

        public static ObjectDataProvider LocalizedStringsProvider
        {
            get
            {
                if (_localizedStringsProvider == null)
                {
                    // A failed lookup leaves the field null, so the search is repeated on the next
                    // access.
                    _localizedStringsProvider = Application.Current.TryFindResource("StringsResx") as ObjectDataProvider;
                }

                return _localizedStringsProvider;
            }
        }

        public static string SelectedLanguageCode { get; set; }

        public static void UpdateCulture(CultureInfo ci)
        {
            SelectedLanguageCode = ci.Name;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            // refresh the language dictionary
            if (LocalizedStringsProvider != null)
            {
                LocalizedStringsProvider.Refresh();
            }

            // The event is raised through a single cached instance, so every subscriber receives
            // that same throwaway object as the sender.
            if (NonStaticDelegate == null)
            {
                NonStaticDelegate = new CultureResources().RaiseCultureChangeEvent;
            }

            NonStaticDelegate();
        }

        private static Action NonStaticDelegate;

        private void RaiseCultureChangeEvent()
        {
            if (OnCultureChange != null)
            {
                OnCultureChange(this);
            }
        }

        private static ObjectDataProvider _localizedStringsProvider;
    }
}
