/*
 * Maps ItemNotification records for import and export. The constructor registers the columns, and
 * three overrides give the base class either a validation service or a storage service. Each
 * override opens its own Autofac lifetime scope from the shared container, resolves the service,
 * runs the supplied callback and disposes the scope when the callback returns, so a resolved
 * service must not be kept past that call. SetupAction differs from ServiceAction only in
 * switching off lazy loading and proxy creation on the scope's DbContext first.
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
	public class ImportExportItemNotificationConfiguration : EntityConfiguration<ImportExportItemNotification>
	{
		/// <summary>
		/// Root container kept for the object's whole lifetime; every override creates a
		/// short-lived child scope from it rather than resolving directly from it.
		/// </summary>
		private readonly IContainer _container;

		/// <summary>
		/// The entity name passed to the base is the simple type name of ItemNotification, so it
		/// stays in step with that type if it is renamed.
		/// </summary>
		public ImportExportItemNotificationConfiguration(IContainer container) : base(null, null, typeof(ItemNotification).Name, false)
		{
			_container = container;

			HasProperty(x => x.Id).WithDisplayName("ItemId");
			HasProperty(x => x.RecipientsAddress);

			// Eleven notification groups follow, from Pick through Inventory, and each registers
			// the same three nested properties, 33 in all.
			HasProperty(x => x.Pick.IsEmail);
			HasProperty(x => x.Pick.IsNotification);
			HasProperty(x => x.Pick.NotificationMessage);

			HasProperty(x => x.Return.IsEmail);
			HasProperty(x => x.Return.IsNotification);
			HasProperty(x => x.Return.NotificationMessage);

			HasProperty(x => x.Purchase.IsEmail);
			HasProperty(x => x.Purchase.IsNotification);
			HasProperty(x => x.Purchase.NotificationMessage);

			HasProperty(x => x.GoodsReceived.IsEmail);
			HasProperty(x => x.GoodsReceived.IsNotification);
			HasProperty(x => x.GoodsReceived.NotificationMessage);

			HasProperty(x => x.Scrap.IsEmail);
			HasProperty(x => x.Scrap.IsNotification);
			HasProperty(x => x.Scrap.NotificationMessage);

			HasProperty(x => x.PickForService.IsEmail);
			HasProperty(x => x.PickForService.IsNotification);
			HasProperty(x => x.PickForService.NotificationMessage);

			HasProperty(x => x.RestockFromService.IsEmail);
			HasProperty(x => x.RestockFromService.IsNotification);
			HasProperty(x => x.RestockFromService.NotificationMessage);

			HasProperty(x => x.LoanTime.IsEmail);
			HasProperty(x => x.LoanTime.IsNotification);
			HasProperty(x => x.LoanTime.NotificationMessage);

			HasProperty(x => x.CriticalQuantity.IsEmail);
			HasProperty(x => x.CriticalQuantity.IsNotification);
			HasProperty(x => x.CriticalQuantity.NotificationMessage);

			HasProperty(x => x.CommentOnPickReturnRestock.IsEmail);
			HasProperty(x => x.CommentOnPickReturnRestock.IsNotification);
			HasProperty(x => x.CommentOnPickReturnRestock.NotificationMessage);

			HasProperty(x => x.Inventory.IsEmail);
			HasProperty(x => x.Inventory.IsNotification);
			HasProperty(x => x.Inventory.NotificationMessage);

			// IsDeleted is the only property here marked import-only, and it also passes false for
			// invisibility.
			HasProperty(x => x.IsDeleted).ForImportOnly().AsInvisible(false);
		}

		protected override void ValidatorAction(Action<IEntityValidationService<ImportExportItemNotification>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				action(scope.Resolve<IImportExportItemNotificationValidationService>());
			}
		}

		protected override void ServiceAction(Action<IDataTransferStorage<ImportExportItemNotification>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				action(scope.Resolve<IImportExportItemNotificationService>());
			}
		}

		protected override void SetupAction(Action<IDataTransferStorage<ImportExportItemNotification>> action)
		{
			using (var scope = _container.BeginLifetimeScope())
			{
				var context = scope.Resolve<DbContext>();
				// With lazy loading and proxies off, EF6 returns plain entity objects whose
				// navigation properties are filled only when a query includes them. This is set
				// before the action runs so that all of its queries use it, and it reaches the
				// service only if the service gets this same DbContext instance from the scope.
				context.Configuration.LazyLoadingEnabled = false;
				context.Configuration.ProxyCreationEnabled = false;
				action(scope.Resolve<IImportExportItemNotificationService>());
			}
		}
	}
}
