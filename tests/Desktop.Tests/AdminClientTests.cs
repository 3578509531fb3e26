using System;
using System.Collections.Generic;
using Eldatix.AP.Presentation.Help;
using Eldatix.CD.Admin.Client.Events;
using Eldatix.CD.Admin.Client.Modules.Common;
using Eldatix.CD.Admin.Client.Navigation;
using Eldatix.CD.Admin.Client.Services;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Desktop.Tests
{
    // The admin client's page view models (restore, logging, maintenance, language) translate their texts through
    // CultureResources, whose PresentationFramework field Mono cannot load; they are left to Windows.
    public class AdminClientTests
    {
        [Fact]
        public void Selecting_a_catalog_navigates_the_root_region_to_its_view_and_is_refused_while_busy()
        {
            var regionManager = new FakeRegionManager();
            // Each view model gets its own aggregator. Only the region manager is shared, and it
            // records the navigations.
            var root = new EntityBase(regionManager, new EventAggregator(), new FakeHelpProvider());
            var logging = new Catalog(regionManager, new EventAggregator(), new FakeHelpProvider()) { ViewName = "LoggingView" };

            // Executing the command with a catalog selects it and navigates RootRegion to its
            // ViewName.
            root.SelectedCommand.Execute(logging);

            Assert.True(logging.IsSelected);
            Assert.Equal(new[] { "RootRegion -> LoggingView" }, regionManager.Navigations);

            var requeried = 0;
            // The handler is attached after the first execution, so it counts only what setting
            // IsBusy raises.
            root.SelectedCommand.CanExecuteChanged += (s, e) => requeried++;
            root.IsBusy = true;
            Assert.False(root.SelectedCommand.CanExecute(logging));
            // Setting IsBusy raises CanExecuteChanged exactly once.
            Assert.Equal(1, requeried);
        }

        [Fact]
        public void Progress_notifications_are_published_and_an_error_finishes_the_operation_as_failed()
        {
            var aggregator = new EventAggregator();
            var seen = new List<string>();
            aggregator.GetEvent<OperationStarted>().Subscribe(m => seen.Add("started " + m.StepMessage + " " + m.TotalSteps));
            aggregator.GetEvent<OperationProgress>().Subscribe(m => seen.Add("progress " + m.StepMessage + " " + m.CurrentStep));
            aggregator.GetEvent<OperationFinished>().Subscribe(m => seen.Add("finished " + m.StepMessage + " " + m.IsSuccess));
            var service = new OperationProgressNotificationService(aggregator);

            service.NotifyOperationStarted("a", 2);
            service.NotifyOperationProgress("b", 1);
            service.NotifyOperationFinished("c");
            // An error is published as OperationFinished with IsSuccess false; it has no event of
            // its own.
            service.NotifyOperationError("d");

            Assert.Equal(new[] { "started a 2", "progress b 1", "finished c True", "finished d False" }, seen);
        }

        [Fact]
        public void Port_range_is_handed_out_sorted_in_service_order_and_must_match_the_service_count()
        {
            var config = new PortRangeConfig();
            config.Add("A", 1);
            config.Add("B", 2);
            config.Add("C", 3);
            // The clone is taken before the update, so it keeps the old values.
            var clone = config.DeepClone();

            // The ports are sorted and handed out in the order the services were added: 8010 to A,
            // 8011 to B, 8012 to C. PortStartValue becomes the lowest one.
            config.UpdatePortRange(new[] { 8012, 8010, 8011 });

            Assert.Equal(new[] { 8010, 8011, 8012 }, new[] { config["A"], config["B"], config["C"] });
            Assert.Equal("8010", config.PortStartValue);
            Assert.Equal(1, clone["A"]);
            // An unknown service name gives -1 rather than throwing.
            Assert.Equal(-1, config["D"]);
            // Two ports for three services throws ArgumentException.
            Assert.Throws<ArgumentException>(() => config.UpdatePortRange(new[] { 1, 2 }));
        }

        /// <summary>
        /// Records each navigation as "region -&gt; source". Registering views does nothing.
        /// </summary>
        private class FakeRegionManager : IRegionManager
        {
            public List<string> Navigations { get; } = new List<string>();

            public IDictionary<string, IRegion> Regions { get; } = new Dictionary<string, IRegion>();

            public void RequestNavigate(string regionName, string source) => Navigations.Add(regionName + " -> " + source);

            public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;
        }

        private class FakeHelpProvider : IHelpProvider
        {
            public void SetCurrentHelpContext(IHelpContext helpContextContext)
            {
            }

            public IHelpContext GetCurrentHelpContext() => null;

            public Uri GetHelpFileUri() => null;

            public string GetHelpFolder(string moduleName) => null;
        }
    }
}
