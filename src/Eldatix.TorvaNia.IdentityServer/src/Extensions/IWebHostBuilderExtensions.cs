/*
 * Builder extensions that choose the web server, the logging providers and the listen URLs. On
 * Windows, HTTP.sys is configured with accept and queue limits scaled by processor count; on other
 * systems the builder is returned unchanged. Logging is reset to Serilog plus a table storage
 * sink. The bound URLs come from the connectivity settings, or in Docker from a single wildcard
 * HTTP address.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.IdentityServer.Contracts;
using Serilog;
using System;
using System.Linq;
using Microsoft.AspNetCore.Server.HttpSys;
using Eldatix.TorvaNia.Logging;
using Eldatix.TorvaNia.Configuration;
using System.Runtime.InteropServices;
using Eldatix.TorvaNia.IdentityServer.Configuration;

namespace Eldatix.TorvaNia.IdentityServer.Extensions
{
    internal static class IWebHostBuilderExtensions
    {
        private static class OperatingSystem
        {
            /// <summary>
            /// Evaluated once, when the nested class is first used.
            /// </summary>
            public static readonly bool IsWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        public static IWebHostBuilder UseHttpSys(this IWebHostBuilder builder, IIdentityServerModuleSettings settings)
        {
            return OperatingSystem.IsWindows ? 
                builder.UseHttpSys(options =>
                {
                    // Example: 4 processors and no ConnectionsLimitScale gives max(40, 4*10*4=160)
                    // = 160, and a scale of 2 gives 80. The first argument is the floor, used when
                    // the scale is zero or negative.
                    options.MaxAccepts = Math.Max(Environment.ProcessorCount * 10, Environment.ProcessorCount * 10 * (settings.Scalability?.ConnectionsLimitScale ?? Environment.ProcessorCount));
                    // Same product with a floor of 1000: 4 processors and a scale of 2 give 80, so
                    // 1000 is used.
                    options.RequestQueueLimit = Math.Max(1000, Environment.ProcessorCount * 10 * (settings.Scalability?.ConnectionsLimitScale ?? Environment.ProcessorCount));
                }) : builder;
        }

        public static IWebHostBuilder ConfigureLogging(this IWebHostBuilder builder, string module)
        {
            return builder.ConfigureLogging(loggingBuilder =>
            {
                // ClearProviders removes the default providers so only these two sinks receive
                // logs. Passing false means the Serilog provider does not dispose the logger it is
                // given.
                loggingBuilder.ClearProviders()
                .AddSerilog(SerilogExtensions.CreateLogger(module), false)
                .AddTableStorage(Settings.EnvironmentVariablesPrefix, LoggingSettings.Instance.TableLogsConnectionString);
            });
        }

        public static IWebHostBuilder UseUrls(this IWebHostBuilder builder, IIdentityServerModuleSettings settings)
        {
            // Passes the computed array to the framework's UseUrls overload.
            return builder.UseUrls(GetBaseUris(settings));
        }

        private static string[] GetBaseUris(IIdentityServerModuleSettings settings)
        {
            // Outside Docker every base URI is bound, with its path replaced by IdentityUrlPath
            // (HTTP.sys); Kestrel takes no path in its URLs, the path base is set by UsePathBase.
            // Null alternative URIs count as none.
            if (!(IdentityServerSettings.Instance.Global?.IsDocker ?? false))
            {
                return new[] { settings.Connectivity.BaseUri }
                .Concat(settings.Connectivity.AlternativeBaseUris ?? Array.Empty<string>())
                .Select(x => new UriBuilder(x) { Path = OperatingSystem.IsWindows ? settings.IdentityUrlPath : null })
                .Select(x => x.ToString())
                .ToArray();
            }

            // Global is not null-checked here. Reaching this line requires IsDocker to be true,
            // which already implies Global is non-null.
            var dockerExposePort = IdentityServerSettings.Instance.Global.DockerExposePort;
            // Only the port comes from settings. The scheme is forced to http and the host to a
            // wildcard so the server listens on every interface.
            var baseUri = new UriBuilder(settings.Connectivity.BaseUri) { Scheme = "http", Host = "*", Port = dockerExposePort, Path = null };
            return new[] { baseUri.ToString() };
        }
    }
}
