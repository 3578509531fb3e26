/*
 * Validates service lists. On add or update, a list may not share its vendor and device pair with
 * another list and must name a device. Deletion is refused when any non-deleted item of the list
 * fails the item validation service's delete check.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Security.Claims;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    public class ServiceListValidationService : StockEntityValidationService<ServiceList>,
                                                IServiceListValidationService
    {
        private readonly IServiceListItemValidationService _serviceListItemValidationService;

        public ServiceListValidationService(
            IServiceListRepository repository,
            IServiceListItemValidationService serviceListItemValidationService,
            StockEventSource log) : base(repository, log)
        {
            _serviceListItemValidationService = serviceListItemValidationService;
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(ServiceList entity, Operation operation)
        {
            // Excluding the entity's own id lets an update keep its current vendor and device
            // pair. Because this check runs before the missing-device check, an empty device id
            // can first be reported as a duplicate.
            if (Repository.Get().Where(x => x.VendorId == entity.VendorId && x.DeviceId == entity.DeviceId && x.Id != entity.Id).Any())
            {
                StockLog.CannotHaveMoreServiceListForSameDeviceAndVendor(entity.VendorId, entity.DeviceId, operation);
                return Critical("OnlyOneServiceListPerVendorDeviceCombination");
            }

            if (string.IsNullOrEmpty(entity.DeviceId))
            {
                StockLog.DeviceNotSetForServiceList(entity.VendorId, entity.StockId, operation);
                return Critical("DeviceMissingInServiceList");
            }
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }

        protected override EntityValidationResult OnValidateBeforeDelete(string id)
        {
            var serviceList = Repository.Get(id);

            // Any stops at the first non-deleted item whose delete check is critical. A missing
            // list or a null item collection gives false, so validation falls through to the base
            // check.
            var validateIfHasDependencies = serviceList?.Items?.Any(item => !item.IsDeleted && _serviceListItemValidationService.ValidateBeforeDelete(item.Id).IsCritical) == true;

            if (validateIfHasDependencies)
            {
                StockLog.CannotDeleteEntityWithAssignedChildren(serviceList, Enumerable.Empty<IEntity>().ToArray());
                return Critical("HasAssignedEntities");
            }
            return base.OnValidateBeforeDelete(id);
        }
    }
}
