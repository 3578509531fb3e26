/*
 * Persists stock items and keeps their ServiceCalibration child and their custom field values
 * aligned with the change-tracking base. Add and Update copy the item's audit data onto the
 * calibration before handing off to the base. The initial-state and current-state overrides attach
 * a detached copy of the tracked calibration. They then swap the flat CustomField columns for one
 * CustomFieldValues map built from locally tracked value rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class ItemDbRepository : ChangeTrackingEntityDbRepository<Item>,
        IItemRepository
    {
        /// <summary>
        /// Runs once, before the type is first used, and adds the calibration to the base's
        /// AlwaysSerializedFields list.
        /// </summary>
        static ItemDbRepository()
        {
            AlwaysSerializedFields.Add("ServiceCalibration");
        }

        private readonly IItemCategoryRepository _itemCategoryRepository;

        public ItemDbRepository(DbContext context, IItemCategoryRepository itemCategoryRepository) : base(context)
        {
            _itemCategoryRepository = itemCategoryRepository;
        }

        public override void Add(Item item)
        {
            // New items start at version 1, which is set before UpdateNestedElements so the
            // calibration copies it.
            item.Version = 1;
            UpdateNestedElements(item, false);

            base.Add(item);
        }

        public override bool Update(Item item, string id)
        {
            // Passing true stamps the calibration with the current time and the next version
            // number.
            UpdateNestedElements(item, true);

            return base.Update(item, id);
        }

        protected override void UpdateInternalIds(Item item)
        {
            // Unlike the other keys, the alternative item is resolved only when its key is null.
            // FindLocal is tried before the Get() query. A blank AlternativeItemId gives null.
            item.AlternativeItemInternalId = item.AlternativeItemInternalId == null
                ? string.IsNullOrEmpty(item.AlternativeItemId)
                    ? (int?)null
                    : FindLocal(item.AlternativeItemId)?.InternalId ??
                      Get().Where(x => x.Id == item.AlternativeItemId).Select(x => x.InternalId).SingleOrDefault()
                : item.AlternativeItemInternalId;

            item.CategoryInternalId = item.CategoryInternalId == null
                ? string.IsNullOrEmpty(item.CategoryId)
                    ? (int?)null
                    : _itemCategoryRepository.Get().Where(x => x.Id == item.CategoryId).Select(x => x.InternalId).SingleOrDefault()
                : item.CategoryInternalId;

             base.UpdateInternalIds(item);
        }

        protected override ExpandoObject GetEntityInitialState(Item entity)
        {
            // The calibration is found in the context's local cache by the item's InternalId. An
            // added entry has no original values, so its current values stand in.
            // Clone().ToObject() yields a detached copy, which is set before the base call so the
            // snapshot includes it.
            var item = DbContext.Set<ServiceCalibration>().Local.SingleOrDefault(x => x.Item.InternalId == entity.InternalId);
            if (item != null)
            {
                var itemEntry = DbContext.Entry(item);
                entity.ServiceCalibration = (ServiceCalibration)(itemEntry.State == EntityState.Added ? itemEntry.CurrentValues : itemEntry.OriginalValues).Clone().ToObject();
            }

            var initialState = base.GetEntityInitialState(entity);

            // Only locally tracked value rows of this item that are not deleted feed the snapshot.
            var customFields = DbContext.Set<ItemCustomFieldValue>().Local
                .Where(x => x.ItemId == entity.Id && !x.IsDeleted)
                .Select(x =>
                {
                    var customFieldEntry = DbContext.Entry(x);
                    return (ItemCustomFieldValue)(customFieldEntry.State == EntityState.Added ? customFieldEntry.CurrentValues : customFieldEntry.OriginalValues).Clone().ToObject();
                })
                .ToList();

            UpdateCustomFields(initialState, customFields);
            return initialState;
        }

        protected override ExpandoObject GetEntityCurrentState(Item entity)
        {
            var item = DbContext.Set<ServiceCalibration>().Local.SingleOrDefault(x => x.Item.InternalId == entity.InternalId);
            if (item != null)
            {
                entity.ServiceCalibration = (ServiceCalibration)DbContext.Entry(item).CurrentValues.Clone().ToObject();
            }

            var currentState = base.GetEntityCurrentState(entity);
            var customFields = DbContext.Set<ItemCustomFieldValue>().Local
                .Where(x => x.ItemId == entity.Id && !x.IsDeleted)
                .Select(x => (ItemCustomFieldValue)DbContext.Entry(x).CurrentValues.Clone().ToObject())
                .ToList();

            UpdateCustomFields(currentState, customFields);
            return currentState;
        }

        private void UpdateCustomFields(ExpandoObject itemStateObj, IReadOnlyCollection<ItemCustomFieldValue> customFields)
        {
            
            // The flat CustomField1-3 keys are dropped. When any values exist, one
            // CustomFieldValues map keyed by CustomFieldId is added: e.g. two rows give {"F1":
            // "a", "F2": "b"}. A repeated CustomFieldId makes ToDictionary throw, and an empty
            // list adds no key.
            var state = itemStateObj as IDictionary<string, object>;
            if (state.ContainsKey("CustomField1")) state.Remove("CustomField1");
            if (state.ContainsKey("CustomField2")) state.Remove("CustomField2");
            if (state.ContainsKey("CustomField3")) state.Remove("CustomField3");

            if (customFields != null && customFields.Any())
            {
                state.Add("CustomFieldValues", customFields
                    .Select(x => new { x.CustomFieldId, x.Value })
                    .ToDictionary(x => x.CustomFieldId, y => y.Value));
            }
        }

        private void UpdateNestedElements(Item item, bool isUpdate)
        {
            if (item.ServiceCalibration == null)
            {
                return;
            }

            item.ServiceCalibration.Item = item.ServiceCalibration.Item ?? item;
            // On add, the calibration takes the item's LastModified if set. On update, it always
            // takes the current UTC time, and its Version becomes the item's Version + 1, e.g. 3
            // gives 4. A missing user or customer falls back to the current thread principal.
            item.ServiceCalibration.LastModified = isUpdate ? DateTimeOffset.UtcNow : (item.LastModified ?? DateTimeOffset.UtcNow);
            item.ServiceCalibration.ModifiedBy = item.ModifiedBy ?? Thread.CurrentPrincipal.GetUserName();
            item.ServiceCalibration.CreatedOn = item.CreatedOn ?? DateTimeOffset.UtcNow;
            item.ServiceCalibration.CreatedBy = item.CreatedBy ?? Thread.CurrentPrincipal.GetUserName();
            item.ServiceCalibration.Version = isUpdate ? item.Version + 1 : item.Version;
            item.ServiceCalibration.CustomerId = item.CustomerId ?? Thread.CurrentPrincipal.GetCustomerId();
        }
    }
}
