/*
 * Sets up the entity-transfer configuration for CustomerSettings, whose Content property is
 * required and handled as a stream. Each storage or validator request opens its own Autofac
 * lifetime scope, hands the callback a service built for that scope, and disposes the scope once
 * the callback returns.
 */
namespace Eldatix.TorvaNia.Settings.Services
{
    using Autofac;
    using Eldatix.TorvaNia.ImportExport.Contracts;
    using Domain.Services.Contracts;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Contracts;

    public class CustomerSettingsConfiguration : EntityConfiguration<CustomerSettings>
    {
        private readonly IContainer _container;

        public CustomerSettingsConfiguration(IContainer container)
            : base(null, null, "CustomerLogo", true)
        {
            _container = container;

            this.HasProperty(x => x.Content).IsRequired().WithStream(null);
        }

        protected override void ServiceAction(System.Action<IDataTransferStorage<CustomerSettings>> action)
        {
            // The storage and the resolved service are only valid inside the callback, because the
            // scope is disposed right after it.
            using (ILifetimeScope scope = _container.BeginLifetimeScope())
            {
                action(new DataTransferStorage<CustomerSettings>(scope.Resolve<ICustomerSettingsService>()));
            }
        }

        protected override void ValidatorAction(System.Action<IEntityValidationService<CustomerSettings>> action)
        {
            using (_container.BeginLifetimeScope())
            {
                // CustomerSettings gets a no-op validator, so imported records are not checked
                // here.
                action(new EmptyValidationService<CustomerSettings>());
            }
        }
    }
}
