/*
 * Registers both client factories with Autofac as single instances behind their interfaces.
 */
using Autofac;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;

namespace Eldatix.TorvaNia.Integration.Apex.Client {
    public class ApexClientModule : Module {
        protected override void Load(ContainerBuilder builder) {
            builder.RegisterType<ApexApiClientFactory>().As<IApexApiClientFactory>().SingleInstance();
            builder.RegisterType<ApexIntegrationClientFactory>().As<IApexIntegrationClientFactory>().SingleInstance();

            base.Load(builder);
        }
    }
}
