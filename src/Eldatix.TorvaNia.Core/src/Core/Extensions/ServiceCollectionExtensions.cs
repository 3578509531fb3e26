using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Eldatix.TorvaNia.Core.Extensions;

/// <summary>Contains <see cref="IServiceCollection" /> extensions.</summary>
public static class ServiceCollectionExtensions
{
    /// <summary>Registers the application logger: an <see cref="ILogger" /> of category <typeparamref name="TCategory" />.</summary>
    public static IServiceCollection AddLoggerFactory<TCategory>(this IServiceCollection services) =>
        services.AddSingleton<ILogger>(provider => provider.GetRequiredService<ILoggerFactory>().CreateLogger<TCategory>());
}
