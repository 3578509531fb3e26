/*
 * Starts a web host for a startup type. First it runs a setup callback on a fresh context, so the
 * static Settings and ServicePointManager values are set before WebHostBuilder is built. The
 * default overload calls AddModule and AddLoggerFactory before the steps that depend on them,
 * because AddSettingsEnvironmentVariablesPrefix and AddExtensionsLogger throw without them.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Core.Extensions;

public static class Application
{
    public static void Run<TStartup>(bool settingsSearch = true) where TStartup: class
    {
        Run<TStartup>(applicationSetup =>
        {
            applicationSetup.AddModule<TStartup>()
                            .AddLoggerFactory()
                            .AddExtensionsLogger()
                            .SetupServicePointManager();
            // With settingsSearch false, Settings.DefaultSettingsPath keeps whatever value it
            // already had.
            if (settingsSearch)
                applicationSetup.AddDefaultSettingsPathSearch();
            applicationSetup.AddSettingsEnvironmentVariablesPrefix()
                            .AddSettingsReloadLogging();
        });
    }

    public static void Run<TStartup>(Action<ApplicationSetupExtensions.IContext> configureApplication) where TStartup: class
    {
        configureApplication(ApplicationSetupExtensions.Create());

        new WebHostBuilder()
               .ConfigureAppConfiguration((hostingContext, configuration)
                                              => configuration.SetupConfiguration(hostingContext.HostingEnvironment.EnvironmentName))
               .ConfigureLogging()
               .UseWebServer(ScalabilitySettings.Instance)
               .UseContentRoot(GetCurrentDirectory())
               .UseWebRoot(Path.Combine(GetCurrentDirectory(), "wwwroot"))
               .UseConfigurationUrls()
               .UseStartup<TStartup>()
               .Build()
               .Run();
    }

    public static string GetCurrentDirectory()
    {
        return Directory.GetCurrentDirectory();
    }
}
