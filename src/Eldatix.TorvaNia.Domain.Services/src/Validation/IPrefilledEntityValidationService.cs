using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Domain.Services.Validation
{
    /// <summary>
    /// Validation that also sees the metadata an IPrefilledEntityService gathered before the add or
    /// update.
    /// </summary>
    public interface IPrefilledEntityValidationService<T> : IEntityValidationService<T>
    {
        EntityValidationResult ValidateBeforeAdd(T entity, Dictionary<string, object> metadata);

        EntityValidationResult ValidateBeforeUpdate(string id, T entity, Dictionary<string, object> metadata);
    }
}
