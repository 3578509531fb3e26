using Eldatix.TorvaNia.Domain.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Synchronization.Infrastructure;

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

        /// <summary>
        /// Writes the whole package (no filter) to the stream in the default form, compressed JSON.
        /// </summary>
        public static void Serialize(this DataTransferContextBase dataContext, Stream stream)
        {
            dataContext.Serialize(DataTransferFilter.Empty, stream);
        }
    }
}
