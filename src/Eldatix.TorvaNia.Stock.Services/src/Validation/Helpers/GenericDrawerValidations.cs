/*
 * Enforces rules for storage devices that StorageModuleValidationHelper.IsGenericDrawer identifies
 * as generic drawers: they cannot be created, and an update cannot change their CommunicationPort.
 * Other devices get Ok(). Failures are logged with the current customer id and return Critical.
 */
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.Validation.Helpers
{
    public class GenericDrawerValidations : EntityValidationServiceBase
    {
        public static EntityValidationResult ValidateBeforeAddOrUpdate(StorageDevice entity, StorageDevice existingEntity,
            Operation operation, StockEventSource log)
        {

            if (!StorageModuleValidationHelper.IsGenericDrawer(entity.Manufacturer))
            {
                return Ok();
            }

            // Create is rejected before existingEntity is read, so existingEntity only has to be
            // supplied for other operations.
            if (operation == Operation.Create)
            {
                log.GenericDrawerCannotBeCreated(Thread.CurrentPrincipal.GetCustomerId(), operation, entity);
                return Critical("GenericDrawerCannotBeCreated");
            }

            // The port of the incoming entity is compared with the stored one, so existingEntity
            // must not be null on update.
            if (entity.CommunicationPort != existingEntity.CommunicationPort)
            {
                log.GenericDrawerCOMCannotBeChanged(Thread.CurrentPrincipal.GetCustomerId(), operation, entity);
                return Critical("GenericDrawerCOMCannotBeChanged");
            }

            return Ok();
        }
    }
}
