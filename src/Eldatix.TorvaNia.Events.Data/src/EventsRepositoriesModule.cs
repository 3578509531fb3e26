/*
 * Chooses the event repository backend while the container is built. When
 * ApplicationConfiguration.UseMongoDb is true it registers the MongoDB module, otherwise the
 * DocumentDB module, and forwards IsPerRequest to the chosen one.
 */
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Data.MongoDb;
using Eldatix.TorvaNia.Events.Data.Storage;
using Eldatix.TorvaNia.Infrastructure.Storage;

namespace Eldatix.TorvaNia.Events.Data
{
    public class EventsRepositoriesModule : Module
    {
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // The flag is read once, during Load, so changing it later has no effect on a built
            // container.
            if (ApplicationConfiguration.UseMongoDb)
            {
                builder.RegisterModule(new EventsMongoDbRepositoriesModule() { IsPerRequest = this.IsPerRequest });
            }
            else
            {
                builder.RegisterModule(new EventsDocumentDbRepositoriesModule() { IsPerRequest = this.IsPerRequest });
            }
        }
    }
}
