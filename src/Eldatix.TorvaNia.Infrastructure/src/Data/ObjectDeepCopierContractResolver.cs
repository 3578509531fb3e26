/*
 * Extends the entity contract resolver so that properties carrying a copy-preventing attribute are
 * neither written nor read during a JSON deep copy, unless their name is in
 * AlwaysSerializedFields.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace Eldatix.TorvaNia.Infrastructure.Data
{
    public class ObjectDeepCopierContractResolver : SimpleEntityContractResolver
    {
        public ObjectDeepCopierContractResolver(params string[] alwaysSerializedFields) : base(alwaysSerializedFields)
        {
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            // Only properties are checked here, so fields keep the behavior of the base resolver.
            if (member is PropertyInfo info && info.HasCopyPreventingAttribute() && !AlwaysSerializedFields.Contains(info.Name))
            {
                property.ShouldSerialize = obj => false;
                property.ShouldDeserialize = obj => false;
            }
            return property;
        }
    }
}
