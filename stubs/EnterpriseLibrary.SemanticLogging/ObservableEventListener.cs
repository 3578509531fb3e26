// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Schema;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    /// <summary>
    /// An EventListener that hands each event it receives, as an EventEntry, to its subscribers
    /// (the sinks). Disposing it completes the subscribers.
    /// </summary>
    public class ObservableEventListener : EventListener, IObservable<EventEntry>
    {
        private readonly object _sync = new object();
        private List<IObserver<EventEntry>> _observers = new List<IObserver<EventEntry>>();
        private readonly Dictionary<string, Tuple<EventLevel, EventKeywords>> _sourcesByName =
            new Dictionary<string, Tuple<EventLevel, EventKeywords>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<EventSource> _createdSources = new List<EventSource>();
        private readonly Dictionary<EventSource, Tuple<EventLevel, EventKeywords>> _enabledSources =
            new Dictionary<EventSource, Tuple<EventLevel, EventKeywords>>();

        public ObservableEventListener()
        {
            MonoEventSourceBridge.Register(this);
        }

        /// <summary>
        /// Enables the source for this listener.
        /// </summary>
        public new void EnableEvents(EventSource eventSource, EventLevel level, EventKeywords matchAnyKeyword = EventKeywords.None)
        {
            if (eventSource == null) throw new ArgumentNullException(nameof(eventSource));

            lock (_sync)
            {
                _enabledSources[eventSource] = Tuple.Create(level, matchAnyKeyword);
            }
            base.EnableEvents(eventSource, level, matchAnyKeyword);
        }

        /// <summary>
        /// Enables the source of this name now if it exists, else as soon as it is created.
        /// </summary>
        public void EnableEvents(string eventSourceName, EventLevel level, EventKeywords matchAnyKeyword = EventKeywords.None)
        {
            if (eventSourceName == null) throw new ArgumentNullException(nameof(eventSourceName));

            EventSource[] matching;
            lock (_sync)
            {
                _sourcesByName[eventSourceName] = Tuple.Create(level, matchAnyKeyword);
                matching = _createdSources.Where(s => string.Equals(s.Name, eventSourceName, StringComparison.OrdinalIgnoreCase)).ToArray();
            }

            foreach (var source in matching)
            {
                EnableEvents(source, level, matchAnyKeyword);
            }
        }

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
            // Also called from the base constructor for sources that already exist; the field
            // initializers have run by then.
            Tuple<EventLevel, EventKeywords> settings;
            lock (_sync)
            {
                _createdSources.Add(eventSource);
                _sourcesByName.TryGetValue(eventSource.Name, out settings);
            }

            if (settings != null)
            {
                EnableEvents(eventSource, settings.Item1, settings.Item2);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            Publish(() => CreateEntry(eventData));
        }

        /// <summary>
        /// Whether an event of this level and these keywords from this source is enabled here,
        /// by the source itself or by its name.
        /// </summary>
        internal bool IsEnabled(EventSource eventSource, string eventSourceName, EventLevel level, EventKeywords keywords)
        {
            Tuple<EventLevel, EventKeywords> settings;
            lock (_sync)
            {
                if (!_enabledSources.TryGetValue(eventSource, out settings))
                {
                    _sourcesByName.TryGetValue(eventSourceName, out settings);
                }
            }

            return settings != null &&
                   (settings.Item1 == EventLevel.LogAlways || level <= settings.Item1) &&
                   (settings.Item2 == EventKeywords.None || keywords == EventKeywords.None || (keywords & settings.Item2) != 0);
        }

        internal void Publish(Func<EventEntry> createEntry)
        {
            IObserver<EventEntry>[] observers;
            lock (_sync)
            {
                if (_observers == null || _observers.Count == 0)
                {
                    return;
                }
                observers = _observers.ToArray();
            }

            var entry = createEntry();
            foreach (var observer in observers)
            {
                observer.OnNext(entry);
            }
        }

        public IDisposable Subscribe(IObserver<EventEntry> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));

            lock (_sync)
            {
                if (_observers == null)
                {
                    observer.OnCompleted();
                    return new Unsubscriber(this, null);
                }
                _observers.Add(observer);
            }
            return new Unsubscriber(this, observer);
        }

        public override void Dispose()
        {
            MonoEventSourceBridge.Unregister(this);
            base.Dispose();

            List<IObserver<EventEntry>> observers;
            lock (_sync)
            {
                observers = _observers;
                _observers = null;
            }

            if (observers != null)
            {
                foreach (var observer in observers)
                {
                    observer.OnCompleted();
                }
            }
        }

        private static EventEntry CreateEntry(EventWrittenEventArgs eventData)
        {
            var payload = eventData.Payload ?? new ReadOnlyCollection<object>(new object[0]);
            var payloadNames = eventData.PayloadNames?.ToArray() ?? new string[0];
            var schema = new EventSchema(eventData.EventSource.Name, eventData.EventName, eventData.EventId,
                eventData.Level, payloadNames);

            return new EventEntry(eventData.EventSource.Guid, eventData.EventId, FormatMessage(eventData.Message, payload),
                payload, DateTimeOffset.Now, schema);
        }

        internal static string FormatMessage(string message, ReadOnlyCollection<object> payload)
        {
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, message, payload.ToArray());
            }
            catch (FormatException)
            {
                return message;
            }
        }

        private sealed class Unsubscriber : IDisposable
        {
            private readonly ObservableEventListener _listener;
            private readonly IObserver<EventEntry> _observer;

            public Unsubscriber(ObservableEventListener listener, IObserver<EventEntry> observer)
            {
                _listener = listener;
                _observer = observer;
            }

            public void Dispose()
            {
                lock (_listener._sync)
                {
                    _listener._observers?.Remove(_observer);
                }
            }
        }
    }
}
