/*
 * Validates tray stock locations in two ways: the fields of a single location before it is added
 * or updated, and a whole batch before a bulk update. The batch check requires one storage module
 * and unique names across the batch. It then walks each layer, grouped by Z, and requires a single
 * creation type per layer. Layers above 1 need a device capability. In layers created from
 * lookups, each base location must gather at least two cells.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    using System.Collections.Generic;
    using System.Linq;

    using Eldatix.TorvaNia.Domain.Model.EventSource;
    using Eldatix.TorvaNia.Domain.Model.Validation;
    using Eldatix.TorvaNia.Domain.Services.Validation;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Eldatix.TorvaNia.Stock.Services.Helpers;

    public class TrayStockLocationValidationService : EntityValidationServiceBase, ITrayStockLocationValidationService
    {
        private readonly IStorageDeviceRepository _storageDeviceRepository;

        public TrayStockLocationValidationService(IStorageDeviceRepository storageDeviceRepository)
        {
            _storageDeviceRepository = storageDeviceRepository;
        }

        public EntityValidationResult OnValidateTrayLocationsBeforeUpdate(
            TrayStockLocationView[] views)
        {
            var result = Ok();

            // A null or empty batch passes without checks.
            if (views == null || views.Count() == 0)
            {
                return result;
            }

            // All views in the batch must share one StorageModuleId.
            if (views.GroupBy(x => x.StorageModuleId).Count() > 1)
            {
                return Critical("MoreTrayStorageModulesFound");
            }

            // Name uniqueness is checked across the whole batch, not per layer.
            if (views.GroupBy(x => x.Name).Any(x => x.Count() > 1))
            {
                return Critical("HasNonUniqueName");
            }

            var baseLocations = new Dictionary<TrayStockLocationView, List<TrayStockLocationView>>();

            var trayLayers = views.GroupBy(x => x.Z);

            foreach (var layer in trayLayers)
            {
                // Check if all cells have same LocationCreationType
                if (layer.Select(x => x.CreationType).Distinct().Count() > 1)
                {
                    return Critical("CannotHaveDiffrentTypeInOneModuleLayer");
                }

                // Check if capability is IsSupportingVariableShelves
                var storageDeviceId = layer.First().StorageDeviceId;

                // Only layers with a Z above 1 consult the device. The device id comes from the
                // layer's first cell, so Z 1 needs no capability while Z 2 requires
                // IsSupportingVariableShelves.
                if (layer.Key > 1)
                {
                    var storageDevice = _storageDeviceRepository.Get().Where(x => x.Id == storageDeviceId)
                        .Select(d => d.Capabilities).First();

                    if (!storageDevice.HasFlag(StorageDeviceCapability.IsSupportingVariableShelves))
                    {
                        return Critical("MissingCapabilityToUseLocationsWithShelves");
                    }
                }

                // If CreationType = Lookups -> Check if no cells with same base location, no single cells in layer
                if (layer.Any() && layer.First().CreationType == LocationCreationType.Lookups)
                {
                    // The map is reused for each layer and is cleared so that cell counts from
                    // different layers never mix.
                    baseLocations.Clear();

                    foreach (var cell in layer)
                    {
                        // Cells for which the helper finds no base location are not counted toward
                        // any group.
                        var baseCell = TrayStockLocationHelper.FindBaseLocation(cell, layer.ToArray());

                        if (baseCell != null)
                        {
                            if (!baseLocations.ContainsKey(baseCell))
                            {
                                baseLocations.Add(baseCell, new List<TrayStockLocationView>());
                            }

                            baseLocations[baseCell].Add(cell);
                        }
                    }

                    foreach (var baseLocationKey in baseLocations.Keys)
                    {
                        // For example, two cells mapped to base A pass, but a base B with only one
                        // cell fails the whole batch.
                        if (baseLocations[baseLocationKey].Count() == 1)
                        {
                            return Critical("CannotHaveSingleLocationInTrayBaseLocation");
                        }
                    }
                }
            }

            return result;
        }

        public EntityValidationResult OnValidateBeforeAddOrUpdate(TrayStockLocationView entity, Operation operation)
        {
            if (string.IsNullOrWhiteSpace(entity.StorageModuleId))
            {
                return Critical("MissingEntityId");
            }

            if (string.IsNullOrWhiteSpace(entity.StorageDeviceId))
            {
                return Critical("MissingEntityId");
            }

            // X and Y must be present and non-negative, so a position of 0 is accepted.
            if (entity.X == null || entity.Y == null || entity.X < 0 || entity.Y < 0)
            {
                return Critical("MissingStockLocationPosition");
            }

            // A missing Dimension fails through the null-conditional checks. A width or height of
            // 0 also fails, so both must be at least 1.
            if (entity.Dimension?.X == null || entity.Dimension?.Y == null ||
                entity.Dimension.X <= 0 || entity.Dimension.Y <= 0)
            {
                return Critical("InvalidDimensionRange");
            }

            return Ok();
        }
    }
}
