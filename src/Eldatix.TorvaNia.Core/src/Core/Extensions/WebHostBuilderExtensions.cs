using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.HttpSys;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Core.Extensions;

/// <summary>Contains <see cref="IWebHostBuilder" /> extensions.</summary>
public static class WebHostBuilderExtensions
{
    /// <summary>Uses the HTTP.sys web server on Windows and the kestrel web server elsewhere.</summary>
    /// <param name="builder">The <see cref="IWebHostBuilder" />.</param>
    /// <param name="settings">The <see cref="ScalabilitySettings" />.</param>
    /// <returns>The <see cref="IWebHostBuilder" /> for chaining.</returns>
    public static IWebHostBuilder UseWebServer(this IWebHostBuilder builder, ScalabilitySettings settings) =>
        OperatingSystem.IsWindows ? builder.UseHttpSys(options =>
        {
            // PRODUCTIVITY NOTE: For local development an upper limit of 200 pending accepts / 1000 queued requests
            // will point to false errors. So, to mitigate that set it to min. a 1k queue limit
            options.MaxAccepts = Math.Max(Environment.ProcessorCount * 10, Environment.ProcessorCount * 10 * settings.ConnectionsLimitScale);
            // With 8 processors and a scale of 5 this is max(1000, 8*10*5 = 400) = 1000, so the
            // queue limit never drops below 1000.
            options.RequestQueueLimit = Math.Max(1000, Environment.ProcessorCount * 10 * settings.ConnectionsLimitScale);
        }) : builder.UseKestrel();

    /// <summary>Configures the logging: the application logger and the <see cref="CoreEventSource" /> the startups take.</summary>
    /// <param name="builder">The <see cref="IWebHostBuilder" />.</param>
    /// <returns>The <see cref="IWebHostBuilder" /> for chaining.</returns>
    public static IWebHostBuilder ConfigureLogging(this IWebHostBuilder builder) =>
        builder.ConfigureLogging((_, logging) => logging.SetupLogging())
               .ConfigureServices(services => services.AddLoggerFactory<TorvaNiaApplicationLogger>()
                                                       .AddSingleton<CoreEventSource>());

    /// <summary>Configures the base uri.</summary>
    /// <param name="builder">The <see cref="IWebHostBuilder" />.</param>
    /// <returns>The <see cref="IWebHostBuilder" /> for chaining.</returns>
    public static IWebHostBuilder UseConfigurationUrls(this IWebHostBuilder builder) =>
        builder.UseUrls(GetBaseUris());

    /// <summary>
    /// Outside Docker, the configured base uri comes first and the alternative base uris follow in
    /// order. In Docker there is one http binding on all hosts.
    /// </summary>
    private static string[] GetBaseUris()
    {
        if (!EnvironmentSettings.Instance.IsDocker)
        {
            // A null alternative list yields only the base uri.
            var alternativeBaseUris = FrontEndApplicationConfiguration.Instance.AlternativeBaseUris ?? [];
            var index = 0;
            var baseUris = new string[1 + alternativeBaseUris.Length];

            baseUris[index++] = FrontEndApplicationConfiguration.Instance.BaseUri;
            alternativeBaseUris.CopyTo(baseUris.AsSpan(index, alternativeBaseUris.Length));
            index += alternativeBaseUris.Length;

            return baseUris;
        }
        // Keeps only what UriBuilder takes from BaseUri beyond scheme, host, port and path, and
        // binds on DockerExposePort whatever port the configuration names.
        return [new UriBuilder(FrontEndApplicationConfiguration.Instance.BaseUri)
        {
            Scheme = "http",
            Host = "*",
            Port = EnvironmentSettings.Instance.DockerExposePort,
            Path = null
        }.ToString()];
    }

    private static class OperatingSystem
    {
        /// <summary>
        /// Evaluated once per process, on first use of this class.
        /// </summary>
        public static readonly bool IsWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
    }
}
