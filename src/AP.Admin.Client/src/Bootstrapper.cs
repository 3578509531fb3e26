/*
 * Prism MEF bootstrapper that builds the composition container from this assembly, chooses the
 * shell window and shows it. CreateShell returns the not-installed window when the install root is
 * empty and MainWindow otherwise. Prism calls InitializeShell after the shell exists; it makes the
 * shell the application's main window, shows it and logs the start.
 */
namespace Eldatix.CD.Admin.Client
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;

    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.MefExtensions;
    using Microsoft.Practices.Prism.Regions;

    using Eldatix.CD.Admin.Client.Logging;
    using Eldatix.CD.Deployment.Metadata;

    using System.Windows;
    using System.Windows.Controls;

    internal class Bootstrapper : MefBootstrapper
    {
        protected override DependencyObject CreateShell()
        {
            // Registers the container as its own export, so parts can import the
            // CompositionContainer itself.
            AttributedModelServices.ComposeExportedValue(Container, Container);
            return string.IsNullOrEmpty(DeploymentEnvironment.InstallRoot)
                       ? Container.GetExportedValue<AdveonNotIInstalled>()
                       : Container.GetExportedValue<MainWindow>();
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();
            ShowShellWindow();
            AdminEventSource.Log.Starting("Admin Client started");
        }

        protected virtual void ShowShellWindow()
        {
            Application.Current.MainWindow = (Window)Shell;
            Application.Current.MainWindow.Show();
        }

        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();

            // Adds this assembly so that its [Export] types, such as the windows and
            // StackPanelRegionAdapter, can be resolved.
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Bootstrapper).Assembly));
        }

        protected override CompositionContainer CreateContainer()
        {
            // DisableSilentRejection makes a failed import throw with its cause instead of
            // silently dropping the part.
            return new CompositionContainer(AggregateCatalog, CompositionOptions.DisableSilentRejection);
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            // Create the catalog that contains the modules.
            return new ConfigurationModuleCatalog();
        }

        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = base.ConfigureRegionAdapterMappings();
            // StackPanels used as region hosts go through the exported adapter, which turns region
            // views into panel children.
            mappings.RegisterMapping(typeof(StackPanel), Container.GetExportedValue<StackPanelRegionAdapter>());
            return mappings;
        }
    }
}
