/*
 * Adapts the cost allocation level domain service to import and export. On export, the base
 * mapping copies each stored level into a wrapper, and the internal level type id and set id are
 * then replaced by a level type name and a set external id taken from the id store. On import,
 * SetupManyInstances runs the base setup and turns those names back into ids. Single-item Add,
 * Update and Delete route through the batch methods. AddMany and UpdateMany run the domain call
 * inside a named unit of work.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportCostAllocationLevelService :
        DataTransferStorageServiceWrapper<CostAllocationLevel, ImportExportCostAllocationLevel>,
        IImportExportCostAllocationLevelService
    {
        /// <summary>
        /// Two-way lookup between internal level type and set ids and their exported names, used by
        /// setup on import and by MapEntity on export.
        /// </summary>
        private readonly ICostAllocationLevelTypeIdStore _costAllocationLevelTypeIdStore;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;
        /// <summary>
        /// Typed view of the base Service; the cast holds because the constructor hands the base an
        /// ICostAllocationLevelService.
        /// </summary>
        private ICostAllocationLevelService CALevelService => (ICostAllocationLevelService)Service;

        public ImportExportCostAllocationLevelService(
            ICostAllocationLevelService service,
            ICostAllocationLevelTypeIdStore costAllocationLevelTypeIdStore,
            ObjectCopier objectCopier,
            IUnitOfWorkConfigurator unitOfWorkConfigurator)
            : base(service, objectCopier)
        {
            _costAllocationLevelTypeIdStore = costAllocationLevelTypeIdStore;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        /// <summary>
        /// Copies the base Get results into a new list and wraps it read-only, so callers cannot
        /// add to or remove from what they receive.
        /// </summary>
        public IReadOnlyCollection<ImportExportCostAllocationLevel> GetMany()
        {
            var instances = new List<ImportExportCostAllocationLevel>();

            instances.AddRange(Get());

            return new ReadOnlyCollection<ImportExportCostAllocationLevel>(instances);
        }

        public override void Add(ImportExportCostAllocationLevel instance)
        {
            AddMany(new[] { instance });
        }

        /// <summary>
        /// The id argument is not used; the instance is sent as a one-item batch and true is
        /// returned once UpdateMany completes.
        /// </summary>
        public override bool Update(ImportExportCostAllocationLevel instance, string id)
        {
            UpdateMany(new[] { instance } );

            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportCostAllocationLevel> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportCostAllocationLevelService.AddMany"))
            {
                // Each wrapper is mapped back to a CostAllocationLevel with MapWrappedEntity
                // before the batch reaches the domain service inside the unit of work.
                CALevelService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationLevel> entities)
        {
            // The wrappers reach the domain service as they are, without MapWrappedEntity, inside
            // a unit of work named from the type and method names.
            using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportCostAllocationLevelService)}.{nameof(UpdateMany)}"))
                CALevelService.UpdateMany(entities);
        }

        public override bool Delete(string id)
        {
            // Single throws when no exported level has this id or when more than one does; the
            // match is passed on as a one-item batch.
            DeleteMany(new[] { Get().Single(x => x.Id == id) });

            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationLevel> entities)
        {
            // Only the ids of the passed wrappers are used; the HashSet gives quick Contains
            // checks in the filter below.
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            // The stored CostAllocationLevel entities are read again and narrowed to those ids, so
            // the domain service receives its own entity objects rather than wrappers.
            var existingEntities = Service.Get()
                .Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
                .ToArray();

            CALevelService.DeleteMany(existingEntities);
        }

        public override ImportExportCostAllocationLevel SetupInstance(IImportedInstance importedInstance)
        {
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        /// <summary>
        /// instances.First() throws on an empty collection, and the imported property keys of that
        /// first instance are used for every instance in the batch; ToDictionary throws if two
        /// imported instances carry equal wrapper objects.
        /// </summary>
        public IDictionary<IImportedInstance, ImportExportCostAllocationLevel> SetupManyInstances(
            IReadOnlyCollection<IImportedInstance> instances)
        {
            // Firstly, we retrieve the keys used for setting up the ImportExportCostAllocationLevel instances.
            string[] useKeysInSetup = EntityConfigurationHelper.GetImportedProperties(instances.First());

            // We need to cache the imported instances with their actual ImportExportCostAllocationLevel because we
            // will lose the reference from the called instance when calling SetupMany.
            Dictionary<ImportExportCostAllocationLevel, IImportedInstance> instancesCache = instances.ToDictionary(
                x => (ImportExportCostAllocationLevel)x.Instance,
                x => x);

            // Each key that SetupMany returns is looked up in the cache to find its imported
            // instance, which relies on SetupMany keying its result by the same wrapper objects it
            // was given.
            return SetupMany(instancesCache.Keys.ToArray(), useKeysInSetup).ToDictionary(
                x => instancesCache[x.Key],
#pragma warning disable S3358 // Ternary operators should not be nested
                x =>
                {
                    ImportExportCostAllocationLevel instance = x.Value;

                    // LevelTypeId is resolved only when a level type name was imported; otherwise
                    // it keeps whatever value SetupMany left.
                    if (!string.IsNullOrEmpty(instance.LevelTypeName))
                    {
                        instance.LevelTypeId = _costAllocationLevelTypeIdStore.GetLevelTypeId(instance.LevelTypeName);
                    }

                    // The set id is looked up on every instance, even when SetExternalId is null
                    // or empty; the store decides what that yields.
                    instance.SetId = _costAllocationLevelTypeIdStore.GetSetId(instance.SetExternalId);

                    return instance;
                });
#pragma warning restore S3358 // Ternary operators should not be nested
        }

        protected override ImportExportCostAllocationLevel MapEntity(CostAllocationLevel entity)
        {
            // Export direction: after the base copy, internal ids are replaced by readable keys,
            // the reverse of the lookups in SetupManyInstances.
            var mapEntity = base.MapEntity(entity);
            mapEntity.LevelTypeName = _costAllocationLevelTypeIdStore.GetLevelTypeName(entity.LevelTypeId);
            mapEntity.SetExternalId = _costAllocationLevelTypeIdStore.GetSetExternalId(entity.SetId);
            return mapEntity;
        }
    }
}
