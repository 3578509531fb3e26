using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Domain.Services.Validation
{
    /// <summary>
    /// Checks an entity before it is read, added, changed or removed. T is contravariant, so a
    /// validator of a base entity also serves its import-export subtypes.
    /// </summary>
    public interface IEntityValidationService<in T>
    {
        /// <summary>
        /// Without an id, checks reading the whole set.
        /// </summary>
        EntityValidationResult ValidateBeforeGet(string id = null);

        EntityValidationResult ValidateBeforeAdd(T entity);

        EntityValidationResult ValidateBeforeDelete(string id);

        EntityValidationResult ValidateBeforeUpdate(string id, T entity);
    }
}
