using System;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Threading;

namespace TorvaNia.Infrastructure.Logging
{
    /// <summary>
    /// Partitioned concurrent lock-free queue
    /// </summary>
    public class StorageQueue
    {
        /// <summary>
        /// Unbounded FIFO; entries stay until the listener's timer dequeues them.
        /// </summary>
        private ConcurrentQueue<EventEntity> _eventQueue;
        private long _lastTick;

        /// <summary>
        /// Default ctor
        /// </summary>
        public StorageQueue()
        {
            _eventQueue = new ConcurrentQueue<EventEntity>();
        }

        /// <summary>
        /// Adds the specified eventArgs to the concurrent queue.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        public void Enqueue(EventWrittenEventArgs eventArgs)
        {
            Enqueue(FromEventArgs(eventArgs));
        }

        /// <summary>
        /// Enqueue without event argument
        /// </summary>
        public void Enqueue(EventLevel level, string message, string sourceName)
        {
            // The new EventSource carries only the name, which is the only member the table writer
            // reads from it.
            Enqueue(new EventEntity()
            {
                Message = message,
                Payload = null,
                EventSource = new EventSource(sourceName),
                Level = level,
                Timestamp = GetEventTimeStamp()
            });
        }

        /// <summary>
        /// Adds the specified entity <see cref="EventEntity"/> to the concurrent queue.
        /// </summary>
        /// <param name="entity">The entity.</param>
        private void Enqueue(EventEntity entity)
        {
            _eventQueue.Enqueue(entity);
        }

        /// <summary>
        /// Returns and removes object from queue from beginning as FIFO
        /// </summary>
        /// <returns>EventWrittenEventArgs object</returns>
        public EventEntity Dequeue()
        {
            EventEntity item;
            if (_eventQueue.TryDequeue(out item))
            {
                return item;
            }
            else
            {
                // Null means empty; the listener stops draining on null.
                return null;
            }
        }

        private DateTimeOffset GetEventTimeStamp()
        {
            long tick = DateTimeOffset.UtcNow.Ticks;
            // Waits until the clock passes the last issued tick, so every timestamp is strictly
            // greater than the previous one. _lastTick is not synchronized here;
            // StorageEventListener holds its lock around every Enqueue.
            while(tick <= _lastTick)
            {
                Thread.Sleep(1);
                tick = DateTimeOffset.UtcNow.Ticks;
            }

            _lastTick = tick;

            // Always UTC, so table days and partition hours are UTC.
            return new DateTimeOffset(_lastTick, TimeSpan.Zero);
        }

        /// <summary>
        /// Converts the EventWrittenEventArgs object to an internal event class.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        /// <returns>Internal event class.</returns>
        private EventEntity FromEventArgs(EventWrittenEventArgs eventArgs)
        {
            // The timestamp is taken when the event is queued, not from the event args.
            return new EventEntity
            {
                Message = eventArgs.Message,
                Payload = eventArgs.Payload,
                EventSource = eventArgs.EventSource,
                Level = eventArgs.Level,
                Timestamp = GetEventTimeStamp()
            };
        }
    }
}
