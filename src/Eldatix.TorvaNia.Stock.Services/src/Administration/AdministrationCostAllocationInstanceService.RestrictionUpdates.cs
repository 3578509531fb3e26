/*
 * Synchronizes the item, user and user group relations of stored hierarchy cost allocation
 * instances with a tree of client instances, one tree level per call. Client instances are grouped
 * by step type, value and parent internal id, and each group is matched to one stored instance of
 * the given set. A local helper then creates or deletes relation entities according to the update
 * mode. Every created or deleted relation is appended as a text line to the caller's updated list.
 * A recursive call then handles the children, carrying the internal id of each matched parent.
 */
using Autofac;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Service = Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.AccessControl.DailyUse.Client;
using Eldatix.TorvaNia.Settings.Services;
using Contracts = Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts;
using Eldatix.TorvaNia.MasterData.Client;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Application;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
        /// <summary>
        /// Each pair holds a client instance and the internal id of its stored parent. Together
        /// with step type and value, that id forms the lookup key, so an instance only matches
        /// under that exact parent.
        /// </summary>
        private void InnerUpdateRestrictions(IReadOnlyCollection<(ClientCostAllocationInstance, int?)> instancePairs, List<string> updated, string caSetId, RestrictionUpdateMode mode)
        {
            // Empty input also ends the recursion at the leaves of the client tree.
            if (instancePairs == null || !instancePairs.Any())
                return;

            // Holds the deduplicated external item ids from every instance at this level, so the
            // items for the whole level are loaded together.
            var itemExternalIds = new HashSet<string>(instancePairs
                .SelectMany(x => x.Item1.Items ?? Array.Empty<ClientCostAllocationInstanceRelations>())
                .Select(x => x.Id));

            // Stays null when no instance lists any items. The factory only dereferences the
            // caches for listed item ids, so the null is never read.
            var itemCacheByExternalId = itemExternalIds.Any()
                ? _itemRepository.Get().Filter(itemExternalIds, x => itemExternalIds.Contains(x.ExternalId), x => new { x.Id, x.InternalId, x.ExternalId }, x => itemExternalIds.Contains(x.ExternalId))
                    .ToDictionary(x => x.ExternalId)
                : null;
            // Maps each stored item id back to its projection, because the item relation factory
            // receives only the stored id and still needs ItemInternalId.
            var itemCacheById = itemCacheByExternalId?.ToDictionary(x => x.Value.Id, x => x.Value);

            // Client instances with the same step type, value and parent fall into one group, and
            // their relation lists are merged before the update.
            var clientInstancesCache = instancePairs.ToLookup(
                x => (x.Item1.StepType, x.Item1.Value, x.Item2),
                x => x.Item1
            );

            // These sets only pre-narrow the query; the exact three-part match against the client
            // keys happens in the Where that follows.
            var instanceStepTypes = new HashSet<string>(instancePairs.Select(x => x.Item1.StepType));
            var instanceValues = new HashSet<string>(instancePairs.Select(x => x.Item1.Value));

            // Loads the stored instances of the requested set at hierarchy levels, keyed like the
            // client groups. ToDictionary throws if two stored instances share step type, value
            // and parent internal id.
            var existingInstances = Repository.Get()
                .Where(x => x.Definition.Level.Set.ExternalId == caSetId
                    && x.Definition.Level.Type == Lookups.CostAllocationValueType.Hierarchy)
                .Filter(instanceValues, x => instanceValues.Contains(x.Definition.Value) && instanceStepTypes.Contains(x.Definition.Level.LevelType.Name),
                    x => new
                    {
                        x.Id,
                        x.InternalId,
                        x.InternalParentId,
                        StepType = x.Definition.Level.LevelType.Name,
                        x.Definition.Value,
                        x.ItemRelations,
                        x.UserRelations,
                        x.UserGroupRelations
                    },
                    x => instanceValues.Contains(x.Value) && instanceStepTypes.Contains(x.StepType))
                .Where(relation => clientInstancesCache.Contains((relation.StepType, relation.Value, relation.InternalParentId)))
                .ToDictionary(x => (x.StepType, x.Value, x.InternalParentId));

            foreach (var g in clientInstancesCache)
            {
                // The indexer throws KeyNotFoundException when no stored instance has this key,
                // which aborts the remaining groups.
                var existingInstance = existingInstances[g.Key];

                // A null list leaves that kind of relation as it is. Remove deletes the listed
                // relations; the other modes create the missing ones, and Overwrite also deletes
                // the relations that are not listed.
                void UpdateRelations<T>(Service.IEntityService<T> service, Dictionary<string, T> existingRelations,
                    IReadOnlyCollection<string> requiredRelations, Func<string, T> factory) where T : CostAllocationInstanceRelation
                {
                    if (requiredRelations == null)
                        return;

                    foreach (var requiredRelation in requiredRelations)
                    {
                        // Example with stored relations {A, B} and required {B, C}: Overwrite
                        // keeps B, creates C and deletes A. Remove deletes B and ignores C and A.
                        // Any other mode keeps A and B and creates C.
                        if (existingRelations.TryGetValue(requiredRelation, out var existing))
                        {
                            if (mode == RestrictionUpdateMode.Remove)
                            {
                                service.Delete(existing);
                                updated.Add($"ID={existing.Id}, ItemId={requiredRelation}, Instance={existingInstance.Value}/{existingInstance.StepType}, Status=Deleted");
                            }

                            // Dropping matched entries leaves only the unlisted relations in
                            // existingRelations, and the Overwrite pass below deletes exactly
                            // those.
                            existingRelations.Remove(requiredRelation);
                        }
                        else if (mode != RestrictionUpdateMode.Remove)
                        {
                            // The new relation gets a fresh GUID string id and is tied to the
                            // stored instance by both its Id and its InternalId.
                            var relation = factory(requiredRelation);
                            relation.Id = Guid.NewGuid().ToString();
                            relation.CostAllocationInstanceId = existingInstance.Id;
                            relation.CostAllocationInstanceInternalId = existingInstance.InternalId;

                            service.Add(relation);
                            updated.Add($"ID={relation.Id}, ItemId={requiredRelation}, Instance={existingInstance.Value}/{existingInstance.StepType}, Status=Created");
                        }
                    }

                    if (mode == RestrictionUpdateMode.Overwrite)
                    {
                        foreach (var item in existingRelations)
                        {
                            service.Delete(item.Value);
                            updated.Add($"ID={item.Value.Id}, ItemId={item.Key}, Instance={existingInstance.Value}/{existingInstance.StepType}, Status=Deleted");
                        }
                    }
                }

                // Existing relations are keyed by stored item id; ToDictionary throws if the
                // instance has two relations to the same item.
                var relationsByItemId = (existingInstance.ItemRelations ?? new List<CostAllocationInstanceItemRelation>()).ToDictionary(x => x.ItemId);
                // The result is null when no instance in the group has an Items list, and
                // UpdateRelations then leaves item relations untouched. An empty list means none
                // are required, so Overwrite deletes them all. External ids are mapped to stored
                // item ids, and an id with no stored item throws KeyNotFoundException.
                var clientItemIds = g.Any(x => x.Items != null)
                    ? g.SelectMany(y => y.Items?.Select(x => x.Id) ?? Array.Empty<string>())
                        ?.Select(x => itemCacheByExternalId[x].Id)
                        .Distinct()
                        .ToArray()
                    : null;
                UpdateRelations(_itemRelationService, relationsByItemId, clientItemIds, itemId => new CostAllocationInstanceItemRelation
                {
                    ItemId = itemId,
                    ItemInternalId = itemCacheById[itemId].InternalId
                });

                var relationsByUserId = (existingInstance.UserRelations ?? new List<CostAllocationInstanceUserRelation>()).ToDictionary(x => x.UserId);
                // Follows the same null-versus-empty rule as items, but user ids are used as sent,
                // without a lookup.
                var clientUserIds = g.Any(x => x.Users != null)
                    ? g.SelectMany(y => y.Users?.Select(x => x.Id) ?? Array.Empty<string>())
                        ?.Distinct()
                        .ToArray()
                    : null;
                UpdateRelations(_userRelationService, relationsByUserId, clientUserIds, userId => new CostAllocationInstanceUserRelation
                {
                    UserId = userId
                });

                var relationsByUserGroupId = (existingInstance.UserGroupRelations ?? new List<CostAllocationInstanceUserGroupRelation>()).ToDictionary(x => x.UserGroupId);
                var clientUserGroupIds = g.Any(x => x.UserGroups != null)
                    ? g.SelectMany(y => y.UserGroups?.Select(x => x.Id) ?? Array.Empty<string>())
                        ?.Distinct()
                        .ToArray()
                    : null;
                UpdateRelations(_userGroupRelationService, relationsByUserGroupId, clientUserGroupIds, userGroupId => new CostAllocationInstanceUserGroupRelation
                {
                    UserGroupId = userGroupId
                });
            }

            // Descends one level by pairing each child instance with the internal id of the stored
            // instance matched for its parent. That id becomes the parent part of the key at the
            // next level. This parent lookup cannot miss, because the loop above already resolved
            // every group key.
            InnerUpdateRestrictions(instancePairs
                .SelectMany(x => (x.Item1.Instances ?? Array.Empty<ClientCostAllocationInstance>())
                    .Select(y => (y, (int?)existingInstances[(x.Item1.StepType, x.Item1.Value, x.Item2)].InternalId)))
                .ToArray(), updated, caSetId, mode);
        }
    }
}
