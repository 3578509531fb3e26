/*
 * Fills in missing values on a serialized item instance comment before the base service stores it.
 * A missing id gets a new GUID string, a missing user name comes from the current thread
 * principal, and a missing timestamp becomes the current UTC time.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration
{
	using System;
	using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
	using Eldatix.TorvaNia.Stock.DailyUse;
	using Eldatix.TorvaNia.Security;
	using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
	using Eldatix.TorvaNia.Infrastructure.Data;

	public sealed class AdministrationSerializedItemInstanceCommentService : AdministrationStockEntityService<SerializedItemInstanceComment, DailyUseSerializedItemInstanceComment>, IAdministrationSerializedItemInstanceCommentService
	{
		public AdministrationSerializedItemInstanceCommentService(ISerializedItemInstanceCommentRepository repository, ObjectCopier copier) 
            : base(repository, copier)
		{
		}

		public override void Add(SerializedItemInstanceComment item)
		{
			if (string.IsNullOrEmpty(item.Id))
				item.Id = Guid.NewGuid().ToString();

			// Only the part after the first backslash is kept: "DOMAIN\name" becomes "name". With
			// no backslash, IndexOf gives -1, so Substring(0) keeps the whole name.
			item.UserName = item.UserName ?? System.Threading.Thread.CurrentPrincipal.GetUserName().Substring(System.Threading.Thread.CurrentPrincipal.GetUserName().IndexOf("\\") + 1);
			item.Timestamp = item.Timestamp ?? DateTimeOffset.UtcNow;
			base.Add(item);
		}
	}
}
