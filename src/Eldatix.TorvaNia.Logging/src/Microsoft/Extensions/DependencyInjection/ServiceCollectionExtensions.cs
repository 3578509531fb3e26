/*
 * Registers one pre-built instance of an event source type both as EventSource and as its own
 * type, and registers the EventListener through AddActivatedSingleton. TryAddSingleton leaves any
 * existing registration of T in place.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Diagnostics.Tracing;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddSemanticLogging(this IServiceCollection services)
    {
        return services.AddActivatedSingleton<Eldatix.TorvaNia.Logging.SemanticLogging.EventListener>();
    }
    public static IServiceCollection AddSemanticLoggingEventSource<T>(this IServiceCollection services)
        where T : EventSource, new()
    {
        var singetonSource = new T(); ;
        services.AddSingleton<EventSource, T>(_ => singetonSource);
        services.TryAddSingleton<T>(_ => singetonSource);
        return services;
    }
}
