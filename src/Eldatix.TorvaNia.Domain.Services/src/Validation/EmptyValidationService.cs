/*
 * A validation service that accepts everything: the add, update, delete and get checks each return
 * Ok() for any input, so no entity is ever rejected.
 */
namespace Eldatix.TorvaNia.Domain.Services.Validation
{
    using Model.Validation;

    public class EmptyValidationService<T> : EntityValidationServiceBase, IEntityValidationService<T> where T : class
    {
        public EntityValidationResult ValidateBeforeAdd(T entity)
        {
            return Ok();
        }

        public EntityValidationResult ValidateBeforeDelete(string id)
        {
            return Ok();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, T entity)
        {
            return Ok();
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            return Ok();
        }
    }
}
