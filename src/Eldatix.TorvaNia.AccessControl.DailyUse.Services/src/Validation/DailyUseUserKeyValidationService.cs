/*
 * Checks user keys before they are added: a new key may not reuse the number of any existing key,
 * and such a clash is logged to the event source and rejected as critical. Reads and updates
 * always pass with an empty result.
 */
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;
using Eldatix.TorvaNia.AccessControl.Crosscutting;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using System.Linq;
using System.Runtime.Remoting.Messaging;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Services.Validation
{
    public class DailyUseUserKeyValidationService : EntityValidationServiceBase, IDailyUseUserKeyValidationService
    {
        private readonly IDailyUseUserKeyService _dailyUseUserKeyService;
        private AccessControlEventSource _eventSource;

        public DailyUseUserKeyValidationService(IDailyUseUserKeyService dailyUseUserKeyService, AccessControlEventSource eventSource)
        {
            _dailyUseUserKeyService = dailyUseUserKeyService;
            _eventSource = eventSource;
        }

        public EntityValidationResult ValidateBeforeAdd(DailyUseUserKey entity)
        {
            // The duplicate check compares Number against every key view from the key service,
            // with no filter on key type or user.
            if (_dailyUseUserKeyService.GetEntitiesViews().Where(k => k.Number == entity.Number).Any())
            {
                _eventSource.UserKeyNumberExistsForType(Operation.Add, entity);
                return Critical("UserKeyNumberForTypeDuplicate");
            }

            return new EntityValidationResult();
        }

        public EntityValidationResult ValidateBeforeGet(string id)
        {
            return new EntityValidationResult();
        }

        public EntityValidationResult ValidateBeforeUpdate(string id, DailyUseUserKey entity)
        {
            return new EntityValidationResult();
        }
    }
}
