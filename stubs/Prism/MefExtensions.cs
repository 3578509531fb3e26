// Stand-in for Prism 5 (Microsoft.Practices.Prism.MefExtensions), not the real library.
namespace Microsoft.Practices.Prism.MefExtensions
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Windows;
    using System.Windows.Controls;

    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;

    /// <summary>
    /// Start-up sequence: catalog, module catalog, container (with the region manager, event aggregator and
    /// region behavior factory exported into it), region adapters, shell, modules.
    /// </summary>
    public abstract class MefBootstrapper
    {
        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        public void Run()
        {
            AggregateCatalog = new AggregateCatalog();
            ConfigureAggregateCatalog();
            ModuleCatalog = CreateModuleCatalog();
            Container = CreateContainer();
            ConfigureContainer();
            var mappings = ConfigureRegionAdapterMappings();
            var regionManager = new RegionManager(Container, mappings);
            Container.ComposeExportedValue<IRegionManager>(regionManager);
            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, regionManager);
                InitializeShell();
            }

            ModuleCatalog.Initialize();
            (ModuleCatalog as ConfigurationModuleCatalog)?.InitializeModules();
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void ConfigureAggregateCatalog()
        {
        }

        protected virtual CompositionContainer CreateContainer()
        {
            return new CompositionContainer(AggregateCatalog);
        }

        protected virtual void ConfigureContainer()
        {
            Container.ComposeExportedValue<IEventAggregator>(new EventAggregator());
            Container.ComposeExportedValue<IRegionBehaviorFactory>(new RegionBehaviorFactory());
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ConfigurationModuleCatalog();
        }

        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            // Only ContentControl is mapped here. Prism's default mappings also cover Selector and
            // ItemsControl.
            var mappings = new RegionAdapterMappings();
            mappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter(Container.GetExportedValue<IRegionBehaviorFactory>()));
            return mappings;
        }
    }
}
