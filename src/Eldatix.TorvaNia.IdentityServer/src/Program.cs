/*
 * Starts up to three independent web hosts (management, admin and shop floor), each built from its
 * own module settings, then waits until all of them shut down. A host is created only when its
 * settings section exists and its BaseUri is a well-formed absolute URI. Each builder writes its
 * settings into the matching startup class's static Settings before Build runs. Global logging and
 * connection settings are applied first, and a reload handler logs changed settings while the
 * hosts run. A startup failure is logged as fatal, every host is disposed, and the process waits
 * five seconds before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Eldatix.TorvaNia.IdentityServer.Configuration;
using Eldatix.TorvaNia.IdentityServer.Extensions;
using Serilog;
using Serilog.Sinks.ILogger;
using Settings = Eldatix.TorvaNia.Configuration.Settings;

namespace Eldatix.TorvaNia.IdentityServer;

public class Program
{
    public static async Task Main(string[] args)
    {
        // Runs before IdentityServerSettings.Instance is first read, so the environment variable
        // prefix and Log.Logger are in place by then.
        InitializeGlobals();

        Log.Logger.Information("Starting identity server...");

        Settings.Reloaded += OnSettingsReloaded;

        var hosts = new List<IHost>();

        try
        {
            // Management portal startup
            if (IdentityServerSettings.Instance.ManagementPortal != null)
            {
                // A missing, null or relative BaseUri skips this portal silently; only the
                // instance count below reflects it.
                if (Uri.IsWellFormedUriString(IdentityServerSettings.Instance.ManagementPortal.Connectivity?.BaseUri, UriKind.Absolute))
                {
                    // Build is called right after the builder sets ManagementStartup.Settings, so
                    // the startup reads this portal's settings.
                    hosts.Add(CreateManagementHostBuilder(args, IdentityServerSettings.Instance.ManagementPortal).Build());
                }
            }

            // Admin portal startup
            if (IdentityServerSettings.Instance.AdminPortal != null)
            {
                if (Uri.IsWellFormedUriString(IdentityServerSettings.Instance.AdminPortal.Connectivity?.BaseUri, UriKind.Absolute))
                {
                    hosts.Add(CreateAdministrationHostBuilder(args, IdentityServerSettings.Instance.AdminPortal).Build());
                }
            }

            // Shop floor interface startup
            if (IdentityServerSettings.Instance.ShopFloorInterface != null)
            {
                if (Uri.IsWellFormedUriString(IdentityServerSettings.Instance.ShopFloorInterface.Connectivity?.BaseUri, UriKind.Absolute))
                {
                    hosts.Add(CreateDailyUseHostBuilder(args, IdentityServerSettings.Instance.ShopFloorInterface).Build());
                }
            }

            // The count can be zero. Both WhenAll calls then complete at once, and Main moves
            // straight on to the shutdown delay.
            Log.Logger.Information("Found {Count} identity server instances.", hosts.Count);

            // Every host is started before any is awaited for shutdown. If one StartAsync throws,
            // the catch logs it and the finally disposes all hosts, including those already
            // running.
            await Task.WhenAll(hosts.Select(x => x.StartAsync()).ToArray());
            await Task.WhenAll(hosts.Select(x => x.WaitForShutdownAsync()).ToArray());
        }
        catch (Exception e)
        {
            Log.Logger.Fatal(e, "Identity server startup failed.");
        }
        finally
        {
            foreach (var host in hosts)
            {
                // Runs on success and on failure alike.
                host?.Dispose();
            }
        }

        Log.Logger.Information("Stoping identity server in 5 seconds...");

        // Unsubscribed only after every host is disposed, so reloads are logged for the whole time
        // the hosts run.
        Settings.Reloaded -= OnSettingsReloaded;

        await Task.Delay(TimeSpan.FromSeconds(5));
    }

    private static void OnSettingsReloaded(object sender, Settings.ReloadedEventArgs e)
    {
        // Every brace in the serialised JSON is doubled before logging, so {"A":1} becomes
        // {{"A":1}}. Ignoring reference loops prevents serialisation from throwing on cyclic
        // settings graphs.
        Log.Logger.Information("'{Setting}' reloaded with values: {Values}", sender?.GetType().Name, JsonConvert.SerializeObject(
            e.Settings,
            new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            }
        ).Replace("}", "}}").Replace("{", "{{"));
    }

    private static IHostBuilder CreateAdministrationHostBuilder(string[] args, IdentityServerModuleSettings settings)
    {
        AdministrationStartup.Settings = settings;

        // Content root is the directory of the executing assembly rather than the working
        // directory, and the web root is its "wwwroot" subfolder.
        return Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder
                    .UseHttpSys(settings)
                    .UseUrls(settings)
                    .ConfigureLogging("AdminPortalIdentity")
                    .UseContentRoot(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                    .UseWebRoot(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "wwwroot"))
                    .UseStartup<AdministrationStartup>();
            });
    }

    /// <summary>
    /// Same shape as the administration builder, but it stores the settings in DailyUseStartup and
    /// logs under its own category name.
    /// </summary>
    private static IHostBuilder CreateDailyUseHostBuilder(string[] args, IdentityServerModuleSettings settings)
    {
        DailyUseStartup.Settings = settings;
        
        return Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder
                    .UseHttpSys(settings)
                    .UseUrls(settings)
                    .ConfigureLogging("DailyUseIdentity")
                    .UseContentRoot(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                    .UseWebRoot(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "wwwroot"))
                    .UseStartup<DailyUseStartup>();
            });
    }

    private static IHostBuilder CreateManagementHostBuilder(string[] args, IdentityServerModuleSettings settings)
    {
        ManagementStartup.Settings = settings;

        return Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder
                    .UseHttpSys(settings)
                    .UseUrls(settings)
                    .ConfigureLogging("ManagementIdentity")
                    .UseContentRoot(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                    .UseWebRoot(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "wwwroot"))
                    .UseStartup<ManagementStartup>();
            });
    }

    private static void InitializeGlobals()
    {
        // Define prefix for module (UMI, IDS, GM)
        var module = Environment.GetEnvironmentVariable("AppConfiguration_ModuleName");
        // Falls back to "IDS" when the variable is unset or empty.
        Settings.EnvironmentVariablesPrefix = string.IsNullOrEmpty(module) ? "IDS" : module;

        // Make multithread ultra fast
        ServicePointManager.DefaultConnectionLimit = Environment.ProcessorCount * 10 * Environment.ProcessorCount;
        // The connection limit above grows with the square of the processor count; with 4
        // processors it is 4 × 10 × 4 = 160. Nagle, Expect: 100-continue and port reuse are set
        // process-wide for ServicePointManager-based connections.
        ServicePointManager.UseNagleAlgorithm = false;
        ServicePointManager.Expect100Continue = false;
        ServicePointManager.ReusePort = true;

        // Initialize default Logging: Global > Logs
        Log.Logger = SerilogExtensions.CreateLogger("Global", config => config
            .WriteTo.ILogger(Eldatix.TorvaNia.Logging.AzureTableLoggingExtensions.GetTableStorageLoggerProvider(
                    Settings.EnvironmentVariablesPrefix,
                    Eldatix.TorvaNia.Configuration.LoggingSettings.Instance.TableLogsConnectionString)
                .CreateLogger("Global")));

        // Hide Private Identifiable information (PII)
        Microsoft.IdentityModel.Logging.IdentityModelEventSource.ShowPII = false;
    }
}
