// Stand-in for Microsoft.Owin's AppBuilderUseExtensions (not the real library).
namespace Owin
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.Owin;

    public static class AppBuilderUseExtensions
    {
        public static IAppBuilder Use<T>(this IAppBuilder app, params object[] args)
        {
            return app.Use(typeof(T), args);
        }

        public static IAppBuilder Use(this IAppBuilder app, Func<IOwinContext, Func<Task>, Task> handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            return app.Use(typeof(LambdaMiddleware), handler);
        }

        public static void Run(this IAppBuilder app, Func<IOwinContext, Task> handler)
        {
            app.Use((context, next) => handler(context));
        }

        private sealed class LambdaMiddleware : OwinMiddleware
        {
            private readonly Func<IOwinContext, Func<Task>, Task> _handler;

            public LambdaMiddleware(OwinMiddleware next, Func<IOwinContext, Func<Task>, Task> handler)
                : base(next)
            {
                _handler = handler;
            }

            public override Task Invoke(IOwinContext context) => _handler(context, () => Next.Invoke(context));
        }
    }
}
