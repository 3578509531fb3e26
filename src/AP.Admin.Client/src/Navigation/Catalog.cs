/*
 * Navigation entry that adds child entities, a view name and an automation id to EntityBase;
 * selecting a Catalog navigates the root region to its ViewName.
 */
namespace Eldatix.CD.Admin.Client.Navigation
{
    using System.Collections.Generic;

    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;

    using Eldatix.AP.Presentation.Help;

    public class Catalog : EntityBase
    {
        public Catalog(IRegionManager regionManager, IEventAggregator eventAggregator, IHelpProvider helpProvider)
            : base(regionManager, eventAggregator, helpProvider)
        {
        }

        public IEnumerable<EntityBase> SubEntity { get; set; }
        /// <summary>
        /// This property hides EntityBase.ViewName: reads through a Catalog reference, as in
        /// SelectedExecute, get this one, while reads through an EntityBase reference get the base
        /// one.
        /// </summary>
        public string ViewName { get; set; }
        public string AutomationId { get; set; }
    }
}
