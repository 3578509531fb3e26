/*
 * Bundles an import service and a validation service with the Autofac lifetime scope they came
 * from, so that disposing the context releases everything resolved in that scope. On creation it
 * switches the scope's SettingsDbContext into a lighter mode for bulk work.
 */
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Settings.Data.Context;

namespace Eldatix.TorvaNia.Settings.Services.ImportExport
{
    internal sealed class LifetimeScopeImportExportSettingsContext<T> : ILifetimeScopeContext<T>
    {
        /// <summary>
        /// This context owns the scope, and disposing it disposes the scope together with every
        /// component resolved from it.
        /// </summary>
        private readonly ILifetimeScope _scope;
        private bool disposedValue;

        public LifetimeScopeImportExportSettingsContext(ILifetimeScope scope, IManyEntitiesValidationService<T> validationService, IManyEntitiesImportService<T> service)
        {
            this._scope = scope;
            this.ValidationService = validationService;
            this.Service = service;

            // With lazy loading, proxies, save validation and automatic change detection off,
            // Entity Framework loads no related data on access and tracks changes only when told
            // or when DetectChanges runs. These settings reach the services only if they use this
            // same context instance.
            var settingsDbContext = scope.Resolve<SettingsDbContext>();
            settingsDbContext.Configuration.LazyLoadingEnabled = false;
            settingsDbContext.Configuration.ProxyCreationEnabled = false;
            settingsDbContext.Configuration.ValidateOnSaveEnabled = false;
            settingsDbContext.Configuration.AutoDetectChangesEnabled = false;
        }

        public IManyEntitiesValidationService<T> ValidationService { get; }

        public IManyEntitiesImportService<T> Service { get; }

        private void Dispose(bool disposing)
        {
            // The flag makes a repeated Dispose do nothing instead of disposing the scope twice.
            if (!disposedValue)
            {
                if (disposing)
                {
                    this._scope?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
