/*
 * Exposes cost allocation sets to import/export by wrapping the set service given to the
 * constructor. Single-item Add, Update, Delete and SetupInstance each wrap their argument in a
 * one-element collection and call the matching batch method. AddMany, UpdateMany and the delete
 * call in DeleteMany each run inside a unit of work named after the operation. SetupManyInstances
 * applies imported property values and links each result back to its imported record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportCostAllocationSetService 
        : DataTransferStorageServiceWrapper<CostAllocationSet, ImportExportCostAllocationSet>,
          IImportExportCostAllocationSetService
    {
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// This cast holds because the constructor only accepts an ICostAllocationSetService and
        /// passes it to the base as Service.
        /// </summary>
        private ICostAllocationSetService CASetService => (ICostAllocationSetService)Service;

        public ImportExportCostAllocationSetService(ICostAllocationSetService service, ObjectCopier objectCopier,
            IUnitOfWorkConfigurator unitOfWorkConfigurator)
            : base(service, objectCopier)
        {
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
        }

        public IReadOnlyCollection<ImportExportCostAllocationSet> GetMany()
        {
            var list = new List<ImportExportCostAllocationSet>();
            // Copies the wrapped results into a new list, so the returned read-only view does not
            // change if the underlying source changes later.
            list.AddRange(base.Get());

            return list.AsReadOnly();
        }

        public override void Add(ImportExportCostAllocationSet instance)
        {
            AddMany(new[] { instance });
        }

        /// <summary>
        /// The id argument is not used and true is returned in every case; the instance itself is
        /// passed to UpdateMany.
        /// </summary>
        public override bool Update(ImportExportCostAllocationSet instance, string id)
        {
            UpdateMany(new[] { instance });
            return true;
        }

        public void AddMany(IReadOnlyCollection<ImportExportCostAllocationSet> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportCostAllocationSetService.AddMany"))
            {
                // Each incoming set is converted with MapWrappedEntity before the stored service
                // receives it. UpdateMany, by contrast, passes its entities through unconverted.
                CASetService.AddMany(entities.Select(MapWrappedEntity).ToArray());
            }
        }

        public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationSet> entities)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork(nameof(ImportExportCostAllocationSetService) + "." + nameof(UpdateMany)))
            {
                CASetService.UpdateMany(entities);
            }
        }

        public override bool Delete(string id)
        {
            // Single throws unless exactly one set returned by Get has this id.
            DeleteMany(new[] { Get().Single(x => x.Id == id) });
            return true;
        }

        public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationSet> entities)
        {
            // The HashSet removes duplicate ids, so passing the same set twice still leads to a
            // single delete.
            var ids = new HashSet<string>(entities.Select(x => x.Id));
            // Every predicate tests membership in the id set, so the sets actually deleted are the
            // ones fetched from the service, not the instances the caller passed in.
            var casets = Service.Get().Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
                                         .ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork(nameof(ImportExportCostAllocationSetService) + "." + nameof(DeleteMany)))
            {
                CASetService.DeleteMany(casets);
            }
        }

        public override ImportExportCostAllocationSet SetupInstance(IImportedInstance importedInstance)
        {
            return SetupManyInstances(new[] { importedInstance }).Single().Value;
        }

        public IDictionary<IImportedInstance, ImportExportCostAllocationSet> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            // The property list is taken from the first instance only and then applied to every
            // instance. An empty collection makes First throw.
            var properties = EntityConfigurationHelper.GetImportedProperties(instances.First());

            // The import/export instance becomes the lookup key, so two records holding the same
            // instance make ToDictionary throw. SetupMany must return those same instances as keys
            // for the lookup back to each imported record to succeed.
            var instancesCache = instances.ToDictionary(x => (ImportExportCostAllocationSet)x.Instance, x => x);
            return SetupMany(instancesCache.Keys, properties)
                  .ToDictionary(x => instancesCache[x.Key], x => x.Value);
        }
    }
}
