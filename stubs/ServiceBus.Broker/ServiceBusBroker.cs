// Stand-in for an Azure Service Bus namespace (not the real service): a small AMQP 1.0 broker on
// 127.0.0.1 speaking what Azure.Messaging.ServiceBus sends with UseDevelopmentEmulator=true
// (plain AMQP, SASL MSSBCBS, $cbs put-token, topics with subscriptions, peek-lock deliveries).
namespace ServiceBus.Broker
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using Amqp;
    using Amqp.Framing;
    using Amqp.Handler;
    using Amqp.Listener;
    using Amqp.Sasl;
    using Amqp.Types;

    /// <summary>
    /// Topics and their subscriptions are declared with AddTopic. A message sent to a topic is
    /// copied to each of its subscriptions. Receivers get peek-locked copies: Accepted removes the
    /// message, Released/Modified (abandon) unlocks it, and a lock that runs out makes the message
    /// available again. Rejected (dead-letter), and the MaxDeliveryCount-th delivery that is not
    /// completed, take it off the subscription.
    /// </summary>
    public sealed class ServiceBusBroker : IDisposable
    {
        private static readonly Symbol LockTokenName = "x-opt-lock-token";
        private static readonly Symbol LockedUntilName = "x-opt-locked-until";
        private static readonly Symbol SequenceNumberName = "x-opt-sequence-number";
        private static readonly Symbol EnqueuedTimeName = "x-opt-enqueued-time";

        private const ulong MaxMessageSize = 256 * 1024;

        private readonly object _syncRoot = new object();
        private readonly Dictionary<string, List<Subscription>> _topics = new Dictionary<string, List<Subscription>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, Entry> _locked = new Dictionary<Guid, Entry>();
        private readonly Dictionary<Tuple<Connection, string>, ListenerLink> _replyLinks = new Dictionary<Tuple<Connection, string>, ListenerLink>();
        private readonly string _keyName;
        private readonly string _key;
        private ContainerHost _host;
        private Timer _lockTimer;
        private long _sequenceNumber;

        public ServiceBusBroker(int port, string keyName = "RootManageSharedAccessKey", string key = "c3RhbmQtaW4=")
        {
            Port = port;
            _keyName = keyName;
            _key = key;
        }

        public int Port { get; }

        public TimeSpan LockDuration { get; set; } = TimeSpan.FromSeconds(60);

        public int MaxDeliveryCount { get; set; } = 10;

        public string ConnectionString => $"Endpoint=sb://127.0.0.1:{Port};SharedAccessKeyName={_keyName};SharedAccessKey={_key};UseDevelopmentEmulator=true";

        public ServiceBusBroker AddTopic(string topic, params string[] subscriptions)
        {
            lock (_syncRoot)
            {
                if (!_topics.TryGetValue(topic, out var list))
                {
                    _topics[topic] = list = new List<Subscription>();
                }

                list.AddRange(subscriptions.Select(s => new Subscription(topic + "/Subscriptions/" + s)));
            }

            return this;
        }

        /// <summary>
        /// Messages of a subscription that are not completed yet (locked or not).
        /// </summary>
        public int MessageCount(string topic, string subscription)
        {
            lock (_syncRoot)
            {
                return Find(topic + "/Subscriptions/" + subscription)?.Entries.Count ?? 0;
            }
        }

        public ServiceBusBroker Start()
        {
            var address = new Address("127.0.0.1", Port, null, null, "/", "amqp");
            _host = new ContainerHost(address);
            var listener = _host.Listeners[0];
            listener.SASL.EnableMechanism(new Symbol("MSSBCBS"), SaslProfile.Anonymous);
            listener.HandlerFactory = l => new LockTokenTagger();
            _host.RegisterLinkProcessor(new LinkProcessor(this));
            _host.Open();
            _lockTimer = new Timer(_ => ExpireLocks(), null, 100, 100);
            return this;
        }

        public void Dispose()
        {
            _lockTimer?.Dispose();
            _host?.Close();
        }

        private static string EntityPath(string address)
        {
            if (address == null)
            {
                return string.Empty;
            }

            if (Uri.TryCreate(address, UriKind.Absolute, out var uri) && uri.Scheme != "file")
            {
                address = uri.AbsolutePath;
            }

            return address.Trim('/');
        }

        private Subscription Find(string path)
        {
            var parts = path.Split('/');
            if (parts.Length != 3 || !string.Equals(parts[1], "Subscriptions", StringComparison.OrdinalIgnoreCase)
                || !_topics.TryGetValue(parts[0], out var subscriptions))
            {
                return null;
            }

            return subscriptions.FirstOrDefault(s => string.Equals(s.Path, parts[0] + "/Subscriptions/" + parts[2], StringComparison.OrdinalIgnoreCase));
        }

        private void Publish(string topic, Message message)
        {
            var buffer = message.Encode();
            var bytes = new byte[buffer.Length];
            Buffer.BlockCopy(buffer.Buffer, buffer.Offset, bytes, 0, buffer.Length);
            lock (_syncRoot)
            {
                var enqueued = DateTime.UtcNow;
                var sequenceNumber = ++_sequenceNumber;
                foreach (var subscription in _topics[topic])
                {
                    subscription.Entries.Add(new Entry { Body = bytes, SequenceNumber = sequenceNumber, EnqueuedTime = enqueued, Subscription = subscription });
                    Pump(subscription);
                }
            }
        }

        /// <summary>
        /// Hands free messages, oldest first, to the receivers that have credit. Called under the lock.
        /// </summary>
        private void Pump(Subscription subscription)
        {
            foreach (var entry in subscription.Entries.Where(e => e.LockToken == Guid.Empty).ToList())
            {
                var receiver = subscription.Receivers.FirstOrDefault(r => r.Credit > 0 && !r.Link.IsClosed);
                if (receiver == null)
                {
                    return;
                }

                receiver.Credit--;
                entry.LockToken = Guid.NewGuid();
                entry.LockedUntil = DateTime.UtcNow + LockDuration;
                _locked[entry.LockToken] = entry;

                var message = Message.Decode(new ByteBuffer(entry.Body, 0, entry.Body.Length, entry.Body.Length));
                message.Header = message.Header ?? new Header();
                message.Header.DeliveryCount = (uint)entry.DeliveryCount;
                message.MessageAnnotations = message.MessageAnnotations ?? new MessageAnnotations();
                message.MessageAnnotations[LockTokenName] = entry.LockToken;
                message.MessageAnnotations[LockedUntilName] = entry.LockedUntil;
                message.MessageAnnotations[SequenceNumberName] = entry.SequenceNumber;
                message.MessageAnnotations[EnqueuedTimeName] = entry.EnqueuedTime;
                entry.DeliveryCount++;
                receiver.Link.SendMessage(message);
            }
        }

        private void Unlock(Entry entry)
        {
            _locked.Remove(entry.LockToken);
            entry.LockToken = Guid.Empty;
            if (entry.DeliveryCount >= MaxDeliveryCount)
            {
                // The stub drops the message here. Service Bus moves it to the subscription's
                // dead-letter subqueue.
                entry.Subscription.Entries.Remove(entry);
            }
        }

        private void ExpireLocks()
        {
            lock (_syncRoot)
            {
                var now = DateTime.UtcNow;
                foreach (var entry in _locked.Values.Where(e => e.LockedUntil <= now).ToList())
                {
                    Unlock(entry);
                    Pump(entry.Subscription);
                }
            }
        }

        /// <summary>
        /// Settles a receiver's disposition of a delivered message. A lock token that is no longer
        /// held is refused as message-lock-lost.
        /// </summary>
        private DeliveryState Dispose(Message message, DeliveryState state)
        {
            var lockToken = message.MessageAnnotations?[LockTokenName] as Guid? ?? Guid.Empty;
            lock (_syncRoot)
            {
                if (!_locked.TryGetValue(lockToken, out var entry))
                {
                    return new Rejected { Error = new Error(new Symbol("com.microsoft:message-lock-lost")) { Description = $"The lock '{lockToken}' is not held." } };
                }

                if (state is Accepted || state is Rejected)
                {
                    // Rejected deletes the message outright in this stub. Service Bus keeps a
                    // dead-lettered message in the dead-letter subqueue.
                    _locked.Remove(lockToken);
                    entry.Subscription.Entries.Remove(entry);
                }
                else
                {
                    if (state is Released)
                    {
                        entry.DeliveryCount--;
                    }

                    Unlock(entry);
                    Pump(entry.Subscription);
                }

                return state;
            }
        }

        /// <summary>
        /// $cbs put-token: the shared access signature must be signed with the broker's key and not
        /// be expired. $management renew-lock: extends the given locks.
        /// </summary>
        private Message Answer(string node, Message request)
        {
            var operation = request.ApplicationProperties?["operation"] as string;
            int status;
            string description;
            object body = null;
            if (node == "$cbs" && operation == "put-token")
            {
                status = IsValidToken(request.Body as string) ? 202 : 401;
                description = status == 202 ? "Accepted" : "Unauthorized";
            }
            else if (node == "$management" && operation == "com.microsoft:renew-lock")
            {
                var tokens = ((request.Body as Map)?["lock-tokens"] as Guid[]) ?? new Guid[0];
                var expirations = new List<DateTime>();
                lock (_syncRoot)
                {
                    foreach (var token in tokens)
                    {
                        if (_locked.TryGetValue(token, out var entry))
                        {
                            entry.LockedUntil = DateTime.UtcNow + LockDuration;
                            expirations.Add(entry.LockedUntil);
                        }
                    }
                }

                status = expirations.Count == tokens.Length ? 200 : 410;
                description = status == 200 ? "OK" : "The lock supplied is invalid.";
                body = status == 200 ? new Map { { "expirations", expirations.ToArray() } } : null;
            }
            else
            {
                // Other $management operations, such as peek or scheduling, get 501 from this
                // stub. Service Bus performs them.
                status = 501;
                description = $"Operation '{operation}' on '{node}' is not supported.";
            }

            // $cbs answers with status-code, $management with statusCode.
            var response = new Message(body) { Properties = new Properties(), ApplicationProperties = new ApplicationProperties() };
            response.Properties.SetCorrelationId(request.Properties?.GetMessageId());
            response.ApplicationProperties[node == "$cbs" ? "status-code" : "statusCode"] = status;
            response.ApplicationProperties[node == "$cbs" ? "status-description" : "statusDescription"] = description;
            if (status == 410)
            {
                response.ApplicationProperties["errorCondition"] = new Symbol("com.microsoft:message-lock-lost");
            }

            return response;
        }

        private bool IsValidToken(string token)
        {
            const string Prefix = "SharedAccessSignature ";
            if (token == null || !token.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return false;
            }

            var fields = token.Substring(Prefix.Length).Split('&')
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
            // Any signed sr is accepted and is never compared with the entity being opened.
            // Service Bus also requires the token's resource to cover that entity.
            if (!fields.TryGetValue("sr", out var resource) || !fields.TryGetValue("se", out var expiry)
                || !fields.TryGetValue("sig", out var signature) || !fields.TryGetValue("skn", out var keyName)
                || keyName != _keyName || !long.TryParse(expiry, out var expirySeconds)
                || DateTimeOffset.FromUnixTimeSeconds(expirySeconds) < DateTimeOffset.UtcNow)
            {
                return false;
            }

            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_key)))
            {
                var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(Uri.EscapeDataString(resource) + "\n" + expiry)));
                return expected == signature;
            }
        }

        private sealed class Entry
        {
            public byte[] Body;
            public long SequenceNumber;
            public DateTime EnqueuedTime;
            public int DeliveryCount;
            public Guid LockToken;
            public DateTime LockedUntil;
            public Subscription Subscription;
        }

        private sealed class Subscription
        {
            public Subscription(string path) => Path = path;

            public string Path { get; }

            public List<Entry> Entries { get; } = new List<Entry>();

            public List<Receiver> Receivers { get; } = new List<Receiver>();
        }

        private sealed class Receiver
        {
            public ListenerLink Link;
            public int Credit;
        }

        /// <summary>
        /// The client takes the lock token from a 16-byte delivery tag, so each peek-locked delivery
        /// is tagged with its lock token.
        /// </summary>
        private sealed class LockTokenTagger : IHandler
        {
            public bool CanHandle(EventId id) => id == EventId.SendDelivery;

            public void Handle(Event protocolEvent)
            {
                var delivery = (IDelivery)protocolEvent.Context;
                if (delivery.Message?.MessageAnnotations?[LockTokenName] is Guid lockToken)
                {
                    delivery.Tag = lockToken.ToByteArray();
                }
            }
        }

        private sealed class LinkProcessor : ILinkProcessor
        {
            private readonly ServiceBusBroker _broker;

            public LinkProcessor(ServiceBusBroker broker) => _broker = broker;

            public void Process(AttachContext attachContext)
            {
                var attach = attachContext.Attach;
                var link = attachContext.Link;
                var connection = link.Session.Connection;
                // The attach is sent back as the answer; the client sizes its sends by it.
                attach.MaxMessageSize = MaxMessageSize;
                // Role true: the client receives, so this side sends.
                var address = EntityPath(attach.Role ? (attach.Source as Source)?.Address : (attach.Target as Target)?.Address);
                var node = address == "$cbs" || address.EndsWith("$cbs") ? "$cbs" : address.EndsWith("$management") ? "$management" : null;

                if (node != null)
                {
                    if (attach.Role)
                    {
                        var replyTo = (attach.Target as Target)?.Address;
                        lock (_broker._syncRoot)
                        {
                            _broker._replyLinks[Tuple.Create(connection, replyTo)] = link;
                        }

                        attachContext.Complete(new ReplyEndpoint(_broker, Tuple.Create(connection, replyTo)), 0);
                    }
                    else
                    {
                        attachContext.Complete(new RequestEndpoint(_broker, node), 50);
                    }

                    return;
                }

                lock (_broker._syncRoot)
                {
                    if (!attach.Role && _broker._topics.ContainsKey(address))
                    {
                        attachContext.Complete(new TopicEndpoint(_broker, _broker._topics.Keys.First(k => string.Equals(k, address, StringComparison.OrdinalIgnoreCase))), 50);
                        return;
                    }

                    var subscription = attach.Role ? _broker.Find(address) : null;
                    if (subscription != null)
                    {
                        var receiver = new Receiver { Link = link };
                        subscription.Receivers.Add(receiver);
                        attachContext.Complete(new SubscriptionEndpoint(_broker, subscription, receiver), 0);
                        return;
                    }
                }

                attachContext.Complete(new Error(new Symbol("amqp:not-found")) { Description = $"The messaging entity '{address}' could not be found." });
            }
        }

        private sealed class RequestEndpoint : LinkEndpoint
        {
            private readonly ServiceBusBroker _broker;
            private readonly string _node;

            public RequestEndpoint(ServiceBusBroker broker, string node)
            {
                _broker = broker;
                _node = node;
            }

            public override void OnMessage(MessageContext messageContext)
            {
                var request = messageContext.Message;
                var response = _broker.Answer(_node, request);
                ListenerLink replyLink;
                lock (_broker._syncRoot)
                {
                    _broker._replyLinks.TryGetValue(Tuple.Create(messageContext.Link.Session.Connection, request.Properties?.ReplyTo), out replyLink);
                }

                messageContext.Complete();
                replyLink?.SendMessage(response);
            }

            public override void OnFlow(FlowContext flowContext)
            {
            }

            public override void OnDisposition(DispositionContext dispositionContext)
            {
            }
        }

        private sealed class ReplyEndpoint : LinkEndpoint
        {
            private readonly ServiceBusBroker _broker;
            private readonly Tuple<Connection, string> _key;

            public ReplyEndpoint(ServiceBusBroker broker, Tuple<Connection, string> key)
            {
                _broker = broker;
                _key = key;
            }

            public override void OnFlow(FlowContext flowContext)
            {
            }

            public override void OnDisposition(DispositionContext dispositionContext) => dispositionContext.Complete();

            public override void OnLinkClosed(ListenerLink link, Error error)
            {
                lock (_broker._syncRoot)
                {
                    _broker._replyLinks.Remove(_key);
                }
            }
        }

        private sealed class TopicEndpoint : LinkEndpoint
        {
            private readonly ServiceBusBroker _broker;
            private readonly string _topic;

            public TopicEndpoint(ServiceBusBroker broker, string topic)
            {
                _broker = broker;
                _topic = topic;
            }

            public override void OnMessage(MessageContext messageContext)
            {
                _broker.Publish(_topic, messageContext.Message);
                messageContext.Complete();
            }

            public override void OnFlow(FlowContext flowContext)
            {
            }

            public override void OnDisposition(DispositionContext dispositionContext)
            {
            }
        }

        private sealed class SubscriptionEndpoint : LinkEndpoint
        {
            private readonly ServiceBusBroker _broker;
            private readonly Subscription _subscription;
            private readonly Receiver _receiver;

            public SubscriptionEndpoint(ServiceBusBroker broker, Subscription subscription, Receiver receiver)
            {
                _broker = broker;
                _subscription = subscription;
                _receiver = receiver;
            }

            public override void OnFlow(FlowContext flowContext)
            {
                lock (_broker._syncRoot)
                {
                    _receiver.Credit += flowContext.Messages;
                    _broker.Pump(_subscription);
                    // The client drains the link when it stops receiving: the credit left is used up.
                    if (flowContext.Link.IsDraining)
                    {
                        _receiver.Credit = 0;
                        flowContext.Link.CompleteDrain();
                    }
                }
            }

            public override void OnDisposition(DispositionContext dispositionContext)
            {
                var outcome = _broker.Dispose(dispositionContext.Message, dispositionContext.DeliveryState);
                dispositionContext.Link.DisposeMessage(dispositionContext.Message, outcome, true);
            }

            public override void OnLinkClosed(ListenerLink link, Error error)
            {
                lock (_broker._syncRoot)
                {
                    _subscription.Receivers.Remove(_receiver);
                }
            }
        }
    }
}
