/*
 * Offers a fixed list of 14 languages and selects one at start from the thread's UI culture,
 * falling back to en-US. Setting CurrentLanguageIndex stores the selection, posts a culture update
 * and a MainViewModel refresh to the bootstrapper dispatcher, and raises the change.
 * Bootstrapper.BootstrapperDispatcher must be set before construction, because the constructor
 * already sets the index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using Eldatix.CD.Installer.Bootstrapper.Helpers;
using Eldatix.CD.Installer.Bootstrapper.ViewModels;

namespace Eldatix.CD.Installer.Bootstrapper
{
    public class LanguageViewModel : ViewModelBase
    {
        private readonly MainViewModel _mainViewModel;

        private readonly ObservableCollection<Language> _languages;

        public ObservableCollection<Language> Languages
        {
            get { return _languages; }
        }

        private Language _selectedLanguage;

        /// <summary>
        /// Each pair is (display name, culture code), and the constructor swaps them into
        /// Language(code, name); list order fixes each language's index.
        /// </summary>
        private readonly List<Tuple<string,string>> _languageSource = new List<Tuple<string, string>>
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
            new Tuple<string, string>("한국의", "ko-KR")
        };

       
        public LanguageViewModel(MainViewModel mainViewModel)
        {
            _languages = new ObservableCollection<Language>(_languageSource.Select(x => new Language(x.Item2, x.Item1)));
            _mainViewModel = mainViewModel;

            PresetLanguage();
        }

        private void PresetLanguage()
        {
            string languageCode = GetSelectedLanguageCode();
            // Records the chosen code before setting the index, which then triggers the culture
            // update.
            CultureResources.SelectedLanguageCode = languageCode;
            
            Language model = GetLanguageModel(languageCode);
            SetLanguageIndex(model);
        }

        public void UpdateLanguage(string languageCode)
        {
            Language model = GetLanguageModel(languageCode);
            // An unknown or null code leaves the current selection unchanged.
            if (model == null)
            {
                return;
            }

            SetLanguageIndex(model);
        }

        private void SetLanguageIndex(Language language)
        {
            if (language != null)
            {
                // IndexOf finds the item because the model came from this same collection.
                CurrentLanguageIndex = Languages.IndexOf(language);
            }
        }
        
        private Language GetLanguageModel(string languageCode)
        {
            Language foundLanguage = null;
            if (languageCode != null)
            {
                foundLanguage = Languages.FirstOrDefault(x => x.Code == languageCode);
            }

            return foundLanguage;
        }

        /// <summary>
        /// True when any listed language has exactly this code.
        /// </summary>
        private bool IsLanguageSupported(string languageCode)
        {
            return _languages.Any(x => x.Code == languageCode);
        }

        private int _currentLanguageIndex;
        public int CurrentLanguageIndex
        {
            get
            {
                return _currentLanguageIndex;
            }
            // Any value outside 0 to 13 throws from the indexer. The culture update only runs
            // later on the dispatcher, so the change notification is raised before the new culture
            // is applied, and setting the same index again still triggers a full update.
            set
            {
                _currentLanguageIndex = value;
                _selectedLanguage = Languages[value];
                InvokeOnUIThread(() =>{
                                         CultureResources.UpdateCulture(new CultureInfo(_selectedLanguage.Code));
                                         _mainViewModel.UpdateLocalizedElements();
                                     });

                RaisePropertyChanged("CurrentLanguageIndex");
            }
        }

        protected string GetSelectedLanguageCode()
        {
            // Matching is exact on the culture name, so "de-AT" falls back to "en-US" rather than
            // "de-DE".
            string currentLanguageCode = Thread.CurrentThread.CurrentUICulture.Name;
            if (!Languages.Any(l => l.Code == currentLanguageCode))
            {
                return "en-US";
            }

            return Languages.First(l => l.Code == currentLanguageCode).Code;
        }

        /// <summary>
        /// BeginInvoke queues the action and returns at once; it only runs while that dispatcher is
        /// pumping messages.
        /// </summary>
        protected void InvokeOnUIThread(Action action)
        {
            Bootstrapper.BootstrapperDispatcher.BeginInvoke(action);
        }
    }
}
