/*
 * Defines the task subsystem's event source, "TorvaNia-Task-Events", and exposes one lazily
 * created instance through Log. Each [Event] method passes its arguments to WriteEvent under the
 * id given in its attribute, and the attribute's Message template formats them with {0}, {1} and
 * so on. The id and the argument order must therefore match between the attribute and the
 * WriteEvent call. The [NonEvent] overloads take exceptions and forward them as strings to the
 * event methods, and Failure(Exception) adds the current principal's customer id and user name.
 */
using System;
using System.Diagnostics.Tracing;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Security;
using static TorvaNia.Infrastructure.Logging.StorageEventListener;

namespace Eldatix.TorvaNia.Tasks
{
    public class TaskEventSource : EventSource, IFailureEventSource
    {
        /// <summary>
        /// The constructor is private, so the only instance comes from Instance. That instance
        /// registers itself with the log listener exactly once, when it is created.
        /// </summary>
        TaskEventSource() : base("TorvaNia-Task-Events")
        {
            LogListener.RegisterEvents(this); // Enables logging
        }

        public static TaskEventSource Log
        {
            get { return Instance.Value; }
        }
        /// <summary>
        /// The true flag makes the Lazy thread-safe, so threads that reach Log at the same moment
        /// still share a single source.
        /// </summary>
        static readonly Lazy<TaskEventSource> Instance = new Lazy<TaskEventSource>(() => new TaskEventSource(), true);

        /// <summary>
        /// The override is empty and does not call the base disposal, so the shared instance keeps
        /// writing events after Dispose is called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Event ids must be unique within one event source. This id sits well apart from the 1–14
        /// range used by the other events.
        /// </summary>
        [Event(32001, Message = "{0}", Level = EventLevel.Warning)]
        public void ConcurrencyConflict(string message)
        {
            WriteEvent(32001, message);
        }

        [Event(1, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message)
        {
            WriteEvent(1, message);
        }

        [Event(2, Message = "Redis cache failure: {0}", Level = EventLevel.Warning)]
        public void RedisCacheFailure(string message)
        {
            WriteEvent(2, message);
        }

        [Event(3, Message = "Task '{0}:{1}' last ensure time not found in redis cache.", Level = EventLevel.Informational)]
        public void LastEnsureNotFoundInRedisCache(int customerId, string name)
        {
            WriteEvent(3, customerId, name);
        }

        [Event(4, Message = "Task '{0}:{1}' last completed time not found in redis cache.", Level = EventLevel.Informational)]
        public void LastCompletedNotFoundInRedisCache(int customerId, string name)
        {
            WriteEvent(4, customerId, name);
        }

        [Event(5, Message = "Task '{0}:{1}' last ensure found in the document db.", Level = EventLevel.Verbose)]
        public void LastEnsureFoundInDocumentDb(int customerId, string name)
        {
            WriteEvent(5, customerId, name);
        }

        [Event(6, Message = "Task '{0}:{1}' last ensure time not found in the document db.", Level = EventLevel.Verbose)]
        public void LastEnsureNotFoundInDocumentDb(int customerId, string name)
        {
            WriteEvent(6, customerId, name);
        }

        [Event(7, Message = "Task '{0}:{1}' last completed found in the document db.", Level = EventLevel.Verbose)]
        public void LastCompletedFoundInDocumentDb(int customerId, string name)
        {
            WriteEvent(7, customerId, name);
        }

        [Event(8, Message = "Task '{0}:{1}' last completed time not found in the document db.", Level = EventLevel.Verbose)]
        public void LastCompletedNotFoundInDocumentDb(int customerId, string name)
        {
            WriteEvent(8, customerId, name);
        }

        [Event(9, Message = "Queued task '{0}:{1}' execution skipped and removed from queue because it does not exist anymore.", Level = EventLevel.Warning)]
        public void QueuedTaskSkippedBecauseItDoesNotExistAnymore(int customerId, string name)
        {
            WriteEvent(9, customerId, name);
        }

        [Event(10, Message = "Queued task '{0}:{1}' execution skipped and removed from queue because it does not exist anymore.", Level = EventLevel.Warning)]
        public void NonRunningTask(int customerId, string name)
        {
            WriteEvent(10, customerId, name);
        }

        /// <summary>
        /// Verbose level, so listeners see these non-critical web failures only when they enable
        /// the most detailed logging.
        /// </summary>
        [Event(11, Message = "{0}/{1}: Web request '{2}' non-critical: {3}", Level = EventLevel.Verbose)]
        public void WebRequestFailure(int customerId, string userName, string address, string message)
        {
            WriteEvent(11, customerId, userName, address, message);
        }

        [Event(12, Message = "{0}: Task {1} scheduled to {2}.", Level = EventLevel.Verbose)]
        public void TaskScheduledTo(int customerId, string name, string dateTime)
        {
            WriteEvent(12, customerId, name, dateTime);
        }

        [Event(13, Message = "{0}: Task {1} already scheduled to {2} and was rescheduled to {3}.", Level = EventLevel.Verbose)]
        public void TaskRescheduledTo(int customerId, string name, string originalDateTime, string dateTime)
        {
            WriteEvent(13, customerId, name, originalDateTime, dateTime);
        }

        [Event(14, Message = "{0}: Task {1} already scheduled to {2}.", Level = EventLevel.Verbose)]
        public void TaskAlreadyScheduledTo(int customerId, string name, string dateTime)
        {
            WriteEvent(14, customerId, name, dateTime);
        }
        
        /// <summary>
        /// Marked NonEvent because an Exception cannot be an event argument. A null exception is
        /// logged with a null message.
        /// </summary>
        [NonEvent]
        public void WebRequestFailure(int customerId, string userName, string address, Exception exception)
        {
            WebRequestFailure(customerId, userName, address, exception?.Message);
        }

        [NonEvent]
        public void Failure(Exception exception)
        {
            // The return value of the Try call is not checked, so a Failure event is written even
            // when the principal carries no customer id.
            Thread.CurrentPrincipal.TryGetCustomerId(out int customerId);
            var userName = Thread.CurrentPrincipal.GetUserName();
            // Produces text such as "42/admin:System.TimeoutException: ...", with the exception's
            // full ToString and its stack trace.
            Failure($"{customerId}/{userName}:{exception}");
        }

        [NonEvent]
        public void RedisCacheFailure(Exception exception)
        {
            // Routes the exception to Failure, which is event 1 at Error level, not to the
            // Warning-level RedisCacheFailure event 2.
            Failure(exception.ToString());
        }
    }
}
