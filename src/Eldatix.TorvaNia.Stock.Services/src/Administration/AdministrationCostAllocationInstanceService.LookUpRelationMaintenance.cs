/*
 * Deletes and rebuilds the links between cost allocation instances and the users, user groups and
 * location items they refer to. It also applies bulk updates to a cost allocation set and builds a
 * tree view of instances. UpdateCostAllocationSetProcessingResults loads the set inside a
 * read-committed transaction and saves the update's instances according to the update mode through
 * Data. It then calls MaintainCostAllocationRelations, which deletes relation rows for the
 * instances GetInstances finds and recreates them from the external values of the lookup
 * definitions. GetByDefinition reads a stored procedure and collapses child rows under instances
 * tied to items.
 */
using Dapper;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Tasks.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
        /// <summary>
        /// Looks up the set by client id with its Definition loaded and hands over to the overload
        /// taking the set; nothing happens when instances is null or empty or no set matches.
        /// </summary>
        public void MaintainCostAllocationRelations(string costAllocationSetClientId, List<ClientCostAllocationInstance> instances)
        {
            if (instances?.Any() != true)
                return;

            var set = CostAllocationSetService.Query($"{nameof(CostAllocationSet.Definition)}")
                .FirstOrDefault(x => x.ClientId == costAllocationSetClientId);

            if (set == null)
                return;

            MaintainCostAllocationRelations(set, instances);
        }

        /// <summary>
        /// Requires set.Definition.Levels to be loaded. Existing relation rows are deleted first;
        /// then one CostAllocationLocationItem, CostAllocationUserGroup or CostAllocationUser is
        /// added per external value that resolves to an item or user.
        /// </summary>
        public void MaintainCostAllocationRelations(CostAllocationSet set, List<ClientCostAllocationInstance> instances)
        {
            if (set == null || instances?.Any() != true)
                return;

            // Only instances whose DefinitionLevelId matches a level of this set's definition and
            // that carry LookUpRelations contribute; relations of instances on other levels are
            // ignored.
            var allRelations = set.Definition.Levels
                .Where(x => instances.Any(y => y.DefinitionLevelId == x.Id && y.LookUpRelations != null))
                .SelectMany(x => instances.Where(y => y.DefinitionLevelId == x.Id && y.LookUpRelations != null))
                .SelectMany(x => x.LookUpRelations)
                .ToArray();

            if (!allRelations.Any())
                return;

            // Delete all external relations as they will get recreated as part of this.
            var definitionIds = allRelations.Select(x => x.DefinitionId).Distinct().ToArray();

            // instanceIds holds the InternalValue column from GetInstances and is compared against
            // CostAllocationInstanceId both in the delete and in the filter of externalRelations,
            // so a relation whose instance is not returned here is neither deleted nor recreated.
            HashSet<string> instanceIds = new HashSet<string>(GetInstances(set.DefinitionId, definitionIds).Select(x => x.InternalValue));

            // Relations are only deleted for the instances that got updated.
            if (instanceIds.Any())
            {
                // The deletion runs before any Add in the loop below, so the rows created there
                // are not removed by it.
                DeleteCostAllocationRelations(instanceIds);
            }

            // Eager load all external relations for the definitions.
            var definitions = CostAllocationDefinitionService.Query("HierarchyLevels")
                .Where(x => definitionIds.Contains(x.ClientId))
                .Select(x => new
                {
                    x.ClientId,
                    x.Id,
                    Relations = x.HierarchyLevels.SelectMany(y => y.Instances.Where(z => z.IsDeleted == false && z.ValueUserIdentifier != null)).Select(y => new
                    {
                        y.ClientId,
                        y.ExternalValue,
                        FirstName = y.ValueUserIdentifier.User.FirstName,
                        LastName = y.ValueUserIdentifier.User.LastName
                    }).ToArray()
                })
                .ToArray();

            // Pairs each relation with the non-deleted lookup instances of its lookup definition
            // whose ClientId equals its LookUpId, carrying the definition's Id. For example, a
            // relation with DefinitionId "D1" and LookUpId "L7" yields one entry per instance "L7"
            // under "D1" when its InstanceId is in instanceIds, and none otherwise.
            var externalRelations = allRelations.SelectMany(x => definitions.Where(y => y.ClientId == x.DefinitionId).SelectMany(d => d.Relations.Where(i => instanceIds.Contains(x.InstanceId) && i.ClientId == x.LookUpId), (y, r) => new { Instance = x, x.InstanceId, y.Id, r.ExternalValue, r.FirstName, r.LastName })).ToArray();
            // With nothing to recreate, the user query below is skipped.
            if (!externalRelations.Any())
                return;

            // Eager load all users (including real lookup id).
            var users = UserService.Query(includes: $"{nameof(InternalSecurityUser.Identifiers)}")
                .Select(x => new
                {
                    x.ClientId,
                    x.FirstName,
                    x.LastName,
                    x.InternalId,
                    LookUp = x.Identifiers.Select(y => new
                    {
                        y.ExternalKey,
                        IsCostAllocationRelation = y.LookUpDefinition.IsCostAllocationRelation
                    }).FirstOrDefault(y => y.IsCostAllocationRelation)
                }).Where(x => x.LookUp != null && x.LookUp.IsCostAllocationRelation)
                .Select(x => new
                {
                    x.ClientId,
                    x.InternalId,
                    x.FirstName,
                    x.LastName,
                    x.LookUp.ExternalKey
                })
                .ToArray();

            foreach (var relation in externalRelations)
            {
                // string.Equals here is ordinal and case-sensitive, so the name must match
                // EntityName.LocationItem exactly; any other name takes the user branch.
                if (string.Equals(relation.Instance.LookUpDefinitionName, EntityName.LocationItem))
                {
                    // The external value is tried as an item ClientId first and as a facility item
                    // only when no item matches; a value matching neither is skipped without
                    // error.
                    var item = ItemService.Query().FirstOrDefault(x => x.ClientId == relation.ExternalValue)
                        ?? FacilityItemService.Query().FirstOrDefault(x => x.ClientId == relation.ExternalValue);
                    if (item == null)
                        continue;

                    var instance = new CostAllocationLocationItem
                    {
                        DefinitionId = relation.Id,
                        LookUpInstanceClientId = relation.ExternalValue,
                        LookUpInstanceInternalId = item.InternalId,
                        CostAllocationInstanceInternalId = relation.Instance.InternalId,
                        CostAllocationInstanceId = relation.InstanceId,
                        LookUpInstanceName = item.Name
                    };
                    LocationItemRelationService.Add(instance);
                }
                else
                {
                    // The key comparison ignores case, unlike the definition name checks; if
                    // several users share a key, the first one in the array is used.
                    var user = users.FirstOrDefault(x => string.Equals(x.ExternalKey, relation.ExternalValue, StringComparison.OrdinalIgnoreCase));
                    if (user == null)
                        continue;

                    // Every name other than LocationItem and UserGroup produces a
                    // CostAllocationUser.
                    if (string.Equals(relation.Instance.LookUpDefinitionName, EntityName.UserGroup))
                    {
                        // The display name joins first and last name with one space, so "Ann" and
                        // "Lee" give "Ann Lee"; string.Concat treats a null part as empty, leaving
                        // a stray space.
                        var instance = new CostAllocationUserGroup
                        {
                            DefinitionId = relation.Id,
                            LookUpInstanceClientId = user.ClientId,
                            LookUpInstanceInternalId = user.InternalId,
                            CostAllocationInstanceInternalId = relation.Instance.InternalId,
                            CostAllocationInstanceId = relation.InstanceId,
                            LookUpInstanceName = string.Concat(user.FirstName, " ", user.LastName)
                        };
                        UserGroupRelationService.Add(instance);
                    }
                    else
                    {
                        var instance = new CostAllocationUser
                        {
                            DefinitionId = relation.Id,
                            LookUpInstanceClientId = user.ClientId,
                            LookUpInstanceInternalId = user.InternalId,
                            CostAllocationInstanceInternalId = relation.Instance.InternalId,
                            CostAllocationInstanceId = relation.InstanceId,
                            LookUpInstanceName = string.Concat(user.FirstName, " ", user.LastName)
                        };
                        UserRelationService.Add(instance);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every user group, user and location item relation whose CostAllocationInstanceId
        /// is in ids, one record at a time through each relation service.
        /// </summary>
        private void DeleteCostAllocationRelations(HashSet<string> ids)
        {
            void Delete<T>(ICostAllocationInstanceRelationService<T> service) where T : CostAllocationInstanceRelation
            {
                // The records are collected with ToArray before deleting, so the deletions walk a
                // fixed list rather than the query being deleted from.
                var records = service.Get().Filter(ids, x => ids.Contains(x.CostAllocationInstanceId), x => x, x => ids.Contains(x.CostAllocationInstanceId)).ToArray();
                foreach (var record in records)
                {
                    service.Delete(record);
                }
            }

            Delete(UserGroupRelationService);
            Delete(UserRelationService);
            Delete(LocationItemRelationService);
        }

        /// <summary>
        /// Returns NotFound when the set is missing, PersistenceError with the set's current
        /// non-deleted instances when saving fails, and success otherwise; throwOnConflict and
        /// principal are passed through to Data.
        /// </summary>
        public AlterCostAllocationSetResult UpdateCostAllocationSetProcessingResults(AlterCostAllocationSetModel update,
            ICustomPrincipal principal, bool throwOnConflict)
        {
            var result = new AlterCostAllocationSetResult();

            // Loading, saving and the relation rebuild at the end all run inside this
            // read-committed transaction scope.
            using (TorvaNiaDb.Instance.Begin(System.Transactions.IsolationLevel.ReadCommitted))
            {
                //Load the set with all the dependencies
                var set = CostAllocationSetSingleIncludeUOW.Query(x => x.ClientId == update.SetId).FirstOrDefault();
                if (set == null)
                {
                    result.Succeeded = false;
                    result.Reason = AlterCostAllocationSetResultReason.NotFound;

                    return result;
                }

                // A null Mode falls back to Merge.
                var updateMode = update.Mode ?? RestrictionUpdateMode.Merge;

                var relationalUpdates = new CostAllocationInstanceRelationalUpdatesService();

                // In Replace mode every non-deleted instance whose ClientId is absent from the
                // update is soft-deleted through IsDeleted. The update's own instances then bypass
                // the Merge and Overwrite checks in the loop and go straight to SaveLevelInstance.
                if (updateMode == RestrictionUpdateMode.Replace)
                {
                    //get all the client ids our update contains, and delete everything else in the set
                    HashSet<String> toUpdate = new HashSet<string>();
                    //populate them
                    update.GetUpdatedInstances().ForEach(x => toUpdate.Add(x.ClientId));

                    var restrictions = set.Definition.Levels.SelectMany(x => x.Instances).Where(x => toUpdate.Contains(x.ClientId) == false && x.IsDeleted == false).ToList();
                    foreach (var res in restrictions)
                    {
                        res.IsDeleted = true;
                    }

                    relationalUpdates.SavetoDatabase();
                }
                else if (updateMode == RestrictionUpdateMode.Merge)
                    set = Query($"{nameof(CostAllocationSet.Definition)}.{nameof(CostAllocationDefinition.Levels)}.{nameof(CostAllocationDefinitionLevel.Instances)}").FirstOrDefault(x => x.ClientId == update.SetId);

                // In Merge mode the set was reloaded just above with Definition.Levels.Instances
                // included. Every loaded instance, and then every parent instance, is attached to
                // CostAllocationInstanceSingleIncludeUOW before the update is applied.
                foreach (var loadedCostAllocationInstance in set.Definition.Levels.SelectMany(x => x.Instances))
                    CostAllocationInstanceSingleIncludeUOW.Attach(loadedCostAllocationInstance);

                foreach (var loadedCostAllocationInstance in set.Definition.Levels.SelectMany(x => x.Instances).Where(x => x.ParentInstance != null))
                    CostAllocationInstanceSingleIncludeUOW.Attach(loadedCostAllocationInstance.ParentInstance);

                var updatedItems = new List<string>();
                foreach (var costAllocationInstance in update.GetUpdatedInstances())
                {
                    // In Merge and Overwrite mode a false return from SaveInstance or
                    // OverwriteInstance skips that instance, so SaveLevelInstance is not called
                    // for it.
                    if (updateMode == RestrictionUpdateMode.Merge && Data.SaveInstance(set, costAllocationInstance, relationalUpdates, principal, throwOnConflict) == false)
                        continue;
                    if (updateMode == RestrictionUpdateMode.Overwrite && Data.OverwriteInstance(set, costAllocationInstance, relationalUpdates, principal, throwOnConflict) == false)
                        continue;

                    updatedItems.Add(Data.SaveLevelInstance(costAllocationInstance));
                }

                // When the save fails, relations are not maintained and result.Data carries the
                // non-deleted instances mapped by a new CostAllocationInstanceService.
                if (Data.SaveDatabase(principal) == false)
                {
                    var auxLevels = set.Definition.Levels;
                    var instances = auxLevels.SelectMany(x => x.Instances).Where(x => x.IsDeleted == false);
                    result.Data = new CostAllocationInstanceService().MapCostAllocationInstances(auxLevels, instances);

                    result.Succeeded = false;
                    result.Reason = AlterCostAllocationSetResultReason.PersistenceError;

                    return result;
                }

                // Runs only after a successful save and uses the set loaded above.
                MaintainCostAllocationRelations(set, update.GetUpdatedInstances());
            }

            result.Succeeded = true;
            return result;
        }

        /// <summary>
        /// Reads tree rows for definitionId from a stored procedure. Rows beneath instances linked
        /// to items are removed, and those instances are flagged HasItems.
        /// </summary>
        public CostAllocationInstanceTreeView[] GetByDefinition(int definitionId, string[] definitionValues)
        {
            // A null or empty definitionValues selects every definition's ValueId. Otherwise each
            // value must parse as a ulong, and ulong.Parse throws on non-numeric, negative or
            // oversized text.
            List<ulong?> definitionIdsList = new List<ulong?>();

            // When no definition is present then all definitions must be considered
            if (definitionValues == null || definitionValues.Length == 0)
            {
                definitionIdsList.AddRange(CostAllocationDefinitionService.Get().Select(x => x.ValueId));
            }
            else
            {
                // Else filter by given definition
                definitionIdsList.AddRange(definitionValues.Select(x => (ulong?)ulong.Parse(x)));
            }

            var definitions = definitionIdsList.ToArray();

            // ReadUncommitted lets these reads see rows from transactions that have not committed.
            using (var storage = new UnitOfWork(StorageDatabase.Instance, IsolationLevel.ReadUncommitted))
            {
                var results = storage.Database.Connection.Query<CostAllocationInstanceTreeView>("[stock].[CostAllocationInstanceTreeView_ValueList]", new
                {
                    CostAllocationDefinitionId = definitionId,
                    Values = definitions
                }, commandType: CommandType.StoredProcedure).ToArray();
                // An empty result needs no item check and is returned as is.
                if (results.Length == 0)
                    return results;

                // Dapper expands @Ids into a list. The query yields the ClientId and InternalId of
                // each non-deleted instance tied to an item whose Id appears among the result
                // rows.
                var relations = storage.Database.Connection.Query<(string, int)>($@"SELECT ia.ClientId, ia.InternalId
FROM [stock].[CostAllocationInstance] ia
INNER JOIN [attribution].[Item] i ON i.InternalId = ia.ItemInternalId
WHERE ia.IsDeleted = 0 AND i.Id IN @Ids", new { Ids = results.Select(x => x.Id).ToArray() }).ToList();
                // Rows already flagged HasItems that still have a child among the results count as
                // handled, so their children are kept.
                var handledRelations = new HashSet<string>(results.Where(x => x.HasItems && results.Any(y => string.Equals(x.Id, y.ParentId))).Select(x => x.Id));
                var updated = true;
                // Repeats until a pass changes nothing. Example: row A (Id "a"), rows B and C
                // (ParentId "a") and relation ("a", 5). The first pass removes B and C, flags A
                // HasItems and marks "a" handled; the second pass skips "a" and ends, leaving only
                // A.
                while (updated)
                {
                    updated = false;
                    foreach (var relation in relations.ToArray())
                    {
                        // skip if the relation is already handled
                        if (handledRelations.Contains(relation.Item1))
                            continue;

                        // remove irrelevant because no parent relation available
                        if (results.All(y => relation.Item1 != y.ParentId))
                        {
                            // The loop walks a copy made by ToArray, so removing from relations
                            // here is safe. A relation whose Id has no children also stops being
                            // revisited.
                            relations.Remove(relation);
                            continue;
                        }

                        // remove all irrelevant node that do not have a direct relation
                        var targets = results.Where(y => y.ParentId != null && y.ParentId == relation.Item1).ToArray();
                        // All direct children of the related instance are removed from the
                        // results.
                        results = results.Except(targets).ToArray();

                        foreach (var result in results.Where(x => x.Id == relation.Item1))
                        {
                            result.HasItems = true;
                            handledRelations.Add(result.Id);
                        }
                        // The pass has changed something, so another pass follows. If no row
                        // carries the relation's Id, its children are gone, and the next pass
                        // drops the relation, which ends the loop.
                        updated = true;
                    }
                }
                return results;

            }
        }

        /// <summary>
        /// Only the InternalValue element is used by MaintainCostAllocationRelations, as the set of
        /// instance ids whose relations are rebuilt.
        /// </summary>
        private (string InternalValue, int InternalId)[] GetInstances(int costAllocationDefinitionInternalId, string[] lookUpDefinitionIds)
        {
            // The first statement gathers, for every leveled instance of the definition, its own
            // and its direct children's InternalValue with the definition and level. The second
            // returns those values for instances on the same definition and level whose user
            // group, user or location item lookup definition is in the list. The COLLATE makes the
            // IN comparisons use the database's default collation.
            const string sql = @"SELECT DISTINCT i2.InternalValue, i.DefinitionInternalId, i.DefinitionLevelInternalId
INTO #Instance
FROM [stock].[CostAllocationInstance] i
INNER JOIN [stock].[CostAllocationInstance] i2 ON i2.InternalId = i.InternalId OR i2.ParentInternalId = i.InternalId
WHERE i.DefinitionInternalId = @definitionInternalId AND i.DefinitionLevelInternalId IS NOT NULL

SELECT DISTINCT i.InternalValue, i2.InternalId
FROM #Instance i
INNER JOIN [stock].[CostAllocationInstance] i2 ON i2.DefinitionInternalId = i.DefinitionInternalId AND i2.DefinitionLevelInternalId = i.DefinitionLevelInternalId
WHERE i2.LookUpUserGroupDefinitionId COLLATE DATABASE_DEFAULT IN @lookUpDefinitionIds OR i2.LookUpUserDefinitionId COLLATE DATABASE_DEFAULT IN @lookUpDefinitionIds OR i2.LookUpLocationItemDefinitionId COLLATE DATABASE_DEFAULT IN @lookUpDefinitionIds";

            // Both statements go in one command, so the second can read the #Instance temporary
            // table; Dapper expands @lookUpDefinitionIds and maps the two columns to the tuple by
            // position.
            using (var storage = new UnitOfWork(UnitOfWork.Database, IsolationLevel.ReadCommitted))
            {
                return storage.Database.Connection.Query<(string, int)>(sql, new { definitionInternalId = costAllocationDefinitionInternalId, lookUpDefinitionIds }).ToArray();
            }
        }
    }
}
