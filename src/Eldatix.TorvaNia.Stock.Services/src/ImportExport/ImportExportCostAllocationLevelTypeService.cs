/*
 * Adapts cost allocation level types for import and export by wrapping the domain service and
 * routing every single-item add, update and delete through a batch method. Each batch method opens
 * a unit of work named after the service and method, and makes one batch call to the wrapped
 * service inside it. Query limits base queries to types whose IsFixed is false. Imported instances
 * are set up in one batch, keyed by the imported instance they came from.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
	public class ImportExportCostAllocationLevelTypeService : DataTransferStorageServiceWrapper<CostAllocationLevelType, ImportExportCostAllocationLevelType>, IImportExportCostAllocationLevelTypeService
	{
		private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;
		private ICostAllocationLevelTypeService CALevelTypeService => (ICostAllocationLevelTypeService)Service;
		public ImportExportCostAllocationLevelTypeService(ICostAllocationLevelTypeService service, ObjectCopier objectCopier,
								  IUnitOfWorkConfigurator unitOfWorkConfigurator)
								  : base(service, objectCopier)
		{
			_unitOfWorkConfigurator = unitOfWorkConfigurator;
		}
		protected override IQueryable<CostAllocationLevelType> Query(IQueryable<CostAllocationLevelType> queryable)
		{
			// Fixed types are filtered out here, so queries built on this override never return
			// them for export or editing.
			return base.Query(queryable).Where(x => x.IsFixed == false);
		}

		public IReadOnlyCollection<ImportExportCostAllocationLevelType> GetMany()
		{
			var result = new List<ImportExportCostAllocationLevelType>();
			result.AddRange(Get());
			return result.AsReadOnly();
		}
		public override void Add(ImportExportCostAllocationLevelType instance)
		{
			AddMany(new[] { instance });
		}
		public override bool Update(ImportExportCostAllocationLevelType instance, string id)
		{
			UpdateMany(new[] { instance });
			// The result is true whatever UpdateMany does; a failure can only surface as an
			// exception.
			return true;
		}
		public void AddMany(IReadOnlyCollection<ImportExportCostAllocationLevelType> entities)
		{
			using (_unitOfWorkConfigurator.BeginUnitOfWork("ImportExportCostAllocationLevelTypeService.AddMany"))
			{
				// Added items are converted to domain entities with MapWrappedEntity first, while
				// UpdateMany passes the import-export objects to the wrapped service unchanged.
				CALevelTypeService.AddMany(entities.Select(MapWrappedEntity).ToArray());
			}
		}

		public void UpdateMany(IReadOnlyCollection<ImportExportCostAllocationLevelType> entities)
		{
			using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportCostAllocationLevelTypeService)}.{nameof(UpdateMany)}"))
			{
				CALevelTypeService.UpdateMany(entities);
			}
		}

		public override bool Delete(string id)
		{
			// Single throws InvalidOperationException when no entity from Get has this id, or when
			// more than one does.
			DeleteMany(new[] { Get().Single(x => x.Id == id) });
			return true;
		}
		public void DeleteMany(IReadOnlyCollection<ImportExportCostAllocationLevelType> entities)
		{
			// A HashSet drops duplicate ids and gives fast Contains checks while filtering.
			var ids = new HashSet<string>(entities.Select(x => x.Id));
			// The stored entities are loaded before the unit of work opens, so DeleteMany receives
			// domain objects rather than the import-export copies passed in.
			var costAllocationLevelsTypes = Service.Get()
			.Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
			.ToArray();
			using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportCostAllocationLevelTypeService)}.{nameof(DeleteMany)}"))
			{
				CALevelTypeService.DeleteMany(costAllocationLevelsTypes);
			}
		}
		public override ImportExportCostAllocationLevelType SetupInstance(IImportedInstance importedInstance)
		{
			return SetupManyInstances(new[] { importedInstance }).Single().Value;
		}
		public IDictionary<IImportedInstance, ImportExportCostAllocationLevelType> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
		{
			// First throws on an empty collection, and the properties read from the first instance
			// are applied to every instance in the batch.
			var properties = EntityConfigurationHelper.GetImportedProperties(instances.First());
			// ToDictionary throws if two imported instances wrap the same object, and the cast
			// fails if an Instance is not an ImportExportCostAllocationLevelType; the map lets
			// each result be returned under its imported instance.
			var instancesCache = instances.ToDictionary(x => (ImportExportCostAllocationLevelType)x.Instance, x => x);
			return SetupMany(instancesCache.Keys, properties)
				.ToDictionary(x => instancesCache[x.Key], x => x.Value);
		}
	}
}
