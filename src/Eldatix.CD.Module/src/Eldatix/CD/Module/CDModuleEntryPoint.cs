/*
 * Base for a module whose Run blocks until RunAsync ends, with OnStop cancelling it through a
 * shared token source. The lock and disposed flag order Cancel against Run's disposal, so an
 * OnStop after Run finishes does nothing.
 */
namespace Eldatix.CD.Module
{
	using global::JetBrains.Annotations;
	using Eldatix.CD.Module.Context;
	using System;
	using System.Diagnostics.Tracing;
	using System.Threading;
	using System.Threading.Tasks;

	[UsedImplicitlyAttribute, MeansImplicitUse]
	public abstract class CDModuleEntryPoint
    {
		private readonly CancellationTokenSource _cts = new CancellationTokenSource();
		private bool _ctsDisposed;
	
		public CDModuleContext Context { get { return CDModuleContext.Current; } }

		protected internal virtual void OnStart()
		{
			  
		}

		protected internal virtual void Run()
		{
			try
			{
				// Blocks the calling thread; a cancelled run returns normally here because the
				// cancellation is caught inside.
				RunWithErrorHandlingAsync().Wait();
			}
			finally
			{
				// Once disposed, a later OnStop call skips Cancel.
				lock (_cts)
				{
					_cts.Dispose();
					_ctsDisposed = true;
				}
			}
		}

		protected internal virtual void OnStop()
		{
			lock (_cts)
			{
				if (!_ctsDisposed)
					_cts.Cancel();
			}
		}

		protected virtual Task RunAsync(CancellationToken cancellationToken)
		{
			// A delay of -1 is infinite, so the default run ends only through OnStop's
			// cancellation.
			return Task.Delay(-1, cancellationToken);
		}

		protected void AddEventSource([NotNull] string eventSourceName)
		{
			if (eventSourceName == null)
				throw new ArgumentNullException("eventSourceName");

			Context.GetRequiredService<IModuleRuntime>().AddEventSource(eventSourceName);
		}

		protected void AddEventSource([NotNull] EventSource eventSource)
		{
			if (eventSource == null)
				throw new ArgumentNullException("eventSource");

			Context.GetRequiredService<IModuleRuntime>().AddEventSource(eventSource);
		}

		private async Task RunWithErrorHandlingAsync()
		{
			try
			{
				// Cancellation from OnStop surfaces here as TaskCanceledException and counts as
				// normal completion.
				await RunAsync(_cts.Token);
			}
			catch (TaskCanceledException)
			{ }
		}
	}
}
