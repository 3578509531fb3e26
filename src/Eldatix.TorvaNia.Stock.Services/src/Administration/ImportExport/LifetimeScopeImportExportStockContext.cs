/*
 * Holds an Autofac lifetime scope with the validation and import services resolved from it, and
 * ends the scope when this object is disposed. On construction it turns off lazy loading, proxy
 * creation, validation on save and automatic change detection on the scope's DbContext.
 */
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;
using System;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    using global::Eldatix.TorvaNia.ImportExport.Contracts;

    internal sealed class LifetimeScopeImportExportStockContext<T> : ILifetimeScopeContext<T>, IDisposable
    {
        private readonly ILifetimeScope _scope;

        public LifetimeScopeImportExportStockContext(ILifetimeScope scope, IManyEntitiesValidationService<T> validationService, IManyEntitiesImportService<T> service)
        {
            _scope = scope;
            ValidationService = validationService;
            Service = service;
            // With AutoDetectChangesEnabled off, edits to tracked entities go unnoticed unless
            // DetectChanges is called or their state is set. With ValidateOnSaveEnabled off,
            // SaveChanges skips entity validation.
            var context = scope.Resolve<DbContext>();
            context.Configuration.LazyLoadingEnabled = false;
            context.Configuration.ProxyCreationEnabled = false;
            context.Configuration.ValidateOnSaveEnabled = false;
            context.Configuration.AutoDetectChangesEnabled = false;
        }

        public IManyEntitiesValidationService<T> ValidationService { get; }

        public IManyEntitiesImportService<T> Service { get; }

        #region IDisposable Support

        private bool disposedValue;

        private void Dispose(bool disposing)
        {
            // The flag makes any later Dispose call do nothing, so the scope is disposed at most
            // once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _scope?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
