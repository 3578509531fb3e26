/*
 * Holds events from EventSource listeners and from ILogger calls in a thread-safe queue until the
 * provider's background loop takes them out. Both enqueue paths stamp each event with the current
 * UTC time and a key from GetKey, so events created in the same tick still get distinct keys.
 */
namespace Eldatix.TorvaNia.Logging;

using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Logging;
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Threading;

/// <summary>
/// Queue of events waiting to be written to table storage
/// </summary>
public class StorageQueue
{
    private ConcurrentQueue<EventEntity> _eventQueue;
    private long _lastTicks;
    private long _keyIncrement = 0;
    private readonly object _keyLock = new object();

    /// <summary>
    /// Intitatilizes a new instance of the <see cref="StorageQueue"/> class.
    /// </summary>
    public StorageQueue()
    {
        _eventQueue = new ConcurrentQueue<EventEntity>();
    }

    /// <summary>
    /// instance method to push to the queue.
    /// </summary>
    /// <param name="eventArgs">The event arguments.</param>
    public void Enqueue(EventWrittenEventArgs eventArgs)
    {
        Enqueue(FromEventArgs(eventArgs));
    }

    public void Enqueue(EventLevel level, string message, string sourceName)
    {
        var timestamp = DateTimeOffset.UtcNow;
        Enqueue(
            new EventEntity
            {
                Message = message,
                Payload = null,
                EventSource = sourceName,
                Level = level,
                Timestamp = timestamp,
                Key = GetKey(timestamp)
            });
    }

    private void Enqueue(EventEntity entity)
    {
        _eventQueue.Enqueue(entity);
    }

    /// <summary>
    /// Returns null instead of waiting when the queue is empty, and the provider's drain loop stops
    /// on that null.
    /// </summary>
    public EventEntity Dequeue()
    {
        if (_eventQueue.TryDequeue(out var retVal))
        {
            return retVal;
        }
        return null;
    }

    private EventEntity FromEventArgs(EventWrittenEventArgs eventArgs)
    {
        var timestamp = DateTimeOffset.UtcNow; ;
        return new EventEntity
        {
            Message = eventArgs.Message,
            Payload = eventArgs.Payload,
            EventSource = eventArgs.EventSource.Name,
            Level = eventArgs.Level,
            Timestamp = timestamp,
            Key = GetKey(timestamp)
        };
    }

    /// <summary>
    /// A key is the tick count as text. When a tick is not newer than the last one seen, the key
    /// becomes the last tick plus a rising counter, so ticks 100, 100 and 90 give "100", "100-1"
    /// and "100-2". A newer tick resets the counter.
    /// </summary>
    private string GetKey(DateTimeOffset dateTimeOffset)
    {
        var ticks = dateTimeOffset.Ticks;
        var key = ticks.ToString();
        lock (_keyLock)
        {
            if (ticks <= _lastTicks)
            {
                //Up to 10,000 events per second due to date-time accuracy
                key = $"{_lastTicks}-{Interlocked.Increment(ref _keyIncrement)}";
            }
            else
            {
                _keyIncrement = 0;
                _lastTicks = ticks;
            }
        }
        return key;
    }
}
