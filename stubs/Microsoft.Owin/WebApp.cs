// Stand-in for Microsoft.Owin.Hosting (not the real library): WebApp.Start on the HttpListener host.
namespace Microsoft.Owin.Hosting
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Microsoft.Owin.Builder;
    using Microsoft.Owin.Host.HttpListener;
    using global::Owin;

    public static class WebApp
    {
        /// <summary>
        /// Runs <paramref name="startup"/> on a new app builder, then serves the built pipeline on
        /// <paramref name="url"/> (for example <c>http://127.0.0.1:9000/</c>) until the result is disposed.
        /// </summary>
        public static IDisposable Start(string url, Action<IAppBuilder> startup)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            if (startup == null)
            {
                throw new ArgumentNullException(nameof(startup));
            }

            var listener = new OwinHttpListener();
            var disposing = new CancellationTokenSource();
            var builder = new AppBuilder();
            builder.Properties["host.Addresses"] = new List<IDictionary<string, object>>();
            builder.Properties["host.OnAppDisposing"] = disposing.Token;
            builder.Properties[typeof(OwinHttpListener).FullName] = listener;

            try
            {
                startup(builder);
                listener.Start(new[] { url }, builder.BuildPipeline());
            }
            catch
            {
                listener.Dispose();
                disposing.Cancel();
                throw;
            }

            return new Disposable(() =>
            {
                listener.Dispose();
                disposing.Cancel();
            });
        }

        private sealed class Disposable : IDisposable
        {
            private Action _dispose;

            public Disposable(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose() => Interlocked.Exchange(ref _dispose, null)?.Invoke();
        }
    }
}
