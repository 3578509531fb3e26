using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Eldatix.TorvaNia.IdentityServer.Contracts;

namespace Eldatix.TorvaNia.IdentityServer.Data
{
    /// <summary>
    /// PostgreSQL in place of SQL Server, chosen by the connection setting: a connection string
    /// in Npgsql's form ("Host=...") selects it; any other stays on SQL Server.
    /// </summary>
    internal static class PostgreSql
    {
        /// <summary>
        /// The hosts of one process share the database: their contexts create their schemas one after another.
        /// </summary>
        private static readonly SemaphoreSlim SchemaCreationLock = new SemaphoreSlim(1, 1);

        public static bool IsConnectionString(string connectionString)
        {
            return connectionString?.TrimStart().StartsWith("Host=", StringComparison.OrdinalIgnoreCase) == true;
        }

        public static DbContextOptionsBuilder Use(DbContextOptionsBuilder options, IIdentityServerModuleSettings settings)
        {
            return options.UseNpgsql(settings.Connectivity.SqlConnectionString, npgsqlOptions => npgsqlOptions.CommandTimeout(settings.SqlCommandTimeoutSeconds));
        }

        /// <summary>
        /// On PostgreSQL, the host's start creates the schemas and tables of the context's model
        /// that the database lacks.
        /// </summary>
        public static IServiceCollection AddSchemaCreation<TContext>(this IServiceCollection services, IIdentityServerModuleSettings settings) where TContext : DbContext
        {
            return IsConnectionString(settings.Connectivity.SqlConnectionString)
                ? services.AddHostedService<SchemaCreation<TContext>>()
                : services;
        }

        private sealed class SchemaCreation<TContext> : IHostedService where TContext : DbContext
        {
            private readonly IServiceProvider _serviceProvider;

            public SchemaCreation(IServiceProvider serviceProvider)
            {
                _serviceProvider = serviceProvider;
            }

            public async Task StartAsync(CancellationToken cancellationToken)
            {
                await SchemaCreationLock.WaitAsync(cancellationToken);
                try
                {
                    await CreateSchemaAsync(cancellationToken);
                }
                finally
                {
                    SchemaCreationLock.Release();
                }
            }

            private async Task CreateSchemaAsync(CancellationToken cancellationToken)
            {
                using var scope = _serviceProvider.CreateScope();
                var context = scope.ServiceProvider.GetRequiredService<TContext>();
                var script = context.Database.GenerateCreateScript()
                    .Replace("CREATE TABLE ", "CREATE TABLE IF NOT EXISTS ")
                    .Replace("CREATE INDEX ", "CREATE INDEX IF NOT EXISTS ")
                    .Replace("CREATE UNIQUE INDEX ", "CREATE UNIQUE INDEX IF NOT EXISTS ");

                await context.Database.ExecuteSqlRawAsync(script, cancellationToken);
            }

            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}
