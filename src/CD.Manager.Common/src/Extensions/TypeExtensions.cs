using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.Manager.Common.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// True when the type is, implements or derives from the other type.
        /// </summary>
        public static bool Is(this Type type, Type other)
        {
            return other.IsAssignableFrom(type);
        }

        /// <summary>
        /// The direct base class, if any, and the interfaces the type itself declares (not those
        /// it only inherits through its base class or other interfaces).
        /// </summary>
        public static IEnumerable<Type> GetBaseTypes(this Type type)
        {
            var interfaces = type.GetInterfaces();
            var inherited = interfaces.SelectMany(x => x.GetInterfaces())
                .Union(type.BaseType?.GetInterfaces() ?? Type.EmptyTypes);
            var baseTypes = interfaces.Except(inherited);

            return type.BaseType != null ? new[] { type.BaseType }.Concat(baseTypes) : baseTypes;
        }
    }
}
