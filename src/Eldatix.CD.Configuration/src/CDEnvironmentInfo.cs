/*
 * Environment-wide settings read from Environment.json, plus the modules loaded for that
 * environment. The initializers are defaults. Populating from JSON overrides only the properties
 * present, and the get-only collections are filled in place. Modules and Location are excluded
 * from JSON and are set by the loader and the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Eldatix.CD.Configuration
{
    public sealed class CDEnvironmentInfo
    {
        [JsonIgnore]
        public List<CDModuleInfo> Modules { get; } = new List<CDModuleInfo>();
        
        /// <summary>
        /// Each array is one group of module names. A name may appear in only one group and must
        /// match a loaded module's Name, ignoring case, or loading records an error.
        /// </summary>
        [JsonProperty]
        public Collection<string[]> StartupGroups { get; } = new Collection<string[]>();

        [JsonProperty]
        public TimeSpan ModuleInitializeTimeout { get; set; } = TimeSpan.FromMinutes(1);

        [JsonProperty]
        public TimeSpan ModuleStartTimeout { get; set; } = TimeSpan.FromMinutes(5);

        [JsonProperty]
        public TimeSpan ModuleStopTimeout { get; set; } = TimeSpan.FromMinutes(5);
        
        [JsonProperty]
        public TimeSpan ModulePingPeriod { get; set; } = TimeSpan.FromSeconds(30);
        
        [JsonProperty]
        public int ModuleRestartCount { get; set; } = 30;

        [JsonProperty]
        public TimeSpan ModuleRestartDelay { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Relative by default. The loader replaces both log paths with full paths resolved against
        /// Location.
        /// </summary>
        [JsonProperty]
        public string HostLogsPath { get; set; } = "Logs";

        [JsonProperty]
        public string ModulesLogsPath { get; set; } = "Logs";
        
        [JsonProperty]
        public EventLevel ModuleConsoleVerbosity { get; set; } = EventLevel.LogAlways;

        [JsonProperty]
        public EventLevel ModuleFlatFileVerbosity { get; set; } = EventLevel.LogAlways;

        [JsonProperty]
        public bool SingleProcessMode { get; set; }

        /// <summary>
        /// Names compare case-insensitively, so "Foo" and "foo" are one entry.
        /// </summary>
        [JsonProperty]
        public HashSet<string> DebugModules { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public CDEnvironmentInfo(DirectoryInfo location)
        {
            if (location == null) throw new ArgumentNullException(nameof(location));
            Location = location;
        }

        [JsonIgnore]
        public DirectoryInfo Location { get; }
    }
}
