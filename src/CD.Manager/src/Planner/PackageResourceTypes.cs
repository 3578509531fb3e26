/*
 * Defines a shared string constant naming the SQL resource type.
 */
namespace Eldatix.CD.Manager.Planner
{
    public class PackageResourceTypes
    {
        public static readonly string SQL = "SQL";
    }
}
