using System;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    /// <summary>
    /// Services resolved in one lifetime scope for importing many entities at once; disposing it
    /// ends the scope.
    /// </summary>
    public interface ILifetimeScopeContext<T> : IDisposable
    {
        IManyEntitiesValidationService<T> ValidationService { get; }

        IManyEntitiesImportService<T> Service { get; }
    }

    /// <summary>
    /// An entity configuration that imports and exports through a lifetime scope context.
    /// </summary>
    public interface ILifetimeScopeContextProvider<T>
    {
        ILifetimeScopeContext<T> CreateLifeTimeScopeContext();
    }
}
