/*
 * Searches for serialized item instances that an employee may see, matching by part number or
 * name, and returns them as views carrying their stock location details. One method runs the whole
 * pipeline. A database query first picks the matching items. Their instances are then narrowed by
 * status, location hierarchy and business unit, and reduced to one instance per serial number.
 * Each instance is then joined in memory with stock location, storage location, stock room, work
 * center, work area and item data read through the service's Context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics.Contracts;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseSerializedItemInstanceService : StockEntityService<Eldatix.TorvaNia.Stock.DailyUse.DailyUseSerializedItemInstance>,
        IDailyUseSerializedItemInstanceService
    {
        /// <summary>
        /// Uses these employee fields: UserId, CompanyId, CompanyAreaId, CompanyTypeId and
        /// BusinessUnitId. numberSearchString is matched as a substring of either the item's
        /// ArticleNumber or its Name. Rows repeated by the joins collapse when instances are
        /// grouped by serial number. Several steps call ToList on whole tables: stock locations,
        /// hierarchy levels, storage locations, stock rooms, work centers, work areas and items.
        /// Each call therefore loads those tables into memory, and the cost grows with their size.
        /// </summary>
        public ServiceResult<IEnumerable<SerializedItemInstanceView>> GetSerializedInstancesForUserBasedOnPartNumber(Employee employee,
            string numberSearchString, string destinationLocationId)
        {
            // Picks items whose IsCore is null or false and whose status is AvailableForUse or
            // ImplementationInProgress. Each item must also have at least one Available or
            // SuspectGood instance. The area helper relates an item to an area through its stock
            // locations' work centers' customer area hierarchy levels. The customer helper does
            // the same through the work centers' CustomerCompanyConfigurationId, matching either
            // the configuration's CustomerId or its Id. The joins through contract items,
            // contracts and vendor configurations keep items sold by the employee's company, one
            // row per matching combination. So an item under two such contracts appears twice.
            var serialItemStatus = this.ContextManager.Filter(this.Context.Items
                    .Where(i => !(i.IsCore.HasValue && i.IsCore.Value))
                    .Where(i => i.ItemStatus.Value == ItemStatus.AvailableForUse || i.ItemStatus.Value == ItemStatus.ImplementationInProgress))
                .ApplyAreaExclusion(employee.UserId, employee.CompanyId, employee.CompanyAreaId,
                    (item, areaId) =>
                        item.StockLocations
                            .Any(
                                l =>
                                    l.WorkCenter.CustomerAreaHierarchyLevels.Select(x => x.CustomerAreaId)
                                        .Contains(areaId)))
                .ApplyCustomerAndCompanyExclusion(employee.CompanyId, employee.UserId, employee.CompanyTypeId,
                    (item, customerId) =>
                        (item.StockLocations.Select(x => x.WorkCenter)
                            .Join(this.Context.CustomerCompanyConfigurations, x => x.CustomerCompanyConfigurationId, cc => cc.Id, (x, cc) => cc).Any(x => x.CustomerId == customerId)),
                    (item, customerAndCompanyId) =>
                        (item.StockLocations.Select(x => x.WorkCenter)
                            .Join(this.Context.CustomerCompanyConfigurations, x => x.CustomerCompanyConfigurationId, cc => cc.Id, (x, cc) => cc).Any(x => x.Id == customerAndCompanyId)))
                .Where(item => item.DailyUseSerializedItemInstances.Any(instance =>
                    instance.InstanceStatus == SerializedInstanceStatus.Available
                    || instance.InstanceStatus == SerializedInstanceStatus.SuspectGood))
                .Where(item => item.ArticleNumber.Contains(numberSearchString) || item.Name.Contains(numberSearchString))
                .Join(this.Context.ContractItems, item => item.Id, contractItem => contractItem.ItemId, (item, contractItem) => new { item, contractItem })
                .Join(this.Context.Contracts, x => x.contractItem.ContractId, contract => contract.Id, (x, contract) => new { x.item, contract })
                .Join(this.Context.VendorCompanyConfigurations, x => x.contract.VendorId, vc => vc.CompanyId,
                    (x, vc) => new { x.item, x.contract, vc })
                .Where(x => x.vc.CompanyId == employee.CompanyId)
                .Select(x => x.item)
                .ToList();

            // Each instance is joined with its stock location and with every hierarchy level of
            // that location, giving one row per level. A null LocationHierarchyId joins as 0 but
            // is dropped by the HasValue test. A row passes when its HierarchyOrder is at least
            // WorkCenter, and at exactly WorkCenter only when the work center's BusinessUnitId
            // equals the employee's. Within each serial number, the highest Version ranks first.
            // Ties go to the higher (Available ? 1 : 0) + Type, so at equal Version and Type 0,
            // Available scores 1 and beats SuspectGood at 0. The best non-deleted instance is
            // kept, and all-deleted groups are dropped.
            var result = this.ContextManager.Filter(serialItemStatus.SelectMany(item => item.DailyUseSerializedItemInstances))
                .Where(instance => instance.InstanceStatus == SerializedInstanceStatus.Available || instance.InstanceStatus == SerializedInstanceStatus.SuspectGood)
                .Select(instance => new SerializedItemInstanceView
                {
                    Id = instance.Id,
                    Version = instance.EditVersion,
                    SerialNumber = instance.SerialNumber,
                    InstanceStatus = instance.InstanceStatus,
                    DueDate = instance.DueDate,
                    TargetServiceDate = instance.TargetServiceDate,
                    LastService = instance.LastService,
                    TimeFirstUse = instance.TimeFirstUse,
                    NumberOfTimesUsed = instance.NumberOfTimesUsed,
                    PickedSeconds = instance.PickedSeconds,
                    ToolLifeConsumed =  instance.ToolLifeConsumed,
                    ItemId = instance.ItemId,
                    StockLocationId = instance.StockLocationId,
                    CreatedOn = instance.CreatedOn,
                    LotNumber = instance.LotNumber
                })
                .AsNoTracking()
                .ToList()
                .Join(this.Context.StockLocations,
                    instance => instance.StockLocationId,
                    x => x.Id,
                    (instance, location) => new
                    {
                        instance,
                        location
                    })
                .ToList()
                .Join(this.Context.StockLocationHierarchyLevels,
                    x => x.location.LocationHierarchyId.GetValueOrDefault(),
                    x => x.HierarchyId,
                    (x, hierarchyLevel) => new {x.instance, x.location, hierarchyLevel})
                .ToList()
                .Join(this.Context.WorkCenters,
                    x => x.location.WorkCenterId,
                    x => x.Id,
                    (x, workCenter) => new {x.instance, x.location, x.hierarchyLevel, workCenter})
                .Where(
                    x =>
                        x.location.LocationHierarchyId.HasValue &&
                        x.hierarchyLevel.HierarchyOrder >= StockLocationDisplayLevel.WorkCenter)
                .Where(
                    x =>
                        x.hierarchyLevel.HierarchyOrder != StockLocationDisplayLevel.WorkCenter ||
                        (x.hierarchyLevel.HierarchyOrder == StockLocationDisplayLevel.WorkCenter &&
                         (x.workCenter.BusinessUnitId == employee.BusinessUnitId)))
                .Select(x => x.instance)
                .ToList()
                .GroupBy(x => x.SerialNumber)
                .Select(group => new
                {
                    group.Key,
                    item = group
                        .OrderByDescending(instance => instance.Version)
                        .ThenByDescending(
                            instance =>
                                ((instance.InstanceStatus == SerializedInstanceStatus.Available) ? 1 : 0) + instance.Type)
                      .FirstOrDefault(instance => instance.IsDeleted == false) 
                       ?? 
                       group
                        .OrderByDescending(instance => instance.Version)
                        .ThenByDescending(
                            instance =>
                                ((instance.InstanceStatus == SerializedInstanceStatus.Available) ? 1 : 0) + instance.Type)
                      .FirstOrDefault()
                }).Where(x => x.item.IsDeleted == false)
                .Select(group => group.item)
                .ToList()
                .GroupJoin(
                    this.Context.StockLocations.ToList()
                        .GroupJoin(
                            this.Context.StockLocationHierarchyLevels.ToList(),
                            location => location.LocationHierarchyId.GetValueOrDefault(),
                            hierarchyLevel => hierarchyLevel.HierarchyId,
                            (location, hierarchyLevels) => new { location, hierarchyLevels })
                        .GroupJoin(
                            this.Context.StorageLocations.Where(storageLocation => storageLocation.IsDeleted == false).ToList(),
                            x => x.location.Id,
                            storageLocation => storageLocation.StockLocationId,
                            (x, storageLocations) => new { x.location, x.hierarchyLevels, storageLocations })
                        .GroupJoin(
                            this.Context.StockRooms.ToList(),
                            x => new
                            {
                                stockRoomId = x.storageLocations.Count() == 1
                                    ? x.storageLocations.FirstOrDefault().StockRoomId
                                    : x.location.StockRoomId
                            },
                            stockRoom => new { stockRoomId = stockRoom.Id },
                            (x, stockRooms) => new { x.location, x.hierarchyLevels, x.storageLocations, stockRooms })
                        .SelectMany(
                            x => x.hierarchyLevels,
                            (x, hierarchyLevel) => new { x.location, x.hierarchyLevels, x.storageLocations, x.stockRooms, hierarchyLevel })
                        .GroupJoin(
                            this.Context.WorkCenters.ToList(),
                            x => x.location.WorkCenterId,
                            x => x.Id,
                            (x, workCenters) => new { x.location, x.hierarchyLevels, x.storageLocations, x.stockRooms, x.hierarchyLevel, workCenters })
                        .GroupJoin(
                            this.Context.WorkAreas.ToList(),
                            x => x.location.WorkAreaId,
                            x => x.Id,
                            (x, workAreas) => new { x.location, x.hierarchyLevels, x.storageLocations, x.stockRooms, x.hierarchyLevel, x.workCenters, workAreas })
                            .Select(x => new
                            {
                                LocationId = x.location.Id,
                                x.location.ToOn,
                                x.location.ToOff,
                                x.location.InUse,
                                x.location.Description,
                                x.location.CageName,
                                x.location.CreatedOn,
                                x.location.LocationHierarchyId,
                                x.location.MinGreenFluidLevel,
                                x.location.ModifiedOn,
                                x.location.RestockingId,
                                x.location.StockRoomId,
                                x.location.StockSystemAddress,
                                x.location.StockSystemName,
                                x.location.StorageValue,
                                x.location.UsageRecordPayerId,
                                x.location.WorkAreaId,
                                x.location.WorkCenterId,
                                StorageLocations = x.storageLocations.Select(y => new
                                {
                                    y.Id,
                                    y.AisleAndRack,
                                    y.CreatedOn,
                                    y.IsHome,
                                    y.Lot,
                                    y.ModifiedOn,
                                    y.RefillUpperLimit,
                                    y.ReorderPoint,
                                    y.StockLocationId,
                                    y.StockRoomId,
                                    StockRooms = x.stockRooms.Select(z => new
                                    {
                                        z.Id,
                                        z.Cage,
                                        z.CratingLocationId,
                                        z.CreatedOn,
                                        z.LocationHierarchyId,
                                        z.ModifiedOn,
                                        z.Name,
                                        z.ReceivingDoorId
                                    })
                                }),
                                x.hierarchyLevel.Alias,
                                x.hierarchyLevel.HierarchyOrder,
                                FunctionalId = x.workCenters.Select(w => w.FunctionalWorkCenterId).FirstOrDefault(),
                                WorkCenterName = x.workCenters.Select(w => w.Name).FirstOrDefault(),
                                WorkAreaName = x.workAreas.Select(w => w.Name).FirstOrDefault()
                            }),
                    instance => instance.StockLocationId,
                    location => location.LocationId,
                    (instance, location) => new
                    {
                        instance,
                        group = location.ToList()
                    })
                .Where(x => x.group.Count() >= 1 && x.group.First().LocationId != null)
                .ToList()
                .Select(joinResult => new
                {
                    instance = joinResult.instance,
                    locations = joinResult.group.ToList()
                        .Select(
                            location =>
                                new StockLocationView
                                {
                                    Id = location.LocationId,
                                    ToOn = location.ToOn,
                                    ToOff = location.ToOff,
                                    InUse = location.InUse,
                                    Description = location.Description ?? location.StockSystemName,
                                    CageName = location.CageName,
                                    CreatedOn = location.CreatedOn,
                                    LocationHierarchyId = location.LocationHierarchyId,
                                    MinGreenFluidLevel = location.MinGreenFluidLevel,
                                    ModifiedOn = location.ModifiedOn,
                                    RestockingId = location.RestockingId,
                                    StockRoomId = location.StockRoomId,
                                    StockSystemAddress = location.StockSystemAddress,
                                    StockSystemName = location.StockSystemName,
                                    StorageValue = location.StorageValue,
                                    UsageRecordPayerId = location.UsageRecordPayerId,
                                    WorkAreaId = location.WorkAreaId,
                                    WorkCenterId = location.WorkCenterId,
                                    StorageLocations = location.StorageLocations.Select(
                                        storageLocation => new StorageLocationView
                                        {
                                            Id = storageLocation.Id.ToString(),
                                            AisleAndRack = storageLocation.AisleAndRack,
                                            CreatedOn = storageLocation.CreatedOn,
                                            IsHome = storageLocation.IsHome,
                                            Lot = storageLocation.Lot,
                                            ModifiedOn = storageLocation.ModifiedOn,
                                            RefillUpperLimit = storageLocation.RefillUpperLimit,
                                            ReorderPoint = storageLocation.ReorderPoint,
                                            StockLocationId = storageLocation.StockLocationId,
                                            StockRoomId = storageLocation.StockRoomId,
                                            StockRooms = storageLocation.StockRooms.Select(
                                                stockRoom => new StockRoomView
                                                {
                                                    Id = stockRoom.Id,
                                                    Cage = stockRoom.Cage,
                                                    CratingLocationId = stockRoom.CratingLocationId,
                                                    CreatedOn = stockRoom.CreatedOn,
                                                    LocationHierarchyId = stockRoom.LocationHierarchyId,
                                                    ModifiedOn = stockRoom.ModifiedOn,
                                                    Name = stockRoom.Name,
                                                    ReceivingDoorId = stockRoom.ReceivingDoorId
                                                })
                                        }),
                                    Alias = location.Alias,
                                    FunctionalId = location.FunctionalId,
                                    WorkCenterName = location.WorkCenterName,
                                    WorkAreaName = location.WorkAreaName
                                })

                });

            // An instance is kept only when a row of its location group has the Alias "BU". That
            // group holds one row per hierarchy level of the location, in no set order.
            return new ServiceResult<IEnumerable<SerializedItemInstanceView>>(
                result.GroupJoin(
                    this.Context.Items.Where(item => !(item.IsCore.HasValue && item.IsCore.Value)).ToList(),
                        x => x.instance.ItemId,
                        item => item.Id,
                        (x, item) => new { x.instance, x.locations, group = item.ToList() })
                .Select(joinResult => new { instance = joinResult, item = joinResult.group.FirstOrDefault() })
                .Select(joinResult => new
                {
                    instance = new
                    {
                        joinResult.instance.instance,
                        itemArticleNumber = joinResult.item.ArticleNumber,
                        itemName = joinResult.item.Name,
                        joinResult.instance.locations
                    }
                })
                .Where(joinResult => joinResult.instance.locations.Any(location => location.Alias == "BU"))
                .Select(joinResult => joinResult.instance.instance)
                .ToList());
        }
    }
}
