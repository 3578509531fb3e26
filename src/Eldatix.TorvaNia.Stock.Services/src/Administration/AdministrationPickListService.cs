/*
 * Provides pick list administration on top of the base pick list service: reads pick lists with a
 * computed status, creates, updates and deletes them, and maps them to and from the client shape.
 * Writes start with CollectRelations, which copies the incoming item, cost allocation, user and
 * user group relations into separate lists and strips them from the entity. The entity fields are
 * then saved, and each CreateOrUpdate method compares its list against the stored relations. On
 * reads, UpdateStatus or ValidatePickListStatuses work out Expired or Inactive from the
 * ActiveTillDate, the cost allocation set and the device, and change Status on the loaded objects.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    using Eldatix.TorvaNia.Domain.Model;
    using Eldatix.TorvaNia.Domain.Services;
    using Eldatix.TorvaNia.Infrastructure.Data;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
    using Eldatix.TorvaNia.Stock.Contracts.Services;
    using Eldatix.TorvaNia.Stock.Contracts.Views;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Lookups;

    using System;
    using System.Data.Entity;
    using System.Linq;

    /// <summary>
    /// Pick list service (administration).
    /// </summary>
    public class AdministrationPickListService : PickListService, IAdministrationPickListService
    {
        /// <summary>
        /// The pick list user relation service.
        /// </summary>
        private readonly IPickListUserRelationService _pickListUserRelationService;

        /// <summary>
        /// The pick list user group relation service.
        /// </summary>
        private readonly IPickListUserGroupRelationService _pickListUserGroupRelationService;

        /// <summary>
        /// The pick list item relation service.
        /// </summary>
        private readonly IAdministrationPickListItemRelationService _pickListItemRelationService;

        /// <summary>
        /// The pick list CA relation repository.
        /// </summary>
        private readonly IPickListCARelationRepository _pickListCARelationRepository;

        /// <summary>
        /// The cost allocation level repository.
        /// </summary>
        private readonly ICostAllocationLevelRepository _costAllocationLevelRepository;

        /// <summary>
        /// The cost allocation instance repository.
        /// </summary>
        private readonly ICostAllocationInstanceRepository _costAllocationInstanceRepository;

        /// <summary>
        /// The cost allocation set repository.
        /// </summary>
        private readonly ICostAllocationSetRepository _costAllocationSetRepository;

        /// <summary>
        /// The device repository.
        /// </summary>
        private readonly IDeviceRepository _deviceRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdministrationPickListService"/> class.
        /// </summary>
        /// <param name="repository">The pick list repository.</param>
        /// <param name="pickListItemRelationRepository">The pick list item relation repository.</param>
        /// <param name="pickListUserRelationService">The pick list user relation service.</param>
        /// <param name="pickListUserGroupRelationService">The pick list user group relation service.</param>
        /// <param name="pickListItemRelationService">The pick list item relation service.</param>
        /// <param name="pickListCARelationRepository">The pick list CA relation repository.</param>
        /// <param name="costAllocationLevelRepository">The cost allocation level repository.</param>
        /// <param name="costAllocationSetRepository">The cost allocation set repository.</param>
        /// <param name="costAllocationInstanceRepository">The cost allocation instance repository.</param>
        /// <param name="deviceRepository">The device repository.</param>
        /// <param name="copier">The object copier.</param>
        public AdministrationPickListService(
            IPickListRepository repository,
            IPickListItemRelationRepository pickListItemRelationRepository,
            IPickListUserRelationService pickListUserRelationService,
            IPickListUserGroupRelationService pickListUserGroupRelationService,
            IAdministrationPickListItemRelationService pickListItemRelationService,
            IPickListCARelationRepository pickListCARelationRepository,
            ICostAllocationLevelRepository costAllocationLevelRepository,
            ICostAllocationSetRepository costAllocationSetRepository,
            ICostAllocationInstanceRepository costAllocationInstanceRepository,
            IDeviceRepository deviceRepository,
            ObjectCopier copier)
            : base(repository, pickListItemRelationRepository, copier)
        {
            // Keeps the relation services and the cost allocation and device repositories that the
            // relation sync, deletion and status checks below use; the pick list repository, item
            // relation repository and copier go to the base class.
            _pickListUserRelationService = pickListUserRelationService;
            _pickListUserGroupRelationService = pickListUserGroupRelationService;
            _pickListItemRelationService = pickListItemRelationService;
            _pickListCARelationRepository = pickListCARelationRepository;
            _costAllocationLevelRepository = costAllocationLevelRepository;
            _costAllocationSetRepository = costAllocationSetRepository;
            _costAllocationInstanceRepository = costAllocationInstanceRepository;
            _deviceRepository = deviceRepository;
        }

        /// <inheritdoc/>
        public System.Collections.Generic.IEnumerable<PickList> GetAll(bool activeOnly)
        {
            // ToList loads every pick list with its CARelations into memory, because UpdateStatus
            // reads CARelations and calls other repositories, which cannot be part of the database
            // query. The Select is deferred, so UpdateStatus runs while the caller enumerates the
            // result, and runs again on each further enumeration.
            var query = Repository
                .Get()
                .Include(x => x.CARelations)
                .ToList()
                .Select(this.UpdateStatus);

            // The Active filter is applied after UpdateStatus, so a stored Active list whose
            // ActiveTillDate has passed, or whose cost allocation or device check fails, is left
            // out.
            if (activeOnly)
            {
                query = query.Where(x => x.Status == PickListStatus.Active);
            }

            return query;
        }

        /// <inheritdoc/>
        public System.Collections.Generic.IEnumerable<PickListView> GetView(PickListFilter filter)
        {
            var query = Repository
                .Get()
                .Include(x => x.CARelations)
                .ToList()
                .Select(this.UpdateStatus);

            // A null filter, null statuses or an empty statuses collection all return every list.
            // Otherwise a list is kept when its computed status is one of the given values.
            if (filter?.statuses?.Any() == true)
            {
                query = query.Where(x => filter.statuses.Contains(x.Status));
            }

            // Projects each list to a view without relation data, so only the scalar fields and
            // the computed Status reach the caller.
            return query.Select(x => new PickListView
            {
                Id = x.Id,
                Name = x.Name,
                ExternalId = x.ExternalId,
                ActiveTillDate = x.ActiveTillDate,
                TargetDate = x.TargetDate,
                AllowChangeQuantity = x.AllowChangeQuantity,
                AllowPickMoreThanRequested = x.AllowPickMoreThanRequested,
                FixedQuantities = x.FixedQuantities,
                Status = x.Status
            });
        }

        /// <inheritdoc/>
        public override void Add(PickList item)
        {
            // Relations are collected first because CollectRelations removes the relation
            // collections from the item. With ignoreEmptyArrayItemRelations true, an empty
            // ItemRelations array gives a null item list, and nothing is done for items.
            var (itemRelations, caRelations, userRelations, userGroupRelations) = CollectRelations(item, ignoreEmptyArrayItemRelations: true);
            // AddInternal may generate the Id. The CreateOrUpdate calls build new relation objects
            // from the returned pickList, so they get that Id even when the incoming relations had
            // none.
            var pickList = AddInternal(item);

            // Null is passed as the existing collection because a new list has no stored
            // relations. Every incoming relation is therefore added, and the final delete pass is
            // skipped.
            CreateOrUpdateItemRelations(pickList, itemRelations, null);
            CreateOrUpdateCARelations(pickList, caRelations, null);
            CreateOrUpdateUserRelations(pickList, userRelations, null);
            CreateOrUpdateUserGroupRelations(pickList, userGroupRelations, null);
        }

        /// <summary>
        /// Builds a new entity from selected fields only, leaving out relations and Version. Status
        /// is always Active, whatever the input carries.
        /// </summary>
        private PickList AddInternal(PickList item)
        {
            var pickList = new PickList
            {
                Id = item.Id,
                ExternalId = item.ExternalId,
                Name = item.Name,
                CostAllocationSetId = item.CostAllocationSetId,
                AllowChangeQuantity = item.AllowChangeQuantity,
                AllowPickMoreThanRequested = item.AllowPickMoreThanRequested,
                FixedQuantities = item.FixedQuantities,
                TargetDate = item.TargetDate,
                ActiveTillDate = item.ActiveTillDate,
                DeviceId = item.DeviceId,
                Status = PickListStatus.Active
            };

            // A missing Id is taken from the repository. It is written back to the caller's item
            // as well, so the caller can read the Id after the add.
            if (String.IsNullOrEmpty(pickList.Id))
            {
                // Both objects get the same generated value through the chained assignment.
                pickList.Id = item.Id = Repository.GetId();
            }

            base.Add(pickList);
            return pickList;
        }

        /// <inheritdoc/>
        public void CreateFromAPI(PickList pickList)
        {
            // Saves only the scalar fields. Any relations on the incoming list are not stored on
            // this path.
            AddInternal(pickList);
        }

        /// <inheritdoc/>
        public void CreateFromERP(PickList pickList)
        {
            // Values the ERP does not control are overwritten before the normal Add, so an ERP
            // list never allows picking more than requested and has no expiry date.
            pickList.AllowPickMoreThanRequested = false;
            pickList.ActiveTillDate = null;
            pickList.Status = PickListStatus.Active;

            this.Add(pickList);
        }

        /// <inheritdoc/>
        public override bool Update(PickList item, string id)
        {
            // Public updates ignore an empty item relation array, which keeps the stored item
            // relations. Only UpdateFromERP passes false, so that an empty array clears them.
            return Update(item, id, ignoreEmptyArrayItemRelations: true);
        }

        /// <inheritdoc/>
        public bool UpdateFromAPI(PickList pickList)
        {
            // Single throws when no list has this Id. Only the scalar fields are updated through
            // UpdateInternal, and stored relations are left as they are.
            var existing = this.Get().Where(x => x.Id == pickList.Id).Single();
            return UpdateInternal(existing, pickList);
        }

        /// <inheritdoc/>
        public void UpdateFromERP(PickList pickList)
        {
            // Fields the ERP does not own are copied from the stored list into the incoming one,
            // so the generic update writes back the values it already has.
            var existing = Repository.Get(pickList.Id);
            // A blank or whitespace name from the ERP keeps the stored name rather than clearing
            // it.
            if (string.IsNullOrWhiteSpace(pickList.Name))
            {
                pickList.Name = existing.Name;
            }

            pickList.ExternalId = existing.ExternalId;
            pickList.AllowPickMoreThanRequested = existing.AllowPickMoreThanRequested;
            pickList.ActiveTillDate = existing.ActiveTillDate;
            pickList.Version = existing.Version;
            // With ignoreEmptyArrayItemRelations false, an empty ItemRelations array deletes all
            // item relations of the list, while a null one leaves them unchanged.
            this.Update(pickList, pickList.Id, ignoreEmptyArrayItemRelations: false);
        }

        private bool Update(PickList item, string id, bool ignoreEmptyArrayItemRelations)
        {
            // Must run before the load below, because it takes the incoming relations out of item
            // before UpdateInternal copies fields from it.
            var (itemRelations, caRelations, userRelations, userGroupRelations) =
                CollectRelations(item, ignoreEmptyArrayItemRelations);

            // All four relation collections are loaded so the CreateOrUpdate methods can match
            // incoming relations against stored ones. First throws when no list has the given id.
            var existing = this.Get()
                .Where(x => x.Id == id)
                .Include(x => x.UserRelations)
                .Include(x => x.UserGroupRelations)
                .Include(x => x.ItemRelations)
                .Include(x => x.CARelations)
                .First();

            var result = UpdateInternal(existing, item);

            // Create or modify relations
            CreateOrUpdateItemRelations(existing, itemRelations, existing.ItemRelations);
            // Each sync gets null for "leave unchanged", an empty list for "delete all", or a list
            // that is matched key by key against the stored collection.
            CreateOrUpdateCARelations(existing, caRelations, existing.CARelations);
            CreateOrUpdateUserRelations(existing, userRelations, existing.UserRelations);
            CreateOrUpdateUserGroupRelations(existing, userGroupRelations, existing.UserGroupRelations);
            // The return value is the base update result for the scalar fields; the relation syncs
            // do not change it.
            return result;
        }

        /// <summary>
        /// Copies the editable scalar fields onto the tracked entity. Status is not copied, so
        /// updates never change the stored status.
        /// </summary>
        private bool UpdateInternal(PickList existing, PickList item)
        {
            existing.Name = item.Name;
            existing.ExternalId = item.ExternalId;
            existing.CostAllocationSetId = item.CostAllocationSetId;
            existing.AllowChangeQuantity = item.AllowChangeQuantity;
            existing.AllowPickMoreThanRequested = item.AllowPickMoreThanRequested;
            existing.FixedQuantities = item.FixedQuantities;
            existing.TargetDate = item.TargetDate;
            existing.ActiveTillDate = item.ActiveTillDate;
            existing.DeviceId = item.DeviceId;
            // A null Version on the incoming item keeps the stored Version. A non-null one
            // replaces it before base.Update.
            existing.Version = item.Version ?? existing.Version;

            return base.Update(existing, existing.Id);
        }

        /// <inheritdoc/>
        public override bool Delete(PickList item)
        {
            // Child relations are removed before the pick list itself. Cost allocation relations
            // are deleted through the repository by this class's own DeleteCARelations.
            _pickListItemRelationService.DeleteForPickList(item.Id);
            _pickListUserRelationService.DeleteForPickList(item.Id);
            _pickListUserGroupRelationService.DeleteForPickList(item.Id);
            this.DeleteCARelations(item.Id);

            return base.Delete(item);
        }

        /// <inheritdoc/>
        public override bool Delete(string id)
        {
            // Single throws when the id matches no list. The loaded entity is passed to the
            // overload above, so relations are removed on this path too.
            var item = this.Get().Where(x => x.Id == id).Single();
            return Delete(item);
        }

        /// <inheritdoc/>
        public void DeleteFromERP(string pickListId)
        {
            // Goes through Delete(string), so an ERP delete also removes every relation.
            Delete(pickListId);
        }

        /// <summary>
        /// Expiry comes first: a list that is not Cancelled and has a past ActiveTillDate becomes
        /// Expired, even if it is Inactive. Only lists still Active are then checked for cost
        /// allocation and device, and a failure makes them Inactive. For example, an Active list
        /// whose date has not passed but whose DeviceId names no device becomes Inactive.
        /// </summary>
        private PickList UpdateStatus(PickList pickList)
        {
            // The comparison is strict here, so a list whose ActiveTillDate equals the current
            // instant stays as it is. The batch check in ValidatePickListStatuses uses <= instead.
            if (pickList.Status != PickListStatus.Cancelled && pickList.ActiveTillDate != null && pickList.ActiveTillDate < DateTimeOffset.UtcNow)
            {
                pickList.Status = PickListStatus.Expired;
            }
            else if (pickList.Status == PickListStatus.Active)
            {
                if (!ValidatePickListCostAllocationSet(pickList) ||
                    !ValidatePickListDeviceId(pickList))
                {
                    pickList.Status = PickListStatus.Inactive;
                }
            }

            return pickList;
        }

        /// <summary>
        /// Batch form of UpdateStatus, used by Transform. It returns the reasons each list was made
        /// Inactive, keyed by Id, and changes Status on the given objects. The cost allocation
        /// check runs before the device check. The device check only looks at lists that are still
        /// Active, so a list already made Inactive by the cost allocation check gets no device
        /// reason.
        /// </summary>
        private System.Collections.Generic.IDictionary<string, PickListInvalidReason> ValidatePickListStatuses(PickList[] pickLists)
        {
            var invalidReasons = new System.Collections.Generic.Dictionary<string, PickListInvalidReason>();

            ValidatePickListCostAllocationSet(pickLists, invalidReasons);
            ValidatePickListDeviceId(pickLists, invalidReasons);

            // Update expired lists
            foreach (var pickList in pickLists.Where(x => x.Status != PickListStatus.Cancelled && x.ActiveTillDate != null))
            {
                // The expiry pass runs after validation. A list made Inactive with a past date
                // ends up Expired but keeps its entry in the reasons dictionary. An Expired list
                // whose date now lies in the future goes back to Active.
                if (pickList.ActiveTillDate <= DateTimeOffset.UtcNow)
                {
                    pickList.Status = PickListStatus.Expired;
                }
                else if (pickList.Status == PickListStatus.Expired && pickList.ActiveTillDate > DateTimeOffset.UtcNow)
                {
                    pickList.Status = PickListStatus.Active;
                }
            }
            return invalidReasons;
        }

        /// <summary>
        /// Returns whether the list's cost allocation relations fit a cost allocation set. A list
        /// with no set id and no relations needs no check. A list with relations but no set id has
        /// its set looked up from the relation levels. A list with a set id has that set loaded.
        /// </summary>
        private bool ValidatePickListCostAllocationSet(PickList pickList)
        {
            CostAllocationSet set;

            if (String.IsNullOrEmpty(pickList.CostAllocationSetId))
            {
                if (!PickListHasCostAllocations(pickList))
                {
                    // If the pick list doesn't have any cost allocation we are no need to validate the pick list
                    return true;
                }

                set = this.FindCostAllocationSetForPickList(pickList);
            }
            else
            {
                set = _costAllocationSetRepository.Get().FirstOrDefault(x => x.Id == pickList.CostAllocationSetId);
            }

            // Instances are loaded only when a set was found, so the null check below returns
            // false before they are needed.
            CostAllocationInstance[] instances = set == null ? null : _costAllocationInstanceRepository.Get().Where(x => x.Definition.Level.SetId == set.Id).ToArray();

            // Levels and relations are both sorted by Order before the comparison, so the relation
            // with the lowest Order is checked against the lowest-ordered level.
            if (set == null || !PickListService.AreRelationsValid(
                set.Levels.OrderBy(x => x.Order).ToArray(),
                instances,
                pickList.CARelations.OrderBy(x => x.Order).ToArray()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The sets and their instances are loaded in one query each for all lists, instead of once
        /// per list. Only lists with at least one cost allocation relation are checked, whatever
        /// their current status.
        /// </summary>
        private void ValidatePickListCostAllocationSet(PickList[] pickLists, System.Collections.Generic.Dictionary<string, PickListInvalidReason> invalidReasons)
        {
            // Lists without a CostAllocationSetId add no id here. When such a list has relations,
            // no set matches it below and it is marked Inactive, because this batch check does not
            // look up a set from the levels the way the single-list check does.
            var setIDs = new System.Collections.Generic.HashSet<string>(pickLists.Where(x => !String.IsNullOrEmpty(x.CostAllocationSetId)).Select(x => x.CostAllocationSetId).Distinct());
            var sets = _costAllocationSetRepository.Get().Where(x => setIDs.Contains(x.Id)).ToArray();
            var instances = _costAllocationInstanceRepository.Get().Where(x => setIDs.Contains(x.Definition.Level.SetId)).ToArray();

            foreach (var item in pickLists.Where(PickListHasCostAllocations))
            {
                // The instances array holds instances of every requested set, not only this list's
                // set, and is passed as a whole to AreRelationsValid.
                var set = sets.FirstOrDefault(x => item.CostAllocationSetId == x.Id);

                if (set != null &&
                    PickListService.AreRelationsValid(set.Levels.OrderBy(x => x.Order).ToArray(), instances, item.CARelations.OrderBy(x => x.Order).ToArray()))
                {
                    continue;
                }

                item.Status = PickListStatus.Inactive;
                // Reasons are OR-combined flags, so a list can carry more than one reason under
                // its Id.
                invalidReasons[item.Id] = invalidReasons.ContainsKey(item.Id) ? invalidReasons[item.Id] | PickListInvalidReason.MissingOrMismatchedCostAllocation : PickListInvalidReason.MissingOrMismatchedCostAllocation;
            }
        }

        private bool ValidatePickListDeviceId(PickList pickList)
        {
            // An empty or null DeviceId counts as valid. Otherwise the device must be returned by
            // the repository.
            return String.IsNullOrEmpty(pickList.DeviceId) ||
                _deviceRepository.Get(pickList.DeviceId) != null;
        }

        private void ValidatePickListDeviceId(PickList[] pickLists, System.Collections.Generic.Dictionary<string, PickListInvalidReason> invalidReasons)
        {
            foreach (var item in pickLists.Where(x => x.Status == PickListStatus.Active))
            {
                if (!ValidatePickListDeviceId(item))
                {
                    item.Status = PickListStatus.Inactive;
                    // The device flag is OR-ed onto any reason already stored for the list.
                    invalidReasons[item.Id] = invalidReasons.ContainsKey(item.Id) ? invalidReasons[item.Id] | PickListInvalidReason.MissingOrMismatchedDevice : PickListInvalidReason.MissingOrMismatchedDevice;
                }
            }
        }

        /// <summary>
        /// Infers a set from the relations' levels. Only levels whose set has an ExternalId are
        /// considered, and all of them must share one SetId. For example, relations at levels L1
        /// and L2 both in set S give S; L1 in S and L2 in T give null; no matching levels give
        /// null.
        /// </summary>
        private CostAllocationSet FindCostAllocationSetForPickList(PickList pickList)
        {
            if (!PickListHasCostAllocations(pickList))
            {
                return null;
            }

            var levelIDs = pickList.CARelations.Select(x => x.CALevelId).ToArray();
            // Level ids that match no stored level, or belong to a set without an ExternalId, drop
            // out here, so the All check below only covers the levels that were found.
            var levels = _costAllocationLevelRepository.Get().Where(x => levelIDs.Contains(x.Id) && x.Set.ExternalId != null).ToArray();

            var setId = levels.FirstOrDefault()?.SetId;
            if (!String.IsNullOrEmpty(setId) && levels.All(x => x.SetId == setId))
            {
                return _costAllocationSetRepository.Get(setId);
            }

            return null;
        }

        private bool PickListHasCostAllocations(PickList pickList)
        {
            // Null and empty CARelations are both treated as having no cost allocations.
            return pickList.CARelations?.Any() == true;
        }

        /// <summary>
        /// Splits the list's relations from the entity. The returned lists hold all incoming
        /// relations. The entity keeps only those with InternalId above zero, and an empty
        /// collection on the entity becomes null. A null returned list means "leave unchanged" and
        /// an empty one means "delete all". For example, three item relations with InternalId 0, 0
        /// and 5 give a returned list of three, and the entity keeps one.
        /// </summary>
        private (System.Collections.Generic.List<PickListItemRelation> ItemRelations, System.Collections.Generic.List<PickListCARelation> CARelations, System.Collections.Generic.List<PickListUserRelation> UserRelations, System.Collections.Generic.List<PickListUserGroupRelation> UserGroupRelations)
            CollectRelations(PickList pickList, bool ignoreEmptyArrayItemRelations)
        {
            // With ignoreEmptyArrayItemRelations true, the item list stays null unless there is at
            // least one item relation, so an empty array causes no deletion. The other three lists
            // are created whenever the incoming collection is non-null.
            var itemRelations = (!ignoreEmptyArrayItemRelations && pickList.ItemRelations != null) ? new System.Collections.Generic.List<PickListItemRelation>() : null;
            var caRelations = pickList.CARelations != null ? new System.Collections.Generic.List<PickListCARelation>() : null;
            var userRelations = pickList.UserRelations != null ? new System.Collections.Generic.List<PickListUserRelation>() : null;
            var userGroupRelations = pickList.UserGroupRelations != null ? new System.Collections.Generic.List<PickListUserGroupRelation>() : null;

            if (pickList.ItemRelations?.Any() == true)
            {
                foreach (var relation in pickList.ItemRelations)
                {
                    // Relations without a PickListId take the list's Id. On Add this can still be
                    // empty, because AddInternal generates the Id later.
                    relation.PickListId = string.IsNullOrEmpty(relation.PickListId) ? pickList.Id : relation.PickListId;
                }

                // Reached when ignoreEmptyArrayItemRelations left the list null but item relations
                // are present.
                if (itemRelations == null)
                {
                    itemRelations = new System.Collections.Generic.List<PickListItemRelation>();
                }

                itemRelations.AddRange(pickList.ItemRelations);

                // ToArray takes a snapshot first, because removing from the collection while
                // enumerating it directly would throw.
                foreach (var item in pickList.ItemRelations.Where(x => x.InternalId <= 0).ToArray())
                {
                    pickList.ItemRelations.Remove(item);
                }
            }

            // The emptied collection is set to null so the entity carries no empty relation
            // collection into the save.
            if (pickList.ItemRelations?.Count() == 0)
            {
                pickList.ItemRelations = null;
            }

            if (pickList.CARelations?.Any() == true)
            {
                foreach (var relation in pickList.CARelations)
                {
                    relation.PickListId = string.IsNullOrEmpty(relation.PickListId) ? pickList.Id : relation.PickListId;
                }

                // caRelations is not null here, because it was created whenever CARelations was
                // non-null. The same holds for the user and user group lists below.
                caRelations.AddRange(pickList.CARelations);

                foreach (var item in pickList.CARelations.Where(x => x.InternalId <= 0).ToArray())
                {
                    pickList.CARelations.Remove(item);
                }
            }

            if (pickList.CARelations?.Count() == 0)
            {
                pickList.CARelations = null;
            }

            if (pickList.UserRelations?.Any() == true)
            {
                foreach (var relation in pickList.UserRelations)
                {
                    relation.PickListId = string.IsNullOrEmpty(relation.PickListId) ? pickList.Id : relation.PickListId;
                }

                userRelations.AddRange(pickList.UserRelations);

                foreach (var item in pickList.UserRelations.Where(x => x.InternalId <= 0).ToArray())
                {
                    pickList.UserRelations.Remove(item);
                }
            }

            if (pickList.UserRelations?.Count() == 0)
            {
                pickList.UserRelations = null;
            }

            if (pickList.UserGroupRelations?.Any() == true)
            {
                foreach (var relation in pickList.UserGroupRelations)
                {
                    relation.PickListId = string.IsNullOrEmpty(relation.PickListId) ? pickList.Id : relation.PickListId;
                }

                userGroupRelations.AddRange(pickList.UserGroupRelations);

                foreach (var item in pickList.UserGroupRelations.Where(x => x.InternalId <= 0).ToArray())
                {
                    pickList.UserGroupRelations.Remove(item);
                }
            }

            if (pickList.UserGroupRelations?.Count() == 0)
            {
                pickList.UserGroupRelations = null;
            }

            return (itemRelations, caRelations, userRelations, userGroupRelations);
        }

        /// <summary>
        /// Syncs cost allocation relations, matched by CALevelId. A null input leaves the stored
        /// relations unchanged, and an empty input deletes all of them. Matches are updated in
        /// place, new levels are added with a new Guid id, and stored levels missing from the input
        /// are deleted. For example, stored levels A and B with input B and C update B, add C and
        /// delete A.
        /// </summary>
        private void CreateOrUpdateCARelations(PickList pickList, System.Collections.Generic.ICollection<PickListCARelation> caRelations, System.Collections.Generic.ICollection<PickListCARelation> caRelationsExisting)
        {
            if (caRelations == null)
            {
                return;
            }

            // Attempting to delete all relations but there is no relations
            if (caRelations.Count() == 0)
            {
                this.DeleteCARelations(pickList.Id);
                return;
            }

            foreach (var caProxy in caRelations)
            {
                // When several stored relations share a CALevelId, only the first one is updated.
                if (caRelationsExisting != null && caRelationsExisting.Any(x => x.CALevelId == caProxy.CALevelId))
                {
                    var existing = caRelationsExisting.First(x => x.CALevelId == caProxy.CALevelId);
                    existing.CADefinitionId = caProxy.CADefinitionId;
                    existing.Value = caProxy.Value;
                    existing.Order = caProxy.Order;

                    // Definition, value and order are updated together, so a reordered input also
                    // renumbers the stored relation.
                    _pickListCARelationRepository.Update(existing, existing.Id);
                }
                else
                {
                    var relation = new PickListCARelation
                    {
                        Id = Guid.NewGuid().ToString(),
                        PickList = pickList,
                        PickListId = pickList.Id,
                        CALevelId = caProxy.CALevelId,
                        CADefinitionId = caProxy.CADefinitionId,
                        Order = caProxy.Order,
                        Value = caProxy.Value
                    };

                    _pickListCARelationRepository.Add(relation);
                }
            }

            if (caRelationsExisting != null)
            {
                foreach (var caRelation in caRelationsExisting)
                {
                    // This pass runs after the adds, but it only walks the stored collection, so
                    // relations added in the loop above are not deleted here.
                    if (!caRelations.Any(x => x.CALevelId == caRelation.CALevelId))
                    {
                        _pickListCARelationRepository.Delete(caRelation.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Syncs item relations, matched by ItemId, with the same null, empty, update, add and
        /// delete rules as the cost allocation sync. For a match, only QuantityForPick changes, so
        /// PickedQuantity already recorded is kept.
        /// </summary>
        private void CreateOrUpdateItemRelations(PickList pickList, System.Collections.Generic.ICollection<PickListItemRelation> itemRelations, System.Collections.Generic.ICollection<PickListItemRelation> itemRelationsExisting)
        {
            if (itemRelations == null)
            {
                return;
            }

            // Attempting to delete all relations but there are no relations
            if (itemRelations.Count() == 0)
            {
                _pickListItemRelationService.DeleteForPickList(pickList.Id);
                return;
            }

            foreach (var itemProxy in itemRelations)
            {
                if (itemRelationsExisting != null && itemRelationsExisting.Any(x => x.ItemId == itemProxy.ItemId))
                {
                    var existing = itemRelationsExisting.First(x => x.ItemId == itemProxy.ItemId);
                    existing.QuantityForPick = itemProxy.QuantityForPick;

                    _pickListItemRelationService.Update(existing, existing.Id);
                }
                else
                {
                    // New item relations start with PickedQuantity 0. No Id is set here, so the
                    // item relation service has to provide one.
                    var relation = new PickListItemRelation
                    {
                        PickList = pickList,
                        PickListId = pickList.Id,
                        ItemId = itemProxy.ItemId,
                        QuantityForPick = itemProxy.QuantityForPick,
                        PickedQuantity = 0
                    };

                    _pickListItemRelationService.Add(relation);
                }
            }

            if (itemRelationsExisting != null)
            {
                foreach (var itemRelation in itemRelationsExisting)
                {
                    // A stored item absent from the input is deleted, even if some quantity was
                    // already picked for it.
                    if (!itemRelations.Any(x => x.ItemId == itemRelation.ItemId))
                    {
                        _pickListItemRelationService.Delete(itemRelation.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Syncs user relations, matched by UserId. There is nothing to update on a match, so users
        /// are only added or deleted. A null input changes nothing, and an empty input deletes all
        /// user relations of the list.
        /// </summary>
        private void CreateOrUpdateUserRelations(PickList pickList, System.Collections.Generic.ICollection<PickListUserRelation> userRelations, System.Collections.Generic.ICollection<PickListUserRelation> userRelationsExisting)
        {
            if (userRelations == null)
            {
                return;
            }

            // Attempting to delete all relations but there are no relations
            if (userRelations.Count() == 0)
            {
                _pickListUserRelationService.DeleteForPickList(pickList.Id);
                return;
            }

            foreach (var userRelation in userRelations)
            {
                // Duplicate UserIds in the input each produce an add, because the check only looks
                // at the stored collection.
                if (userRelationsExisting == null || !userRelationsExisting.Any(x => x.UserId == userRelation.UserId))
                {
                    var relation = new PickListUserRelation
                    {
                        PickList = pickList,
                        PickListId = pickList.Id,
                        UserId = userRelation.UserId
                    };

                    _pickListUserRelationService.Add(relation);
                }
            }

            if (userRelationsExisting != null)
            {
                foreach (var userRelationExisting in userRelationsExisting)
                {
                    if (!userRelations.Any(x => x.UserId == userRelationExisting.UserId))
                    {
                        _pickListUserRelationService.Delete(userRelationExisting.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Syncs user group relations by UserGroupId, with the same add and delete rules as the
        /// user relation sync: null changes nothing, empty deletes all, and matches are left
        /// untouched.
        /// </summary>
        private void CreateOrUpdateUserGroupRelations(PickList pickList, System.Collections.Generic.ICollection<PickListUserGroupRelation> groupRelations, System.Collections.Generic.ICollection<PickListUserGroupRelation> groupRelationsExisting)
        {
            if (groupRelations == null)
            {
                return;
            }

            // Attempting to delete all relations but there are no relations
            if (groupRelations.Count() == 0)
            {
                _pickListUserGroupRelationService.DeleteForPickList(pickList.Id);
                return;
            }

            foreach (var groupRelation in groupRelations)
            {
                if (groupRelationsExisting == null || !groupRelationsExisting.Any(x => x.UserGroupId == groupRelation.UserGroupId))
                {
                    var relation = new PickListUserGroupRelation
                    {
                        PickList = pickList,
                        PickListId = pickList.Id,
                        UserGroupId = groupRelation.UserGroupId
                    };

                    _pickListUserGroupRelationService.Add(relation);
                }
            }

            if (groupRelationsExisting != null)
            {
                foreach (var groupRelation in groupRelationsExisting)
                {
                    if (!groupRelations.Any(x => x.UserGroupId == groupRelation.UserGroupId))
                    {
                        _pickListUserGroupRelationService.Delete(groupRelation.Id);
                    }
                }
            }
        }

        public void DeleteCARelations(string pickListId)
        {
            // The ids are read into a list before deleting, so the query is not enumerated while
            // rows are being removed.
            foreach (var caRelationId in _pickListCARelationRepository.Get().Where(x => x.PickListId == pickListId).Select(x => x.Id).ToList())
            {
                _pickListCARelationRepository.Delete(caRelationId);
            }
        }

        /// <summary>
        /// Materializes the query, sets the statuses and collects invalid reasons in one batch,
        /// then maps each list to its client shape. The result is an in-memory queryable, so later
        /// query operators run on the mapped objects rather than in the database.
        /// </summary>
        public System.Linq.IQueryable<ClientPickList> Transform(System.Linq.IQueryable<PickList> entities)
        {
            var pickLists = entities.ToArray();
            var invalidReasons = ValidatePickListStatuses(pickLists);
            // Mapping runs after validation so that the client objects carry the updated Status.
            var clientPickLists = pickLists.Select(x => Transform(x)).ToArray();

            foreach (var clientPickList in clientPickLists)
            {
                // InvalidReason is the integer value of the combined flags, or 0 when the list has
                // no reason.
                clientPickList.InvalidReason = invalidReasons.ContainsKey(clientPickList.Id) ? (int) invalidReasons[clientPickList.Id] : 0;
            }

            return clientPickLists.AsQueryable();
        }

        /// <summary>
        /// Maps the client shape to an entity for the write paths. A relation collection is created
        /// only when the matching client field is present, so a missing field stays null ("leave
        /// unchanged") and an empty array becomes an empty list ("delete all") once it passes
        /// through CollectRelations. ItemRelations is never set here.
        /// </summary>
        public PickList Transform(ClientPickList clientEntity)
        {
            var entity = new PickList
            {
                Id = clientEntity.Id,
                Name = clientEntity.Name,
                Status = clientEntity.Status,
                ExternalId = clientEntity.ExternalId,
                CostAllocationSetId = clientEntity.CostAllocationSetId,
                ActiveTillDate = clientEntity.ActiveTillDate,
                TargetDate = clientEntity.TargetDate,
                AllowChangeQuantity = clientEntity.AllowChangeQuantity,
                AllowPickMoreThanRequested = clientEntity.AllowPickMoreThanRequested,
                FixedQuantities = clientEntity.FixedQuantities,
                CARelations = clientEntity.CostAllocation != null ? new System.Collections.Generic.List<PickListCARelation>() : null,
                UserGroupRelations = clientEntity.Filter?.UserGroups != null ? new System.Collections.Generic.List<PickListUserGroupRelation>() : null,
                UserRelations = clientEntity.Filter?.Users != null ? new System.Collections.Generic.List<PickListUserRelation>() : null,
                DeviceId = clientEntity.Filter?.Device,
                Version = clientEntity.Version
            };

            // The relations built here carry only their key. PickListId is filled in later by
            // CollectRelations, and InternalId stays at its default.
            if (clientEntity.Filter?.UserGroups?.Any() == true)
            {
                foreach (var userGroupId in clientEntity.Filter.UserGroups)
                {
                    entity.UserGroupRelations.Add(new PickListUserGroupRelation { UserGroupId = userGroupId });
                }
            }

            if (clientEntity.Filter?.Users?.Any() == true)
            {
                foreach (var userId in clientEntity.Filter.Users)
                {
                    entity.UserRelations.Add(new PickListUserRelation { UserId = userId });
                }
            }

            // Order is numbered from 1 in the order the client sent the filters. For example,
            // three filters get Orders 1, 2 and 3, which the cost allocation check later sorts by.
            if (clientEntity.CostAllocation?.Any() == true)
            {
                var order = 1;

                foreach (var costAllocationFilter in clientEntity.CostAllocation)
                {
                    entity.CARelations.Add(new PickListCARelation
                    {
                        Order = order++,
                        CALevelId = costAllocationFilter.LevelId,
                        CADefinitionId = costAllocationFilter.DefinitionId,
                        Value = costAllocationFilter.Value
                    });
                }
            }

            return entity;
        }

        /// <summary>
        /// Maps an entity to its client shape. With filterDeleted false, every relation is
        /// included; with true, relations marked IsDeleted are left out. Null relation collections
        /// become empty arrays, so Filter and CostAllocation are never null.
        /// </summary>
        public static ClientPickList Transform(PickList entity, bool filterDeleted = false)
        {
            // An empty DeviceId is sent as null. Cost allocations are sorted by Order so the
            // client sees them in level order.
            return new ClientPickList
            {
                Id = entity.Id,
                Version = entity.Version,
                Name = entity.Name,
                ExternalId = entity.ExternalId,
                CostAllocationSetId = entity.CostAllocationSetId,
                Status = entity.Status,
                ActiveTillDate = entity.ActiveTillDate,
                TargetDate = entity.TargetDate,
                AllowChangeQuantity = entity.AllowChangeQuantity,
                AllowPickMoreThanRequested = entity.AllowPickMoreThanRequested,
                FixedQuantities = entity.FixedQuantities,
                Filter = new PickListAdvancedFilter
                {
                    Device = String.IsNullOrEmpty(entity.DeviceId) ? null : entity.DeviceId,
                    Users = entity.UserRelations == null ? Array.Empty<string>() : entity.UserRelations.Where(x => filterDeleted == false || x.IsDeleted == false).Select(u => u.UserId).ToArray(),
                    UserGroups = entity.UserGroupRelations == null ? Array.Empty<string>() : entity.UserGroupRelations.Where(x => filterDeleted == false || x.IsDeleted == false).Select(g => g.UserGroupId).ToArray()
                },
                CostAllocation = entity.CARelations == null ? Array.Empty<CostAllocationFilter>() : entity.CARelations.Where(x => filterDeleted == false || x.IsDeleted == false).OrderBy(x => x.Order).Select(x => new CostAllocationFilter { Id = x.Id, LevelId = x.CALevelId, DefinitionId = x.CADefinitionId, Value = x.Value }).ToArray()
            };
        }
    }
}
