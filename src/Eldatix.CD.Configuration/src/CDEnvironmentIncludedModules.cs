using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Eldatix.CD.Configuration
{
    /// <summary>
    /// Shape of each IncludedModules*.json file. Only a trailing "\*" in a pattern is expanded.
    /// </summary>
    internal sealed class CDEnvironmentIncludedModules
    {
        /// <summary>
        /// Glob patterns pointing to directories that contain CimD modules.
        /// </summary>
        [JsonProperty]
        public Collection<string> Includes { get; } = new Collection<string>();
    }
}
