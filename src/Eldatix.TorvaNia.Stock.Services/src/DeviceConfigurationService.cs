/*
 * Brings a storage device's modules, stock locations and RFID code entities into line with the
 * layout its hardware reports, for several device families. Each rescan loads the device and its
 * existing modules and locations, takes a RescanCacheContext snapshot of item assignments and code
 * entities, and then walks the reported layout. Missing modules and locations are added and
 * changed ones are updated. Locations no longer reported are removed only after their item
 * assignments have been booked out as withdrawals. The Ahno, Signifi and Lista rescans share one
 * private routine with a preview flag: in preview it returns true at the first difference and runs
 * no Add, Update or Delete. Subclasses supply the concrete entity types and the Transform methods
 * used before every Update.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services
{
    /// <summary>
    /// The new() constraints on the module, location and code types let the rescans create entities
    /// directly with object initialisers. Assignments are only read and deleted, so their type
    /// needs no constructor constraint.
    /// </summary>
    public abstract class DeviceConfigurationService<TStorageModule, TStockLocation, TItemLocationAssignment, TCodeEntity>
        : IDeviceConfigurationService
        where TStorageModule : IStorageModule, new()
        where TStockLocation : IStockLocation, new()
        where TItemLocationAssignment : IItemLocationAssignment
        where TCodeEntity : ICodeEntity, new()
    {
        /// <summary>
        /// Matches exactly two digits, a dash and two digits, the shape produced by
        /// CompartmentLocation.GetDefaultName. The Signifi rescan renames a location only while its
        /// name still has this shape, so a name a user has changed is left alone.
        /// </summary>
        internal static readonly Regex LocationNameRegex = new Regex(@"^\d{2}-\d{2}$");

        /// <summary>
        /// Protected so that subclasses can reach the same services the rescans write through. Each
        /// service is called directly, one entity at a time.
        /// </summary>
        protected readonly IStorageDeviceService StorageDeviceService;
        protected readonly IEntityService<TStorageModule> StorageModuleService;
        protected readonly IWithdrawService WithdrawService;
        protected readonly IEntityService<TStockLocation> StockLocationService;
        protected readonly IEntityService<TItemLocationAssignment> ItemLocationAssignmentService;
        protected readonly IEntityService<TCodeEntity> CodeEntityService;
        protected readonly StockEventSource Log;

        private readonly ObjectCopier _copier;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// Turns an interface instance into the concrete entity type. Every Update call passes its
        /// argument through this (or TransformStorageModule), because the entity services are typed
        /// on the concrete classes.
        /// </summary>
        protected abstract TStockLocation TransformStockLocation(IStockLocation stockLocation);

        protected abstract TStorageModule TransformStorageModule(IStorageModule storageModule);

        protected DeviceConfigurationService(
            IStorageDeviceService storageDeviceService,
            IEntityService<TStorageModule> storageModuleService,
            IWithdrawService withdrawService,
            IEntityService<TStockLocation> stockLocationService,
            IEntityService<TItemLocationAssignment> itemLocationAssignmentService,
            IEntityService<TCodeEntity> codeEntityService,
            IUnitOfWorkConfigurator unitOfWorkConfigurator,
            StockEventSource eventSource)
        {
            this.StorageDeviceService = storageDeviceService;
            this.StorageModuleService = storageModuleService;
            this.CodeEntityService = codeEntityService;
            WithdrawService = withdrawService;
            this.StockLocationService = stockLocationService;
            this.ItemLocationAssignmentService = itemLocationAssignmentService;
            Log = eventSource;

            _copier = new ObjectCopier(true);
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        /// <summary>
        /// Overridable queries cast to the interfaces. Each rescan filters them by device id and
        /// materialises them with ToArray, so the arrays keep the state from before that rescan's
        /// own writes.
        /// </summary>
        protected virtual IQueryable<IStockLocation> GetStockLocations() => this.StockLocationService.Get().Cast<IStockLocation>();

        protected virtual IQueryable<IStorageModule> GetStorageModules() => this.StorageModuleService.Get().Cast<IStorageModule>();

        protected virtual IQueryable<IItemLocationAssignment> GetItemLocationAssignments() => this.ItemLocationAssignmentService.Get().Cast<IItemLocationAssignment>();

        protected virtual IQueryable<ICodeEntity> GetCodeEntities() => this.CodeEntityService.Get().Cast<ICodeEntity>();

        /// <summary>
        /// Applies a Lantario configuration file to the device's existing modules. Modules are
        /// never created or deleted here; only their locations and the RFID codes of locations and
        /// shelves change. All writes happen inside one unit of work, and the method returns true
        /// whenever it does not throw.
        /// </summary>
        public bool RescanLantario(string storageDeviceId, string[] configurationFileLines, string[] selectedModules)
        {
            // Only a non-null, non-empty selection enables adding and diffing locations. Without
            // one, the loop below can only remove data for shelves missing from the file.
            var hasModulesSelection = selectedModules is { Length: > 0 };

            // Each parsed line carries its shelf (two characters) and its location name (two
            // characters). Lines with fewer than nine fields are dropped silently, and any parse
            // error becomes an exception that aborts the rescan before anything is written.
            var allShelveLocations = LantarioLocation.ConvertFromLines(configurationFileLines);
            if (selectedModules is null || selectedModules.Length == 0)
            {
                Log.LantarioConfigurationNewDataForModules(allShelveLocations.Select(x => x.Shelf).Distinct().ToArray());
            }
            else
            {
                Log.LantarioConfigurationModulesRescan(selectedModules, allShelveLocations.Where(x => selectedModules.Contains(x.Shelf)).Count());
            }

            // The device is read only to pass its DeviceId into withdrawals. If no device matches,
            // storageDevice is null here.
            var storageDevice = this.StorageDeviceService.Get().Where(x => x.Id == storageDeviceId).FirstOrDefault();
            var shelveNumbers = allShelveLocations.Select(x => x.Shelf).Distinct();

            var existingModules = GetStorageModules().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();
            var existingModuleIds = existingModules.Select(x => x.Id).ToArray();

            // Groups the device's locations by module id, limited to modules that belong to this
            // device. A module that has no locations is absent from the dictionary, which is why
            // TryGetValue is used below.
            var existingStockLocationsByModule = GetStockLocations().Where(x => x.StorageDeviceId == storageDeviceId && existingModuleIds.Contains(x.StorageModuleId)).GroupBy(x => x.StorageModuleId).ToDictionary(x => x.Key, x => x.ToArray());

            // ToDictionary needs at most one RFID code entity per module. A second one for the
            // same module throws before any write. The lookup supplies the shelf code used to
            // build location codes.
            var storageModuleCodeLookup = GetCodeEntities().Where(x => x.EntityType == "StorageModule" && x.CodeType == CodeType.RFID).ToDictionary(x => x.EntityId, x => x.Code);

            // The snapshot is read before the unit of work starts and is never updated afterwards.
            // Every cache lookup in this rescan therefore sees the codes and assignments that
            // existed before it.
            var cache = PrepareCacheContext();

            var existingNumberOfLocationsByModule = cache.CodeEntities.ToDictionary(x => x.Key, x => x.Value.Count());

            // Only the Lantario rescan opens a unit of work here. The other rescans write through
            // the entity services one call at a time.
            using (_unitOfWorkConfigurator.BeginUnitOfWork("IDeviceConfigurationService.RescanLantario"))
            {
                // Only modules already stored for the device are visited. A shelf that appears in
                // the file without a matching module is ignored.
                foreach (var module in existingModules)
                {
                    // Trace of the three cases. With selectedModules null, every module is
                    // visited. With an empty array, Contains is always false, so every module is
                    // skipped. With {"03"}, only the module whose Address is "03" is processed.
                    if (selectedModules is object && !selectedModules.Contains(module.Address))
                    {
                        continue;
                    }

                    Log.LantarioModuleLocationsAfterRescan(Thread.CurrentPrincipal.GetCustomerId(), module.Address, string.Join(",", allShelveLocations.Where(x => x.Shelf == module.Address).Select(x => x.Name)));

                    if (!existingStockLocationsByModule.TryGetValue(module.Id, out var oldStockLocations))
                    {
                        oldStockLocations = Array.Empty<IStockLocation>();
                    }

                    // A module without an RFID code gets null here, and GetAllPositionCodes then
                    // returns no codes for its locations.
                    var storageModuleCode = storageModuleCodeLookup.ContainsKey(module.Id) ? storageModuleCodeLookup[module.Id] : null;

                    // The module's shelf is absent from the file. Each of its locations is
                    // withdrawn and deleted, and its own RFID codes are deleted. This branch runs
                    // even without a module selection.
                    if (!shelveNumbers.Contains(module.Address))
                    {
                        if (oldStockLocations.Length > 0)
                        {
                            foreach (var stockLocation in oldStockLocations)
                            {
                                RemoveStockLocation(cache, stockLocation, storageDevice, module.Name);
                            }
                        }

                        RemoveShelfCode(cache, module.Id);
                    }
                    else if (shelveNumbers.Contains(module.Address) && oldStockLocations.Length == 0)
                    {
                        // The shelf is in the file but has no stored locations yet. Its locations
                        // are created only when the module was selected explicitly.
                        if (!hasModulesSelection)
                        {
                            continue;
                        }

                        var shelveLocations = allShelveLocations.Where(x => x.Shelf == module.Address).ToArray();
                        foreach (var asksSlotLocation in shelveLocations)
                        {
                            AddStockLocation(cache, storageDeviceId, module, asksSlotLocation, shelveLocations, storageModuleCode);
                        }
                    }
                    else
                    {
                        // The shelf is in the file and already has locations. The two sides are
                        // matched by two-digit name: the file name and the stored Z value
                        // formatted as "00", so Z = 7 matches name "07".
                        if (!hasModulesSelection)
                        {
                            continue;
                        }

                        var shelveLocations = allShelveLocations.Where(x => x.Shelf == module.Address).ToArray();
                        // ToDictionary throws if the file lists the same name twice for one shelf,
                        // or if two stored locations share the same Z.
                        var allAsksLocationsNamesForModule = shelveLocations.OrderBy(x => x.Name).ToDictionary(x => x.Name, x => x);
                        var allStockLocationsNamesForModule = oldStockLocations.OrderBy(x => x.Z).ToDictionary(x => string.Format("{0:00}", x.Z), x => x);

                        // Example: file names {01,02,03} and stored names {02,03,04} give adds
                        // {01} and removes {04}. Names 02 and 03 remain to be checked for a width
                        // change.
                        var addLocationNames = allAsksLocationsNamesForModule.Keys.Except(allStockLocationsNamesForModule.Keys).ToArray();
                        var removeLocationNames = allStockLocationsNamesForModule.Keys.Except(allAsksLocationsNamesForModule.Keys).ToArray();
                        
                        Log.LantarioConfigurationRescanChange(Thread.CurrentPrincipal.GetCustomerId(), "ADD", module.Address, string.Join(",", addLocationNames));
                        Log.LantarioConfigurationRescanChange(Thread.CurrentPrincipal.GetCustomerId(), "DELETE", module.Address, string.Join(",", removeLocationNames));

                        // Returns the kept locations whose width differs from the file by more
                        // than 1 after rounding. Their Dimension.X has already been set to the new
                        // rounded width.
                        var intersectLocationNames = GetStockLocationsForAssignmentClean(removeLocationNames, allAsksLocationsNamesForModule, allStockLocationsNamesForModule);

                        foreach (var addedLocationName in addLocationNames)
                        {
                            AddStockLocation(cache, storageDeviceId, module, allAsksLocationsNamesForModule[addedLocationName], shelveLocations, storageModuleCode);
                        }

                        foreach (var removedLocationName in removeLocationNames)
                        {
                            RemoveStockLocation(cache, allStockLocationsNamesForModule[removedLocationName], storageDevice, module.Name);
                        }

                        foreach (var intersectLocationName in intersectLocationNames)
                        {
                            // A location whose width changed loses its item assignments (booked as
                            // withdrawals) before it is updated. Stock recorded for the old size
                            // is therefore cleared.
                            RemoveStockLocationAssignments(cache, intersectLocationName.Item1, storageDevice);

                            var updatedStockLocation = intersectLocationName.Item1;
                            if (updatedStockLocation is object)
                            {
                                updatedStockLocation.Dimension.X = intersectLocationName.Item1.Dimension.X;
                                // The Update call stores the width written into Dimension.X inside
                                // GetStockLocationsForAssignmentClean. The codes are then
                                // recomputed, because a location's code range depends on its
                                // width.
                                this.StockLocationService.Update(TransformStockLocation(updatedStockLocation), intersectLocationName.Item1.Id);

                                var codes = intersectLocationName.Item2.GetAllPositionCodes(shelveLocations, storageModuleCode);
                                ReplaceStockLocationCodes(cache, updatedStockLocation, codes, module.Name);
                            }
                        }

                        // Names kept on both sides whose width stayed within tolerance. Their
                        // codes are rewritten only in the case below.
                        foreach (var name in allStockLocationsNamesForModule.Keys.Except(removeLocationNames).Except(intersectLocationNames.Select(x => x.Item2.Name)))
                        {
                            var askLocation = allAsksLocationsNamesForModule[name];
                            var updatedStockLocation = allStockLocationsNamesForModule[name];

                            var codes = askLocation.GetAllPositionCodes(shelveLocations, storageModuleCode);
                            // Together with the inner test, this runs ReplaceStockLocationCodes
                            // only when exactly one of the stored code list and the computed code
                            // list is empty. When both are empty or both are non-empty, nothing is
                            // written.
                            if (cache.GetCodeEntities(updatedStockLocation.Id).Length <= 0 || codes.Count <= 0)
                            {
                                if (cache.GetCodeEntities(updatedStockLocation.Id).Length != 0 || codes.Count != 0)
                                {
                                    ReplaceStockLocationCodes(cache, updatedStockLocation, codes, module.Name);
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the Ahno rescan in preview mode. It returns true at the first difference and false
        /// when none is found. Empty configuration text also returns true.
        /// </summary>
        public bool HasAhnoSmartLockConfigurationChanges(string storageDeviceId, string configuration)
        {
            return RescanAhnoSmartLock(storageDeviceId, configuration, previewChanges: true);
        }

        public bool RescanAhnoSmartLock(string storageDeviceId, string configuration)
        {
            return RescanAhnoSmartLock(storageDeviceId, configuration, previewChanges: false);
        }

        /// <summary>
        /// Brings one Ahno cabinet into line with the configuration. Each drawer is a module whose
        /// latches become locations with X = latch number. The same code path serves preview and
        /// apply, so every write is preceded by a preview return.
        /// </summary>
        private bool RescanAhnoSmartLock(string storageDeviceId, string configuration, bool previewChanges)
        {
            if (string.IsNullOrWhiteSpace(configuration))
            {
                return true;
            }

            if (!previewChanges)
            {
                Log.AhnoSmartLockDrawersDiscovery(Thread.CurrentPrincipal.GetCustomerId(), configuration);
            }

            // The device must exist, because its BoxNumber selects the cabinet and its Id and
            // Manufacturer are read without a null check.
            var storageDevice = this.StorageDeviceService.Get().Where(x => x.Id == storageDeviceId).FirstOrDefault();

            var existingModules = GetStorageModules().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();
            var existingStockLocations = GetStockLocations().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();

            var ahnoDrawers = AhnoSmartLockConfiguration.Deserialize(configuration);

            var cache = PrepareCacheContext();

            // Drawers from other cabinets, and drawers whose Latches are null or empty, are
            // ignored. Such a drawer neither creates a module nor counts as present in the removal
            // pass below.
            foreach (var drawer in ahnoDrawers.Drawers.Where(x => x.CabinetId == storageDevice.BoxNumber && x.Latches?.Any() == true).OrderBy(x => x.Position))
            {
                var compartmentsAvailable = drawer.Latches.Length;
                // Module addresses are compared numerically. "03" and "3" both match position 3,
                // and an address that is not a number throws.
                var existingModule = existingModules.FirstOrDefault(m => Convert.ToInt32(m.Address) == drawer.Position);

                if (existingModule is null)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    // A new module has a 1-by-N layout, where N is the drawer's latch count, and
                    // it is not controlled. The cast is needed because existingModule is typed as
                    // the interface.
                    existingModule = new TStorageModule
                    {
                        Name = string.Format("{0:00}", drawer.Position),
                        Address = string.Format("{0:00}", drawer.Position),
                        Order = drawer.Position,
                        FirstDimension = new Range { From = "1", To = "1" },
                        SecondDimension = new Range { From = "1", To = compartmentsAvailable.ToString() },
                        DefaultStockLocationDimension = new Dimension(),
                        IsControlled = false,
                        StorageDeviceId = storageDevice.Id
                    };

                    this.StorageModuleService.Add((TStorageModule)existingModule);
                }
                else if (existingModule.SecondDimension.To != compartmentsAvailable.ToString())
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    // Only the compartment count is compared and updated. Other module fields keep
                    // their stored values.
                    existingModule.SecondDimension.To = compartmentsAvailable.ToString();
                    this.StorageModuleService.Update(TransformStorageModule(existingModule), existingModule.Id);
                }

                foreach (var latch in drawer.Latches)
                {
                    // A latch matches a stored location of this module by X. A stored location
                    // with X = null never matches and is removed below.
                    var existingLocation = existingStockLocations.FirstOrDefault(sl => sl.StorageModuleId == existingModule.Id && sl.X == Convert.ToInt32(latch));

                    if (existingLocation is null)
                    {
                        if (previewChanges)
                        {
                            return true;
                        }

                        var newStockLocation = new TStockLocation
                        {
                            Name = latch.ToString().PadLeft(2, '0'),
                            StorageDeviceId = storageDeviceId,
                            StorageModuleId = existingModule.Id,
                            Z = null,
                            Y = null,
                            X = latch,
                            Status = StockLocationStatus.Active
                        };

                        this.StockLocationService.Add(newStockLocation);
                    }
                }

                // Removes the module's stored locations whose X is null or is not among the
                // drawer's latches. Locations added in this loop are not in
                // existingStockLocations, so they are never picked up here.
                var locationsToRemove = existingStockLocations.Where(sl => sl.StorageModuleId == existingModule.Id && (sl.X == null || !drawer.Latches.Contains((byte)sl.X))).ToArray();
                foreach (var stockLocation in locationsToRemove)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    RemoveStockLocation(cache, stockLocation, storageDevice, existingModule.Name);
                }
            }

            var drawersToRemove = ahnoDrawers.Drawers.Where(x => x.CabinetId == storageDevice.BoxNumber && x.Latches?.Any() == true).Select(x => x.Position).ToArray();
            // Only modules at or above the lowest reported position are removed. Example: drawers
            // at positions 3, 4 and 6 are reported. Modules at 1 and 2 are kept, while modules at
            // 5 and 7 lose their locations and are then deleted. If no drawer qualifies, no module
            // is removed.
            var modulesToRemove = existingModules.Where(e => drawersToRemove.Length > 0 && Convert.ToInt32(e.Address) >= drawersToRemove.Min() && !drawersToRemove.Contains(Convert.ToByte(e.Address))).ToArray();
            foreach (var module in modulesToRemove)
            {
                var locationsToRemove = existingStockLocations.Where(sl => sl.StorageModuleId == module.Id).ToArray();
                foreach (var stockLocation in locationsToRemove)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    RemoveStockLocation(cache, stockLocation, storageDevice, module.Name);
                }

                if (previewChanges)
                {
                    return true;
                }

                // The manufacturer string is used only in the removal log entry.
                RemoveStorageModule(module, storageDevice.Manufacturer);
            }

            // An apply run that completes returns true. A preview that found nothing to change
            // returns false.
            return !previewChanges;
        }

        public bool HasSignifiToolboxConfigurationChanges(string storageDeviceId, string configuration)
        {
            return RescanSignifiToolbox(storageDeviceId, configuration, previewChanges: true);
        }

        public bool RescanSignifiToolbox(string storageDeviceId, string configuration)
        {
            return RescanSignifiToolbox(storageDeviceId, configuration, previewChanges: false);
        }

        /// <summary>
        /// Brings one Signifi toolbox cabinet into line with the configuration. Each drawer becomes
        /// a module, and its compartment grid becomes locations keyed by X = drawer position, Y =
        /// raw row number and Z = starting column. A dimension change is handled by deleting the
        /// location and creating a new one.
        /// </summary>
        private bool RescanSignifiToolbox(string storageDeviceId, string configuration, bool previewChanges)
        {
            if (string.IsNullOrWhiteSpace(configuration))
            {
                return true;
            }

            if (!previewChanges)
            {
                Log.SignifiToolboxDrawersDiscovery(configuration);
            }

            var configurations = SignifiToolboxConfiguration.Deserialize(configuration);
            var storageDevice = this.StorageDeviceService.Get().Where(x => x.Id == storageDeviceId).FirstOrDefault();
            var existingModules = GetStorageModules().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();
            var existingStockLocations = GetStockLocations().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();

            var cache = PrepareCacheContext();

            // Drawers are visited from the highest position down, and each drawer's height is the
            // gap to the previous drawer visited. Example: positions 10, 8 and 5 give heights 2, 2
            // and 3. An invalid drawer is skipped without moving lastPosition, so the next valid
            // drawer also absorbs its gap.
            int lastPosition = 12;
            foreach (var drawer in configurations.Drawers.Where(x => x.CabinetId == storageDevice.BoxNumber).OrderByDescending(x => x.Position))
            {
                if (!drawer.IsValid)
                {
                    Log.InvalidDrawerDefinitionInSignifiToolboxConfiguration(Thread.CurrentPrincipal.GetCustomerId(), drawer.Position);
                    continue;
                }

                var heightPos = (short)(lastPosition - drawer.Position);
                lastPosition = drawer.Position;

                // The eight row arrays A to H list the start columns of the compartments in each
                // row. rowCount and colCount come back for the module's layout, and each
                // compartment's Height is heightPos.
                var hardwareLocations = GetHardwareLocations(heightPos, new[] { drawer.A, drawer.B, drawer.C, drawer.D, drawer.E, drawer.F, drawer.G, drawer.H }, out short rowCount, out short colCount);

                // The address is converted to short for the comparison. An address that is not a
                // number throws.
                var existingModule = existingModules.FirstOrDefault(m => Convert.ToInt16(m.Address) == drawer.Position);

                if (existingModule is null)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    existingModule = new TStorageModule
                    {
                        Name = string.Format("{0:00}", drawer.Position),
                        Address = string.Format("{0:00}", drawer.Position),
                        Order = drawer.Position,
                        FirstDimension = new Range { From = "1", To = rowCount.ToString() },
                        SecondDimension = new Range { From = "1", To = colCount.ToString() },
                        DefaultStockLocationDimension = new Dimension(),
                        IsControlled = drawer.IsControlled,
                        StorageDeviceId = storageDevice.Id
                    };

                    this.StorageModuleService.Add((TStorageModule)existingModule);
                }
                else if (existingModule.FirstDimension.To != rowCount.ToString()
                    || existingModule.SecondDimension.To != colCount.ToString()
                    || existingModule.IsControlled != drawer.IsControlled)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    // Updates rows, columns and the controlled flag together whenever any one of
                    // them differs.
                    existingModule.FirstDimension = new Range { From = "1", To = rowCount.ToString() };
                    existingModule.SecondDimension = new Range { From = "1", To = colCount.ToString() };
                    existingModule.IsControlled = drawer.IsControlled;

                    this.StorageModuleService.Update(TransformStorageModule(existingModule), existingModule.Id);
                }

                for (int locnum = 0; locnum < hardwareLocations.Count; locnum++)
                {
                    var hwloc = hardwareLocations[locnum];
                    // Stored locations match the hardware compartment on all three coordinates, so
                    // moving a compartment to another start column counts as one removal plus one
                    // addition.
                    var existingStockLocation = existingStockLocations.FirstOrDefault(
                        sl => sl.StorageModuleId == existingModule.Id
                        && sl.X == drawer.Position
                        && sl.Y == hwloc.Row
                        && sl.Z == hwloc.Column);
                    if (existingStockLocation is object)
                    {
                        // A size change cannot be updated in place. The old location is withdrawn
                        // and deleted, and setting the variable to null makes the block below
                        // create a replacement with the new dimensions.
                        if (existingStockLocation.Dimension.X != hwloc.GetPhysicalWidth()
                            || existingStockLocation.Dimension.Z != hwloc.GetPhysicalDepth()
                            || existingStockLocation.Dimension.Y != hwloc.GetPhysicalHeight())
                        {
                            if (previewChanges)
                            {
                                return true;
                            }

                            RemoveStockLocation(cache, existingStockLocation, storageDevice, existingModule.Name);
                            existingStockLocation = null;
                        }

                        else if (LocationNameRegex.IsMatch(existingStockLocation.Name) && existingStockLocation.Name != hwloc.GetDefaultName())
                        {
                            // A rename to the generated name is not reported as a change in
                            // preview mode, and it is skipped there.
                            if (!previewChanges)
                            {
                                existingStockLocation.Name = hwloc.GetDefaultName();
                                this.StockLocationService.Update(TransformStockLocation(existingStockLocation), existingStockLocation.Id);
                            }
                        }
                    }

                    if (existingStockLocation is null)
                    {
                        if (previewChanges)
                        {
                            return true;
                        }

                        var newStockLocation = new TStockLocation
                        {
                            Name = hwloc.GetDefaultName(),
                            StorageDeviceId = storageDeviceId,
                            StorageModuleId = existingModule.Id,
                            X = drawer.Position,
                            Y = hwloc.Row,
                            Z = hwloc.Column,
                            Status = StockLocationStatus.Active,
                            Dimension = new Dimension
                            {
                                X = hwloc.GetPhysicalWidth(),
                                Y = hwloc.GetPhysicalHeight(),
                                Z = hwloc.GetPhysicalDepth()
                            }
                        };
                        this.StockLocationService.Add(newStockLocation);
                    }
                }

                // Removes the module's pre-rescan locations that sit under another X or have no
                // compartment with the same row and start column. A location already recreated
                // because of a size change matches a compartment, so it is not removed a second
                // time.
                var locationsToRemove = existingStockLocations.Where(
                    sl => sl.StorageModuleId == existingModule.Id
                    && (sl.X != drawer.Position
                    || !hardwareLocations.Any(hwloc => hwloc.Row == sl.Y && hwloc.Column == sl.Z)));

                foreach (var location in locationsToRemove)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    RemoveStockLocation(cache, location, storageDevice, existingModule.Name);
                }
            }

            var drawerAddresses = configurations.Drawers.Where(x => x.CabinetId == storageDevice.BoxNumber && x.IsValid).Select(x => x.Position).ToArray();

            // Unlike the Ahno rescan, every module whose address is not a valid drawer position
            // for this cabinet is removed. This includes a module whose drawer was reported but
            // judged invalid.
            var modulesToRemove = existingModules.Where(e => !drawerAddresses.Contains(Convert.ToInt16(e.Address))).ToArray();
            foreach (var module in modulesToRemove)
            {
                var locationsToRemove = existingStockLocations.Where(sl => sl.StorageModuleId == module.Id).ToArray();
                foreach (var stockLocation in locationsToRemove)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    RemoveStockLocation(cache, stockLocation, storageDevice, module.Name);
                }
                if (previewChanges)
                {
                    return true;
                }
                RemoveStorageModule(module, "SignifiToolbox");
            }

            return !previewChanges;
        }

        /// <summary>
        /// Calculates the hardware locations for a drawer, merges and skips locations
        /// which are merged with other locations (Width > 1) or non-existing (empty row).
        /// </summary>
        /// <param name="drawerHeight">Drawer height (small, medium, big)</param>
        /// <param name="rows">Row definitions for the drawer</param>
        /// <param name="rowCount">Number of rows</param>
        /// <param name="colCount">Max number of columns</param>
        private List<CompartmentLocation> GetHardwareLocations(short drawerHeight, short[][] rows, out short rowCount, out short colCount)
        {
            // Both counts stay zero when there are no rows. The empty-row fallback below only runs
            // when at least one row array exists.
            rowCount = 0;
            colCount = 0;
            const short MaxColumns = CompartmentLocation.MaxColumns;

            if (rows.Length > 0)
            {
                // A copy of the array is changed, so the caller's row arrays are not modified.
                // Only the first row is replaced.
                if (rows.All(row => row == null || !row.Any()))
                {
                    // If all rows are empty then set one compartment arbitrarily to handle the initial configuration
                    rows = (short[][])rows.Clone();
                    rows[0] = new short[] { 1 };
                }
            }

            var compartments = new List<CompartmentLocation>();
            var depth = 0;  // Row items are relative to the previous (nonempty) row, so we need to remember the previous row depth as we go along.
            for (int rownum = 0; rownum < rows.Length; rownum++)
            {
                var row = rows[rownum];
                // Compartments of earlier rows receive their depth when the next non-empty row
                // arrives. That depth is 1 plus the number of empty rows in between.
                if (row.Any())  // If row is non-empty (visible) we can add it to configuration
                {
                    // Add depth information to previous row(es)
                    foreach (var comp in compartments)
                    {
                        // The ??= assignment fills only compartments whose depth is still unset,
                        // so rows that already have a depth keep it.
                        comp.Depth ??= (short)depth;
                    }

                    depth = 1;  // Any non-empty row inserts/moves the depth index to 1
                    rowCount++; // Increment number of rows

                    // Compute number of columns as the maximum of number of columns over all rows
                    colCount = Math.Max((short)row.Length, colCount);

                    for (short colnum = 0; colnum < row.Length; colnum++)
                    {
                        var colstartpos = row[colnum];

                        // Row keeps the raw row number, empty rows included, while RowIndex counts
                        // only non-empty rows. Column is the start position and ColumnIndex the
                        // ordinal within the row. GetDefaultName uses the two indexes.
                        var cl = new CompartmentLocation() { Row = (short)(rownum + 1), RowIndex = rowCount, Column = (colstartpos), ColumnIndex = (short)(colnum + 1), Depth = default };

                        // Each compartment's width runs to the next compartment's start, and the
                        // last one runs to MaxColumns + 1. Example: row {1, 4, 6} gives widths 3,
                        // 2 and 2.
                        cl.Width = (short)((colnum >= row.Length - 1 ? MaxColumns + 1 : row[colnum + 1]) - colstartpos);
                        cl.Height = drawerHeight;

                        compartments.Add(cl);
                    }
                }
                else // If row is empty we just add to depth
                {
                    // Trace for rows {1}, {}, {1,4}, then five empty rows. The first compartment
                    // gets depth 2 when row three appears. Row three's two compartments get depth
                    // 6 at the last row. rowCount is 2 and colCount is 2.
                    depth++;

                    if (rownum == rows.Length - 1)
                    {
                        foreach (var comp in compartments)
                        {
                            comp.Depth ??= (short)depth;
                        }
                    }
                }
            }

            // Fills the depth of compartments in the final non-empty row when that row is also the
            // last row, with no empty rows after it.
            foreach (var comp in compartments)
            {
                comp.Depth ??= (short)depth;
            }

            return compartments;
        }

        public bool HasLista2023ConfigurationChanges(string storageDeviceId, string configuration)
        {
            return RescanLista2023(storageDeviceId, configuration, previewChanges: true);
        }

        public bool RescanLista2023(string storageDeviceId, string configuration)
        {
            return RescanLista2023(storageDeviceId, configuration, previewChanges: false);
        }

        /// <summary>
        /// Brings a Lista board into line with the configuration, one module per drawer id. An
        /// uncontrolled drawer gets one location per compartment, with Y = 1..Compartments. A
        /// controlled drawer is represented by a single location "01" with no coordinates.
        /// </summary>
        private bool RescanLista2023(string storageDeviceId, string configuration, bool previewChanges)
        {
            if (string.IsNullOrWhiteSpace(configuration))
            {
                return true;
            }

            if (!previewChanges)
            {
                Log.Lista2023NewBoardDiscovery(configuration);
            }

            var drawers = Lista2023Drawer.Deserialize(configuration);

            var storageDevice = this.StorageDeviceService.Get().Where(x => x.Id == storageDeviceId).FirstOrDefault();
            var existingModules = GetStorageModules().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();
            var existingStockLocations = GetStockLocations().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();

            var cache = PrepareCacheContext();

            foreach (var drawer in drawers)
            {
                // The address is parsed as an unsigned integer and compared with the drawer id. An
                // address that is not a number throws.
                var existingModule = existingModules.FirstOrDefault(m => uint.Parse(m.Address) == drawer.Id);

                // The compartment count stored on the module: 1 for a controlled drawer, otherwise
                // the count the board reports.
                int key = drawer.IsControlled ? 1 : drawer.Compartments;
                bool? oldIsControlled = null;

                if (existingModule is null)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    existingModule = new TStorageModule
                    {
                        Name = string.Format("{0:00}", drawer.Id),
                        Address = string.Format("{0:00}", drawer.Id),
                        Order = (int)drawer.Id,
                        FirstDimension = new Range { From = "1", To = "1" },
                        SecondDimension = new Range { From = "1", To = key.ToString() },
                        DefaultStockLocationDimension = new Dimension(),
                        IsControlled = drawer.IsControlled,
                        StorageDeviceId = storageDevice.Id
                    };

                    this.StorageModuleService.Add((TStorageModule)existingModule);
                }
                else if (existingModule.SecondDimension.To != key.ToString() || existingModule.IsControlled != drawer.IsControlled)
                {
                    if (previewChanges)
                    {
                        return true;
                    }

                    // oldIsControlled is set only when the module is updated here. A module that
                    // is created here, or that already matched, leaves it null, so the
                    // switch-to-controlled block below does not run for it.
                    oldIsControlled = existingModule.IsControlled;
                    existingModule.IsControlled = drawer.IsControlled;
                    existingModule.SecondDimension.To = key.ToString();
                    this.StorageModuleService.Update(TransformStorageModule(existingModule), existingModule.Id);
                }

                // In uncontrolled mode the hardware has an 'uncontrolled' lock type where there
                // is no sensing for when any individual drawer is removed - so the board does not
                // have any information of how many drawers are in use.
                // To handle this we add new locations to match the board's guess about how many
                // drawers there are.
                if (!drawer.IsControlled)
                {
                    // Locations are matched by Y alone within the module. An existing one only has
                    // its height updated; its name and X are left unchanged.
                    for (int i = 1; i <= drawer.Compartments; i++)
                    {
                        var existingLocation = existingStockLocations.FirstOrDefault(sl => sl.StorageModuleId == existingModule.Id && sl.Y == i);
                        if (existingLocation is null)
                        {
                            if (previewChanges)
                            {
                                return true;
                            }
                            var newStockLocation = new TStockLocation
                            {
                                Name = i.ToString().PadLeft(2, '0'),
                                StorageDeviceId = storageDeviceId,
                                StorageModuleId = existingModule.Id,
                                Z = null,
                                Y = i,
                                X = existingModule.Order,
                                Status = StockLocationStatus.Active,
                                Dimension = new Dimension
                                {
                                    Y = drawer.Height
                                }
                            };
                            this.StockLocationService.Add(newStockLocation);
                        }
                        else if (existingLocation.Dimension.Y != drawer.Height)
                        {
                            if (previewChanges)
                            {
                                return true;
                            }
                            existingLocation.Dimension.Y = drawer.Height;
                            this.StockLocationService.Update(TransformStockLocation(existingLocation), existingLocation.Id);
                        }
                    }
                }

                // Runs only when an uncontrolled module has just become controlled. All its
                // locations are withdrawn and deleted, then one coordinate-less location is added.
                // A height of zero or less is stored as null.
                if (drawer.IsControlled && oldIsControlled is false)
                {
                    var locationsToRemove = existingStockLocations.Where(sl => sl.StorageModuleId == existingModule.Id).ToArray();
                    foreach (var location in locationsToRemove)
                    {
                        if (previewChanges)
                        {
                            return true;
                        }
                        RemoveStockLocation(cache, location, storageDevice, existingModule.Name);
                    }
                    if (previewChanges)
                    {
                        return true;
                    }
                    var newLocation = new TStockLocation
                    {
                        Name = "01",
                        StorageDeviceId = storageDeviceId,
                        StorageModuleId = existingModule.Id,
                        Z = null,
                        Y = null,
                        X = null,
                        Status = StockLocationStatus.Active,
                        Dimension = new Dimension
                        {
                            Y = drawer.Height <= 0 ? null : drawer.Height
                        }
                    };
                    this.StockLocationService.Add(newLocation);
                }

                // When controlled mode is enabled the hardware has a 'controlled' lock type that allows
                // the board to sense individual drawers being used.
                if (!drawer.IsControlled)
                {
                    // Removes locations without a Y value or with Y above the reported compartment
                    // count. Example: with 4 compartments, stored Y values 1 to 6 lose Y = 5 and Y
                    // = 6.
                    var uncontrolledLocations = existingStockLocations.Where(sl => sl.StorageModuleId == existingModule.Id && (!sl.Y.HasValue || sl.Y.Value > drawer.Compartments)).ToArray();
                    foreach (var location in uncontrolledLocations)
                    {
                        if (previewChanges)
                        {
                            return true;
                        }
                        RemoveStockLocation(cache, location, storageDevice, existingModule.Name);
                    }
                }
            }

            var drawerAddresses = drawers.Select(x => x.Id).ToArray();

            // A module is removed when its parsed address matches no drawer id in the
            // configuration. Each of its locations is withdrawn first, then the module is deleted.
            var modulesToRemove = existingModules.Where(e => !drawerAddresses.Contains(uint.Parse(e.Address))).ToArray();
            foreach (var module in modulesToRemove)
            {
                var locationsToRemove = existingStockLocations.Where(sl => sl.StorageModuleId == module.Id).ToArray();
                foreach (var stockLocation in locationsToRemove)
                {
                    if (previewChanges)
                    {
                        return true;
                    }
                    RemoveStockLocation(cache, stockLocation, storageDevice, module.Name);
                }
                if (previewChanges)
                {
                    return true;
                }
                RemoveStorageModule(module, "Lista2023");
            }

            return !previewChanges;
        }

        /// <summary>
        /// Applies an AutoLockerFX box list to the existing modules only. Each module whose address
        /// matches a box number and has no location gets one location. Each module without a
        /// matching box has its locations removed. Modules are never created or deleted, and the
        /// method returns true whenever it does not throw.
        /// </summary>
        public bool RescanAutoCribAutoLockerFX(string storageDeviceId, string configuration)
        {
            if (string.IsNullOrWhiteSpace(configuration))
            {
                return true;
            }

            Log.AutoCribAutoLockerFXNewBoardDiscovery(configuration);

            var autoBook = AutoLockerFXBox.Deserialize(configuration);
            var storageDevice = this.StorageDeviceService.Get().Where(x => x.Id == storageDeviceId).FirstOrDefault();
            var existingModules = GetStorageModules().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();
            var existingStockLocations = GetStockLocations().Where(x => x.StorageDeviceId == storageDeviceId).ToArray();
            var cache = PrepareCacheContext();

            foreach (var module in existingModules)
            {
                var existingStockLocationNames = existingStockLocations.Where(x => x.StorageModuleId == module.Id);

                // The module address is parsed as an integer for each comparison. An address that
                // is not a number throws.
                if (autoBook.Any(x => x.Number == int.Parse(module.Address)))
                {
                    if (existingStockLocationNames.Count() == 0)
                    {
                        AddAutoLockerFXStockLocation(storageDeviceId, module);
                    }
                }
                else
                {
                    if (existingStockLocationNames.Count() > 0)
                    {
                        foreach (var stockLocation in existingStockLocationNames)
                        {
                            RemoveStockLocation(cache, stockLocation, storageDevice, module.Name);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Loads assignments grouped by location id, stock location codes grouped by location id,
        /// and module RFID codes grouped by module id. These are used later by removal and code
        /// replacement.
        /// </summary>
        private RescanCacheContext PrepareCacheContext()
        {
            var cache = new RescanCacheContext();
            cache.ItemLocationAssignments = this.GetItemLocationAssignments().GroupBy(x => x.LocationId).ToDictionary(x => x.Key, x => x.ToArray());
            cache.CodeEntities = this.GetCodeEntities().Where(x => x.EntityType == "StockLocation").GroupBy(x => x.EntityId).ToDictionary(x => x.Key, x => x.ToArray());
            cache.ModuleCodeEntities = this.GetCodeEntities().Where(x => x.EntityType == "StorageModule" && x.CodeType == CodeType.RFID).GroupBy(x => x.EntityId).ToDictionary(x => x.Key, x => x.ToArray());
            return cache;
        }

        /// <summary>
        /// Considers only names that are not being deleted and exist on both sides. It returns the
        /// pairs whose width is out of tolerance, after writing the rounded new width into the
        /// stored location's Dimension.X. Dimension.X must already have a value.
        /// </summary>
        private Tuple<IStockLocation, LantarioLocation>[] GetStockLocationsForAssignmentClean(
            string[] locationIdsDelete,
            Dictionary<string, LantarioLocation> askLocationsDic,
            Dictionary<string, IStockLocation> stockLocationsDic)
        {
            var result = new List<Tuple<IStockLocation, LantarioLocation>>();

            foreach (var locationId in stockLocationsDic.Keys.Except(locationIdsDelete))
            {
                var stocjLocationFound = stockLocationsDic.Where(x => x.Key == locationId).Select(x => x.Value).FirstOrDefault();
                var askLocationFound = askLocationsDic.Where(x => x.Key == locationId).Select(x => x.Value).FirstOrDefault();

                if (stocjLocationFound is object && askLocationFound is object)
                {
                    //It is added only if size has changed otherwise ignore
                    if (!IsDimensionsInTolerance(stocjLocationFound.Dimension.X.Value, askLocationFound.PositionWidth))
                    {
                        // This change is made on the in-memory instance. It is stored only when
                        // RescanLantario later calls Update for the pair.
                        stocjLocationFound.Dimension.X = ConvertDimensionValue(askLocationFound.PositionWidth);
                        result.Add(Tuple.Create(stocjLocationFound, askLocationFound));
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Lantario locations use Z = the location number from the file, Y = 1 and X = the module
        /// Order. Width and depth are rounded to whole numbers.
        /// </summary>
        private void AddStockLocation(RescanCacheContext cache, string storageDeviceId, IStorageModule module, LantarioLocation lantarioLocation, IReadOnlyCollection<LantarioLocation> shelveLocations, string storageModuleCode)
        {
            // Z is parsed from the two-character location name, so a name that is not a number
            // throws at this point.
            var newStockLocation = new TStockLocation
            {
                StorageDeviceId = storageDeviceId,
                StorageModuleId = module.Id,
                Z = int.Parse(lantarioLocation.Name),
                Y = 1,
                X = module.Order,
                Status = StockLocationStatus.Active,
                Dimension = new Dimension
                    {
                        X = ConvertDimensionValue(lantarioLocation.PositionWidth),
                        Z = ConvertDimensionValue(lantarioLocation.PositionDepth)
                    }
            };

            this.StockLocationService.Add(newStockLocation);

            // The new location's codes are created right after it is added, because they refer to
            // its Id.
            var newAssignmentLocationCodes = lantarioLocation.GetAllPositionCodes(shelveLocations, storageModuleCode);
            ReplaceStockLocationCodes(cache, newStockLocation, newAssignmentLocationCodes, module.Name);
        }

        /// <summary>
        /// Creates one location with Z = 1 and X = the module Order. It has no name and no
        /// dimensions, and it gets no codes.
        /// </summary>
        private void AddAutoLockerFXStockLocation(string storageDeviceId, IStorageModule module)
        {
            var newStockLocation = new TStockLocation
            {
                StorageDeviceId = storageDeviceId,
                StorageModuleId = module.Id,
                Z = 1,
                Y = null,
                X = module.Order,
                Status = StockLocationStatus.Active,
                Dimension = new Dimension()
            };

            this.StockLocationService.Add(newStockLocation);
        }

        /// <summary>
        /// Order of steps: the assignments are booked out and deleted, then the location itself is
        /// deleted. Finally an empty code list deletes (and logs) every code the snapshot holds for
        /// it.
        /// </summary>
        private void RemoveStockLocation(RescanCacheContext cache, IStockLocation stockLocation, StorageDevice storageDevice, string moduleName)
        {
            RemoveStockLocationAssignments(cache, stockLocation, storageDevice);

            this.StockLocationService.Delete(stockLocation.Id);
            ReplaceStockLocationCodes(cache, stockLocation, Array.Empty<string>(), moduleName);
        }

        /// <summary>
        /// The removal is logged only when the delete call reports success.
        /// </summary>
        private void RemoveStorageModule(IStorageModule module, string manufacturer)
        {
            if (this.StorageModuleService.Delete(module.Id))
            {
                Log.StorageModuleRemoving(Thread.CurrentPrincipal.GetCustomerId(), manufacturer, module.Id, module.StorageDeviceId);
            }
        }

        /// <summary>
        /// Uses the snapshot of assignments, so an assignment created during this rescan is not
        /// seen here.
        /// </summary>
        private void RemoveStockLocationAssignments(RescanCacheContext cache, IStockLocation stockLocation, StorageDevice storageDevice)
        {
            var existingAssignments = cache.GetItemLocationAssignments(stockLocation.Id);
            foreach (var assignment in existingAssignments)
            {
                // A serial-numbered assignment produces one withdrawal of quantity 1 for each
                // serial number. Any other assignment produces a single withdrawal of its whole
                // quantity. In both cases the assignment is deleted afterwards.
                if (assignment is ItemLocationAssignmentView ilav && ilav.SerialNumbers != null && ilav.SerialNumbers.Count() > 0)
                {
                    foreach (var serialNumber in ilav.SerialNumbers)
                    {
                        var withdraw = new Withdraw
                        {
                            ItemId = assignment.ItemId,
                            Quantity = 1,
                            StockLocationId = stockLocation.Id,
                            LocationRule = assignment.Rule,
                            UserName = Thread.CurrentPrincipal.GetUserName(),
                            DeviceId = storageDevice.DeviceId,
                            SerialNumber = serialNumber
                        };
                        this.WithdrawService.AddWithdraw(withdraw, null);
                    }
                }
                else
                {
                    var withdraw = new Withdraw
                    {
                        ItemId = assignment.ItemId,
                        Quantity = assignment.Quantity,
                        StockLocationId = stockLocation.Id,
                        LocationRule = assignment.Rule,
                        UserName = Thread.CurrentPrincipal.GetUserName(),
                        DeviceId = storageDevice.DeviceId
                    };

                    this.WithdrawService.AddWithdraw(withdraw, null);
                }

                this.ItemLocationAssignmentService.Delete(assignment.Id);
            }
        }

        /// <summary>
        /// The new width is rounded first. Example: current 300 with new 301.4 rounds to 301, a
        /// difference of 1, which is within tolerance. New 302.6 rounds to 303, a difference of 3,
        /// which is outside it.
        /// </summary>
        private bool IsDimensionsInTolerance(int currentWidth, double newWidth)
        {
            if (Math.Abs(currentWidth - ConvertDimensionValue(newWidth)) <= 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Math.Round without a mode rounds midpoints to the even neighbour: 2.5 gives 2 and 3.5
        /// gives 4.
        /// </summary>
        private int ConvertDimensionValue(double dimensionValue)
        {
            return (int)Math.Round(dimensionValue, 0);
        }

        /// <summary>
        /// Deletes the module's RFID codes as listed in the snapshot, without logging.
        /// </summary>
        private void RemoveShelfCode(RescanCacheContext cache, string storageModuleId)
        {
            var existingModuleCodes = cache.GetModuleCodeEntities(storageModuleId);
            foreach (var code in existingModuleCodes)
            {
                this.CodeEntityService.Delete(code.Id);
            }
        }

        /// <summary>
        /// Makes a location's RFID codes equal to the given list. Codes already present are kept,
        /// missing ones are created, and leftover codes are deleted. In this method addedCodes
        /// holds the kept existing entities, removedCodes holds the newly created ones, and what is
        /// left in the dictionary is deleted.
        /// </summary>
        private void ReplaceStockLocationCodes(RescanCacheContext cache, IStockLocation location, IEnumerable<string> codes, string moduleName)
        {
            var addedCodes = new List<ICodeEntity>();
            var removedCodes = new List<ICodeEntity>();

            // The dictionary is a copy built from the snapshot, so removing entries from it leaves
            // the cache unchanged.
            var locationRelatedCodeEntities = cache.GetCodeEntities(location.Id).ToDictionary(x => x.Id);

            foreach (var code in codes)
            {
                // Only RFID entities can be matched. A stored code of another type with the same
                // text is not reused and gets deleted below.
                var existingCode = locationRelatedCodeEntities.Values.FirstOrDefault(x => x.Code == code && x.CodeType == CodeType.RFID);

                if (existingCode is object)
                {
                    addedCodes.Add(existingCode);
                    locationRelatedCodeEntities.Remove(existingCode.Id);
                }
                else
                {
                    // A new code is created for each listed code that has no RFID match. If the
                    // list contains the same code twice, two entities are created.
                    var codeEntity = new TCodeEntity
                    {
                        EntityId = location.Id,
                        EntityType = "StockLocation",
                        CodeType = CodeType.RFID,
                        Code = code
                    };

                    this.CodeEntityService.Add(codeEntity);
                    removedCodes.Add(codeEntity);
                }
            }

            // Any entities still left were not in the list, so they are deleted.
            foreach (var removedCode in locationRelatedCodeEntities.Values)
            {
                this.CodeEntityService.Delete(removedCode.Id);
            }

            // RFID codes
            if (removedCodes.Any() || addedCodes.Any() || locationRelatedCodeEntities.Any())
            {
                // The log entry is written only when something was kept, created or deleted, so a
                // location with no codes before or after logs nothing.
                Log.ConfigurationServiceUpdatedCodesForLocation(moduleName, location, removedCodes.ToArray(), locationRelatedCodeEntities.Values.ToArray(), addedCodes.ToArray());
            }
        }

        /// <summary>
        /// One compartment of a Signifi drawer, produced by GetHardwareLocations. Width and depth
        /// are measured in grid units and Height holds the drawer's height step. The physical sizes
        /// are in millimetres.
        /// </summary>
        internal class CompartmentLocation
        {
            public const short MaxRows = 8;
            public const short MaxColumns = 7;
            private const float Drawer3InchInnerHeight = 2.77f;
            private const float Drawer6InchInnerHeight = 6.2f;
            private readonly static (float, float) BaseSize = (4.68f, 2.31f);

            public short Row { get; set; }
            public short Column { get; set; }
            public short RowIndex { get; set; }
            public short ColumnIndex { get; set; }
            public short? Width { get; set; }
            public short? Depth { get; set; }
            public short? Height { get; set; }

            /// <summary>
            /// Formats the two indexes as two digits each. Example: RowIndex 2 and ColumnIndex 3
            /// give "02-03".
            /// </summary>
            public string GetDefaultName() => string.Format("{0:D2}-{1:D2}", RowIndex, ColumnIndex);
            /// <summary>
            /// Multiplies by the base compartment width, then by 25.4 to convert inches to
            /// millimetres, and floors the result. Example: width 2 gives 2 × 4.68 × 25.4 = 237.7,
            /// which floors to 237.
            /// </summary>
            public int GetPhysicalWidth() => (int)Math.Floor(Width.GetValueOrDefault() * BaseSize.Item1 * 25.4f);
            /// <summary>
            /// Example: depth 2 gives (2 × 2.31 + 0.72) × 25.4 = 135.6, which floors to 135. An
            /// unset depth gives 0.
            /// </summary>
            public int GetPhysicalDepth() => (int)Math.Floor((Depth.GetValueOrDefault() * BaseSize.Item2 + this.GetAdditionalDepth()) * 25.4f);
            /// <summary>
            /// Height steps 1 and 2 give 70 and 157. Any other step gives 0, so taller drawers get
            /// no physical height.
            /// </summary>
            public int GetPhysicalHeight() => Height switch
            {
                1 => (int)Math.Floor(Drawer3InchInnerHeight * 25.4f),
                2 => (int)Math.Floor(Drawer6InchInnerHeight * 25.4f),
                _ => 0,
            };

            /// <summary>
            /// Adds 0.72 for every depth unit beyond the first. Depth 1 or less adds nothing.
            /// </summary>
            private float GetAdditionalDepth() => Depth.GetValueOrDefault() <= 1 ? 0.0f : 0.72f * (Depth.GetValueOrDefault() - 1);
        }

        /// <summary>
        /// One box entry of an AutoLockerFX configuration. Only Number is used, where it is matched
        /// against module addresses.
        /// </summary>
        private class AutoLockerFXBox
        {
            public int Number { get; set; }

            public string Type { get; set; }

            /// <summary>
            /// Expects a JSON array of boxes. Any deserialisation error is rethrown with this
            /// context as the inner exception.
            /// </summary>
            public static AutoLockerFXBox[] Deserialize(string content)
            {
                try
                {
                    return JsonConvert.DeserializeObject<AutoLockerFXBox[]>(content);
                }
                catch (Exception exc)
                {
                    throw new Exception("BoardDiscovering: Error parsing AutoCrib AutoLockerFX vending machine locations.", exc);
                }
            }
        }

        /// <summary>
        /// One location parsed from a line of a Lantario file. Widths and depths are kept as read
        /// and are rounded only when they are stored.
        /// </summary>
        private class LantarioLocation
        {
            public string Shelf { get; set; }

            public string Name { get; set; }

            public double AxisX { get; set; }

            public double AxisY { get; set; }

            public double PositionWidth { get; set; }

            public double PositionDepth { get; set; }

            public string PositionCode { get; set; }

            /// <summary>
            /// The whole parse runs inside one try block, so a single bad line aborts the whole
            /// file rather than just being skipped.
            /// </summary>
            public static LantarioLocation[] ConvertFromLines(string[] fileLines)
            {
                var result = new List<LantarioLocation>();
                try
                {
                    foreach (var fileLine in fileLines)
                    {
                        // The line is split on semicolons with empty fields kept, so field
                        // positions stay fixed. Field 5 is never read.
                        var parameters = fileLine.Split(new string[] { ";" }, StringSplitOptions.None);
                        if (parameters.Length >= 9)
                        {
                            // Field 2 must have at least four characters: the first two give the
                            // shelf and the next two the name. Numbers are parsed with the
                            // invariant culture, so the decimal separator must be a dot.
                            var shelvePosition = new LantarioLocation
                            {
                                Shelf = parameters[2].Substring(0, 2),
                                Name = parameters[2].Substring(2, 2),
                                AxisX = double.Parse(parameters[3], CultureInfo.InvariantCulture),
                                AxisY = double.Parse(parameters[4], CultureInfo.InvariantCulture),
                                PositionWidth = double.Parse(parameters[6], CultureInfo.InvariantCulture),
                                PositionDepth = double.Parse(parameters[7], CultureInfo.InvariantCulture),
                                PositionCode = parameters[8]
                            };

                            result.Add(shelvePosition);
                        }
                    }
                }
                catch (Exception exc)
                {
                    throw new Exception("RescanLantario: Error parsing Lantario vending machine locations.", exc);
                }

                return result.ToArray();
            }

            /// <summary>
            /// Builds the codes covering this location's share of the shelf width. shelveLocations
            /// must contain this very instance, because the match uses reference equality. Without
            /// a module code, or without a match, the list is empty.
            /// </summary>
            public IReadOnlyCollection<string> GetAllPositionCodes(IReadOnlyCollection<LantarioLocation> shelveLocations, string storageModuleCode)
            {
                if (!string.IsNullOrEmpty(storageModuleCode))
                {
                    // Only the text before the first "¦" is used, with every "AGN" removed from
                    // it.
                    var shelveCode = storageModuleCode.Split(new string[] { "¦" }, StringSplitOptions.None)[0].Replace("AGN", string.Empty);

                    var totalWidth = 0.0;
                    // Widths are divided by 10 and summed across the locations that come before
                    // this one in AxisX order, giving the start of its range.
                    foreach (var shelveLocation in shelveLocations.OrderBy(x => x.AxisX))
                    {
                        //Add all codes of locations at the back of the current one
                        if (this == shelveLocation)
                        {
                            // Example: earlier widths 120 and 80 give a start of 20, and a width
                            // of 60 ends the range before 26. The even numbers 20, 22 and 24
                            // become three codes, each "APN" plus the number plus "¦" plus the
                            // shelf code. Only numbers up to 100 are produced.
                            return Enumerable.Range(1, 100)
                                             .Where(x => x % 2 == 0)
                                             .SkipWhile(x => x < totalWidth)
                                             .TakeWhile(x => x < totalWidth + PositionWidth / 10.0)
                                             .Select(x => "APN" + x.ToString().PadLeft(2, '0') + "¦" + shelveCode)
                                             .ToArray();
                        }
                        else
                        {
                            totalWidth += shelveLocation.PositionWidth / 10.0;
                        }
                    }
                }

                return new string[0];
            }
        }

        /// <summary>
        /// Pre-rescan lookups keyed by location or module id. They are filled once by
        /// PrepareCacheContext and never changed afterwards.
        /// </summary>
        private class RescanCacheContext
        {
            public Dictionary<string, IItemLocationAssignment[]> ItemLocationAssignments { get; set; }

            public Dictionary<string, ICodeEntity[]> CodeEntities { get; set; }

            public Dictionary<string, ICodeEntity[]> ModuleCodeEntities { get; set; }

            /// <summary>
            /// A location with no entry yields an empty array rather than null, so callers can loop
            /// over the result without checks. The two methods below follow the same rule.
            /// </summary>
            public IItemLocationAssignment[] GetItemLocationAssignments(string locationId)
            {
                if (this.ItemLocationAssignments.TryGetValue(locationId, out var result))
                {
                    return result;
                }

                return Array.Empty<IItemLocationAssignment>();
            }

            public ICodeEntity[] GetCodeEntities(string entityId)
            {
                if (this.CodeEntities.TryGetValue(entityId, out var result))
                {
                    return result;
                }

                return Array.Empty<ICodeEntity>();
            }

            public ICodeEntity[] GetModuleCodeEntities(string entityId)
            {
                if (this.ModuleCodeEntities.TryGetValue(entityId, out var result))
                {
                    return result;
                }

                return Array.Empty<ICodeEntity>();
            }
        }
    }
}
