/*
 * Walks a graph of resources outward from root resources. Dependencies are resolved to resources,
 * and each resource is grouped with others under a resource id. Walk registers each root in
 * ResolvedResourcesCache, then WalkDependencies recurses through GetDependecies and the abstract
 * Resolve, filling the cache as it goes. GetWalkResult then reads the cache twice: once to report
 * ids that stayed unresolved, and once to rebuild a resource list by following ids from the roots.
 * The processed sets and the cache are never cleared, so later Walk calls on the same instance see
 * what earlier calls recorded.
 */
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.Manager.Pkg.Downloader.DependencyWalker
{
    /// <summary>
    /// Subclasses supply four operations: listing a resource's dependencies, turning a set of
    /// dependencies into one resource, and mapping both kinds to a shared id.
    /// </summary>
    internal abstract class AbstractDependencyWalker<TResource, TDependency, TResourceId>
    {
        /// <summary>
        /// Uses the resource comparer, so a resource equal to one already walked is skipped. This
        /// stops cycles from recursing forever.
        /// </summary>
        private readonly ISet<TResource> _processedResources;
        /// <summary>
        /// Each distinct dependency value is resolved at most once for the life of the instance.
        /// </summary>
        private readonly ISet<TDependency> _processedDependencies;
        private readonly IEqualityComparer<TResource> _resourceComparer;

        private readonly ResolvedResourcesCache _resolvedResourcesCache;

        #region api

        protected abstract IEnumerable<TDependency> GetDependecies(TResource resource);

        /// <summary>
        /// Receives every dependency gathered so far for one resource id, not just the newest.
        /// Returning null marks that id as a resolve error.
        /// </summary>
        protected abstract TResource Resolve(IEnumerable<TDependency> dependencies);

        protected abstract TResourceId GetResourceId(TResource resource);

        protected abstract TResourceId GetResourceId(TDependency dependency);

        #endregion

        protected AbstractDependencyWalker(
            IEqualityComparer<TResource> resourceComparer = null,
            IEqualityComparer<TDependency> dependencyComparer = null
        )
        {
            _resourceComparer = resourceComparer ?? EqualityComparer<TResource>.Default;
            _processedResources = new HashSet<TResource>(_resourceComparer);
            _processedDependencies = new HashSet<TDependency>(dependencyComparer ?? EqualityComparer<TDependency>.Default);
            _resolvedResourcesCache = new ResolvedResourcesCache(this);
        }

        public DependencyWalkerResult<TResource, TDependency, TResourceId> Walk(
            IEnumerable<TResource> resources
        )
        {
            var rootResourceIds = new List<TResourceId>();
            foreach (var resource in resources)
            {
                rootResourceIds.Add(GetResourceId(resource));
                // The root is stored as already resolved under its own id, so it is never reported
                // as an error.
                _resolvedResourcesCache.Add(resource);
                WalkDependencies(resource);
            }
            return GetWalkResult(rootResourceIds);
        }

        public DependencyWalkerResult<TResource, TDependency, TResourceId> Walk(
            TResource resource
        )
        {
            return Walk(new[] { resource });
        }

        /// <summary>
        /// Walk resource dependencies and get all of them. 
        /// </summary>
        private void WalkDependencies(TResource resource)
        {
            if (
                resource == null
                || _processedResources.Contains(resource)
            )
            {
                return;
            }

            _processedResources.Add(resource);

            // A null dependency list is treated as having no dependencies.
            var dependecies = GetDependecies(resource)?.ToArray() 
                ?? new TDependency[] {};

            foreach (var dependency in dependecies)
            {
                if (_processedDependencies.Contains(dependency)) continue;

                _processedDependencies.Add(dependency);

                // This can replace the resource stored for an earlier dependency with the same id.
                // That earlier resource is still walked, though.
                var innerResource = Resolve(dependency);

                if (innerResource != null)
                {
                    WalkDependencies(innerResource);
                }
            }
        }

        /// <summary>
        /// Suppose dependencies B1 and B2 both map to id B. When B2 arrives, the cache entry for B
        /// already holds {B1}, so the abstract Resolve receives {B1, B2` and its result overwrites
        /// the one chosen for B1.
        /// </summary>
        private TResource Resolve(TDependency dependecy)
        {
            // resolve dependency
            var resolvedDependency = _resolvedResourcesCache.Add(dependecy);
            resolvedDependency.ResolvedResource = Resolve(resolvedDependency.Dependencies);
            return resolvedDependency.ResolvedResource;
        }

        private DependencyWalkerResult<TResource, TDependency, TResourceId> GetWalkResult(
            IEnumerable<TResourceId> rootResourceIds
        )
        {
            // get resolved errors
            var resolveErrors = _resolvedResourcesCache.GetResolveErrors();

            //get all resources in right order: parents -> child
            var resources = new List<TResource>();
            // The list is rebuilt from ids rather than from the walk. Each id contributes only the
            // resource last stored for it.
            foreach (var id in rootResourceIds)
            {
                CollectResolvedResources(id, resources);
            }

            //reverse order: child -> parents
            resources.Reverse();

            // After reversing, each resource comes after every resource first reached beneath it.
            // Resources never reached from a root through the cache do not appear.
            return new DependencyWalkerResult<TResource, TDependency, TResourceId>(
                resources.ToArray(), 
                resolveErrors
            );
        }

        private void CollectResolvedResources(
            TResourceId resourceId,
            List<TResource> resources
        )
        {
            // Ids that were never cached, or that failed to resolve, give null. That branch of the
            // collection stops there.
            var resource = _resolvedResourcesCache.GetResolvedResource(resourceId);

            //check resource already exists into list
            if (
                resource == null
                || resources.Contains(resource, _resourceComparer)
            )
            {
                return;
            }

            resources.Add(resource);

            // get dependencies
            var dependecies = GetDependecies(resource);
            if (dependecies != null)
            {
                foreach (var dependecy in dependecies)
                {
                    CollectResolvedResources(
                        GetResourceId(dependecy),
                        resources
                    );
                }
            }
        }

        /// <summary>
        /// Resource resolver. Cache all walk iteration state.
        /// </summary>
        private class ResolvedResourcesCache
        {
            /// <summary>
            /// There is one entry per resource id. It holds the dependencies that pointed at that
            /// id and the resource they currently resolve to.
            /// </summary>
            private readonly Dictionary<TResourceId, DependencyInfo> _resolvedResourcesCache;
            private readonly AbstractDependencyWalker<TResource, TDependency, TResourceId> _walker;

            public ResolvedResourcesCache(
                AbstractDependencyWalker<TResource, TDependency, TResourceId> walker
            )
            {
                _walker = walker;
                _resolvedResourcesCache = new Dictionary<TResourceId, DependencyInfo>();
            }

            public TResource GetResolvedResource(
                TResourceId resourceId   
            )
            {
                DependencyInfo state;
                if (_resolvedResourcesCache.TryGetValue(resourceId, out state))
                {
                    return state.ResolvedResource;
                }
                return default(TResource);
            }

            public DependencyWalkerResult<TResource, TDependency, TResourceId>.ResolveError[]  GetResolveErrors()
            {
                // Any entry whose resolved resource is still null becomes an error. The error
                // carries the id and every dependency that asked for it.
                return _resolvedResourcesCache.Where(x => x.Value.ResolvedResource == null)
                    .Select(x => new DependencyWalkerResult<TResource, TDependency, TResourceId>.ResolveError(
                        x.Key,
                        x.Value.Dependencies.ToArray()
                    )).ToArray();
            }

            /// <summary>
            /// Dependencies accumulate in a set, so the same value is recorded only once per id.
            /// </summary>
            public DependencyInfo Add(TDependency dependecy)
            {
                var resourceId = _walker.GetResourceId(dependecy);
                var state = AddResourceIdToCache(resourceId);

                state.Dependencies.Add(dependecy);

                return state;
            }

            /// <summary>
            /// This overwrites any resource already stored under the same id. Two roots with equal
            /// ids keep the later one.
            /// </summary>
            public DependencyInfo Add(TResource resource)
            {
                var resourceId = _walker.GetResourceId(resource);
                var state = AddResourceIdToCache(resourceId);

                state.ResolvedResource = resource;

                return state;
            }

            /// <summary>
            /// Creates an entry on first sight of an id. Later calls return that same shared
            /// object, so changes made through it persist.
            /// </summary>
            private DependencyInfo AddResourceIdToCache(TResourceId resourceId)
            {
                DependencyInfo state;
                if (!_resolvedResourcesCache.TryGetValue(resourceId, out state))
                {
                    state = new DependencyInfo();

                    _resolvedResourcesCache.Add(resourceId, state);
                }

                return state;
            }
        }

        /// <summary>
        /// Per-id state kept by the cache. ResolvedResource stays null until a resolve succeeds.
        /// </summary>
        private class DependencyInfo
        {
            public ICollection<TDependency> Dependencies { get; }

            public TResource ResolvedResource { get; set; }

            public DependencyInfo(
                IEqualityComparer<TDependency> dependencyComparer = null
            )
            {
                // AddResourceIdToCache constructs this without a comparer, so dependencies here
                // use default equality.
                Dependencies = new HashSet<TDependency>(dependencyComparer ?? EqualityComparer<TDependency>.Default);
            }
        }
    }

    public class DependencyWalkerResult<TResource, TDependency, TResourceId>
    {
        public bool Success { get; }

        public TResource[] Resources { get; }

        public ResolveError[] Errors { get; }

        internal DependencyWalkerResult(
            TResource[] resources,
            ResolveError[] errors
        )
        {
            // Success depends only on whether there are errors. An empty Resources array with no
            // errors still counts as success.
            Success = !errors.Any();
            Resources = resources;
            Errors = errors;
        }

        public class ResolveError
        {
            public TResourceId ResourceId { get; }

            public TDependency[] Dependencies { get; }

            internal ResolveError(
                TResourceId resourceId,
                params TDependency[] dependencies
            )
            {
                ResourceId = resourceId;
                // A null array becomes an empty one, so callers can enumerate Dependencies without
                // a null check.
                Dependencies = dependencies ?? new TDependency[] {};
            }
        }
    }
}
