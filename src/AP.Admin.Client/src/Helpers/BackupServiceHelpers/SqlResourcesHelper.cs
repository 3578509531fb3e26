/*
 * Filters the installed resources to those of type SQL, either by alias or by the managed flag.
 * One repository instance is created lazily on first use and shared by all calls.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Eldatix.CD.Deployment.Metadata.Repositories;
using Eldatix.CD.Manager.Common.Repositories;
using Eldatix.CD.Deployment.Contract.Module;


namespace Eldatix.CD.Admin.Client.Helpers.BackupServiceHelpers
{
    /*
     *  Sql Resource Helper for Retriving the Resources which are managed,unManaged or specified by Alias
     */
    public class SqlResourcesHelper
    {
        private static readonly Lazy<InstalledResourcesRepository> Repository = new Lazy<InstalledResourcesRepository>(() => new InstalledResourcesRepository());

        public static Resource ResourceByAlias(string resourceAlias)
        {
            // Alias comparison here is exact and case-sensitive, unlike GetConnectionString in the
            // install-info helper.
            return Repository.Value.Get(x => x.ResourceType == "SQL" && x.Alias == resourceAlias);
        }

        public static IEnumerable<Resource> ManagedResources()
        {
            // GetAll is called at once, but the filter runs only when the result is enumerated.
            return from x in Repository.Value.GetAll() where x.ResourceType == "SQL" && x.IsManaged select x;
        }

        public static IEnumerable<Resource> UnManagedResources()
        {
            // Complement of ManagedResources over the same SQL resources.
            return from x in Repository.Value.GetAll() where x.ResourceType == "SQL" && !x.IsManaged select x;
        }

    }
}
