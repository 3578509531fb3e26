/*
 * State shared between steps that start background commands and the step that waits for them: the
 * started tasks and the exceptions they captured.
 */
namespace Eldatix.AP.Common.Commands
{
    using global::System;
    using global::System.Collections.Concurrent;
    using global::System.Collections.Generic;
    using global::System.Threading.Tasks;

    public interface IAsyncCommandContext
    {
        IList<Task> Tasks { get; }
        ConcurrentQueue<Exception> Exceptions { get; }
    }
}
