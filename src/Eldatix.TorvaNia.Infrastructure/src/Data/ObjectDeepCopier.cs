/*
 * Deep-copies objects by serializing them to JSON and deserializing the text as the requested
 * type, so the copy shares no object references with the source.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Eldatix.TorvaNia.Infrastructure.Data
{
    public class ObjectDeepCopier
    {
        /// <summary>
        /// Reference loops are skipped rather than followed, and no reference ids are written, so
        /// an object reached twice is duplicated in the copy.
        /// </summary>
        private static readonly JsonSerializerSettings DefaultSerializerSettings = new JsonSerializerSettings()
        {
            ContractResolver = new ObjectDeepCopierContractResolver(),
            PreserveReferencesHandling = PreserveReferencesHandling.None,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static readonly ObjectDeepCopier Default = new ObjectDeepCopier();

        private readonly JsonSerializerSettings _jsonSerializerSetting;

        public ObjectDeepCopier(IContractResolver contractResolver = null)
        {
            _jsonSerializerSetting = contractResolver == null
                   ? DefaultSerializerSettings
                   : new JsonSerializerSettings()
                   {
                       ContractResolver = contractResolver,
                       PreserveReferencesHandling = PreserveReferencesHandling.None,
                       ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                   };
        }

        /// <summary>
        /// T may differ from the source type: members are matched by their JSON names, and any that
        /// don't match are dropped.
        /// </summary>
        public T Copy<T>(object source)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source, _jsonSerializerSetting), _jsonSerializerSetting);
        }
    }
}
