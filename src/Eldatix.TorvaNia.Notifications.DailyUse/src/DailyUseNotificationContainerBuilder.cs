/*
 * Registers the daily-use notification service's dependencies in Autofac. It adds the Web API
 * controllers and SignalR hubs found in this assembly, a shared LastSentNotificationsService and a
 * vending-machine client factory. The kind of hub-state store depends on the scaling setting: with
 * scaling on, connection state goes to cloud storage and an orchestration manager over Service Bus
 * is also registered; otherwise state stays in memory. Every registration apart from controllers
 * and hubs is a single instance, so all hub instances share the same state objects.
 */
using System.Web.Http;
using Autofac;
using Autofac.Integration.WebApi;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.Notifications;
using Eldatix.TorvaNia.Infrastructure.Orchestration;
using Eldatix.TorvaNia.Infrastructure.Orchestration.Manager;
using Eldatix.TorvaNia.Infrastructure.Orchestration.WindowsAzure.ServiceBus;
using Eldatix.TorvaNia.Notifications.DailyUse.State;
using Eldatix.TorvaNia.VendingMachines.Client;
using Eldatix.TorvaNia.VendingMachines.Client.Contracts;

namespace Eldatix.TorvaNia.Notifications.DailyUse
{
    internal sealed class DailyUseNotificationContainerBuilder : NotificationsContainerBuilder
    {
        protected override void ComposeContainer(ContainerBuilder builder)
        {
            builder.RegisterApiControllers(typeof(DailyUseNotificationContainerBuilder).Assembly);

            builder.RegisterHubs(typeof(DailyUseNotificationContainerBuilder).Assembly);

            // One shared instance, so every hub's health check reads the same last-sent timestamp.
            builder
                .RegisterType<LastSentNotificationsService>()
                .SingleInstance();

            builder.RegisterType<VendingMachinesClientFactory>().As<IVendingMachineClientFactory>().SingleInstance();

            // Whichever branch runs, exactly one IHubState is registered, which
            // DailyUseNotificationStartUp resolves at startup.
            if (ScalabilitySettings.Instance.SupportScalling)
            {
                builder
                    .Register(context => new OrchestrationManager(
                        new ChannelManager(ServiceBusSettings.Instance.ConnectionString, null), new OrchestrationConfiguration
                        {
                            PublisherName = ServiceBusSettings.Instance.MessagingTopic
                        }))
                    .As<IOrchestrationManager>()
                    .SingleInstance();

                builder
                    .RegisterType<CloudStorageHubState>()
                    .As<IHubState>()
                    .SingleInstance();
            }
            else
            {
                builder
                    .RegisterType<InMemoryHubState>()
                    .As<IHubState>()
                    .SingleInstance();
            }
        }
    }
}
