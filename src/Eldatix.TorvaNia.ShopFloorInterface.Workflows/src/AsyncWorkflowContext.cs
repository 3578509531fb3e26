/*
 * Holds shared state for an asynchronous command run: a thread-safe queue that collects
 * exceptions, a list of started tasks, and one cancellation source created along with the context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Workflows.Commands;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    public class AsyncWorkflowContext : IAsyncCommandContext
    {
        public ConcurrentQueue<Exception> Exceptions { get; } = new ConcurrentQueue<Exception>();
        
        public IList<Task> Tasks { get; } = new List<Task>();
        
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();
    }
}
