/*
 * Registers the blob storage module with the same IsPerRequest setting. It then registers
 * ERPTasksStorageRepository as IERPTasksStorageRepository, whose constructor needs an IBlobClient,
 * with its lifetime scope also following IsPerRequest.
 */
using Autofac;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Data.Storage;
using Eldatix.TorvaNia.Infrastructure.Autofac;
using Eldatix.TorvaNia.Infrastructure.Storage;

namespace Eldatix.TorvaNia.Events.Data
{
    public class EventsStorageRepositoriesModule : Module
    {
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterModule(new StorageModule() { IsPerRequest = this.IsPerRequest });

            builder.RegisterType<ERPTasksStorageRepository>().As<IERPTasksStorageRepository>().AddScope(IsPerRequest);
        }
    }
}
