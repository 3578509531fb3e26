/*
 * Two operations over a persisted tree of cost-allocation instances, driven by a client-supplied
 * tree of ClientCostAllocationInstance nodes matched to stored instances by step type, value and
 * parent internal id. UpdateEntityRelations flattens the client tree, loads the matching stored
 * instances with their item, user and user-group relations, then adds or deletes relations
 * according to the request mode and returns one log line per change. EnsureHierachy walks the
 * client tree level by level inside one cost-allocation set, collects the matched instances and
 * every stored descendant of the client leaves, and then deletes only the deepest level found,
 * relations first and instance rows after.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public partial class AdministrationCostAllocationInstanceService : CostAllocationInstanceService, IAdministrationCostAllocationInstanceService
    {
        #region IAdministrationCostAllocationInstanceService Members

        /// <summary>
        /// Returns one text entry for each relation created or deleted, in the order the changes
        /// were made.
        /// </summary>
        public IReadOnlyCollection<string> UpdateEntityRelations( UpdateRestrictionsParameters parameters )
        {
            var itemRelationService = (ICostAllocationInstanceItemRelationService)Services.Resolve( typeof( ICostAllocationInstanceItemRelationService ) );
            var itemUserRelationService = (ICostAllocationInstanceUserRelationService)Services.Resolve( typeof( ICostAllocationInstanceUserRelationService ) );
            var userGroupRelationService = (ICostAllocationInstanceUserGroupRelationService)Services.Resolve( typeof( ICostAllocationInstanceUserGroupRelationService ) );

            // Filter receives the key set, a predicate on entities, a projection and a predicate
            // on the projection; only Id, InternalId and ExternalId are loaded per item.
            var itemExternalIds = new HashSet<string>( parameters.Items?.Select( x => x.Entity ) ?? Array.Empty<string>() );
            var itemCache = IQueryableExtensions.Filter( Repository.GetRepository<Item>().Get(), itemExternalIds,
                    x => itemExternalIds.Contains( x.ExternalId ),
                    x => new { x.Id, x.InternalId, x.ExternalId },
                    x => itemExternalIds.Contains( x.ExternalId ) )
                .ToArray();
            // ToDictionary throws on a duplicate key, so the loaded items must have unique
            // ExternalId and unique Id values.
            var itemCacheByExternalId = itemCache.ToDictionary( x => x.ExternalId );
            var itemCacheById = itemCache.ToDictionary( x => x.Id );

            var clientInstances = new List<ClientCostAllocationInstance>();
            var levelInstances = parameters.Values?.ToArray() ?? Array.Empty<ClientCostAllocationInstance>();

            // Breadth-first flattening: each pass appends the current level and replaces it with
            // the concatenated children, ending when a level has no nodes; a null Instances list
            // counts as no children.
            while ( levelInstances.Any() )
            {
                clientInstances.AddRange( levelInstances );
                levelInstances = levelInstances.SelectMany( x => x.Instances ?? Array.Empty<ClientCostAllocationInstance>() ).ToArray();
            }

            // Values and step types are collected separately, so the query can also return
            // instances whose value and step type each occur, but never together in one client
            // node; only the keyed matching below pairs them.
            var instanceValues = new HashSet<string>( clientInstances.Select( x => x.Value ) );
            var instanceStepTypes = new HashSet<string>( clientInstances.Select( x => x.StepType ) );

            // Stored instances are keyed by (StepType, Value, InternalParentId); a duplicate key
            // makes ToDictionary throw.
            var instances = IQueryableExtensions.Filter( Repository.Get(), instanceValues,
                    x => instanceValues.Contains( x.Definition.Value ) && instanceStepTypes.Contains( x.Definition.Level.LevelType.Name ),
                    x => new { x.Id, x.InternalId, x.InternalParentId, x.Definition.Value, StepType = x.Definition.Level.LevelType.Name, x.ItemRelations, x.UserRelations, x.UserGroupRelations },
                    x => instanceValues.Contains( x.Value ) && instanceStepTypes.Contains( x.StepType ) )
                .ToDictionary( x => ( x.StepType, x.Value, x.InternalParentId ) );

            // The client tree is walked again so each node is paired with its parent's stored
            // InternalId. Roots get null, and a child gets the id found by looking up its parent's
            // key in instances, which throws if the parent has no stored match.
            var instancePairs = new List<(ClientCostAllocationInstance Instance, int? InternalParentId)>();
            (ClientCostAllocationInstance Instance, int? InternalParentId)[] levelPairs = ( parameters.Values?.ToArray() ?? Array.Empty<ClientCostAllocationInstance>() )
                .Select( x => (x, (int?)null) )
                .ToArray();

            while ( levelPairs.Any() )
            {
                instancePairs.AddRange( levelPairs );
                levelPairs = levelPairs
                    .SelectMany( x => ( x.Instance.Instances ?? Array.Empty<ClientCostAllocationInstance>() )
                        .Select( y => (y, (int?)instances[( x.Instance.StepType, x.Instance.Value, x.InternalParentId )].InternalId) ) )
                    .ToArray();
            }

            // Used only to pick which stored instances take part: a stored instance is processed
            // when some client node has the same step type, value and parent internal id.
            var clientInstancesCache = instancePairs.ToLookup( x => ( x.Instance.StepType, x.Instance.Value, x.InternalParentId ), x => x.Instance );

            // Each lookup maps (StepType, Value) to the entity keys wanted for instances of that
            // kind. It stays null when the matching parameter list is null, and indexing a missing
            // key yields an empty sequence.
            var requiredItems = parameters.Items?
                .SelectMany( x => x.Values.Select( value => ( value.StepType, value.Value, x.Entity ) ) )
                .ToLookup( x => ( x.StepType, x.Value ), x => x.Entity );
            var requiredUsers = parameters.Users?
                .SelectMany( x => x.Values.Select( value => ( value.StepType, value.Value, x.Id ) ) )
                .ToLookup( x => ( x.StepType, x.Value ), x => x.Id );
            var requiredUserGroups = parameters.UserGroups?
                .SelectMany( x => x.Values.Select( value => ( value.StepType, value.Value, x.Id ) ) )
                .ToLookup( x => ( x.StepType, x.Value ), x => x.Id );

            var mode = parameters.Mode;
            var updated = new List<string>();

            // Only stored instances that match a client node by their full key are processed;
            // other loaded instances are left unchanged.
            foreach ( var existingInstance in instances.Values.Where( relation => clientInstancesCache.Contains( ( relation.StepType, relation.Value, relation.InternalParentId ) ) ) )
            {
                // Reconciles one relation kind of the current instance. existingRelations is
                // consumed as it goes, so after the loop it holds only the relations that were not
                // requested. Example in Overwrite mode: existing {A,B}, required {B,C} leaves B,
                // creates C and deletes A. In Remove mode the same input deletes B and creates
                // nothing.
                void Update<T>( ICostAllocationInstanceRelationService<T> service,
                        Dictionary<string, T> existingRelations, IReadOnlyCollection<string> requiredRelations, Func<string, T> factory )
                    where T : CostAllocationInstanceRelation
                {
                    foreach ( var requiredRelation in requiredRelations ?? Array.Empty<string>() )
                    {
                        // A requested relation that already exists is deleted only in Remove mode;
                        // in every mode it is taken out of the dictionary so the Overwrite pass
                        // below keeps it.
                        if ( existingRelations.ContainsKey( requiredRelation ) )
                        {
                            if ( mode == RestrictionUpdateMode.Remove )
                            {
                                service.Delete( existingRelations[requiredRelation] );
                                updated.Add( $"ID={existingRelations[requiredRelation].Id}, ItemId={requiredRelation}, Instance={existingInstance.Value}/{existingInstance.StepType}, Status=Deleted" );
                            }

                            existingRelations.Remove( requiredRelation );
                        }
                        else
                        {
                            // In modes other than Remove, a missing relation is built by the
                            // factory, then given a fresh GUID Id and both ids of the owning
                            // instance before it is added.
                            if ( mode != RestrictionUpdateMode.Remove && !existingRelations.ContainsKey( requiredRelation ) )
                            {
                                var relation = factory( requiredRelation );
                                relation.Id = Guid.NewGuid().ToString();
                                relation.CostAllocationInstanceId = existingInstance.Id;
                                relation.CostAllocationInstanceInternalId = existingInstance.InternalId;

                                service.Add( relation );
                                updated.Add( $"ID={relation.Id}, ItemId={requiredRelation}, Instance={existingInstance.Value}/{existingInstance.StepType}, Status=Created" );
                            }
                        }
                    }

                    // Overwrite deletes whatever was not requested. When the list is null nothing
                    // is deleted, but an empty requested set deletes every existing relation of
                    // this kind.
                    if ( mode == RestrictionUpdateMode.Overwrite && requiredRelations != null )
                    {
                        foreach ( var item in existingRelations )
                        {
                            service.Delete( item.Value );
                            updated.Add( $"ID={item.Value.Id}, ItemId={item.Key}, Instance={existingInstance.Value}/{existingInstance.StepType}, Status=Deleted" );
                        }
                    }
                }

                // Existing relations are keyed by the same key the required sets use: item Id,
                // user id and user-group internal id. A later duplicate key overwrites an earlier
                // one.
                var itemRelations = new Dictionary<string, CostAllocationInstanceItemRelation>();
                var itemUserRelations = new Dictionary<string, CostAllocationInstanceUserRelation>();
                var userGroupRelations = new Dictionary<string, CostAllocationInstanceUserGroupRelation>();

                if ( existingInstance.ItemRelations != null )
                    foreach ( var itemRelation in existingInstance.ItemRelations )
                        itemRelations[itemRelation.ItemId] = itemRelation;

                if ( existingInstance.UserRelations != null )
                    foreach ( var userRelation in existingInstance.UserRelations )
                        itemUserRelations[userRelation.UserId] = userRelation;

                if ( existingInstance.UserGroupRelations != null )
                    foreach ( var userGroupRelation in existingInstance.UserGroupRelations )
                        userGroupRelations[userGroupRelation.UserGroupInternalId] = userGroupRelation;

                // Requested item external ids are turned into item Ids through the item cache,
                // which throws for an external id with no loaded item. The factory reads
                // InternalId back through itemCacheById.
                if ( parameters.Items != null || parameters.Mode == RestrictionUpdateMode.Overwrite )
                    Update( itemRelationService, itemRelations, requiredItems != null
                       ? new HashSet<string>( requiredItems[( existingInstance.StepType, existingInstance.Value )].Select( x => itemCacheByExternalId[x].Id ) )
                       : null, itemId => new CostAllocationInstanceItemRelation()
                       {
                           ItemId = itemId,
                           ItemInternalId = itemCacheById[itemId].InternalId
                       } );
                // User ids and user-group internal ids are used as given, with no lookup.
                if ( parameters.Users != null || parameters.Mode == RestrictionUpdateMode.Overwrite )
                    Update( itemUserRelationService, itemUserRelations, requiredUsers != null
                        ? new HashSet<string>( requiredUsers[( existingInstance.StepType, existingInstance.Value )] )
                        : null, x => new CostAllocationInstanceUserRelation()
                        {
                            UserId = x
                        } );
                if ( parameters.UserGroups != null || parameters.Mode == RestrictionUpdateMode.Overwrite )
                    Update( userGroupRelationService, userGroupRelations, requiredUserGroups != null
                        ? new HashSet<string>( requiredUserGroups[( existingInstance.StepType, existingInstance.Value )] )
                        : null, x => new CostAllocationInstanceUserGroupRelation()
                        {
                            UserGroupInternalId = x
                        } );
            }

            return updated;
        }

        /// <summary>
        /// Returns one tuple per removed instance; ChildrenCount is always reported as 0.
        /// </summary>
        public IReadOnlyCollection<(int Instance, int ChildrenCount, string StepType, string Value)> EnsureHierachy( string caSetId, IReadOnlyCollection<ClientCostAllocationInstance> parameters )
        {
            if ( !parameters?.Any() ?? true )
                return Array.Empty<(int Instance, int ChildrenCount, string StepType, string Value)>();

            // Maps the InternalId of each candidate instance to the instance, its step type, its
            // value and the nesting level it was reached at. Add throws if the same InternalId is
            // reached twice.
            var instancesToDelete = new Dictionary<int, (CostAllocationInstance Instance, string StepType, string Value, int NestingLevel)>();
            // Holds the stored child count for instances matched against client nodes, and null
            // for descendants found by walking down the database.
            var instancesChildernCount = new Dictionary<int, int?>();

            // Handles one client level. It matches the level's nodes to stored instances, adds
            // every stored descendant of the client leaves with deeper nesting levels, then
            // recurses into the client children, using the parents' resolved InternalIds.
            void EnsureHierarchy( IReadOnlyCollection<(ClientCostAllocationInstance Instance, int? InternalParentId)> instancePairs, int nestingLevel )
            {
                if ( !instancePairs?.Any() ?? true )
                    return;

                // Groups the requested values by parent InternalId, with 0 standing for roots, so
                // a stored child is accepted only when its parent asked for that value.
                var childrenCountMap = instancePairs.ToLookup( x => x.InternalParentId ?? 0, x => x.Instance.Value ).ToDictionary( x => x.Key, x => new HashSet<string>( x ) );
                var queryValues = new HashSet<string>( instancePairs.Select( x => x.Instance.Value ) );
                var queryStepTypes = new HashSet<string>( instancePairs.Select( x => x.Instance.StepType ) );

                // Resolves a client node's key to the stored InternalId of its match, for the leaf
                // descent and for the parent ids passed to the next level.
                var clientToDbCache = new Dictionary<(string StepType, string Value, int? internalParentId), int>();

                // The query is limited to the given set (by its ExternalId) and to manual levels.
                foreach ( var relation in IQueryableExtensions.Filter( Repository.Get().Where( x => x.Definition.Level.Set.ExternalId == caSetId && x.Definition.Level.Type == LevelType.Manual ), queryValues,
                    x => queryValues.Contains( x.Definition.Value ) && queryStepTypes.Contains( x.Definition.Level.LevelType.Name ),
                    x => new { Instance = x, ChildrenCount = x.Children.Count(), StepType = x.Definition.Level.LevelType.Name, x.Definition.Value },
                    x => queryValues.Contains( x.Value ) && queryStepTypes.Contains( x.StepType ) ) )
                {
                    // A stored instance with a parent is accepted only if that parent was already
                    // accepted on an earlier level and requested this value. At level 0 no parent
                    // is registered yet, so only parentless instances match there.
                    if ( relation.Instance.InternalParentId != null )
                    {
                        if ( !instancesToDelete.ContainsKey( relation.Instance.InternalParentId.Value ) )
                            continue;

                        if ( !childrenCountMap.TryGetValue( relation.Instance.InternalParentId.Value, out HashSet<string> valuesMap ) || !valuesMap.Contains( relation.Value ) )
                            continue;
                    }

                    instancesToDelete.Add( relation.Instance.InternalId, (relation.Instance, relation.StepType, relation.Value, nestingLevel) );
                    instancesChildernCount.Add( relation.Instance.InternalId, relation.ChildrenCount );
                    clientToDbCache.Add( (relation.StepType, relation.Value, relation.Instance.InternalParentId), relation.Instance.InternalId );
                }

                // Client leaves are resolved to stored ids; a leaf with no stored match makes the
                // indexer throw.
                var instanceIds = new HashSet<int>( instancePairs.Where( x => x.Instance.Instances == null || !x.Instance.Instances.Any() ).Select( x => clientToDbCache[(x.Instance.StepType, x.Instance.Value, x.InternalParentId)] ) );
                int depth = 1;

                // Breadth-first descent through stored children: each pass loads the children of
                // the current id set and records them at nestingLevel plus the pass number.
                // Example: a leaf at level 1 with a child and a grandchild puts them at levels 2
                // and 3.
                while ( instanceIds.Any() )
                {
                    var children = IQueryableExtensions.Filter( Repository.Get().Where( x => x.InternalParentId != null ), instanceIds,
                            x => instanceIds.Contains( x.InternalParentId.Value ),
                            x => new { Instance = x, x.Definition.Value, StepType = x.Definition.Level.LevelType.Name },
                            x => instanceIds.Contains( x.Instance.InternalParentId.Value ) )
                        .ToArray();

                    foreach ( var child in children )
                    {
                        instancesToDelete.Add( child.Instance.InternalId, (child.Instance, child.StepType, child.Value, nestingLevel + depth) );
                        instancesChildernCount.Add( child.Instance.InternalId, null );
                    }

                    instanceIds = new HashSet<int>( children.Select( x => x.Instance.InternalId ) );
                    depth++;
                }

                // Client children are paired with their parent's stored InternalId and handled one
                // nesting level deeper. The recursion ends on an empty level.
                EnsureHierarchy( instancePairs
                    .SelectMany( x => ( x.Instance.Instances ?? Array.Empty<ClientCostAllocationInstance>() )
                        .Select( y => (y, (int?)clientToDbCache[(x.Instance.StepType, x.Instance.Value, x.InternalParentId)]) ) )
                    .ToArray(), nestingLevel + 1 );
            }

            EnsureHierarchy( parameters.Select( x => (x, (int?)null) ).ToArray(), 0 );

            // Only the deepest recorded level is removed in one call. In the example above only
            // the grandchild, at level 3, is removed.
            int currentNestingLevel = instancesToDelete.Any() ? instancesToDelete.Values.Max( x => x.NestingLevel ) : 0;

            var levelInstances = instancesToDelete
                .Where( x => x.Value.NestingLevel == currentNestingLevel )
                .ToArray();

            // An instance can be removed if its recorded child count is null, meaning it was found
            // by the descent, or is zero or less.
            var itemRelations = levelInstances
                .Where( x =>
                {
                    if ( instancesChildernCount[x.Value.Instance.InternalId] == null || instancesChildernCount[x.Value.Instance.InternalId] <= 0 )
                        return true;

                    return false;
                } )
                .Select( x => x.Value.Instance )
                .ToArray();

            // All three relation kinds are deleted for the same set of removable instances.
            var userRelations = itemRelations;

            var userGroupRelations = itemRelations;

            var itemRelationService = (ICostAllocationInstanceItemRelationService)Services.Resolve( typeof( ICostAllocationInstanceItemRelationService ) );
            var userRelationService = (ICostAllocationInstanceUserRelationService)Services.Resolve( typeof( ICostAllocationInstanceUserRelationService ) );
            var userGroupRelationService = (ICostAllocationInstanceUserGroupRelationService)Services.Resolve( typeof( ICostAllocationInstanceUserGroupRelationService ) );

            // Relations are deleted before the instance rows that own them.
            foreach ( var instance in itemRelations )
                ( (IEntityService<CostAllocationInstanceItemRelation>)itemRelationService ).Delete( instance.ItemRelations );
            foreach ( var instance in userRelations )
                ( (IEntityService<CostAllocationInstanceUserRelation>)userRelationService ).Delete( instance.UserRelations );
            foreach ( var instance in userGroupRelations )
                ( (IEntityService<CostAllocationInstanceUserGroupRelation>)userGroupRelationService ).Delete( instance.UserGroupRelations );

            var repository = Repository.GetRepository<CostAllocationInstance>();

            // Instance rows are removed one at a time by InternalId.
            foreach ( var id in itemRelations.Select( x => x.InternalId ) )
                repository.RawDelete( x => x.InternalId == id );

            // Counts deepest-level instances whose stored child count is positive; the check runs
            // after the deletions above, and if any are found the method throws instead of
            // returning.
            var notEmpty = levelInstances.Length - itemRelations.Length;

            if ( notEmpty > 0 )
                throw new Exception( "Could not remove the empty instance as it's not empty in the database" );

            // The result lists every instance at the deepest level as (InternalId, 0, step type,
            // value).
            return levelInstances
                .Select( x => (x.Key, 0, x.Value.StepType, x.Value.Value) )
                .ToArray();
        }

        #endregion 
    }
}
