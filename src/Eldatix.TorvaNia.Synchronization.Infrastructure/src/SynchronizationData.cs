/*
 * Generic envelope that pairs a payload of type T with an optional From/To time range, a string
 * Version and a string Id. It is visible only inside this assembly.
 */
using System;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    internal class SynchronizationData<T>
    {
        public DateTimeOffset? From { get; set; }

        public DateTimeOffset? To { get; set; }

        public string Version { get; set; }

        public string Id { get; set; }

        public T Data { get; set; }
    }
}
