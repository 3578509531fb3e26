using Eldatix.TorvaNia.Domain.Model;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization
{
    internal static class Extensions
    {
        public static IEnumerable<T> DeletedFirst<T>(this IEnumerable<T> collection)
            where T : ComplexType
        {
            // False sorts before true, so descending order puts deleted items first.
            return collection.OrderByDescending(x => x.IsDeleted);
        }
    }
}
