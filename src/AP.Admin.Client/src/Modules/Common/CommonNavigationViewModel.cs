/*
 * Builds the navigation entries for the common section and keeps their titles in the current
 * language. The constructor always adds the Logging entry with Id 1. It adds the Maintenance entry
 * with Id 3 only when the server is installed. Each entry shares this model's SelectedCommand and
 * has this model as Parent. When a CultureChanged event arrives, RefreshStrings finds the entries
 * by these Ids and translates their titles again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Eldatix.AP.Presentation.Help;
using Eldatix.CD.Admin.Client.Events;
using Eldatix.CD.Admin.Client.Helpers;
using Eldatix.CD.Admin.Client.Navigation;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;

namespace Eldatix.CD.Admin.Client.Modules.Common
{
    [Export]
    public class CommonNavigationViewModel : EntityBase
    {
        [ImportingConstructor]
        public CommonNavigationViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IHelpProvider helpProvider)
            : base(regionManager, eventAggregator, helpProvider)
        {
            eventAggregator.GetEvent<CultureChanged>().Subscribe(RefreshStrings);
            Title = CultureResources.GetTranslatedString("Menu_Common");
            Categories = new ObservableCollection<EntityBase>
                {
                    new Catalog(regionManager, eventAggregator, helpProvider)
                    {
                        SelectedCommand = SelectedCommand,
                        Id = 1,
                        ViewName = typeof (LoggingView).Name,
                        Parent = this,
                        Title = CultureResources.GetTranslatedString("Menu_Logging"),
                        AutomationId = "Logging"
                    }
                };

            // Maintenance exists only on machines with the server installed, so any code looking
            // up Id 3 must allow for it to be missing.
            if (AdveonInstallInfoHelper.IsServerInstalled())
            {
                Categories.Add(new Catalog(regionManager, eventAggregator, helpProvider)
                    {
                        SelectedCommand = SelectedCommand,
                        Id = 3,
                        ViewName = typeof(MaintenanceView).Name,
                        Parent = this,
                        Title = CultureResources.GetTranslatedString("Menu_Maintenance"),
                        AutomationId = "Maintenance"
                    });
            }
        }
        
        private void RefreshStrings(string currentCulture)
        {
            // The title updates are marshalled to the UI thread through InvokeOnUIThread.
            InvokeOnUIThread(() =>
                {
                    Title = CultureResources.GetTranslatedString("Menu_Common");
                    Root.Title = CultureResources.GetTranslatedString("Menu_Common");
                    // First can rely on Id 1 because the constructor always adds Logging. Id 3
                    // needs FirstOrDefault and the null check because Maintenance may be absent.
                    Categories.ToList().First(x => x.Id == 1).Title = CultureResources.GetTranslatedString("Menu_Logging");
                    var maintenance = Categories.ToList().FirstOrDefault(x => x.Id == 3);
                    if (maintenance != null)
                    {
                        maintenance.Title = CultureResources.GetTranslatedString("Menu_Maintenance");
                    }
                });
        }
        }
}
