using System;
using System.Globalization;
using System.Threading;

namespace Eldatix.CD.Installer.Bootstrapper.Helpers
{
    /// <summary>
    /// Switches the interface language of the calling thread and notifies listeners.
    /// </summary>
    public class CultureResources
    {
        public delegate void UpdateCultureChangeHandler(object sender);

        public static event UpdateCultureChangeHandler OnCultureChange;

        public static string SelectedLanguageCode { get; set; }

        public static void UpdateCulture(CultureInfo ci)
        {
            SelectedLanguageCode = ci.Name;
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;

            // A single lazily created instance serves as the sender of the static event.
            if (NonStaticDelegate == null)
            {
                NonStaticDelegate = new CultureResources().RaiseCultureChangeEvent;
            }

            NonStaticDelegate();
        }

        /// <summary>
        /// Applies the selected language again, on a thread that did not select it (for example
        /// the engine's callback thread). Nothing happens before a language is selected.
        /// </summary>
        public static void UpdateCulture()
        {
            if (SelectedLanguageCode != null)
            {
                UpdateCulture(new CultureInfo(SelectedLanguageCode));
            }
        }

        private static Action NonStaticDelegate;

        private void RaiseCultureChangeEvent()
        {
            OnCultureChange?.Invoke(this);
        }
    }
}
