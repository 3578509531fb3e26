using Eldatix.TorvaNia.Core.Classes;
using Microsoft.AspNetCore.Http;

namespace Microsoft.Extensions.DependencyInjection;

public static class CoreMvcServiceCollectionExtensions
{
    /// <summary>
    /// Registers the <see cref="System.Net.Http.IHttpClientFactory" />; its clients go through the configured
    /// proxy (<see cref="HttpClientProxyFactory" />).
    /// </summary>
    public static IServiceCollection AddHttpClientProxy(this IServiceCollection services)
    {
        services.AddHttpClient(Options.Options.DefaultName)
                .ConfigurePrimaryHttpMessageHandler(HttpClientProxyFactory.CreateHttpClientHandler);

        return services;
    }

    /// <summary>
    /// Antiforgery with an HTTP-only, secure, same-site strict cookie.
    /// </summary>
    public static IServiceCollection AddAntiforgeryCookiePolicy(this IServiceCollection services)
    {
        return services.AddAntiforgery(options =>
        {
            options.Cookie.HttpOnly = true;
            options.Cookie.SecurePolicy = CookieSecurePolicy.Always;
            options.Cookie.SameSite = SameSiteMode.Strict;
        });
    }
}
