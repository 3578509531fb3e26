/*
 * Adds or strips a prefix built from the last namespace segment and the name of T; for type Item
 * in namespace A.B, id 42 becomes B.Item42.
 */
using System.Linq;

namespace Eldatix.TorvaNia.Domain.Model.Extensions
{
    public static class IdExtensions
    {
        public static string GetIdWithoutSchema<T>(this string idWithSchema) where T : class
        {
            return idWithSchema.Replace($"{typeof(T).Namespace.Split('.').Last()}.{typeof(T).Name}", string.Empty);
        }

        public static string GetIdWithSchema<T>(this string idWithoutSchema) where T : class
        {
            return $"{typeof(T).Namespace.Split('.').Last()}.{typeof(T).Name}{idWithoutSchema}";
        }
    }
}
