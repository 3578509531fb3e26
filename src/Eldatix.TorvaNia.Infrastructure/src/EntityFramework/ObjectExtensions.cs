/*
 * Return an object's entity type with any EF dynamic proxy subclass stripped away, either as a
 * Type or as just its name; for a non-proxy object, its runtime type itself comes back.
 */
namespace Eldatix.TorvaNia.Infrastructure.EntityFramework
{
    public static class ObjectExtensions
    {
        public static string GetUnproxyTypeName<T>(this T @object) where T : class
        {
            return System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(@object.GetType()).Name;
        }

        public static System.Type GetUnproxyType<T>(this T @object) where T : class
        {
            return System.Data.Entity.Core.Objects.ObjectContext.GetObjectType(@object.GetType());
        }
    }
}
