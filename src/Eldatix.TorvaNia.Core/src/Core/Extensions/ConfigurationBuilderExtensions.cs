/*
 * Builds configuration rooted at the working directory. It adds the required appsettings.json,
 * then an optional appsettings.{environment}.json, then environment variables, and later sources
 * override earlier keys.
 */
using Microsoft.Extensions.Configuration;

namespace Eldatix.TorvaNia.Core.Extensions;

public static class ConfigurationBuilderExtensions
{
    public static IConfigurationBuilder SetupConfiguration(this IConfigurationBuilder builder)
    {
        return builder.SetupConfiguration(null);
    }

    public static IConfigurationBuilder SetupConfiguration(this IConfigurationBuilder builder, string environmentName)
    {
        builder.SetBasePath(Application.GetCurrentDirectory())
               .AddJsonFile("appsettings.json");
        // A null or empty name, as from the parameterless overload, skips the environment-specific
        // file.
        if (!string.IsNullOrEmpty(environmentName))
            builder.AddJsonFile($"appsettings.{environmentName}.json", optional: true);
        builder.AddEnvironmentVariables();

        return builder;
    }
}
