/*
 * Extension methods that join a sequence into one string, each item rendered through AppendFormat
 * and separated by a delimiter that defaults to ", ".
 */
namespace Eldatix.AP.Common.Collections
{
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;

    public static class ExtensionMethods
    {
        public static string SerializeAsString<T>(this IEnumerable<T> collection)
        {
            return collection.SerializeAsString(", ");
        }

        public static string SerializeAsString<T>(this IEnumerable<T> collection, string delimiter)
        {
            // A null sequence yields null; an empty one yields an empty string.
            if (collection == null)
            {
                return null;
            }
            var sb = new StringBuilder();
            bool isFirst = true;
            collection.ToList().ForEach(collectionItem =>
           {
               // isFirst omits the delimiter before the first item, so [1, 2, 3] gives "1, 2, 3";
               // null items render as empty text.
               sb.AppendFormat("{0}{1}", isFirst ? string.Empty : delimiter, collectionItem);
               isFirst = false;
           });
            return sb.ToString();
        }
    }
}
