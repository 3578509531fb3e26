// Stand-in for Prism 5 (Microsoft.Practices.Prism.PubSubEvents), not the real library.
namespace Microsoft.Practices.Prism.PubSubEvents
{
    using System;
    using System.Collections.Generic;

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Holds one instance of each event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
    }

    public class SubscriptionToken
    {
    }

    /// <summary>Publish calls every subscriber on the publishing thread, in subscription order.</summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<KeyValuePair<SubscriptionToken, Action<TPayload>>> _subscribers = new List<KeyValuePair<SubscriptionToken, Action<TPayload>>>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            var token = new SubscriptionToken();
            lock (_subscribers)
            {
                // This stub holds the action strongly, so a subscriber stays alive until
                // Unsubscribe. Prism's Subscribe(action) keeps only a weak reference by default.
                _subscribers.Add(new KeyValuePair<SubscriptionToken, Action<TPayload>>(token, action));
            }

            return token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(s => s.Key == token);
            }
        }

        public void Publish(TPayload payload)
        {
            KeyValuePair<SubscriptionToken, Action<TPayload>>[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }

            foreach (var subscriber in subscribers)
            {
                subscriber.Value(payload);
            }
        }
    }
}
