using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Domain.Services.Validation
{
    /// <summary>
    /// Checks a batch at once; the result holds one entry per entity.
    /// </summary>
    public interface IManyEntitiesValidationService<T>
    {
        IDictionary<T, EntityValidationResult> ValidateBeforeAddMany(IReadOnlyCollection<T> entities);

        IDictionary<T, EntityValidationResult> ValidateBeforeUpdateMany(IReadOnlyCollection<T> entities);

        IDictionary<T, EntityValidationResult> ValidateBeforeDeleteMany(IReadOnlyCollection<T> entities);
    }
}
