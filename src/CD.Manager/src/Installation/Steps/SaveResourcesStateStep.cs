/*
 * Synchronizes the installed resources repository with the SQL resources the planner requests.
 * Stored resources absent from the request are removed, requested ones not yet stored are added,
 * and the repository is saved. Removal targets stored entries by Alias and ResourceType, the same
 * fields ResourceComparer compares.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Deployment.Contract.Module;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.Manager.Planner;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class SaveResourcesStateStep : InstallerStep
    {
        public SaveResourcesStateStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.UpdatingConfiguration);

            // Only SQL resources are taken from the request, so a stored resource of any other
            // type is not in toBeAdded and falls into the removal set.
            var toBeAdded = Context.InstallationPlanner.ResourcePlannerResult.GetRequested().Where(x => x.ResourceType == PackageResourceTypes.SQL).ToList();
            var alreadyAddedAll = Context.InstalledResourcesRepository.GetAll();
            // Materializes GetAll once so it is not enumerated twice below.
            var alreadyAdded = alreadyAddedAll as Resource[] ?? alreadyAddedAll.ToArray();

            // The HashSets collapse duplicates that share a ResourceType and Alias. Despite its
            // name, toBeInstalled holds the resources already stored.
            var toBeInstalled = new HashSet<Resource>(alreadyAdded, new ResourceComparer());
            var resourcesInstalledNow = new HashSet<Resource>(toBeAdded, new ResourceComparer());

            // Both Except queries are lazy. Their inputs are an array and a list built before any
            // repository change, so the Remove and Add calls below do not alter what they yield.
            var resourcesToRemove = toBeInstalled.Except(toBeAdded);
            var resourcesToAdd = resourcesInstalledNow.Except(alreadyAdded);

            foreach (var resource in resourcesToRemove)
            {
                ManagerEventSource.Log.ResourceRemoved(resource.Name);
                Context.InstalledResourcesRepository.Remove(r => r.Alias == resource.Alias && r.ResourceType == resource.ResourceType);
            }

            foreach (var resource in resourcesToAdd)
            {
                ManagerEventSource.Log.ResourceAdded(resource.Name);
                Context.InstalledResourcesRepository.Add(resource);
            }

            Context.InstalledResourcesRepository.Save();
        }

        /// <summary>
        /// Two resources are equal when they have the same runtime type and ordinally equal
        /// ResourceType and Alias. A null is equal only to another null.
        /// </summary>
        private sealed class ResourceComparer : IEqualityComparer<Resource>
        {
            public bool Equals(Resource x, Resource y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                if (x.GetType() != y.GetType()) return false;
                return string.Equals(x.ResourceType, y.ResourceType) && string.Equals(x.Alias, y.Alias);
            }

            public int GetHashCode(Resource obj)
            {
                unchecked
                {
                    // Null fields hash as 0. The 397 multiplier mixes the two hashes, and
                    // unchecked lets the multiplication wrap instead of throwing on overflow.
                    return ((obj.ResourceType != null ? obj.ResourceType.GetHashCode() : 0) * 397) ^ (obj.Alias != null ? obj.Alias.GetHashCode() : 0);
                }
            }
        }
    }
}
