using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.PubSubEvents;
using Eldatix.AP.Presentation.Help;

namespace Eldatix.CD.Admin.Client.ViewModels
{
    /// <summary>
    /// VM for AdveonNotInstalled.xaml view
    /// </summary>
    [Export]
    public class AdveonNotInstalledViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdveonNotInstalledViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="languageViewModelBase"></param>
        /// <param name="helpProvider">The help provider.</param>
        [ImportingConstructor]
        public AdveonNotInstalledViewModel(IEventAggregator eventAggregator, LanguageViewModelBase languageViewModelBase, IHelpProvider helpProvider)
            : base(eventAggregator, helpProvider)
        {
            // MEF resolves this import to the LanguageViewModelBase export, not LanguageViewModel.
            // Picking a language on this screen therefore changes the UI culture only, without
            // saving it or publishing CultureChanged.
            LanguageData = languageViewModelBase;
        }

        public LanguageViewModelBase LanguageData { get; }
    }

}
