/*
 * Chooses the one IRateLimitingService implementation per container. When scaling is enabled it
 * uses table storage, with a table client built from the scalability connection string or, if that
 * is null, the general storage one; otherwise it uses the in-memory dictionary. Singleton scope
 * means one shared instance for each choice.
 */
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Storage.Table;

namespace Eldatix.TorvaNia.Domain.Services.RateLimiting
{
    public sealed class RateLimitingModule : Module
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            if (ScalabilitySettings.Instance.SupportScalling)
            {
                // use azure table
                builder.Register(context => new TableClient(ScalabilitySettings.Instance.BlobStorageConnectionString ?? StorageSettings.Instance.ConnectionString)).As<ITableClient>().SingleInstance();
                builder.RegisterType<RateLimitingTableStorageService>().As<IRateLimitingService>().SingleInstance();
            }
            else
            {
                // use concurrentdictionary
                builder.RegisterType<RateLimitingInMemoryService>().As<IRateLimitingService>().SingleInstance();
            }
        }
    }
}
