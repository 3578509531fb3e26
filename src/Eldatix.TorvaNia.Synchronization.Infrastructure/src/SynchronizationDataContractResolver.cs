/*
 * A Json.NET contract resolver that drops a fixed set of property names from every serialized
 * type. Anything not named in the set is serialized exactly as DefaultContractResolver would
 * produce it.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Serialization;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    internal class SynchronizationDataContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// The match is on the exact string, because a default HashSet&lt;string&gt; compares
        /// ordinally and case-sensitively. For example, "error" would still be serialized, while
        /// "Error" is dropped.
        /// </summary>
        private static readonly HashSet<string> IgnoredProperties = new HashSet<string>
                                                                        {
                                                                            "EntityType", "Properties", "ValidationMessages", "ValidationEntityIdsWithMessages",
                                                                            "HideValidRows", "Error", "Required",
                                                                        };
        
        /// <summary>
        /// The filter tests PropertyName, the JSON-side name after any renaming, and not the CLR
        /// member name. For example, a type with Id, Error and Name yields contract properties only
        /// for Id and Name.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(System.Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization)
                .Where(x => !IgnoredProperties.Contains(x.PropertyName))
                .ToList();
        }
    }
}
