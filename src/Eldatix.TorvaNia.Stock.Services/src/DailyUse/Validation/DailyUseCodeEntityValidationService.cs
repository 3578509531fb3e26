/*
 * Rejects a daily-use code before it is added or updated if its code is longer than 50 characters,
 * if another Barcode-type code exists for the same entity id, or if the linked item's vendor item
 * already has a non-blank barcode. The checks run in that order and stop at the first failure.
 * Each failure logs the current principal's customer id through the daily-use event source and
 * returns a Critical result named after the rule. The base class's validation runs only when all
 * three checks pass.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    using System.Linq;
    using System.Threading;

    using Contracts.DailyUse.Validation;

    using Domain.Model.EventSource;
    using Domain.Model.Validation;

    using Infrastructure.Contracts.Repositories;
    using Infrastructure.Contracts.Repositories.DailyUse;

    using TorvaNia.Security;

    using Eldatix.TorvaNia.Stock.DailyUse;
    using DailyUseCodeType = Eldatix.TorvaNia.Stock.Lookups.CodeType;
    using Eldatix.TorvaNia.Stock.Services.Validation;

    public class DailyUseCodeEntityValidationService : StockEntityValidationService<DailyUseCodeEntity>, IDailyUseCodeEntityValidationService
    {
        private readonly IItemRepository _itemRepository;
        /// <summary>
        /// The whole event source is kept here, while the base constructor receives only its Log
        /// member.
        /// </summary>
        private readonly DailyUseEventSource _eventSource;

        public DailyUseCodeEntityValidationService(IDailyUseCodeEntityRepository repository, IItemRepository itemRepository, DailyUseEventSource log)
            : base(repository, log.Log)
        {
            _itemRepository = itemRepository;
            _eventSource = log;
        }

        protected override EntityValidationResult OnValidateBeforeAddOrUpdate(DailyUseCodeEntity entity, Operation operation)
        {
            // A null Code makes the lifted comparison false, so it passes; a 51-character code
            // fails and a 50-character one passes.
            if (entity.Code?.Length > 50)
            {
                var customerId = Thread.CurrentPrincipal.GetCustomerId();
                _eventSource.Log.CannotSetBarCodeTooLong(customerId, entity.ToString());
                return Critical("ItemBarCodeTooLong");
            }

            // Any other stored Barcode-type code for the same entity id blocks the save, whatever
            // the operation; the code being updated does not count against itself.
            var item = this.Repository.Get().FirstOrDefault(x => x.CodeType == DailyUseCodeType.Barcode && x.EntityId == entity.EntityId && x.Id != entity.Id);

            if (item != null)
            {
                var customerId = Thread.CurrentPrincipal.GetCustomerId();
                _eventSource.Log.ItemBarCodeExists(customerId, entity.EntityId);
                return Critical("ItemBarCodeExists");
            }

            // If no item is found, itemEntity is null, barCode becomes null and this check passes,
            // whatever code is being saved.
            var itemEntity = _itemRepository.Get(entity.EntityId);
            var barCode = itemEntity?.VendorItem?.BarCode;
            if (!string.IsNullOrWhiteSpace(barCode))
            {
                var customerId = Thread.CurrentPrincipal.GetCustomerId();
                _eventSource.Log.ItemBarCodeExists(customerId, entity.EntityId);
                return Critical("ItemBarCodeExists");
            }

            // Reached only when none of the three checks above returned Critical.
            return base.OnValidateBeforeAddOrUpdate(entity, operation);
        }
    }
}
