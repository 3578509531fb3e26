// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Schema;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    /// <summary>
    /// Mono's EventSource is an empty shell: WriteEvent drops every event and no EventListener
    /// ever hears of one. On Mono only, the EventSource.WriteEvent overloads are patched once, when
    /// the first listener is made, so that each event goes to the ObservableEventListeners that
    /// enabled its source, described from the source's [Event] method as the framework would.
    /// (Patching only WriteEvent(int, object[]), which the others call, is not enough: Mono drops
    /// calls to that empty method.) Code compiled before the patch keeps Mono's behaviour for the
    /// small overloads it inlined. Elsewhere this does nothing.
    /// </summary>
    internal static class MonoEventSourceBridge
    {
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        private static readonly object Sync = new object();
        private static readonly List<ObservableEventListener> Listeners = new List<ObservableEventListener>();
        private static readonly ConcurrentDictionary<Tuple<Type, int>, EventDescription> Descriptions =
            new ConcurrentDictionary<Tuple<Type, int>, EventDescription>();
        private static bool _patched;

        public static void Register(ObservableEventListener listener)
        {
            if (!IsMono)
            {
                return;
            }

            lock (Sync)
            {
                if (!_patched)
                {
                    var harmony = new Harmony(typeof(MonoEventSourceBridge).FullName);
                    var prefix = new HarmonyMethod(typeof(MonoEventSourceBridge).GetMethod(nameof(WriteEventPrefix), BindingFlags.Static | BindingFlags.NonPublic));
                    foreach (var writeEvent in typeof(EventSource).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                                 .Where(m => m.Name == "WriteEvent"))
                    {
                        harmony.Patch(writeEvent, prefix: prefix);
                    }
                    _patched = true;
                }
                Listeners.Add(listener);
            }
        }

        public static void Unregister(ObservableEventListener listener)
        {
            lock (Sync)
            {
                Listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Returns false: Mono's own WriteEvent does nothing, so it is skipped.
        /// </summary>
        private static bool WriteEventPrefix(EventSource __instance, MethodBase __originalMethod, object[] __args)
        {
            var eventId = (int)__args[0];
            var parameters = __originalMethod.GetParameters();
            var payload = parameters.Length == 2 && parameters[1].ParameterType == typeof(object[])
                ? (object[])__args[1]
                : __args.Skip(1).ToArray();

            ObservableEventListener[] listeners;
            lock (Sync)
            {
                listeners = Listeners.ToArray();
            }

            try
            {
                var description = Descriptions.GetOrAdd(Tuple.Create(__instance.GetType(), eventId), Describe);
                var sourceName = GetSourceName(__instance);
                EventEntry entry = null;
                foreach (var listener in listeners.Where(l => l.IsEnabled(__instance, sourceName, description.Level, description.Keywords)))
                {
                    listener.Publish(() => entry ?? (entry = CreateEntry(__instance, sourceName, eventId, payload, description)));
                }
            }
            catch (Exception)
            {
                // As with EventSource, a failing listener never fails the code that logs.
            }

            return false;
        }

        private static EventEntry CreateEntry(EventSource source, string sourceName, int eventId, object[] args, EventDescription description)
        {
            var payload = new ReadOnlyCollection<object>((args ?? new object[0]).ToArray());
            var schema = new EventSchema(sourceName, description.Name, eventId, description.Level, description.PayloadNames);
            return new EventEntry(source.Guid, eventId, ObservableEventListener.FormatMessage(description.Message, payload),
                payload, DateTimeOffset.Now, schema);
        }

        /// <summary>
        /// Mono gives the class name as Name even where [EventSource(Name = ...)] names it.
        /// </summary>
        private static string GetSourceName(EventSource source)
        {
            var attribute = source.GetType().GetCustomAttribute<EventSourceAttribute>(false);
            return attribute?.Name ?? source.Name;
        }

        private static EventDescription Describe(Tuple<Type, int> key)
        {
            var method = key.Item1
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<EventAttribute>()?.EventId == key.Item2);
            var attribute = method?.GetCustomAttribute<EventAttribute>();

            return new EventDescription
            {
                Name = method?.Name ?? "Event" + key.Item2,
                Level = attribute?.Level ?? EventLevel.LogAlways,
                Keywords = attribute?.Keywords ?? EventKeywords.None,
                Message = attribute?.Message,
                PayloadNames = method?.GetParameters().Select(p => p.Name).ToArray() ?? new string[0]
            };
        }

        private sealed class EventDescription
        {
            public string Name;
            public EventLevel Level;
            public EventKeywords Keywords;
            public string Message;
            public string[] PayloadNames;
        }
    }
}
