/*
 * Autofac module that registers the pick, return, scrap and recycle event services under their
 * interfaces, each passing IsPerRequest to AddScope. EventsServicesModule registers none of these
 * four.
 */
using Autofac;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Autofac;

namespace Eldatix.TorvaNia.Events.Services
{
    public class DailyEventsServicesModule : Module
    {
        /// <summary>
        /// Read only inside Load, so it must be set before the module is loaded.
        /// </summary>
        public bool IsPerRequest { get; set; }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<PickEventService>().As<IPickEventService>().AddScope(IsPerRequest);
            builder.RegisterType<ReturnEventService>().As<IReturnEventService>().AddScope(IsPerRequest);
            builder.RegisterType<ScrapEventService>().As<IScrapEventService>().AddScope(IsPerRequest);
            builder.RegisterType<RecycleEventService>().As<IRecycleEventService>().AddScope(IsPerRequest);
        }
    }
}
