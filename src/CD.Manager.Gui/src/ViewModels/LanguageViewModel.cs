/*
 * Holds the list of supported UI languages and the current choice. Selecting a language by index
 * switches the application culture and writes the code into the installer settings. The
 * constructor builds Language models from fixed name/code pairs, then selects the language
 * configured in the settings, or en-US when that code is not in the list. UpdateLanguage changes
 * the selection from a code and ignores codes it doesn't know. The progress page hides the
 * language settings through IsLanguageSettingsVisible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Gui.Helpers;
using Eldatix.CD.Manager.Gui.Models;

namespace Eldatix.CD.Manager.Gui.ViewModels
{
    [Export]
    public class LanguageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each pair is display name first and culture code second; the order of the list fixes the
        /// indexes used by CurrentLanguageIndex.
        /// </summary>
        private readonly List<Tuple<string, string>> _languageSource = new List<Tuple<string, string>>
        {
            new Tuple<string, string>("English (United States)", "en-US"),
            new Tuple<string, string>("Deutsch", "de-DE"),
            new Tuple<string, string>("中华的", "zh-CN"),
            new Tuple<string, string>("Svenska", "sv-SE"),
            new Tuple<string, string>("Français", "fr-FR"),
            new Tuple<string, string>("日本語", "ja-JP"),
            new Tuple<string, string>("Italiano", "it-IT"),
            new Tuple<string, string>("Português", "pt-PT"),
            new Tuple<string, string>("Español", "es-ES"),
            new Tuple<string, string>("Česky", "cs-CZ"),
            new Tuple<string, string>("Русский", "ru-RU"),
            new Tuple<string, string>("Polski", "pl-PL"),
            new Tuple<string, string>("Türk", "tr-TR"),
            new Tuple<string, string>("한국의", "ko-KR"),
            new Tuple<string, string>("English (United Kingdom)", "en-GB")
        };

        private readonly ObservableCollection<Language> _languages;
        protected readonly GlobalConfiguration GlobalConfiguration;
        private Language _selectedLanguage;
        private int _currentLanguageIndex;
        private bool _isLanguageSettingsVisible = true;

        public ObservableCollection<Language> Languages
        {
            get
            {
                return _languages;
            }
        }

        [ImportingConstructor]
        public LanguageViewModel(GlobalConfiguration globalConfiguration)
        {
            GlobalConfiguration = globalConfiguration;

            // Language takes the code first and then the name, the reverse of the tuple order.
            _languages = new ObservableCollection<Language>(_languageSource.Select(x => new Language(x.Item2, x.Item1)));

            // Presetting goes through the CurrentLanguageIndex setter, so constructing the view
            // model already applies the culture and writes the code back to the configuration.
            PresetLanguage();
        }

        private void PresetLanguage()
        {
            var languageCode = GetSelectedLanguageCode();
            var language = GetLanguageModel(languageCode);
            SetLanguageIndex(language);
        }

        public void UpdateLanguage(string languageCode)
        {
            Language language = GetLanguageModel(languageCode);
            if (language == null)
                return;

            SetLanguageIndex(language);
        }

        private void SetLanguageIndex(Language language)
        {
            // A null language leaves the index unchanged. Callers pass instances taken from
            // Languages itself, so IndexOf finds them.
            if (language != null)
                CurrentLanguageIndex = Languages.IndexOf(language);
        }

        private Language GetLanguageModel(string languageCode)
        {
            Language language = null;
            if (languageCode != null)
            {
                // The match ignores case, so "EN-us" finds the en-US entry; a null or unknown code
                // gives null.
                language = Languages.FirstOrDefault(x => string.Equals(x.Code, languageCode, StringComparison.InvariantCultureIgnoreCase));
            }
            return language;
        }

        private bool IsLanguageSupported(string languageCode)
        {
            return _languages.Any(x => x.Code == languageCode);
        }

        public int CurrentLanguageIndex
        {
            get
            {
                return _currentLanguageIndex;
            }
            set
            {
                _currentLanguageIndex = value;
                // The value must be a valid index into Languages; otherwise the indexer throws
                // ArgumentOutOfRangeException before anything else changes.
                _selectedLanguage = Languages[value];

                // The culture switch and the settings write are sent to the UI thread, because
                // changing the culture updates localized resources that the UI is bound to.
                InvokeOnUIThread(() =>
                {
                    CultureResources.UpdateCulture(new CultureInfo(_selectedLanguage.Code));
                    GlobalConfiguration.InstallerSettings.Language = _selectedLanguage.Code;
                });
                OnPropertyChanged(() => CurrentLanguageIndex);
            }
        }

        public bool IsLanguageSettingsVisible
        {
            get { return _isLanguageSettingsVisible; }
            set
            {
                if (_isLanguageSettingsVisible == value)
                    return;

                _isLanguageSettingsVisible = value;
                OnPropertyChanged();
            }
        }

        protected string GetSelectedLanguageCode()
        {
            var currentLanguageCode = GlobalConfiguration.InstallerSettings.Language;

            // Unlike GetLanguageModel, this comparison is exact and case-sensitive, so "de-de" in
            // the settings falls back to "en-US". A missing setting falls back the same way.
            if(Languages.Any(l => l.Code == currentLanguageCode))
            {
                return Languages.First(l => l.Code == currentLanguageCode).Code;
            }

            return "en-US";
        }
    }
}
