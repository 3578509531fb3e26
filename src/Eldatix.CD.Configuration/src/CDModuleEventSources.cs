/*
 * Shape of a module's EventSources.json: an eventSources array of names.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Eldatix.CD.Configuration
{
    internal sealed class CDModuleEventSources
    {
        [JsonProperty]
        public Collection<string> EventSources { get; } = new Collection<string>();
    }
}
