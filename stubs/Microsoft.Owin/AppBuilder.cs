// Stand-in for Microsoft.Owin's AppBuilder (not the real library).
namespace Microsoft.Owin.Builder
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using global::Owin;

    using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

    /// <summary>
    /// Collects middleware in the order it is added and builds one pipeline of
    /// <see cref="OwinMiddleware"/>. Accepted middleware: an <see cref="OwinMiddleware"/> type (constructed with the
    /// next middleware and the given arguments), a <c>Func&lt;OwinMiddleware, OwinMiddleware&gt;</c> and an OWIN
    /// <c>Func&lt;AppFunc, AppFunc&gt;</c>.
    /// </summary>
    public class AppBuilder : IAppBuilder
    {
        private readonly List<Tuple<object, object[]>> _middleware = new List<Tuple<object, object[]>>();

        public AppBuilder()
            : this(new Dictionary<string, object>(StringComparer.Ordinal))
        {
        }

        private AppBuilder(IDictionary<string, object> properties)
        {
            Properties = properties;
        }

        public IDictionary<string, object> Properties { get; }

        public IAppBuilder Use(object middleware, params object[] args)
        {
            _middleware.Add(Tuple.Create(middleware ?? throw new ArgumentNullException(nameof(middleware)), args ?? new object[0]));
            return this;
        }

        public IAppBuilder New() => new AppBuilder(Properties);

        public object Build(Type returnType)
        {
            var first = BuildPipeline();
            if (returnType == null || returnType == typeof(OwinMiddleware) || returnType == typeof(object))
            {
                return first;
            }

            if (returnType == typeof(AppFunc))
            {
                return (AppFunc)(env => first.Invoke(new OwinContext(env)));
            }

            // Only OwinMiddleware, object and AppFunc can be built in this stub. The real
            // AppBuilder can also convert the pipeline to other signatures.
            throw new NotSupportedException("Cannot build an OWIN pipeline as " + returnType);
        }

        internal OwinMiddleware BuildPipeline()
        {
            OwinMiddleware next = new NotFoundMiddleware();
            for (var i = _middleware.Count - 1; i >= 0; i--)
            {
                next = Create(_middleware[i].Item1, _middleware[i].Item2, next);
            }

            return next;
        }

        private static OwinMiddleware Create(object middleware, object[] args, OwinMiddleware next)
        {
            switch (middleware)
            {
                case Type type when typeof(OwinMiddleware).IsAssignableFrom(type):
                    var ctorArgs = new object[args.Length + 1];
                    ctorArgs[0] = next;
                    Array.Copy(args, 0, ctorArgs, 1, args.Length);
                    return (OwinMiddleware)Activator.CreateInstance(type, ctorArgs);
                case Func<OwinMiddleware, OwinMiddleware> factory:
                    return factory(next);
                case Func<AppFunc, AppFunc> owinFunc:
                    return new AppFuncMiddleware(next, owinFunc);
                // Any other middleware shape throws in this stub, such as an AppFunc-based class
                // or a middleware instance, unlike the real AppBuilder, which accepts them.
                default:
                    throw new NotSupportedException("Unsupported OWIN middleware: " + middleware);
            }
        }

        private sealed class NotFoundMiddleware : OwinMiddleware
        {
            public NotFoundMiddleware()
                : base(null)
            {
            }

            public override Task Invoke(IOwinContext context)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
        }

        private sealed class AppFuncMiddleware : OwinMiddleware
        {
            private readonly AppFunc _app;

            public AppFuncMiddleware(OwinMiddleware next, Func<AppFunc, AppFunc> middleware)
                : base(next)
            {
                _app = middleware(env => next.Invoke(new OwinContext(env)));
            }

            public override Task Invoke(IOwinContext context) => _app(context.Environment);
        }
    }
}
