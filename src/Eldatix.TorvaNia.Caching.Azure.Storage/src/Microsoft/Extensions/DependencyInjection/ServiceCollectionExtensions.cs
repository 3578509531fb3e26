/*
 * Registers one of the two cache implementations as the distributed cache. Each method binds the
 * caller's options, registers the matching storage context as transient, and registers the cache
 * as a singleton.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Eldatix.TorvaNia.Caching.Azure.Storage.Options;

namespace Microsoft.Extensions.DependencyInjection;

using global::Microsoft.Extensions.Caching.Distributed;
using global::Eldatix.TorvaNia.Caching.Azure.Storage;
using global::Eldatix.TorvaNia.Caching.Azure.Storage.Contexts;

public static class ServiceCollectionExtensions
{
  public static IServiceCollection AddAzureTableStorageCache(
    this IServiceCollection services,
    Action<AzureTableStorageCacheOptions> optionsBuilder)
  {
    services.Configure(optionsBuilder);
    // Because the cache is a singleton, it keeps the single context it receives at resolution for
    // its whole lifetime.
    services.AddTransient<TableStorageContext>();
    services.AddSingleton<IDistributedCache, AzureTableStorageCache>();
    return services;
  }

  /// <summary>
  /// Add Azure Storage Cache
  /// </summary>
  public static IServiceCollection AddAzureStorageCache(
    this IServiceCollection services,
    Action<AzureStorageCacheOptions> optionsBuilder)
  {
    services.Configure(optionsBuilder);
    services.AddTransient<AzureStorageContext>();
    // The context built here receives the configured options through its IOptions constructor.
    services.AddSingleton<IDistributedCache, AzureStorageCache>();
    return services;
  }
}
