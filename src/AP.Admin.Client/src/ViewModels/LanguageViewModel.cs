/*
 * Language picker that takes its starting language from the deployment environment rather than the
 * OS culture. Each index change switches the UI culture, publishes CultureChanged with the
 * language code, and saves that code to Installer.state in the state-files folder.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.PubSubEvents;
using Eldatix.AP.Presentation.Help;
using Eldatix.CD.Admin.Client.Events;
using Eldatix.CD.Admin.Client.Helpers;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Deployment.Metadata.Entities;
using Eldatix.CD.Deployment.Metadata.Repositories;

namespace Eldatix.CD.Admin.Client.ViewModels
{
    /// <summary>
    /// VM for LanguageView.xaml view
    /// </summary>
    [Export]
    public class LanguageViewModel : LanguageViewModelBase
    {
        private int _currentLanguageIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="helpProvider">The help provider.</param>
        [ImportingConstructor]
        public LanguageViewModel(IEventAggregator eventAggregator, IHelpProvider helpProvider)
            : base(eventAggregator, helpProvider)
        {
        }
        
        /// <summary>
        /// The base constructor calls this through PresetLanguage, before this class's constructor
        /// body runs. A null or unlisted code leaves the index at 0 with no culture change.
        /// </summary>
        protected override string GetSelectedLanguageCode()
        {
            return DeploymentEnvironment.Language;
        }
        
        private void PersistLanguageSelection(string languageCode)
        {
            var installerSettingsFile = Path.Combine(DeploymentEnvironment.PathToStateFiles, "Installer.state");

            // The nested object initializer sets Language on the Instance the repository already
            // holds. It does not create a new settings object. Save then writes it.
            var installerSettings = new JsonRepositorySingle<InstallerSettings>(installerSettingsFile)
            {
                Instance =
                {
                    Language = languageCode
                }
            };

            installerSettings.Save();
        }

        public override int CurrentLanguageIndex
        {
            get { return _currentLanguageIndex; }
            set
            {
                _currentLanguageIndex = value;
                // value must index Languages (0 to 13). The base constructor presets the index
                // through this override, so a matched language is published and saved during
                // construction.
                var selectedLanguage = Languages[value];
                InvokeOnUIThread(() =>
                {
                    CultureResources.UpdateCulture(new CultureInfo(selectedLanguage.Code));
                    EventAggregator.GetEvent<CultureChanged>().Publish(selectedLanguage.Code);
                });
                PersistLanguageSelection(selectedLanguage.Code);
                OnPropertyChanged(() => CurrentLanguageIndex);
            }
        }
    }
}
