/*
 * Manages item categories for administration and pushes change notifications to the stock
 * notification client. Adds and updates notify after the base operation. The hierarchy methods
 * walk a category tree depth-first, matching nodes by name under their parent's id, with null for
 * the top level; updating creates missing nodes, deleting removes matched leaves.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed class AdministrationItemCategoryService : ItemCategoryService, IAdministrationItemCategoryService
	{
		private readonly IStockNotificationClient _stockNotificationClient;

		public AdministrationItemCategoryService(IItemCategoryRepository repository,
			  IStockNotificationClient stockNotificationClient, ObjectCopier copier)
			: base(repository, copier)
		{
			_stockNotificationClient = stockNotificationClient;
		}

        public override void Add(ItemCategory item)
        {
            base.Add(item);
            // The returned Task is not awaited, so Add returns before the notification is sent and
            // any failure only reaches the log.
            NotifyManyCategoriesChangedAsync(_stockNotificationClient, new[] { item.Id });
        }

        public override bool Update(ItemCategory item, string id)
        {
            var updateResult = base.Update(item, id);
            // Notifies with the id argument, not item.Id, and does so whatever base.Update
            // returned.
            NotifyManyCategoriesChangedAsync(_stockNotificationClient, new[] { id });

            return updateResult;
        }

        public void UpdateHierarchy(ItemCategory hierarchyCategory)
		{
			UpdateHierarchy(hierarchyCategory, null);
		}

		private void UpdateHierarchy(ItemCategory hierarchyCategory, string parentId)
		{
			// Example: for a tree A > B, A is looked up with ParentId null, then B with ParentId
			// set to A's id.
			var existingCategoryId = Repository.Get()
										.Where(x => x.Name == hierarchyCategory.Name && x.ParentId == parentId)
										.Select(x => x.Id).FirstOrDefault();

			if (string.IsNullOrEmpty(existingCategoryId))
			{
				var newCategory = new ItemCategory { Name = hierarchyCategory.Name, ParentId = parentId };
				// Goes through this class's Add, so every created category also triggers a
				// notification.
				Add(newCategory);
				existingCategoryId = newCategory.Id;
			}

			// A null Children makes the comparison false, so the node counts as having no
			// children.
			if (hierarchyCategory.Children?.Count() > 0)
			{
				foreach (var child in hierarchyCategory.Children)
				{
					UpdateHierarchy(child, existingCategoryId);
				}
			}
		}

		public void DeleteHierarchy(ItemCategory hierarchyCategory)
		{
			DeleteHierarchy(hierarchyCategory, null);
		}

		/// <summary>
		/// Only leaves of the given tree are deleted: for A &gt; B, B is removed and A kept. A node
		/// that is not found skips its whole subtree, and deletion goes straight to the repository
		/// without notifying.
		/// </summary>
		private void DeleteHierarchy(ItemCategory hierarchyCategory, string parentId)
		{
			var existingCategoryId = Repository.Get()
											  .Where(x => x.Name == hierarchyCategory.Name && x.ParentId == parentId)
											  .Select(x => x.Id).FirstOrDefault();

			if (string.IsNullOrEmpty(existingCategoryId))
			{
				return;
			}

			if (hierarchyCategory.Children?.Count() > 0)
			{
				foreach (var child in hierarchyCategory.Children)
				{
					DeleteHierarchy(child, existingCategoryId);
				}
			}
			else
			{
				Repository.Delete(existingCategoryId);
			}
		}

        internal static Task NotifyManyCategoriesChangedAsync(IStockNotificationClient stockNotificationClient,
              IReadOnlyCollection<string> categoryIds)
		{
            if(categoryIds == null || !categoryIds.Any())
			{
                return Task.CompletedTask;
			}

			// Read on the calling thread before the work is queued, so the caller's customer id is
			// captured.
			var customerId = Thread.CurrentPrincipal.GetCustomerId();
            return Task.Run(() =>
            {
                try
                {
                    stockNotificationClient.NotifyManyCategoriesChanged(customerId, categoryIds);
                }
                catch (System.Exception e)
                {
                    // Exceptions are logged instead of thrown, so the Task the caller gets
                    // completes without a fault.
                    StockEventSource.AdministrationLog.Failure(e);
                }
            });
        }
    }
}
