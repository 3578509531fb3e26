/*
 * Implements IInventoryTransformationService on top of six repository abstractions that come in
 * through the constructor. Each one is kept in a readonly field, so the set of repositories is
 * fixed once the instance is built and stays the same for its lifetime.
 */
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed partial class InventoryTransformationService :
        IInventoryTransformationService
    {
        /// <summary>
        /// Because these fields are readonly, only the constructor can assign them, and each one is
        /// set exactly once there.
        /// </summary>
        private readonly IItemRepository _itemRepository;
        private readonly IStockLocationRepository _stockLocationRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IInventoryRepository _inventoryRepository;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        
        /// <summary>
        /// Each argument is stored as given, without checks, so a null argument stays null in its
        /// field.
        /// </summary>
        public InventoryTransformationService(
            IItemRepository itemRepository,
            IStockLocationRepository stockLocationRepository,
            IItemTranslationRepository itemTranslationRepository,
            IInventoryRepository inventoryRepository,
            IItemCustomFieldValueRepository itemCustomFieldValueRepository,
            IServiceCalibrationRepository serviceCalibrationRepository)
        {
            _itemRepository = itemRepository;
            _stockLocationRepository = stockLocationRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _inventoryRepository = inventoryRepository;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;
            _serviceCalibrationRepository = serviceCalibrationRepository;
        }
    }
}
