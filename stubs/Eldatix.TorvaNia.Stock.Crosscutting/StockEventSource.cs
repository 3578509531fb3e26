// Stand-in for part 081's StockEventSource (not the real class), until part 081 builds.
using System;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public class StockEventSource : EventSource
    {
        private static readonly Lazy<StockEventSource> DailyUseInstance = new Lazy<StockEventSource>(() => new StockEventSource("DailyUse"));

        protected StockEventSource(string name) : base($"TorvaNia-Stock-{name}")
        {
        }

        public static StockEventSource DailyUseInstanceLog => DailyUseInstance.Value;

        [Event(1, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message) { WriteEvent(1, message); }

        [NonEvent]
        public void Failure(Exception exception) { Failure(exception.ToString()); }
    }
}
