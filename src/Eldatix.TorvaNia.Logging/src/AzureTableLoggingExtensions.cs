using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Eldatix.TorvaNia.Logging;

/// <summary>
/// Registers and creates the logger provider that writes logs to Azure Table Storage
/// </summary>
public static class AzureTableLoggingExtensions
{
    /// <summary>
    /// Adds a <see cref="AzureTableLoggerProvider"/> that writes log to Azure Table Storage.
    /// </summary>
    /// <param name="loggingBuilder">>The <see cref="ILoggingBuilder"/> to use.</param>
    /// <param name="partitionName">The name of the partition.
    ///   If the partition name is null or blank, "&lt;NotConfiguredPartition&gt;" will be used instead.</param>
    /// <param name="connectionString">The Azure storage account connection string.</param>
    /// <returns>An <see cref="ILoggingBuilder"/> that has been configured to write log to Azure Table Storage.</returns>
    public static ILoggingBuilder AddTableStorage(
        this ILoggingBuilder loggingBuilder,
        string partitionName,
        string connectionString)
    {
        // These ServicePointManager settings are process-wide and are applied again on every call.
        ServicePointManagerConfigurator.OptimizeServicePointsPerformance();
        // The container creates one provider. A blank connection string leaves it disabled.
        loggingBuilder.Services.AddSingleton<Microsoft.Extensions.Logging.ILoggerProvider>(provider => new AzureTableLoggerProvider(partitionName, connectionString));

        return loggingBuilder;
    }
    /// <summary>
    /// Returns a provider that no container owns. Disposing it is what cancels its background write
    /// loop.
    /// </summary>
    public static ILoggerProvider GetTableStorageLoggerProvider(
     string partitionName,
     string connectionString)
    {
        // Same process-wide settings as AddTableStorage.
        ServicePointManagerConfigurator.OptimizeServicePointsPerformance();

        return new AzureTableLoggerProvider(partitionName, connectionString);
    }

}
