/*
 * Maps pick list headers for import and export under the name PickLists. The external id is shown
 * as PickListId, and the name, quantity-change and fixed-quantity flags are required. Each
 * callback resolves its service from a new Autofac scope that is disposed when the callback
 * returns, and SetupAction first disables lazy loading and proxy creation on the scope's
 * DbContext.
 */
using System;
using System.Data.Entity;
using Autofac;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
	public class ImportExportPickListConfiguration : EntityConfiguration<ImportExportPickList>
	{
		private readonly IContainer _container;

		public ImportExportPickListConfiguration(IContainer container) : base(null, null, "PickLists", false)
		{
			_container = container;

			HasProperty(x => x.ExternalId).IsRequired().WithDisplayName("PickListId");
			HasProperty(x => x.Name).IsRequired();
			HasProperty(x => x.AllowChangeQuantity).IsRequired();
            HasProperty(x => x.FixedQuantities).IsRequired();
            HasProperty(x => x.TargetDate);
			HasProperty(x => x.DeviceId);
			HasProperty(x => x.AllowPickMoreThanRequested);
			HasProperty(x => x.ActiveTillDate);
		}

		protected override void ValidatorAction(Action<IEntityValidationService<ImportExportPickList>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				// The validator is resolved as IPickListValidationService from the general Stock
				// validation contracts rather than from an import-export validation interface. It
				// is passed where an IEntityValidationService of ImportExportPickList is expected.
				action(scope.Resolve<IPickListValidationService>());
			}
		}

		protected override void ServiceAction(Action<IDataTransferStorage<ImportExportPickList>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				action(scope.Resolve<IImportExportPickListService>());
			}
		}

		protected override void SetupAction(Action<IDataTransferStorage<ImportExportPickList>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				// The settings are applied before the action runs so that its queries load plain
				// objects without lazy-loaded navigation properties.
				var context = scope.Resolve<DbContext>();
				context.Configuration.LazyLoadingEnabled = false;
				context.Configuration.ProxyCreationEnabled = false;
				action(scope.Resolve<IImportExportPickListService>());
			}
		}
	}
}
