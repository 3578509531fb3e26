/*
 * Keeps "daily use" override records on top of base storage modules, with both kinds sharing the
 * same Id. Add, Update and AddOrUpdate all go through Add. Add first matches the item to a base
 * module by device, order and address, then stores that module's Version as LinkedEntityVersion,
 * and finally inserts or updates the override. Reads merge both sources by Id. For each Id the
 * record with the highest order version is shown, the override wins a tie, and deleted results are
 * hidden. Delete is a soft delete: it flags an existing override, or creates a flagged override
 * copied from the merged view.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure.Data;


namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Repository in the base class holds the override records; the two extra repositories supply
    /// the base storage devices and modules they are merged with.
    /// </summary>
    public class DailyUseStorageModuleService : StockEntityService<DailyUseStorageModule>,
                                                IDailyUseStorageModuleService
    {
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly IStorageModuleRepository _storageModuleRepository;

        public DailyUseStorageModuleService(IDailyUseStorageModuleRepository repository,
                                            IStorageDeviceRepository storageDeviceRepository,
                                            IStorageModuleRepository storageModuleRepository,
                                            ObjectCopier copier)
            :base(repository, copier)
        {
            _storageDeviceRepository = storageDeviceRepository;
            _storageModuleRepository = storageModuleRepository;
        }

        /// <summary>
        /// The Id and LinkedEntityVersion are resolved before the existence check, so an item sent
        /// without an Id can still hit an existing override that reused the base module's Id.
        /// </summary>
        public override void Add(DailyUseStorageModule item)
        {
            var entity = UpdateEntityProperties(item);
            if (Repository.Get(entity.Id) == null)
            {
                base.Add(entity);
            }
            else
            {
                entity.Version = null;
                base.Update(entity, entity.Id);
            }            
        }

        /// <summary>
        /// SingleOrDefault throws if two base modules share the same device, order and address.
        /// When none match, storageModule is null and the fallbacks below apply.
        /// </summary>
        private DailyUseStorageModule UpdateEntityProperties(DailyUseStorageModule item)
        {
            var storageModule = _storageModuleRepository.Get()
                                .SingleOrDefault(module => module.StorageDeviceId == item.StorageDeviceId &&
                                                          module.Order == item.Order &&
                                                          module.Address == item.Address);
            // A caller-supplied Id is kept. Otherwise the override takes the matched base module's
            // Id, which lets the merge pair the two records. If no base module matched, a new GUID
            // makes it a standalone module.
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = storageModule?.Id ?? Guid.NewGuid().ToString();
            }
            
            // The linked version decides precedence when merging. Example: a base module at
            // Version 5 gives LinkedEntityVersion 5, both sides rank at 5, and the override wins
            // the tie. If the base later moves to Version 6, the base wins until the override is
            // saved again. With no base match the value is 0.
            item.LinkedEntityVersion = storageModule?.Version ?? 0;

            return item;
        }

        /// <summary>
        /// Returns the same instance passed in, now carrying the resolved Id and
        /// LinkedEntityVersion.
        /// </summary>
        public DailyUseStorageModule AddOrUpdate(DailyUseStorageModule entity)
        {
            Add(entity);
            return entity;
        }

        /// <summary>
        /// The id argument is used only when the item has no Id of its own. The item's Id takes
        /// precedence. The result is always true, whatever Add does.
        /// </summary>
        public override bool Update(DailyUseStorageModule item, string id)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = id;
            }
            Add(item);

            return true;
        }

        public override bool Delete(string id)
        {
            // First path: an override already exists for this id.
            var dailyUseEntity = Repository.Get(id);
            if (dailyUseEntity != null)
            {
                // Running UpdateEntityProperties again refreshes LinkedEntityVersion to the base
                // module's current Version. The deleted override then ties or outranks the base in
                // the merge, so the module stays hidden.
                dailyUseEntity.IsDeleted = true;

                return base.Update(UpdateEntityProperties(dailyUseEntity), id);
            }

            // Second path: there is no override yet, so the merged view over all devices (null
            // deviceId) is searched. Deleted modules are already filtered out of it, so an id
            // whose current record is deleted is not found here.
            var entityView = GetEntitiesViews(null).SingleOrDefault(x => x.Id == id);
            if (entityView != null)
            {
                // The current merged values are copied into a new override, flagged as deleted,
                // and linked through AddOrUpdate.
                var dailyUseStorageModule = Transform(entityView);
                dailyUseStorageModule.IsDeleted = true;
                AddOrUpdate(dailyUseStorageModule);

                return true;
            }

            // Reached when the id has no override and no visible merged view.
            return false;
        }

        /// <summary>
        /// Uses the same ranking as the merge but with the Type values swapped: the override is 0
        /// here, and ascending ThenBy lets it win a tie. The IsDeleted flag is ignored. The result
        /// is null when neither source has the id.
        /// </summary>
        public string GetStorageModuleName(string id)
        {
            var dailyUseStorageModules = Repository.Get()
                                   .Where(x => x.Id == id)
                                   .Select(x => new
                                                {x.Name, OrderVersion = x.LinkedEntityVersion, Type = 0})
                                   .ToArray();

            var storageModules = _storageModuleRepository.Get()
                                 .Where(x => x.Id == id)
                                 .Select(x => new {x.Name, OrderVersion = x.Version, Type = 1})
                                 .ToArray();

            return dailyUseStorageModules.Concat(storageModules)
                                         .OrderByDescending(x => x.OrderVersion)
                                         .ThenBy(x => x.Type)
                                         .FirstOrDefault()?.Name;
        }

        public IQueryable<StorageModuleView> GetEntitiesIncludedViews(string deviceId)
        {
            return GetEntitiesIncludedViews(deviceId, null);
        }

        public IQueryable<StorageModuleView> GetEntitiesIncludedViews(string deviceId, string storageDeviceId)
        {
            // With a null deviceId every storage device is loaded. ToDictionary throws if two
            // devices share an Id.
            var allStorageDevices = (deviceId == null
                                        ? _storageDeviceRepository.Get()
                                        : _storageDeviceRepository.Get().Where(x => x.DeviceId == deviceId))
                                    .ToDictionary(x => x.Id);
            // Only modules whose StorageDeviceId is in this set are returned, whichever source
            // they come from.
            var storageDeviceIds = allStorageDevices.Keys.ToArray();

            // Base modules are ranked by their own Version and tagged Type 0.
            var storageModules = _storageModuleRepository.Get()
                                                         .Where(storageModule =>
                                                                    (storageDeviceId == null || storageModule.StorageDeviceId == storageDeviceId)
                                                                     && storageDeviceIds.Contains(storageModule.StorageDeviceId))
                                                         .Select(storageModule => new
                                                                                      {
                                                                                          storageModule.Id,
                                                                                          storageModule.Version,
                                                                                          Type = 0,
                                                                                          OrderVersion = storageModule.Version,
                                                                                          storageModule.IsDeleted,
                                                                                          storageModule.Name,
                                                                                          storageModule.Address,
                                                                                          storageModule.Description,
                                                                                          storageModule.Order,
                                                                                          storageModule.ConnectedModuleId,
                                                                                          storageModule.StorageDeviceId,
                                                                                          storageModule.DefaultStockLocationDimension,
                                                                                          storageModule.FirstDimension,
                                                                                          storageModule.SecondDimension,
                                                                                          storageModule.IsControlled
                                                                                      })
                                                         .AsEnumerable();

            // Overrides are ranked by the base Version they were linked to and tagged Type 1, so
            // they win ties in the merge.
            var dailyUseStorageModule = Repository.Get()
                                                   .Where(storageModule =>
                                                              (storageDeviceId==null || storageModule.StorageDeviceId == storageDeviceId)
                                                               && storageDeviceIds.Contains(storageModule.StorageDeviceId))
                                                   .Select(storageModule => new
                                                                                {
                                                                                    storageModule.Id,
                                                                                    storageModule.Version,
                                                                                    Type = 1,
                                                                                    OrderVersion = storageModule.LinkedEntityVersion,
                                                                                    storageModule.IsDeleted,
                                                                                    Name = storageModule.Name,
                                                                                    Address = storageModule.Address,
                                                                                    Description = storageModule.Description,
                                                                                    Order = storageModule.Order,
                                                                                    ConnectedModuleId = storageModule.ConnectedModuleId,
                                                                                    storageModule.StorageDeviceId,
                                                                                    storageModule.DefaultStockLocationDimension,
                                                                                    storageModule.FirstDimension,
                                                                                    storageModule.SecondDimension,
                                                                                    storageModule.IsControlled
                                                                                });

            // Both sources are pulled into memory and grouped by Id. Current is the record with
            // the highest OrderVersion, with ties going to Type 1. EditVersion is the override's
            // own Version when one exists, otherwise the base Version, so edits are checked
            // against the record that will be written. Deletion is tested only after Current is
            // chosen, which is how a deleted override hides a live base module. The result is an
            // in-memory sequence wrapped by AsQueryable.
            return dailyUseStorageModule.AsEnumerable()
                                        .Concat(storageModules)
                                        .GroupBy(groupped => groupped.Id)
                                        .Select(group => new {Current = group.OrderByDescending(module => module.OrderVersion)
                                                     .ThenByDescending(module => module.Type)
                                                     .FirstOrDefault(),
                                                 EditVersion = (group.FirstOrDefault(module => module.Type == 1)
                                                               ?? group.FirstOrDefault()).Version})
                                        .Where(module => !module.Current.IsDeleted)
                                        .Select(module => new {module, storageDevice = allStorageDevices.ContainsKey(module.Current.StorageDeviceId) ? allStorageDevices[module.Current.StorageDeviceId] : null})
                                        .Select(a => new StorageModuleView
                                        {
                                            Id = a.module.Current.Id,
                                            Version = a.module.EditVersion,
                                            Name = a.module.Current.Name,
                                            Address = a.module.Current.Address,
                                            Description = a.module.Current.Description,
                                            IsControlled = a.module.Current.IsControlled,
                                            Order = a.module.Current.Order,
                                            ConnectedModuleId = a.module.Current.ConnectedModuleId,
                                            StorageDeviceId = a.module.Current.StorageDeviceId,
                                            FirstDimension = a.module.Current.FirstDimension,
                                            SecondDimension = a.module.Current.SecondDimension,
                                            DefaultStockLocationDimension = a.module.Current.DefaultStockLocationDimension,
                                            StorageDevice = a.storageDevice
                                        }).AsQueryable();
        }

        public IQueryable<StorageModuleView> GetEntitiesViews(string deviceId)
        {
            return GetEntitiesViews(deviceId, null);
        }

        /// <summary>
        /// Same as the included views; both overload pairs return the same merged data.
        /// </summary>
        public IQueryable<StorageModuleView> GetEntitiesViews(string deviceId, string storageDeviceId)
        {
            return GetEntitiesIncludedViews(deviceId, storageDeviceId);
        }

        /// <summary>
        /// Hides the base Transform. A fresh entity is filled by Copier from the view. Delete uses
        /// this to build a new override.
        /// </summary>
        public new DailyUseStorageModule Transform(StorageModuleView view)
        {
            var entity = new DailyUseStorageModule();
            Copier.CopyProperties(view, entity);
            return entity;
        }

        /// <summary>
        /// Reverse direction: a fresh view is filled from the override entity through Copier.
        /// </summary>
        public new StorageModuleView Transform(DailyUseStorageModule storageModule)
        {
            var view = new StorageModuleView();
            Copier.CopyProperties(storageModule, view);
            return view;
        }
    }
}
