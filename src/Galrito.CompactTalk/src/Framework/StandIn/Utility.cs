// Stand-in for the part of the Galrito CompactTalk framework that is not in this tree (not the real library).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Galrito.CompactTalk.Framework.Utilities
{
    public static class Utility
    {
        /// <summary>
        /// "Name = value" for each public property, leaving out the names given; sequences are
        /// listed item by item.
        /// </summary>
        public static string ObjectToString(object value, bool withTypeName, params string[] excludedProperties)
        {
            if (value == null)
                return "null";
            if (value is string || value.GetType().IsPrimitive || value is Enum || value is DateTime || value is decimal)
                return value.ToString();
            if (value is IEnumerable sequence)
                return "[" + string.Join(", ", sequence.Cast<object>().Select(x => ObjectToString(x, withTypeName, excludedProperties))) + "]";

            var parts = value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && !excludedProperties.Contains(p.Name))
                .Select(p => p.Name + " = " + p.GetValue(value, null));
            var text = string.Join(", ", parts);
            return withTypeName ? value.GetType().Name + " { " + text + " }" : text;
        }
    }
}
