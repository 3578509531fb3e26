/*
 * Maps the cost allocation rows attached to pick lists for import and export under the name
 * PickListCostAllocations. Each row names a pick list, an order, an allocation step, an allocation
 * set by external id and an optional value, while the level and definition ids are import-only.
 * Validation, storage and setup callbacks each get a service from a fresh Autofac scope that is
 * disposed once the callback returns, and setup also turns off lazy loading and proxies on that
 * scope's DbContext.
 */
using System;
using System.Data.Entity;
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Validation.ImportExport;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
	public class ImportExportPickListCARelationConfiguration : EntityConfiguration<ImportExportPickListCARelation>
	{
		private readonly IContainer _container;

		public ImportExportPickListCARelationConfiguration(IContainer container) : base(null, null, "PickListCostAllocations", false)
		{
			_container = container;

			HasProperty(x => x.PickListId).IsRequired();
			HasProperty(x => x.Order).IsRequired();
			HasProperty(x => x.CALevelId).ForImportOnly();
			HasProperty(x => x.CADefinitionId).ForImportOnly();
			HasProperty(x => x.CostAllocationStep).IsRequired();
			// The allocation set is referenced by its external id under the display name
			// CostAllocationSet, and Value appears as CostAllocationValue.
			HasProperty(x => x.CostAllocationSetExternalId).IsRequired().WithDisplayName("CostAllocationSet");
			HasProperty(x => x.Value).WithDisplayName("CostAllocationValue");
		}
		
		protected override void ValidatorAction(Action<IEntityValidationService<ImportExportPickListCARelation>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				action(scope.Resolve<IImportExportPickListCARelationValidationService>());
			}
		}

		protected override void ServiceAction(Action<IDataTransferStorage<ImportExportPickListCARelation>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				action(scope.Resolve<IImportExportPickListCARelationService>());
			}
		}

		protected override void SetupAction(Action<IDataTransferStorage<ImportExportPickListCARelation>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				// The context comes from the same scope as the service and is configured before
				// the action runs, so these settings apply only if the service shares this
				// DbContext instance.
				var context = scope.Resolve<DbContext>();
				context.Configuration.LazyLoadingEnabled = false;
				context.Configuration.ProxyCreationEnabled = false;
				action(scope.Resolve<IImportExportPickListCARelationService>());
			}
		}
	}
}
