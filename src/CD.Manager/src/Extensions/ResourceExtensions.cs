/*
 * Copies type, alias, name, managed flag and connection string from a template onto an existing
 * resource, overwriting each value, nulls included.
 */
using Eldatix.CD.Deployment.Contract.Module;

namespace Eldatix.CD.Manager.Extensions
{
    public static class ResourceExtensions
    {
        public static void SetupBy(this Resource resource, Resource template)
        {
            resource.ResourceType = template.ResourceType;
            resource.Alias = template.Alias;
            resource.Name = template.Name;
            resource.IsManaged = template.IsManaged;
            resource.ConnectionString = template.ConnectionString;
        }
    }
}
