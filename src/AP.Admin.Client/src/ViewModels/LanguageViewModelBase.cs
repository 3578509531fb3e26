/*
 * Offers a fixed list of fourteen left-to-right UI languages and keeps a selected index that
 * drives the application culture. At construction, a virtual hook picks a culture code (by default
 * the current culture if listed, else en-US). The code is matched to a list entry, and the entry's
 * position is assigned to the virtual CurrentLanguageIndex. That assignment applies the culture
 * through CultureResources. Derived classes change the start-up source by overriding
 * GetSelectedLanguageCode and add side effects by overriding CurrentLanguageIndex.
 */
using Eldatix.AP.Presentation.Help;
using Eldatix.CD.Admin.Client.Helpers;
using Eldatix.CD.Admin.Client.Models;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Globalization;
using Microsoft.Practices.Prism.PubSubEvents;
using Eldatix.CD.Admin.Client.Events;
using System.Windows;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Deployment.Metadata.Repositories;
using System;
using System.Linq.Expressions;

namespace Eldatix.CD.Admin.Client.ViewModels
{
    /// <summary>
    /// VM for LanguageView.xaml view
    /// </summary>
    [Export]
    public class LanguageViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Built once in the constructor and never replaced. Positions in this list are what
        /// CurrentLanguageIndex stores.
        /// </summary>
        private readonly ObservableCollection<Language> _languages;
        private int _currentLanguageIndex;

        public ObservableCollection<Language> Languages
        {
            get
            {
                return _languages;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageViewModelBase"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="helpProvider">The help provider.</param>
        [ImportingConstructor]
        public LanguageViewModelBase(IEventAggregator eventAggregator, IHelpProvider helpProvider)
            : base(eventAggregator, helpProvider)
        {
            // Order matters: index 0 is en-US. Codes are matched by exact, case-sensitive string
            // comparison, so a culture such as de-AT is not treated as de-DE.
            _languages = new ObservableCollection<Language> 
            { 
                new Language 
                {
                    Name = "English (US)",
                    EnglishName = "American English",
                    Code = "en-US",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Deutsch",
                    EnglishName = "German",
                    Code = "de-DE",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Français",
                    EnglishName = "French",
                    Code = "fr-FR",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Svenska",
                    EnglishName = "Swedish",
                    Code = "sv-SE",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "中文",
                    EnglishName = "Chinese",
                    Code = "zh-CN",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "日本語",
                    EnglishName = "Japanese",
                    Code = "ja-JP",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Italiano",
                    EnglishName = "Italian",
                    Code = "it-IT",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Português",
                    EnglishName = "Portuguese",
                    Code = "pt-PT",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Español",
                    EnglishName = "Spanish",
                    Code = "es-ES",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Česky",
                    EnglishName = "Czech",
                    Code = "cs-CZ",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Русский",
                    EnglishName = "Russian",
                    Code = "ru-RU",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Polski",
                    EnglishName = "Polish",
                    Code = "pl-PL",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "Türk",
                    EnglishName = "Turkish",
                    Code = "tr-TR",
                    FlowDirection = FlowDirection.LeftToRight
                },
                new Language
                {
                    Name = "한국의",
                    EnglishName = "Korean",
                    Code = "ko-KR",
                    FlowDirection = FlowDirection.LeftToRight
                }
            };

            // Runs inside the constructor and calls virtual members. Any override of
            // GetSelectedLanguageCode or CurrentLanguageIndex executes before the derived class's
            // constructor body.
            PresetLanguage();
        }

        private void PresetLanguage()
        {
            string languageCode = GetSelectedLanguageCode();
            
            var selectedLanguage = GetLanguageModel(languageCode);

            PresetLanguageIndex(selectedLanguage);
        }
        
        /// <summary>
        /// IndexOf cannot return -1 here because the language came from this same list. For
        /// example, "fr-FR" resolves to index 2.
        /// </summary>
        private void PresetLanguageIndex(Language language)
        {
            if (language != null)
            {
                CurrentLanguageIndex = Languages.IndexOf(language);
            }
        }

        /// <summary>
        /// Returns null for a null code or a code with no list entry. The caller then skips setting
        /// the index.
        /// </summary>
        private Language GetLanguageModel(string languageCode)
        {
            Language language = null;

            if (languageCode != null)
            {
                language = Languages.FirstOrDefault(x => x.Code == languageCode);
            }

            return language;
        }

        /// <summary>
        /// With the current culture sv-SE, the result is "sv-SE". With pt-BR, which has no entry,
        /// the result falls back to "en-US". This means the base version always yields a listed
        /// code.
        /// </summary>
        protected virtual string GetSelectedLanguageCode()
        {
            string cultureCode = "en-US"; // the default language that is supported in all the cases.

            // CultureInfo.ToString returns the culture name, for example "de-DE", which is the
            // same form as Language.Code.
            string currentCulture = CultureInfo.CurrentCulture.ToString();

            if (IsLanguageSupported(currentCulture))
            {
                cultureCode = currentCulture;
            }

            return cultureCode;
        }
        
        /// <summary>
        /// Same exact comparison as GetLanguageModel, so anything accepted here will also be found
        /// there.
        /// </summary>
        private bool IsLanguageSupported(string languageCode)
        {
            return _languages.Any(x => x.Code == languageCode);
        }

        /// <summary>
        /// Virtual so derived classes can replace the whole setter. An override then uses its own
        /// backing field, and the base field is no longer set.
        /// </summary>
        public virtual int CurrentLanguageIndex
        {
            get { return _currentLanguageIndex; }
            set
            {
                _currentLanguageIndex = value;
                var selectedLanguage = Languages[value];
                // Only the culture switch is marshalled through InvokeOnUIThread. Storing the
                // index and raising PropertyChanged happen on the calling thread.
                InvokeOnUIThread(() =>
                {
                    CultureResources.UpdateCulture(new CultureInfo(selectedLanguage.Code));
                });
                // The property name is taken from the lambda expression, so renaming the property
                // keeps the notification in step.
                OnPropertyChanged(() => CurrentLanguageIndex);
            }
        }
    }
}
