/*
 * Points the Settings base at PackageRoot\EventSources.json beside the executing assembly, with a
 * null section name, to read a list of event source names.
 */
using System.IO;
using System.Reflection;

namespace Eldatix.TorvaNia.Configuration
{
    public sealed class EventSourcesSettings : Settings<EventSourcesSettings>
    {
        public static EventSourcesSettings Instance => _settings.Get();

        public EventSourcesSettings() : base(
            null, 
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "PackageRoot\\EventSources.json"),
            true) { }

        public string[] EventSources { get; set; }

        private static EventSourcesSettings _settings = new EventSourcesSettings();
    }
}
