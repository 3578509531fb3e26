/*
 * Maps ItemOwnCategory rows for import and export, with a required first category level, nine
 * further invisible levels and a hidden Id. Validation, storage and setup callbacks each run
 * inside a fresh Autofac scope that is disposed afterwards, and the setup path also turns off lazy
 * loading and proxies on that scope's DbContext. CreateLifeTimeScopeContext lets a caller keep one
 * scope open across many entities, bundling it with the batch validator and the storage service.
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
	public class ImportExportItemOwnCategoryConfiguration : EntityConfiguration<ImportExportItemOwnCategory>, ILifetimeScopeContextProvider<ImportExportItemOwnCategory>
	{
		private readonly IContainer _container;

		public ImportExportItemOwnCategoryConfiguration(IContainer container) : base(null, null, "ItemOwnCategory", false)
		{
			_container = container;

			HasProperty(x => x.Id).AsHidden().AsInvisible(true);
			HasProperty(x => x.IsDeleted);
			// Only the first tree level is required; levels 2 to 10 are optional and invisible.
			HasProperty(x => x.CategoryTreeItem).IsRequired();
			HasProperty(x => x.CategoryTreeItem2).AsInvisible(true);
			HasProperty(x => x.CategoryTreeItem3).AsInvisible(true);
			HasProperty(x => x.CategoryTreeItem4).AsInvisible(true);
			HasProperty(x => x.CategoryTreeItem5).AsInvisible(true);
			HasProperty(x => x.CategoryTreeItem6).AsInvisible(true);
			HasProperty(x => x.CategoryTreeItem7).AsInvisible(true);
			HasProperty(x => x.CategoryTreeItem8).AsInvisible(true);
			HasProperty(x => x.CategoryTreeItem9).AsInvisible(true);
			HasProperty(x => x.CategoryTreeItem10).AsInvisible(true);
		}

		/// <summary>
		/// Every Excel id passes this check, because knownKeys and excelId are ignored and true is
		/// returned even for empty or duplicate ids.
		/// </summary>
		protected override bool IsExcelIdValid(string[] knownKeys, string excelId)
		{
			return true;
		}

		protected override void ValidatorAction(Action<IEntityValidationService<ImportExportItemOwnCategory>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				action(scope.Resolve<IImportExportItemOwnCategoryValidationService>());
			}
		}

		protected override void ServiceAction(Action<IDataTransferStorage<ImportExportItemOwnCategory>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				action(scope.Resolve<IImportExportItemOwnCategoryService>());
			}
		}

		protected override void SetupAction(Action<IDataTransferStorage<ImportExportItemOwnCategory>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				var context = scope.Resolve<DbContext>();
				context.Configuration.LazyLoadingEnabled = false;
				context.Configuration.ProxyCreationEnabled = false;
				action(scope.Resolve<IImportExportItemOwnCategoryService>());
			}
		}

		/// <summary>
		/// Unlike the other overrides, the scope opened here is not disposed. It is handed to the
		/// returned context along with the services resolved from it, so those services live as
		/// long as that context keeps the scope. No DbContext settings are changed on this path.
		/// </summary>
		public ILifetimeScopeContext<ImportExportItemOwnCategory> CreateLifeTimeScopeContext()
		{
			var container = _container.BeginLifetimeScope();
			// The as cast yields null when the resolved validation service does not implement
			// IManyEntitiesValidationService, and that null is passed on to the context.
			return new LifetimeScopeImportExportStockContext<ImportExportItemOwnCategory>(container, container.Resolve<IImportExportItemOwnCategoryValidationService>() as IManyEntitiesValidationService<ImportExportItemOwnCategory>, container.Resolve<IImportExportItemOwnCategoryService>());
		}
	}
}
