using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Eldatix.TorvaNia.Infrastructure.Tracking
{
    /// <summary>
    /// Serializes only the simple properties of an entity (numbers, text, dates, enums, ids and
    /// collections of those). Navigation properties and other complex members are left out unless
    /// their name is in AlwaysSerializedFields. The set is read at serialization time, so names
    /// added later take effect at once.
    /// </summary>
    public class SimpleEntityContractResolver : DefaultContractResolver
    {
        public SimpleEntityContractResolver(params string[] alwaysSerializedFields)
        {
            AlwaysSerializedFields = new HashSet<string>(alwaysSerializedFields ?? new string[0]);
        }

        public ICollection<string> AlwaysSerializedFields { get; }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (!IsSimpleType(property.PropertyType))
            {
                var name = member.Name;
                property.ShouldSerialize = obj => AlwaysSerializedFields.Contains(name);
                property.ShouldDeserialize = obj => AlwaysSerializedFields.Contains(name);
            }
            return property;
        }

        private static bool IsSimpleType(Type type)
        {
            if (type == null)
            {
                return false;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;

            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) ||
                type == typeof(Guid) || type == typeof(byte[]))
            {
                return true;
            }

            if (typeof(IEnumerable).IsAssignableFrom(type) && !typeof(IDictionary).IsAssignableFrom(type))
            {
                var elementType = type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : null);
                return elementType != null && elementType != type && IsSimpleType(elementType);
            }

            return false;
        }
    }
}
