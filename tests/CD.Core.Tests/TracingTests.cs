using System.Diagnostics.Tracing;
using System.IO;
using Eldatix.CD.Tracing;
using Xunit;

namespace Eldatix.CD.Core.Tests
{
    [EventSource(Name = "Eldatix-CD-CoreTests")]
    internal sealed class CoreTestsEventSource : EventSource
    {
        public static CoreTestsEventSource Log { get; } = new CoreTestsEventSource();

        [Event(1, Level = EventLevel.Warning, Message = "Module {0} is {1}")]
        public void ModuleStatus(string module, string status)
        {
            WriteEvent(1, module, status);
        }

        [Event(2, Level = EventLevel.Verbose, Message = "Detail {0} {1}")]
        public void Detail(string a, string b)
        {
            WriteEvent(2, a, b);
        }
    }

    public class TracingTests
    {
        [Fact]
        public void WritesEnabledEventsToTheRollingFlatFile()
        {
            using (var temp = new TempFolder())
            {
                string path;
                using (var listener = new CDTraceListener(EventLevel.Warning, EventLevel.Informational))
                {
                    listener.AddEventSource("Eldatix-CD-CoreTests");
                    path = listener.LogToRollingFlatFile(Path.Combine(temp.Path, "Logs"), "Host");

                    CoreTestsEventSource.Log.ModuleStatus("Hello", "Started");
                    CoreTestsEventSource.Log.Detail("below", "level");
                }

                Assert.StartsWith(Path.Combine(temp.Path, "Logs") + Path.DirectorySeparatorChar, path);
                Assert.EndsWith("-Host.log", path);
                var text = File.ReadAllText(path);
                Assert.Contains("WARNING  Eldatix-CD-CoreTests", text);
                Assert.Contains("Module Hello is Started", text);
                Assert.Contains(" status: Started", text);
                Assert.DoesNotContain("Detail below", text);
            }
        }
    }
}
