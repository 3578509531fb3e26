/*
 * Reflection helpers that decide which properties copying skips: a property marked with
 * IgnoreDataMember or ObjectCopierIgnore is excluded.
 */
using Eldatix.TorvaNia.Domain.Model;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Infrastructure.Data
{
    public static class CopierHelper
    {
        private static readonly Type[] CopyPreventingAttributes = new[] { typeof(IgnoreDataMemberAttribute), typeof(ObjectCopierIgnoreAttribute) };

        public static bool HasCopyPreventingAttribute(this PropertyInfo propertyInfo)
        {
            return CopyPreventingAttributes.Any(type => Attribute.IsDefined(propertyInfo, type));
        }

        /// <summary>
        /// Uses the static type T rather than the runtime type, so properties declared only on a
        /// subclass are left out. Returns the values of readable, unmarked properties keyed by
        /// property name.
        /// </summary>
        public static System.Collections.Generic.IDictionary<string, object> GetResourceProperties<T>(this T source)
        {
            return typeof(T).GetProperties()
                .Where(x => x.CanRead
                    && !Attribute.IsDefined(x, typeof(IgnoreDataMemberAttribute))
                    && !Attribute.IsDefined(x, typeof(ObjectCopierIgnoreAttribute)))
                .ToDictionary(prop => prop.Name, prop => prop.GetValue(source));
        }
    }
}
